/*
 * Represents one storage account under a management subscription and runs account operations
 * against it: delete, read keys, read properties and regenerate a key. Each operation builds a
 * request from the subscription and account name and sends it through RequestHelper. It throws on
 * an unexpected status and copies the parsed result out of the response callback.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using TalraRo.AzureXplorer.Common;

    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class SubscriptionStorageAccount
    {
        /// <summary>
        /// Kept private and set only by the constructor; every request is built from it and Name.
        /// </summary>
        private ISubscriptionProperties Subscription { get; set; }

        /// <summary>
        /// Both arguments are required: a null subscription, or a null or empty name, throws
        /// ArgumentNullException.
        /// </summary>
        public SubscriptionStorageAccount(
            ISubscriptionProperties subscription,
            string name)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.Subscription = subscription;
        }

        #region Public Properties

        public string Name { get; private set; }
        /// <summary>
        /// Not set by the constructor and not read by any method here, so it stays null until
        /// assigned.
        /// </summary>
        public string Url { get; set; }

        #endregion

        #region Public Methods

        public void Delete()
        {
            HttpWebRequest request = ManagementRequest.DeleteStorageAccount(this.Subscription, this.Name);

            RequestHelper.SendRequest(request, response =>
            {
                // Deletion accepts 200 OK or 202 Accepted; any other status throws.
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        public KeyValuePair<string, string> GetKeys()
        {
            // Returned as a default pair, with a null key and value, if the callback never assigns
            // it.
            var keys = new KeyValuePair<string, string>();

            HttpWebRequest request = ManagementRequest.GetStorageAccountKeys(this.Subscription, this.Name);

            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                keys = SubscriptionStorageAccountResponse.GetKeys(response);
            });

            return keys;
        }

        public SubscriptionStorageAccountProperties GetProperties()
        {
            // Only a 200 OK response fills this in; other statuses throw before parsing.
            SubscriptionStorageAccountProperties props = null;

            HttpWebRequest request = ManagementRequest.GetStorageAccountProperties(this.Subscription, this.Name);

            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                props = SubscriptionStorageAccountResponse.GetProperties(response);
            });

            return props;
        }

        /// <summary>
        /// The flag chooses which key to regenerate. The request body comes back through the out
        /// stream and is sent with the request, and the new keys are parsed just as GetKeys parses
        /// them.
        /// </summary>
        public KeyValuePair<string, string> RegenerateKey(bool primary)
        {
            var keys = new KeyValuePair<string, string>();

            Stream stream;
            HttpWebRequest request = ManagementRequest.RegenerateStorageAccountKey(
                this.Subscription,
                this.Name,
                primary,
                out stream);

            RequestHelper.SendRequest(request, stream, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                keys = SubscriptionStorageAccountResponse.GetKeys(response);
            });

            return keys;
        }

        #endregion
    }
}
