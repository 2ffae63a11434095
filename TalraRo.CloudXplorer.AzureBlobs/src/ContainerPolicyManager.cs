/*
 * Caches shared access policy lists for each container in one static dictionary, with a single
 * lock guarding every read and write. QueryPolicies fills the cache in the background from the
 * container's ACL, unless an entry already exists or the account is a shared-access one.
 * GetPolicies returns whatever is cached, so it returns null until that fetch completes or
 * SetPolicies stores a list. Lists are stored and handed out by reference, so every caller sees
 * the same instance.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    internal static class ContainerPolicyManager
    {
        public static List<SharedAccessPolicy> GetPolicies(Container container)
        {
            lock (m_lockObj)
            {
                List<SharedAccessPolicy> sharedAccessPolicies;
                if (m_policies.TryGetValue(container, out sharedAccessPolicies))
                {
                    return sharedAccessPolicies;
                }
            }
            // Null means no entry yet. The background fetch may still be running, or it was
            // skipped or failed.
            return null;
        }

        public static void SetPolicies(Container container, List<SharedAccessPolicy> policies)
        {
            lock (m_lockObj)
            {
                // Overwrites any entry, including one a pending background fetch could still
                // replace later.
                m_policies[container] = policies;
            }
        }

        public static void QueryPolicies(Container container)
        {
            lock (m_lockObj)
            {
                if (m_policies.ContainsKey(container))
                {
                    return;
                }
            }

            // Shared-access accounts never get an ACL query here, so GetPolicies stays null for
            // them unless SetPolicies is called.
            if (!AccountHelper.IsSharedAccess(container.Account))
            {
                Task.Run(async () =>
                {
                    // Any failure is swallowed and leaves no entry, so a later QueryPolicies call
                    // tries the fetch again.
                    try
                    {
                        ContainerPermissions permissions = await container.GetAclAsync();

                        // A null result also leaves no entry and allows a retry.
                        if (permissions != null)
                        {
                            lock (m_lockObj)
                            {
                                m_policies[container] = permissions.SharedAccessPolicies;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }

        static object m_lockObj = new object();

        static Dictionary<Container, List<SharedAccessPolicy>> m_policies = new Dictionary<Container, List<SharedAccessPolicy>>();
    }
}
