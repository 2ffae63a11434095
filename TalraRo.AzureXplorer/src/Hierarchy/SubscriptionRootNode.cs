/*
 * Root tree node for a subscription, captioned with its display name.
 */
using System;
using TalraRo.AzureXplorer.Common;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    public sealed class SubscriptionRootNode : AzureHierarchyNode
    {
        public SubscriptionRootNode(SubscriptionHierarchyManager manager, ISubscriptionProperties subscription)
            : base(manager, GetSubscriptionName(subscription))
        {
        }

        #region Overrides

        /// <summary>
        /// Runs inside the base constructor call, so a null subscription throws before base setup.
        /// An empty or null DisplayName falls back to SubscriptionId: DisplayName "" with id "abc"
        /// gives caption "abc".
        /// </summary>
        private static string GetSubscriptionName(ISubscriptionProperties subscription)
        {
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            if (!string.IsNullOrEmpty(subscription.DisplayName))
                return subscription.DisplayName;

            return subscription.SubscriptionId;
        }

        #endregion
    }
}
