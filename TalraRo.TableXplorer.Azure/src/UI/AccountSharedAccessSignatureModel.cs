/*
 * Keeps an account reference plus the settings for an account shared access signature (times, IP
 * range, protocol, API version, six rights and three resource scopes) in private fields behind
 * property setters. Each setter writes its field and then calls OnPropertyChanged, which runs
 * PropertyChanged listeners synchronously on the setter's thread. The field is always updated
 * before the event fires, so listeners that read properties see the new value. No setter checks
 * input or how values relate to each other, such as expiry coming before start.
 */
using System;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Holds the inputs for an account-level shared access signature; every effective change raises
    /// PropertyChanged with empty args, so listeners must reread all values.
    /// </summary>
    class AccountSharedAccessSignatureModel
    {
        /// <summary>
        /// The account is stored as given, with no null check. Every other field starts at its
        /// default: null for times and strings, false for flags.
        /// </summary>
        public AccountSharedAccessSignatureModel(IStorageAccount account)
        {
            Account = account;
        }

        /// <summary>
        /// The private setter is used only by the constructor, so Account is fixed after
        /// construction and never raises PropertyChanged.
        /// </summary>
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// Listeners get EventArgs.Empty, which carries no property name.
        /// </summary>
        public event EventHandler<EventArgs> PropertyChanged;

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copying the delegate first keeps an unsubscribe on another thread from nulling it
            // between check and call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                // An exception thrown by a listener leaves the setter after the field has already
                // changed, so the model keeps the new value.
                handler(this, e);
            }
        }

        private DateTime? m_startTime;
        /// <summary>
        /// Nullable DateTime equality compares ticks only, not Kind, so replacing 10:00 Local with
        /// 10:00 Utc raises nothing and keeps the old Kind.
        /// </summary>
        public DateTime? StartTime
        {
            get { return m_startTime; }
            set
            {
                // Nullable compare: null and a value differ, two nulls are equal, so setting null
                // twice raises once.
                if (m_startTime != value)
                {
                    // Assigning before raising is what lets handlers read the new start time.
                    m_startTime = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private string m_ipAddressFrom;
        public string IpAddressFrom
        {
            get { return m_ipAddressFrom; }
            set
            {
                // Unlike the other setters, both IP address setters raise the event even when the
                // value is unchanged.
                m_ipAddressFrom = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        private string m_ipAddressTo;
        public string IpAddressTo
        {
            get { return m_ipAddressTo; }
            set
            {
                // The two ends of the range are set separately, so setting both raises two events.
                // Between them, a listener sees the new From paired with the old To.
                m_ipAddressTo = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        private bool m_isHttpsOnly;
        public bool IsHttpsOnly
        {
            get { return m_isHttpsOnly; }
            set
            {
                // Setting true when the flag is already true leaves the field alone and raises
                // nothing.
                if (m_isHttpsOnly != value)
                {
                    m_isHttpsOnly = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private string m_apiVersion;
        public string ApiVersion
        {
            get { return m_apiVersion; }
            set
            {
                // String compare is by value, so reassigning an equal string raises nothing.
                if (m_apiVersion != value)
                {
                    m_apiVersion = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Expiry is not nullable, unlike StartTime, and starts as DateTime.MinValue until set.
        /// </summary>
        private DateTime m_expiryTime;
        /// <summary>
        /// As with StartTime, equal ticks with a different Kind count as unchanged, so the stored
        /// Kind is kept.
        /// </summary>
        public DateTime ExpiryTime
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

        private bool m_readAccess;
        /// <summary>
        /// The six rights flags are independent; turning on Read and Write raises two separate
        /// events.
        /// </summary>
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

        private bool m_writeAccess;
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

        /// <summary>
        /// Delete is not tied to Write; either can be on without the other.
        /// </summary>
        private bool m_deleteAccess;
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

        private bool m_createAccess;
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

        private bool m_listAccess;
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

        /// <summary>
        /// Add follows the same compare-then-raise pattern, so only a real change from false to
        /// true, or back, notifies listeners.
        /// </summary>
        private bool m_addAccess;
        public bool AddAccess
        {
            get { return m_addAccess; }
            set
            {
                if (m_addAccess != value)
                {
                    m_addAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }


        /// <summary>
        /// The three resource flags are independent; none is cleared when another is set.
        /// </summary>
        private bool m_objectResource;
        public bool ObjectResource
        {
            get { return m_objectResource; }
            set
            {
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
            set
            {
                if (m_containerResource != value)
                {
                    m_containerResource = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        private bool m_serviceResource;
        /// <summary>
        /// Like the other scopes, setting this to false is allowed even when it leaves all three
        /// scopes off.
        /// </summary>
        public bool ServiceResource
        {
            get { return m_serviceResource; }
            set
            {
                if (m_serviceResource != value)
                {
                    m_serviceResource = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }
    }
}
