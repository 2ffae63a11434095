/*
 * Models a named traffic profile within a subscription and sends its management calls. Each
 * operation builds a request through ManagementRequest from the stored Subscription and Name and
 * passes it to RequestHelper.SendRequest. The status is checked inside the callback, and any
 * unexpected code becomes an exception through ExceptionHelper.ProcessUnexpectedStatusCode.
 * DomainName and Enabled are plain settable values that these methods neither read nor send.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using TalraRo.AzureXplorer.Common;

    /// <summary>
    /// Represents an Azure traffic profile.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "It's a big class.")]
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class TrafficProfile
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TrafficProfile"/> class.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="name">The name.</param>
        public TrafficProfile(ISubscriptionProperties subscription, string name)
        {
            // Every request method depends on Subscription and Name, and neither can be changed
            // from outside the class after construction.
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            // An empty name is rejected as well as a null one, and both throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            Name = name;
            Subscription = subscription;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the subscription.
        /// </summary>
        private ISubscriptionProperties Subscription
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the domain name.
        /// </summary>
        public string DomainName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets whether this instance is enabled or not.
        /// </summary>
        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            var request = ManagementRequest.DeleteTrafficProfile(Subscription, Name);
            RequestHelper.SendRequest(request, response => 
                {
                    // Only 200 OK counts as success; any other status, such as 202 or 204, is
                    // turned into an exception.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
        }

        /// <summary>
        /// Gets the definitions.
        /// </summary>
        /// <returns>An instance of <see cref="List{TrafficDefinition}"/> with all definitions.</returns>
        public List<TrafficDefinition> GetDefinitions()
        {
            List<TrafficDefinition> result = new List<TrafficDefinition>();
            var request = ManagementRequest.ListTrafficProfileDefinitions(Subscription, Name);
            RequestHelper.SendRequest(request, response =>
                {
                    // The status is checked before parsing, so a failed call throws before
                    // anything is added to result.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }

                    // Parsed definitions are appended to the list declared outside the callback,
                    // which is how they reach the return statement.
                    result.AddRange(TrafficProfileResponse.ListDefinitions(Subscription, this, response));
                });

            return result;
        }

        /// <summary>
        /// Creates the definition.
        /// </summary>
        /// <param name="definition">The definition.</param>
        public void CreateDefinition(TrafficDefinition definition)
        {
            if (definition == null)
            {
                // The definition is checked before the request is built because it is passed to
                // ManagementRequest and written to in the callback.
                throw new ArgumentNullException("definition");
            }

            Stream outStream;
            // The stream produced here must be handed to SendRequest together with the request.
            var request = ManagementRequest.CreateTrafficProfileDefinition(Subscription, Name, definition, out outStream);
            RequestHelper.SendRequest(request, outStream, response =>
                {
                    if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }

                    // Writes the version parsed from the response back into the caller's
                    // definition, so the argument is changed in place on success.
                    definition.Version = TrafficProfileResponse.CreateDefinition(response);
                });
        }
    }
}
