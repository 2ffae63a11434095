using System;
using System.Net;
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services.ManagementService {
    /// <summary>
    /// Represents an affinity group.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class AffinityGroup {

        #region Properties (5) 

        ISubscriptionProperties Subscription { get; set; }

        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the label for the affinity group.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the description for the affinity group.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the location for the affinity group.
        /// </summary>
        public string Location { get; set; }

        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Initializes an instance of <see cref="AffinityGroup" /> class.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="name">The name for the new affinity group.</param>
        public AffinityGroup(ISubscriptionProperties subscription, string name) {
            if (subscription == null) {
                throw new ArgumentNullException("subscription");
            }
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Subscription = subscription;
        }

        #endregion Constructors 

        #region Methods (2) 

        /// <summary>
        /// Deletes the affinity group.
        /// </summary>
        public void Delete() {
            var request = ManagementRequest.DeleteAffinityGroup(Subscription, Name);
            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Gets the properties of the affinity group.
        /// </summary>
        public AffinityGroupProperties GetProperties() {
            AffinityGroupProperties props = null;
            var request = ManagementRequest.GetAffinityGroupProperties(Subscription, Name);

            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                props = AffinityGroupResponse.GetProperties(Subscription, response);
            });

            return props;
        }

        #endregion Methods 
    }
}
