namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using TalraRo.AzureXplorer.Common;

    /// <summary>
    /// Represents a service for managing storage accounts under a subscription.
    /// </summary>
    public class SubscriptionStorageAccountService
    {
        private ISubscriptionProperties Subscription { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionStorageAccountService"/> class.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        public SubscriptionStorageAccountService(ISubscriptionProperties subscription)
        {
            // Every request built by this service needs the subscription, so null is rejected at
            // construction.
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            this.Subscription = subscription;
        }

        /// <summary>
        /// Creates the specified account name.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="accountDescription">The account description.</param>
        /// <param name="accountLabel">The account label.</param>
        /// <param name="accountLocation">The account location.</param>
        /// <param name="accountAffinityGroup">The affinity group.</param>
        /// <returns>The storage account.</returns>
        public SubscriptionStorageAccount Create(string accountName, string accountDescription, string accountLabel, string accountLocation, string accountAffinityGroup)
        {
            SubscriptionStorageAccount account = null;
            Stream outStream;
            var request = ManagementRequest.CreateStorageAccount(this.Subscription, accountName, accountDescription, accountLabel, accountLocation, accountAffinityGroup, out outStream);
            RequestHelper.SendRequest(request, outStream, response =>
            {
                // 202 counts as success too, so the returned account object may be built before
                // the service has finished creating it.
                if (response.StatusCode == HttpStatusCode.OK ||
                    response.StatusCode == HttpStatusCode.Accepted ||
                    response.StatusCode == HttpStatusCode.Created)
                {
                    // The account is built from the requested name alone; nothing from the
                    // response body is used.
                    account = new SubscriptionStorageAccount(Subscription, accountName);
                }
                else
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            return account;
        }

        /// <summary>
        /// Lists this instance.
        /// </summary>
        /// <returns>A <see cref="IEnumerable{SubscriptionStorageAccount}"/> with storage accounts.</returns>
        public IEnumerable<SubscriptionStorageAccount> List()
        {
            IEnumerable<SubscriptionStorageAccount> storageAccountsResponse = null;
            var request = ManagementRequest.ListStorageAccounts(Subscription);
            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // Stays null unless the callback runs; a non-200 status throws instead.
                    storageAccountsResponse = SubscriptionStorageAccountResponse.List(Subscription, response);
                }
                else
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            return storageAccountsResponse;
        }
    }
}
