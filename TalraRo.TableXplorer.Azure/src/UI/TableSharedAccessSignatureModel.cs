/*
 * Holds the inputs for a shared access signature on one table: a partition and row key range, an
 * IP range, an HTTPS-only flag, optional start and expiry times, four access flags and an optional
 * policy. Table and account are fixed at construction. Every other value goes through a setter
 * that raises PropertyChanged with EventArgs.Empty, so a listener learns only that something
 * changed and must re-read what it shows. Most setters raise the event only on a real change, so
 * repeated assignments of the same value raise no extra events.
 */
using System;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI {
    internal class TableSharedAccessSignatureModel {
        public string Table { get; private set; }
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// The constructor fills the key range through the property setters, but no handler can be
        /// attached yet, so construction raises no event.
        /// </summary>
        private string m_startPartitionKey;
        private string m_startRowKey;
        private string m_endRowKey;
        private string m_endPartitionKey;

        /// <summary>
        /// The IP bounds are kept as raw strings; nothing here parses or checks them.
        /// </summary>
        private string m_ipAddressFrom;
        private string m_ipAddressTo;
        private bool m_isHttpsOnly;
        /// <summary>
        /// Both times are nullable, and their setters treat null as different from any set time.
        /// </summary>
        private DateTime? m_startTime;
        private DateTime? m_expiryTime;
        private bool m_readAccess;
        private bool m_addAccess;
        private bool m_updateAccess;
        private bool m_deleteAccess;
        private SharedAccessPolicy m_policy;

        public event EventHandler<EventArgs> PropertyChanged;

        public TableSharedAccessSignatureModel(IStorageAccount account, string table,
            string startPartitionKey, string startRowKey, string endPartitionKey, string endRowKey) {
            this.Table = table;
            this.Account = account;

            StartPartitionKey = startPartitionKey;
            StartRowKey = startRowKey;
            EndPartitionKey = endPartitionKey;
            EndRowKey = endRowKey;
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        protected void OnPropertyChanged(EventArgs e) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        public string StartPartitionKey {
            get { return m_startPartitionKey; }
            set {
                // String != compares contents ordinally, so assigning an equal string from another
                // instance raises nothing, while going from null to an empty string does raise.
                if (m_startPartitionKey != value) {
                    m_startPartitionKey = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string StartRowKey {
            get { return m_startRowKey; }
            set {
                if (m_startRowKey != value) {
                    m_startRowKey = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string EndRowKey {
            get { return m_endRowKey; }
            set {
                if (m_endRowKey != value) {
                    m_endRowKey = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string EndPartitionKey {
            get { return m_endPartitionKey; }
            set {
                if (m_endPartitionKey != value) {
                    m_endPartitionKey = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public string IpAddressFrom {
            get { return m_ipAddressFrom; }
            set {
                // Unlike most setters, this one raises PropertyChanged on every assignment, even
                // of the same value.
                m_ipAddressFrom = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public string IpAddressTo {
            get { return m_ipAddressTo; }
            set {
                // Like IpAddressFrom, this notifies without an equality check.
                m_ipAddressTo = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public bool IsHttpsOnly {
            get { return m_isHttpsOnly; }
            set {
                if (m_isHttpsOnly != value) {
                    m_isHttpsOnly = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public DateTime? StartTime {
            get { return m_startTime; }
            set {
                // Lifted != treats two nulls as equal and null against a set time as different;
                // set times compare by ticks alone, so a UTC and a local value with the same ticks
                // raise nothing.
                if (m_startTime != value) {
                    m_startTime = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public DateTime? ExpiryTime {
            get { return m_expiryTime; }
            set {
                if (m_expiryTime != value) {
                    m_expiryTime = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool ReadAccess {
            get { return m_readAccess; }
            set {
                if (m_readAccess != value) {
                    m_readAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool AddAccess {
            get { return m_addAccess; }
            set {
                if (m_addAccess != value) {
                    m_addAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool UpdateAccess {
            get { return m_updateAccess; }
            set {
                if (m_updateAccess != value) {
                    m_updateAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public bool DeleteAccess {
            get { return m_deleteAccess; }
            set {
                if (m_deleteAccess != value) {
                    m_deleteAccess = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }

        public SharedAccessPolicy Policy {
            get { return m_policy; }
            set {
                // Compares references, not contents: a different policy object with identical
                // settings still raises PropertyChanged, while reassigning the same object does
                // not.
                if (!ReferenceEquals(m_policy, value)) {
                    m_policy = value;
                    OnPropertyChanged(EventArgs.Empty);
                }
            }
        }
    }
}
