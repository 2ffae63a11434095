/*
 * Holds the choices for a service shared access signature: the objects it covers, a validity
 * window, an IP range, an HTTPS-only flag, an API version, five permission flags and a policy.
 * Most setters raise PropertyChanged so a listener, such as a dialog, can refresh or revalidate;
 * which setters raise it, and when, differs by property.
 */
using System;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ServiceSharedAccessSignatureModel
    {
        private DateTime? m_startTime;
        private string m_ipAddressFrom;
        private string m_ipAddressTo;
        private bool m_isHttpsOnly;
        private string m_apiVersion;
        private DateTime? m_expiryTime;
        private bool m_readAccess;
        private bool m_writeAccess;
        private bool m_deleteAccess;
        private bool m_createAccess;
        private bool m_listAccess;
        private SharedAccessPolicy m_policy;

        public ServiceSharedAccessSignatureModel()
        {
        }

        /// <summary>
        /// Raised with EventArgs.Empty, so handlers learn that something changed but not which
        /// property, and must reread what they need.
        /// </summary>
        public event EventHandler<EventArgs> PropertyChanged;

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed by another thread
            // between the null check and the call can't leave a null to invoke.
            EventHandler<EventArgs> temp = this.PropertyChanged;

            if (temp != null)
            {
                temp(this, e);
            }
        }


        /// <summary>
        /// Items and ObjectType are auto-properties; setting them raises no PropertyChanged, so
        /// listeners won't hear of these changes.
        /// </summary>
        public object[] Items
        {
            get;
            set;
        }

        public ServiceSharedAccessSignatureObjectType ObjectType
        {
            get;
            set;
        }

        public DateTime? StartTime
        {
            get 
            { 
                return m_startTime; 
            }

            set 
            {
                // Lifted comparison on DateTime?: null to null counts as unchanged, while null to
                // a value, or one time to another, raises the event once.
                if (m_startTime != value)
                {
                    m_startTime = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string IpAddressFrom
        {
            get 
            { 
                return m_ipAddressFrom; 
            }

            set 
            {
                // There is no change test here, so assigning the same address again still raises
                // PropertyChanged.
                m_ipAddressFrom = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public string IpAddressTo
        {
            get 
            { 
                return m_ipAddressTo; 
            }

            set 
            {
                // Raises on every assignment, as IpAddressFrom does.
                m_ipAddressTo = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public bool IsHttpsOnly
        {
            get 
            { 
                return m_isHttpsOnly; 
            }

            set 
            {
                if (m_isHttpsOnly != value)
                {
                    m_isHttpsOnly = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string ApiVersion
        {
            get 
            { 
                return m_apiVersion; 
            }

            set 
            {
                // String != compares text by value, so assigning an equal string from another
                // source raises nothing.
                if (m_apiVersion != value)
                {
                    m_apiVersion = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public DateTime? ExpiryTime
        {
            get 
            { 
                return m_expiryTime; 
            }

            set 
            {
                if (m_expiryTime != value)
                {
                    m_expiryTime = value;
                    this.OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Each permission flag is independent; setting one never touches the others, and only a
        /// real flip between true and false raises the event.
        /// </summary>
        public bool ReadAccess
        {
            get 
            { 
                return m_readAccess; 
            }

            set 
            {
                if (m_readAccess != value)
                {
                    m_readAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool WriteAccess
        {
            get 
            { 
                return m_writeAccess; 
            }

            set 
            {
                if (m_writeAccess != value)
                {
                    m_writeAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool DeleteAccess
        {
            get 
            { 
                return m_deleteAccess; 
            }

            set 
            {
                if (m_deleteAccess != value)
                {
                    m_deleteAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool CreateAccess
        {
            get 
            { 
                return m_createAccess; 
            }

            set 
            {
                if (m_createAccess != value)
                {
                    m_createAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool ListAccess
        {
            get 
            { 
                return m_listAccess; 
            }

            set 
            {
                if (m_listAccess != value)
                {
                    m_listAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public SharedAccessPolicy Policy
        {
            get 
            { 
                return m_policy; 
            }

            set 
            {
                // Compared with !=, so whatever that operator means for SharedAccessPolicy decides
                // whether the event fires; assigning null when already null raises nothing.
                if (m_policy != value)
                {
                    m_policy = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

    
    }
}
