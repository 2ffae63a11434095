/*
 * Lists the locations available to a subscription by sending one management request and turning an
 * OK response into Location objects. Any other status becomes an exception thrown from inside the
 * response callback.
 */
using System.Collections.Generic;
using System.Net;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService {
    /// <summary>
    /// Service for querying and managing locations.
    /// </summary>
    public class LocationService {
        private ISubscriptionProperties Subscription { get; set; }

        public LocationService(ISubscriptionProperties subscription) {
            if (subscription == null) {
                throw new System.ArgumentNullException("subscription");
            }

            Subscription = subscription;
        }

        /// <summary>
        /// Lists locations.
        /// </summary>
        public IEnumerable<Location> List() {
            // Assigned only by the response callback; a non-OK status throws instead, so any
            // returned value comes from an OK response.
            IEnumerable<Location> locations = null;

            var request = ManagementRequest.ListLocations(Subscription);
            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode == HttpStatusCode.OK) {
                    locations = LocationResponse.List(Subscription, response);
                } else {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            return locations;
        }
    }
}
