using System;
using System.Collections.Generic;
using System.Net;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Sends hosted-service management requests for one subscription.
    /// </summary>
    public class HostedServiceService
    {
        private ISubscriptionProperties Subscription { get; set; }

        public HostedServiceService(ISubscriptionProperties subscription)
        {
            // Rejecting null here lets every request method use Subscription without checking it.
            if (subscription == null)
                throw new ArgumentNullException("subscription");

            Subscription = subscription;
        }

        /// <summary>
        /// Creates a hosted service.
        /// </summary>
        /// <param name="serviceName">Name for the cloud service. Must be unique in the Windows Azure system, can only contain letters, numbers and hyphens, and must start with a letter, but not end in a hyphen. Can have between 3 and 24 characters.</param>
        /// <param name="serviceLabel">Specifies the service label. Can have maximum 100 characters. This is a base-64 encoded string (all HTTP addresses must be character escaped).</param>
        /// <param name="serviceUrl">URL that identifies the hosted service. Must be unique within Windows Azure system and must not already exist.</param>
        /// <param name="serviceDescription">Description of the hosted service. Can have maximum 1024 characters.</param>
        /// <param name="serviceLocation">Specifies the geo-location for the hosted service by way of geographic region. The region is optional if affinity group is specified.</param>
        /// <param name="serviceAffinityGroup">Specifies an affinity group to which to associate the cloud service. Cannot be specified if geo-location is specified.</param>
        /// <returns>The created <see cref="HostedService"/> object.</returns>
        public HostedService Create(string serviceName, string serviceLabel, string serviceUrl, string serviceDescription, string serviceLocation, string serviceAffinityGroup)
        {
            HostedService service = null;

            System.IO.Stream bodyStream;
            HttpWebRequest request = ManagementRequest.CreateHostedService(Subscription, serviceName, serviceLabel, serviceUrl, serviceDescription, serviceLocation, serviceAffinityGroup, out bodyStream);

            // 200, 201 and 202 all count as success. Any other status is thrown as an Azure
            // exception.
            RequestHelper.SendRequest(request, bodyStream, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted && response.StatusCode != HttpStatusCode.Created)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                // The result is built from the arguments, not from the response body, so only the
                // name and URL are set.
                service = new HostedService(Subscription, serviceName)
                {
                    Url = serviceUrl,
                };
            });

            return service;
        }

        public IEnumerable<HostedService> List()
        {
            IEnumerable<HostedService> hostedServices = null;

            var request = ManagementRequest.ListHostedServices(Subscription);
            RequestHelper.SendRequest(request, response =>
            {
                // Only 200 OK is accepted. hostedServices is assigned only inside this callback.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    hostedServices = HostedServiceResponse.List(Subscription, response);
                }
                else
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            return hostedServices;
        }
    }


}
