using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService {
    /// <summary>
    /// Represents Traffic Profile service management.
    /// </summary>
    public class TrafficProfileService {
        #region Properties (1) 

        /// <summary>
        /// Credentials and endpoint used to sign every request this service sends.
        /// </summary>
        ISubscriptionProperties Subscription { get; set; }

        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Creates an instance of <see cref="TrafficProfileService" /> instance.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        public TrafficProfileService(ISubscriptionProperties subscription) {
            if (subscription == null) {
                throw new ArgumentNullException("subscription");
            }

            Subscription = subscription;
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (2) 

        /// <summary>
        /// Creates a new Traffic Profile.
        /// </summary>
        /// <param name="name">A string that contains the name of your Traffic Profile.</param>
        /// <param name="domainName">Your domain name.</param>
        public TrafficProfile Create(string name,
            string domainName) {

            TrafficProfile profile = null;
            Stream stream;
            var request = ManagementRequest.CreateTrafficProfile(Subscription,
                name, domainName, out stream);

            RequestHelper.SendRequest(request, stream, response => {
                if (response.StatusCode != HttpStatusCode.OK &&
                    response.StatusCode != HttpStatusCode.Created) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                profile = new TrafficProfile(Subscription, name) {
                    DomainName = domainName
                };
            });

            return profile;
        }

        /// <summary>
        /// Lists available Traffic Profiles.
        /// </summary>
        public IEnumerable<TrafficProfile> List() {
            IEnumerable<TrafficProfile> profiles = null;

            var request = ManagementRequest.ListTrafficProfiles(Subscription);
            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                profiles = TrafficProfileResponse.List(Subscription, response);
            });

            return profiles;
        }

        #endregion Methods 
    }
}
