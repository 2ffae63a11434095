namespace TalraRo.AzureXplorer.Hierarchy
{
    using System;
    using Services.ManagementService;
    using VSXtra.Hierarchy;

    /// <summary>
    /// Represents an affinity group node
    /// </summary>
    [HierarchyIcon("Affinity")]
    public sealed class AffinityGroupNode : AzureHierarchyNode
    {
        /// <summary>
        /// Initializes the affinity group node
        /// </summary>
        /// <param name="manager">Hierarchy manager</param>
        /// <param name="affinityGroup">Affinity group</param>
        /// <exception cref="ArgumentNullException"><paramref name="affinityGroup"/> is a null reference</exception>
        public AffinityGroupNode(IHierarchyManager manager, AffinityGroup affinityGroup)
            : base(manager, GetAffinityGroupName(affinityGroup))
        {
            // Assigned only after the base constructor has already read the group's name.
            AffinityGroup = affinityGroup;
        }

        /// <summary>
        /// Gets the affinity group
        /// </summary>
        public AffinityGroup AffinityGroup { get; private set; }

        /// <summary>
        /// Runs inside the base constructor call, so the null check fires before the base node is
        /// built with a name.
        /// </summary>
        private static string GetAffinityGroupName(AffinityGroup affinityGroup)
        {
            if (affinityGroup == null)
            {
                throw new ArgumentNullException("affinityGroup");
            }

            // A label that is null or empty falls back to the name, so the node never shows a
            // blank label when a name exists.
            if (!string.IsNullOrEmpty(affinityGroup.Label))
            {
                return affinityGroup.Label;
            }

            return affinityGroup.Name;
        }
    }
}
