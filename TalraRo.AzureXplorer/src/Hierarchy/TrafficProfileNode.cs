/*
 * Tree node for one traffic profile, captioned with the profile's name and keeping the profile
 * object for later use.
 */
using System;
using VSXtra.Hierarchy;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("TrafficProfile")]
    public sealed class TrafficProfileNode : AzureHierarchyNode
    {
        public TrafficProfile TrafficProfile { get; private set; }

        public TrafficProfileNode(IHierarchyManager manager, TrafficProfile profile)
            : base(manager, GetProfileName(profile))
        {
            TrafficProfile = profile;
        }

        /// <summary>
        /// Static so it can run inside the base(...) call, rejecting a null profile before the base
        /// constructor is reached.
        /// </summary>
        private static string GetProfileName(TrafficProfile profile)
        {
            if(profile == null)
                throw new ArgumentNullException("profile");
            
            return profile.Name;
        }
    }
}
