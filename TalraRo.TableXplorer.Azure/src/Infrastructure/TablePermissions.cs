/*
 * Serializable holder for a table's list of shared access policies.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    [Serializable]
    internal class TablePermissions
    {
        #region Properties
        /// <summary>
        /// The setter is private and the constructor creates the list, so callers add to it rather
        /// than replace it.
        /// </summary>
        public List<SharedAccessPolicy> SharedAccessPolicies { get; private set; }
        #endregion

        #region Constructors
        public TablePermissions()
        {
            SharedAccessPolicies = new List<SharedAccessPolicy>();
        }
        #endregion
    }
}
