using System;

namespace TalraRo.AzureXplorer.Common
{
    /// <summary>
    /// A management subscription: its identifier, display name and the client certificate that
    /// authenticates management requests.
    /// </summary>
    public interface ISubscriptionProperties : ICloneable
    {
        string SubscriptionId { get; }

        string DisplayName { get; }

        SubscriptionCertificate Certificate { get; }
    }
}
