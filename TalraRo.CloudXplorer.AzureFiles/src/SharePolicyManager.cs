/*
 * Process-wide cache of each share's shared access policies, keyed by Share, so lookups depend on
 * Share's Equals and GetHashCode. Every access to the dictionary is under one lock object.
 * GetPolicies returns null for a share that has no entry yet. SetPolicies replaces an entry.
 * QueryPolicies fills an entry in the background, and its result shows up in GetPolicies only
 * after that background work finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AzureFiles
{
    static class SharePolicyManager
    {
        static object m_lockObj = new object();
        static Dictionary<Infrastructure.Share, List<Infrastructure.SharedAccessPolicy>> m_policies = new Dictionary<Infrastructure.Share, List<Infrastructure.SharedAccessPolicy>>();

        public static List<Infrastructure.SharedAccessPolicy> GetPolicies(Infrastructure.Share container)
        {
            lock (m_lockObj)
            {
                List<Infrastructure.SharedAccessPolicy> policies;
                if (m_policies.TryGetValue(container, out policies))
                {
                    return policies;
                }

                return null;
            }
        }

        public static void SetPolicies(Infrastructure.Share container, List<Infrastructure.SharedAccessPolicy> policies)
        {
            lock (m_lockObj)
            {
                m_policies[container] = policies;
            }
        }

        /// <summary>
        /// Returns at once without waiting. It skips shares that already have an entry and shares
        /// on shared access accounts; otherwise it fetches the ACL on a pool thread and stores the
        /// share's policies. The lock is released before the fetch, so the network call runs
        /// outside it. A null ACL or any exception leaves no entry, so a later call tries again.
        /// </summary>
        public static void QueryPolicies(Infrastructure.Share share)
        {
            lock (m_lockObj)
            {
                if (m_policies.ContainsKey(share))
                {
                    return;
                }
            }

            //Assume no access for SAS accounts
            if (Helpers.AccountHelper.IsSharedAccess(share.Account))
            {
                return;
            }

            Task.Run(async () =>
            {
                try
                {
                    var shareInfo = await share.GetAclAsync();
                    if (shareInfo != null)
                    {
                        lock (m_lockObj)
                        {
                            m_policies[share] = shareInfo.SharedAccessPolicies;
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

            
        }
    }
}
