/*
 * Holds the settings a user picks for a service shared access signature (start and expiry time, IP
 * range, HTTPS-only, API version, the five access flags and a stored policy) and raises
 * PropertyChanged when they are set. Most setters compare the new value with the stored one and
 * fire only on a real change, so a listener can re-read the whole model on each event. The event
 * carries EventArgs.Empty, so listeners cannot tell which property changed. Items and ObjectType
 * are plain auto-properties and raise nothing.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    /// <summary>
    /// Mutable view-model: the setters never validate values, so any check, such as expiry after
    /// start, must be done by whoever reads the model.
    /// </summary>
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

        /// <summary>
        /// Setting Items or ObjectType raises no PropertyChanged, so listeners do not see these
        /// changes through the event.
        /// </summary>
        public Object[] Items { get; set; }

        public ServiceSharedAccessSignatureObjectType ObjectType { get; set; }

        public event EventHandler<EventArgs> PropertyChanged;

        /// <summary>
        /// The delegate is copied to a local first so the null check and the call use the same
        /// subscriber list even if a handler is removed in between; with no subscribers nothing is
        /// invoked.
        /// </summary>
        protected void OnPropertyChanged(EventArgs e)
        {
            EventHandler<EventArgs> handler = PropertyChanged;
            handler?.Invoke(this, e);
        }

        public DateTime? StartTime
        {
            get { return m_startTime; }
            set
            {
                // Lifted comparison on DateTime?: null to null is equal and raises nothing, while
                // null to a date or one date to another raises the event once.
                if (m_startTime != value)
                {
                    m_startTime = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string IpAddressFrom
        {
            get { return m_ipAddressFrom; }
            set
            {
                // Unlike most setters here, this one has no equality check, so assigning the same
                // string again still raises PropertyChanged.
                m_ipAddressFrom = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public string IpAddressTo
        {
            get { return m_ipAddressTo; }
            set
            {
                // Same as IpAddressFrom: every assignment raises the event, changed or not.
                m_ipAddressTo = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public bool IsHttpsOnly
        {
            get { return m_isHttpsOnly; }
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
            get { return m_apiVersion; }
            set
            {
                // String != compares contents ordinally, so assigning an equal string instance
                // raises nothing; null to an empty string counts as a change.
                if (m_apiVersion != value)
                {
                    m_apiVersion = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public DateTime? ExpiryTime
        {
            get { return m_expiryTime; }
            set
            {
                if (m_expiryTime != value)
                {
                    m_expiryTime = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool ReadAccess
        {
            get { return m_readAccess; }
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
            get { return m_writeAccess; }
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
            get { return m_deleteAccess; }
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
            get { return m_createAccess; }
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
            get { return m_listAccess; }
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
            get { return m_policy; }
            set
            {
                // Uses SharedAccessPolicy's != operator, which is a reference comparison unless
                // that type overloads it, so an equal but separate policy object may still raise
                // the event.
                if (m_policy != value)
                {
                    m_policy = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }
    }
}
