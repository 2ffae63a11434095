using System;
using System.Collections.Generic;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// The table properties dialog's data: the table's stored access policies and whether they
    /// were changed.
    /// </summary>
    internal class TablePropertiesModel
    {
        private bool m_modified;
        private List<SharedAccessPolicy> m_currentPolicies;
        private List<SharedAccessPolicy> m_originalPolicies;

        public TablePropertiesModel(IStorageAccount account, string tableName)
        {
            Account = account;
            TableName = tableName;
        }

        public IStorageAccount Account { get; private set; }

        public string TableName { get; private set; }

        public event EventHandler<EventArgs> PropertyChanged;

        protected void OnPropertyChanged(EventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public bool Modified
        {
            get { return m_modified; }
            set
            {
                m_modified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets the policies as loaded or saved: they become the original ones.
        /// </summary>
        public void SetPolicies(List<SharedAccessPolicy> policies)
        {
            m_originalPolicies = m_currentPolicies = policies;
        }

        /// <summary>
        /// True once Policies was given another list than the loaded one.
        /// </summary>
        public bool PoliciesModified
        {
            get { return !ReferenceEquals(m_originalPolicies, m_currentPolicies); }
        }

        public List<SharedAccessPolicy> Policies
        {
            get { return m_currentPolicies; }
            set
            {
                m_currentPolicies = value;
                if (PoliciesModified)
                {
                    Modified = true;
                }
            }
        }
    }
}
