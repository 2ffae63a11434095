/*
 * Holds the settings of one traffic-routing definition, together with the subscription and profile
 * it belongs to, which it keeps privately. It has no behavior of its own beyond requiring both
 * owners.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using TalraRo.AzureXplorer.Common;

    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class TrafficDefinition
    {
        /// <summary>
        /// Both arguments are required. The monitor and endpoint lists start empty and have private
        /// setters, so they are filled in place rather than replaced.
        /// </summary>
        public TrafficDefinition(ISubscriptionProperties subscription, TrafficProfile profile)
        {
            if (subscription == null) throw new ArgumentNullException("subscription");
            if (profile == null) throw new ArgumentNullException("profile");

            this.Subscription = subscription;
            this.Profile = profile;
            this.Monitors = new List<TrafficMonitor>();
            this.Endpoints = new List<TrafficEndpoint>();
        }

        public int DnsTimeToLiveInSeconds { get; set; }

        public bool IsEnabled { get; set; }

        private ISubscriptionProperties Subscription { get; set; }

        private TrafficProfile Profile { get; set; }

        public string Version { get; set; }

        public TrafficPolicy Policy { get; set; }

        /// <summary>
        /// Status can only be set within this assembly.
        /// </summary>
        public TrafficMonitorStatus Status { get; internal set; }

        public List<TrafficMonitor> Monitors { get; private set; }

        public List<TrafficEndpoint> Endpoints { get; private set; }
    }
}
