/*
 * Azure table storage side of the table-manager and account-context contracts. GetClient builds a
 * CloudTableClient for emulator, shared-access or key accounts and is also used by the metrics and
 * policy controllers. Deleting and listing tables go through that client. Creating tables,
 * properties, data views and signatures are handed to forms. Listing merges paged results with the
 * analytics tables that exist and sorts the names case-insensitively.
 */
namespace TalraRo.TableXplorer.Azure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.TableXplorer.Azure.Helpers;
    using TalraRo.TableXplorer.Azure.Infrastructure;
    using TalraRo.TableXplorer.Azure.UI;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.Common.UI;
    using Microsoft.WindowsAzure.Storage;
    using Microsoft.WindowsAzure.Storage.Auth;
    using Microsoft.WindowsAzure.Storage.RetryPolicies;
    using Microsoft.WindowsAzure.Storage.Table;

    public class StorageTableManager : IStorageTableManager, IStorageAccountContext
    {
        /// <summary>
        /// Throws for a null account. Account info that is neither DevStorageAccountInfo nor
        /// StorageAccountInfo fails at the cast in the else branch.
        /// </summary>
        internal static CloudTableClient GetClient(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            CloudTableClient client;
            if (account.AccountInfo is DevStorageAccountInfo)
            {
                // NOTE: This will only work if the Storage emulator is running on the same machine.
                var info = (DevStorageAccountInfo)account.AccountInfo;

                client = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient();
                // SecondaryOnly when the secondary endpoint is chosen. Otherwise requests go to
                // the primary and may fall back to the secondary.
                client.DefaultRequestOptions.LocationMode = info.UseSecondaryEndpoint ? LocationMode.SecondaryOnly : LocationMode.PrimaryThenSecondary;
            }
            else
            {
                var info = (StorageAccountInfo)account.AccountInfo;
               
                if (info.IsSharedAccess)
                {
                    var uri = new Uri(info.SharedAccessUri);
                    // The scheme, host and port of the shared access URI become the base address,
                    // and its query string becomes the SAS credentials. This branch leaves the
                    // location mode at its default.
                    client = new CloudTableClient(new Uri(uri.GetLeftPart(UriPartial.Authority)), new StorageCredentials(uri.Query));
                }
                else
                {
                    client = CreateKeyClient(info);
                    client.DefaultRequestOptions.LocationMode = info.UseSecondaryEndpoint ? LocationMode.SecondaryOnly : LocationMode.PrimaryThenSecondary;
                }
            }

            // The five-minute server timeout applies to every kind of client built above.
            client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromMinutes(5);
            return client;
        }

        /// <summary>
        /// App setting that points key accounts at another table endpoint; unset, the service's
        /// address is used.
        /// </summary>
        public const string TableEndpointSetting = "AzureTableEndpoint";

        /// <summary>The table client of a key account (name and key).</summary>
        internal static CloudTableClient CreateKeyClient(IStorageAccountInfo info)
        {
            // The account name and key become shared-key credentials for either construction
            // below.
            var credentials = new StorageCredentials(info.AccountName, info.AccountKey);
            var endpoint = System.Configuration.ConfigurationManager.AppSettings[TableEndpointSetting];
            // The setting (e.g. "http://127.0.0.1:10002/{0}", {0} the account name, "<name>-secondary"
            // for the secondary) replaces the service's host-style addresses; without it AdditionalInfo
            // is passed as the endpoint suffix, so non-default clouds are reached through the same path.
            return string.IsNullOrEmpty(endpoint)
                ? new CloudStorageAccount(credentials, info.AdditionalInfo, info.UseHttps).CreateCloudTableClient()
                : new CloudTableClient(new StorageUri(new Uri(string.Format(endpoint, info.AccountName)),
                    new Uri(string.Format(endpoint, info.AccountName + "-secondary"))), credentials);
        }

        public StorageAccountType Type
        {
            get { return StorageAccountType.WindowsAzure; }
        }

        /// <summary>
        /// Returns the new table's name when the dialog ends with OK, otherwise null. The finally
        /// resets the wait cursor even if the form throws.
        /// </summary>
        public string CreateTable(IWin32Window owner, IStorageAccount account)
        {
            ApplicationHelper.SetWaitCursor(true);

            try
            {
                using (var form = new CreateTableForm(account))
                {
                    return form.ShowDialog(owner) == DialogResult.OK
                        ? form.Controller.Model.TableName
                        : null;
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        public void DeleteTable(IWin32Window owner, IStorageAccount account, string tableName)
        {
            try
            {
                var client = GetClient(account);
                var table = client.GetTableReference(tableName);

                // The operation context comes from TableContext, as in every other storage call
                // here.
                table.Delete(operationContext: TableContext.GetOperationContext());
            }
            catch (StorageException e)
            {
                // Only StorageException is rewrapped, with ExceptionHelper's text as the message.
                // Other exceptions propagate unchanged.
                throw new ApplicationException(ExceptionHelper.GetExceptionMessage(e));
            }
        }

        public IEnumerable<string> EnumerateTables(IStorageAccount account)
        {
            // NOTE: A shared access token for a table allows calling ListTables, but because the destination 
            // endpoint is the table, the request will fail. So need to handle it separately.
            if (AccountHelper.IsSharedAccess(account))
            {
                // If the token names a table, that single name is the whole listing. Otherwise the
                // code falls through to normal paging.
                var token = new SasToken(((StorageAccountInfo)account.AccountInfo).SharedAccessUri);
                if (token.Object != null)
                {
                    return new[] { token.Object };
                }
            }

            var tables = new List<string>();

            var client = GetClient(account);

            string nextTable = null;
            TableResultSegment segment;

            // NOTE: Use paging to get all the results.
            do
            {
                // The first pass has a null NextTableName and starts at the beginning. Later
                // passes resume from the name the service returned.
                var continuationToken = new TableContinuationToken { NextTableName = nextTable };
                segment = client.ListTablesSegmented(null, null, continuationToken, null, TableContext.GetOperationContext());
                // The loop stops once a segment comes back without a continuation token.
                nextTable = segment.ContinuationToken != null
                    ? segment.ContinuationToken.NextTableName
                    : null;

                tables.AddRange(segment.Results.Select(x => x.Name));
            }
            while (nextTable != null);

            // Existence checks run concurrently, at most one per processor.
            var options = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };
            Parallel.ForEach(AccountHelper.AnalyticsTables, options, table =>
            {
                try
                {
                    // Each analytics table is added only if Exists reports it. Any error in a
                    // check is ignored, so that table is left out.
                    if (client.GetTableReference(table).Exists())
                    {
                        // The lock is needed because List<T> is not safe for concurrent Add calls.
                        lock (tables)
                        {
                            tables.Add(table);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });

            // The result is a deferred ordering over the collected list, ignoring case under the
            // current culture.
            return tables.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase);
        }

        public bool CanShowProperties(IStorageAccount account, string tableName)
        {
            // NOTE: We can always see the storage properties
            return true;
        }

        public void ShowProperties(IWin32Window owner, IStorageAccount account, string tableName)
        {
            // An empty table name opens the account-level metrics form, otherwise the table's
            // properties form. The cast gives both branches the common Form type.
            var form = !string.IsNullOrEmpty(tableName)
                ? new TablePropertiesForm(account, tableName)
                : (Form)new MetricsForm(account);

            // owner must not be null, because its Handle is read here.
            FormHelper.ShowForm(new System.Runtime.InteropServices.HandleRef(owner, owner.Handle), form);
        }

        public ITableForm GetUI(IStorageAccount account, string tableName, int? topRows)
        {
            var form = new TableUIForm(account, tableName);
            // Data is loaded before the form is returned, limited by topRows.
            form.LoadData(topRows);
            return form;
        }

        public bool SupportsSignatures(IStorageAccount account)
        {
            // False for a null account and for shared-access accounts, true for any other account.
            if (account != null)
            {
                // Can't make new SAS tokens using an existing SAS
                if (AccountHelper.IsSharedAccess(account))
                {
                    return false;
                }

                return true;
            }
            
            return false;
        }

        public void Signatures(IWin32Window owner, IStorageAccount account, string tableName)
        {
            // A named table opens the table-level signature form with its remaining arguments
            // null. Otherwise the account-level form opens.
            var form = !string.IsNullOrEmpty(tableName)
                ? new TableSharedAccessSignatureForm(account, tableName, null, null, null, null)
                : (Form)new AccountSharedAccessSignatureForm(account);

            FormHelper.ShowForm(new System.Runtime.InteropServices.HandleRef(owner, owner.Handle), form);
        }
    }
}
