/*
 * Holds the options of an account shared access signature and raises a single PropertyChanged
 * event whenever one of them is assigned. The event carries EventArgs.Empty and no property name,
 * so a listener cannot tell which value changed and has to rebuild from the whole model. Most
 * setters compare against the stored value first and stay silent when it is unchanged. The two IP
 * address setters raise on every assignment, even of the same value. Account is set once by the
 * constructor and never changes afterwards.
 */
using System;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class AccountSharedAccessSignatureModel
    {
        public event EventHandler<EventArgs> PropertyChanged;

        public AccountSharedAccessSignatureModel(AccountItem account)
        {
            this.Account = account;
        }

        public AccountItem Account { get; private set; }

        protected void OnPropertyChanged(EventArgs e)
        {
            // The delegate is copied to a local first so that a subscriber removed on another
            // thread between the null check and the call cannot cause a NullReferenceException.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private DateTime? m_startTime;
        /// <summary>
        /// Null means no start time. The lifted comparison treats null and null as equal, so
        /// clearing an already empty start raises nothing, while going from null to a value or back
        /// raises once.
        /// </summary>
        public DateTime? StartTime
        {
            get { return this.m_startTime; }
            set
            {
                if (this.m_startTime != value)
                {
                    this.m_startTime = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private string m_ipAddressFrom;
        /// <summary>
        /// Holds whatever string the caller passes, including null; no parsing or validation
        /// happens here, since the form parses the text before assigning it.
        /// </summary>
        public string IpAddressFrom
        {
            get { return this.m_ipAddressFrom; }
            set
            {
                this.m_ipAddressFrom = value;
                this.OnPropertyChanged(EventArgs.Empty);
            }
        }

        private string m_ipAddressTo;
        /// <summary>
        /// Like IpAddressFrom, the value is stored and announced without any check or comparison.
        /// </summary>
        public string IpAddressTo
        {
            get { return this.m_ipAddressTo; }
            set
            {
                this.m_ipAddressTo = value;
                this.OnPropertyChanged(EventArgs.Empty);
            }
        }

        private bool m_isHttpsOnly;
        public bool IsHttpsOnly
        {
            get { return this.m_isHttpsOnly; }
            set
            {
                if (this.m_isHttpsOnly != value)
                {
                    this.m_isHttpsOnly = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private string m_apiVersion;
        /// <summary>
        /// String inequality compares contents, so assigning an equal string held in another
        /// instance raises nothing, while a change between null and a version text raises once.
        /// </summary>
        public string ApiVersion
        {
            get { return this.m_apiVersion; }
            set
            {
                if (this.m_apiVersion != value)
                {
                    this.m_apiVersion = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private DateTime m_expiryTime;
        /// <summary>
        /// This is not nullable, so until the form assigns it the value is DateTime.MinValue.
        /// </summary>
        public DateTime ExpiryTime
        {
            get { return this.m_expiryTime; }
            set
            {
                if (this.m_expiryTime != value)
                {
                    this.m_expiryTime = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_readAccess;
        /// <summary>
        /// All permission and resource flags start false, so the first assignment of true raises
        /// the event, and a later assignment of false raises it again.
        /// </summary>
        public bool ReadAccess
        {
            get { return this.m_readAccess; }
            set
            {
                if (this.m_readAccess != value)
                {
                    this.m_readAccess = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_writeAccess;
        public bool WriteAccess
        {
            get { return this.m_writeAccess; }
            set
            {
                if (this.m_writeAccess != value)
                {
                    this.m_writeAccess = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_deleteAccess;
        public bool DeleteAccess
        {
            get { return this.m_deleteAccess; }
            set
            {
                if (this.m_deleteAccess != value)
                {
                    this.m_deleteAccess = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_createAccess;
        public bool CreateAccess
        {
            get { return this.m_createAccess; }
            set
            {
                if (this.m_createAccess != value)
                {
                    this.m_createAccess = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_listAccess;
        public bool ListAccess
        {
            get { return this.m_listAccess; }
            set
            {
                if (this.m_listAccess != value)
                {
                    this.m_listAccess = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_addAccess;
        public bool AddAccess
        {
            get { return this.m_addAccess; }
            set
            {
                if (this.m_addAccess != value)
                {
                    this.m_addAccess = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_objectResource;
        /// <summary>
        /// ObjectResource, ContainerResource and ServiceResource are independent flags, and the
        /// model accepts any mix of them, including none at all.
        /// </summary>
        public bool ObjectResource
        {
            get { return this.m_objectResource; }
            set
            {
                if (this.m_objectResource != value)
                {
                    this.m_objectResource = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_containerResource;
        public bool ContainerResource
        {
            get { return this.m_containerResource; }
            set
            {
                if (this.m_containerResource != value)
                {
                    this.m_containerResource = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_serviceResource;
        public bool ServiceResource
        {
            get { return this.m_serviceResource; }
            set
            {
                if (this.m_serviceResource != value)
                {
                    this.m_serviceResource = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }
    }
}
