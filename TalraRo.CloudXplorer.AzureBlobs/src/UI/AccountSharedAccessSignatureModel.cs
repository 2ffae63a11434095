/*
 * Holds the editable settings for an account shared access signature: validity times, IP range,
 * protocol, API version, permission flags and resource-type flags. It also holds the fixed account
 * they apply to. Every setter raises PropertyChanged with empty arguments, so a listener learns
 * that something changed but not what, and must re-read the values it needs.
 */
using System;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class AccountSharedAccessSignatureModel
    {
        /// <summary>
        /// Raised with EventArgs.Empty and no property name, so handlers cannot tell which property
        /// changed.
        /// </summary>
        public event EventHandler<EventArgs> PropertyChanged;

        /// <summary>
        /// The account is set once here and has no public setter, so one model always describes one
        /// account.
        /// </summary>
        public AccountSharedAccessSignatureModel(AccountItem account)
        {
            Account = account;
        }

        public AccountItem Account { get; private set; }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave a null delegate to invoke.
        /// </summary>
        protected void OnPropertyChanged(EventArgs e)
        {
            EventHandler<EventArgs> handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Null means no start time, and the controller then leaves the policy start unset.
        /// </summary>
        private DateTime? m_startTime;

        public DateTime? StartTime
        {
            get { return m_startTime; }
            set
            {
                // Assigning the current value is ignored, so no event is raised for a no-op.
                if (m_startTime != value)
                {
                    m_startTime = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
                
            }
        }

        /// <summary>
        /// Null or empty means no lower address. If IpAddressTo is set, the controller then uses it
        /// as a single address.
        /// </summary>
        private string m_ipAddressFrom;

        public string IpAddressFrom
        {
            get { return m_ipAddressFrom; }
            // Unlike most setters here, this one raises the event even when the value is
            // unchanged.
            set { 
                m_ipAddressFrom = value; 
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Null or empty turns a filled IpAddressFrom into a single address instead of a range.
        /// </summary>
        private string m_ipAddressTo;

        public string IpAddressTo
        {
            get { return m_ipAddressTo; }
            set { 
                m_ipAddressTo = value; 
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        private bool m_isHttpsOnly;

        /// <summary>
        /// When true, this restricts the token to HTTPS and also forces an https URL scheme even
        /// for an account without UseHttps.
        /// </summary>
        public bool IsHttpsOnly
        {
            get { return m_isHttpsOnly; }
            set { 
                if (m_isHttpsOnly != value)
                {
                    m_isHttpsOnly = value; 
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Null or empty means no api-version parameter is added to the URL.
        /// </summary>
        private string m_apiVersion;

        public string ApiVersion
        {
            get { return m_apiVersion; }
            set
            {
                if (m_apiVersion != value)
                {
                    m_apiVersion = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This value is not nullable, so the policy always gets an expiry. It is the default
        /// DateTime until assigned, and the controller converts it to UTC.
        /// </summary>
        private DateTime m_expiryTime;

        public DateTime ExpiryTime
        {
            get { return m_expiryTime; }
            set {
                if (m_expiryTime != value)
                {
                    m_expiryTime = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        /// <summary>
        /// Each of the six access flags adds its matching permission bit to the policy when true.
        /// </summary>
        private bool m_readAccess;

        public bool ReadAccess
        {
            get { return m_readAccess; }
            set { 
                if (m_readAccess != value)
                {
                    m_readAccess = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_writeAccess;

        public bool WriteAccess
        {
            get { return m_writeAccess; }
            set { 
                if (m_writeAccess != value)
                {
                    m_writeAccess = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_deleteAccess;

        public bool DeleteAccess
        {
            get { return m_deleteAccess; }
            set { 
                if (m_deleteAccess != value)
                {
                    m_deleteAccess = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_createAccess;

        public bool CreateAccess
        {
            get { return m_createAccess; }
            set { 
                if (m_createAccess != value)
                {
                    m_createAccess = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_listAccess;

        public bool ListAccess
        {
            get { return m_listAccess; }
            set { 
                if (m_listAccess != value)
                {
                    m_listAccess = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_addAccess;

        public bool AddAccess
        {
            get { return m_addAccess; }
            set { 
                if (m_addAccess != value)
                {
                    m_addAccess = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        /// <summary>
        /// The three resource flags each add one resource type, so an object-only token has only
        /// ObjectResource set.
        /// </summary>
        private bool m_objectResource;

        public bool ObjectResource
        {
            get { return m_objectResource; }
            set { 
                if (m_objectResource != value)
                {
                    m_objectResource = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_containerResource;

        public bool ContainerResource
        {
            get { return m_containerResource; }
            set { 
                if (m_containerResource != value)
                {
                    m_containerResource = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

        private bool m_serviceResource;

        public bool ServiceResource
        {
            get { return m_serviceResource; }
            set { 
                if (m_serviceResource != value)
                {
                    m_serviceResource = value; 
                    OnPropertyChanged(EventArgs.Empty); 
                }
            }
        }

    }
}
