/*
 * Creates and lists affinity groups for one subscription. Each method gets a request, and for
 * Create a body stream, from ManagementRequest. It passes them to RequestHelper.SendRequest with a
 * callback that checks the status code. The callback either fills a captured local or throws
 * through ExceptionHelper. If the callback never runs, the method returns null.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;

    using TalraRo.AzureXplorer.Common;

    public class AffinityGroupService
    {
        private ISubscriptionProperties Subscription { get; set; }

        /// <summary>
        /// A null subscription is rejected here, so the later calls can use Subscription without
        /// checking it.
        /// </summary>
        public AffinityGroupService(ISubscriptionProperties subscription)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            this.Subscription = subscription;
        }

        public AffinityGroup Create(string groupName, string groupLabel, string groupDescription, string groupLocation)
        {
            AffinityGroup result = null;

            Stream options;
            // The out stream holds the request body, and it is sent together with the request.
            var request = ManagementRequest.CreateAffinityGroup(this.Subscription, groupName, groupLabel, groupDescription, groupLocation, out options);

            RequestHelper.SendRequest(request, options, response => 
                {
                    // Both 200 and 201 count as success. The returned group is built from the
                    // caller's arguments, not read back from the response.
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Created)
                    {
                        result = new AffinityGroup(this.Subscription, groupName)
                            {
                                Label = groupLabel,
                                Description = groupDescription,
                                Location = groupLocation
                            };
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });

            return result;
        }

        public IEnumerable<AffinityGroup> List()
        {
            IEnumerable<AffinityGroup> result = null;
            
            var request = ManagementRequest.ListAffinityGroups(this.Subscription);
            RequestHelper.SendRequest(request, response => 
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Turning the response into groups is left to AffinityGroupResponse, which
                        // receives the subscription so that each group is tied to it.
                        result = AffinityGroupResponse.List(this.Subscription, response);
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });

            return result;
        }
    }
}
