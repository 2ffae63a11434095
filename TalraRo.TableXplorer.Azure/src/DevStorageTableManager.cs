/*
 * Implements table management for the local development storage account. GetClient builds a table
 * client from the development storage account, using the account's secondary-endpoint flag and a
 * five-minute server timeout, and the delete and listing operations go through it. Listing pages
 * through continuation tokens, then probes the well-known analytics tables in parallel and adds
 * those that exist, and returns the names sorted without regard to case. Creating tables, showing
 * properties and browsing data are done through forms, and shared-access signatures are not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using Microsoft.WindowsAzure.Storage.Table;

namespace TalraRo.TableXplorer.Azure
{
    public class DevStorageTableManager : IStorageTableManager, IStorageAccountContext
    {
        internal static CloudTableClient GetClient(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            // The cast throws InvalidCastException if the account carries any other kind of
            // account info.
            DevStorageAccountInfo devAccountInfo = (DevStorageAccountInfo)account.AccountInfo;
            CloudTableClient client = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient();
            // With the secondary flag set, requests go only to the secondary location; otherwise
            // they try the primary first and then the secondary.
            client.DefaultRequestOptions.LocationMode = devAccountInfo.UseSecondaryEndpoint ? LocationMode.SecondaryOnly : LocationMode.PrimaryThenSecondary;
            client.DefaultRequestOptions.ServerTimeout = TimeSpan.FromMinutes(5);
            return client;
        }

        public StorageAccountType Type
        {
            get
            {
                return StorageAccountType.WindowsAzureDevStorage;
            }
        }

        public string CreateTable(IWin32Window owner, IStorageAccount account)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                using (CreateTableForm form = new CreateTableForm(account))
                {
                    // Returns the name entered in the dialog on OK and null on cancel; the form is
                    // disposed either way.
                    return form.ShowDialog(owner) == DialogResult.OK ? form.Controller.Model.TableName : null;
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
                CloudTableClient client = GetClient(account);
                client.GetTableReference(tableName).Delete(null, TableContext.GetOperationContext());
            }
            catch (StorageException x)
            {
                // Storage failures are rethrown as ApplicationException with a readable message;
                // any other exception propagates unchanged.
                throw new ApplicationException(ExceptionHelper.GetExceptionMessage(x));
            }
        }

        public IEnumerable<string> EnumerateTables(IStorageAccount account)
        {
            List<string> tables = new List<string>();
            CloudTableClient client = GetClient(account);
            string nextTableName = null;
            do
            {
                // The first request sends a token with a null NextTableName, and each later
                // request carries only the NextTableName from the previous page.
                TableResultSegment segment = client.ListTablesSegmented(null, null, new TableContinuationToken {NextTableName = nextTableName}, null, TableContext.GetOperationContext());
                // The loop ends when the service returns no continuation token.
                nextTableName = segment.ContinuationToken != null ? segment.ContinuationToken.NextTableName : null;
                tables.AddRange(segment.Results.Select(x => x.Name));
            }
            while (nextTableName != null);

            // Add all well-known analytics tables.
            ParallelOptions options = new ParallelOptions {MaxDegreeOfParallelism = Environment.ProcessorCount};
            // Probes run concurrently, up to one per processor, so additions to the shared list
            // are locked; a failing Exists call is swallowed and only leaves that table out.
            Parallel.ForEach(AccountHelper.AnalyticsTables, options, delegate (string table)
            {
                try
                {
                    if (client.GetTableReference(table).Exists(null, null))
                    {
                        lock (tables)
                        {
                            tables.Add(table);
                        }
                    }
                }
                catch (Exception)
                {
                    // Ignore exceptions.
                }
            });
            // OrderBy is deferred, so sorting happens when the caller enumerates the result; for
            // example, "alpha" sorts before "Beta".
            return tables.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase);
        }

        public bool CanShowProperties(IStorageAccount account, string tableName)
        {
            // Depends only on a non-empty table name; the account is not used.
            return !String.IsNullOrEmpty(tableName);
        }

        public void ShowProperties(IWin32Window owner, IStorageAccount account, string tableName)
        {
            TablePropertiesForm form = new TablePropertiesForm(account, tableName);
            // owner must not be null, because its Handle is read to build the HandleRef.
            FormHelper.ShowForm(new HandleRef(owner, owner.Handle), form);
        }

        public ITableForm GetUI(IStorageAccount account, string tableName, int? topRows)
        {
            TableUIForm form = new TableUIForm(account, tableName);
            // Data is loaded before the form is returned, so the caller gets a form that is
            // already filled.
            form.LoadData(topRows);
            return form;
        }

        public bool SupportsSignatures(IStorageAccount account)
        {
            // Development storage offers no signatures, so Signatures is left as a no-op.
            return false;
        }

        public void Signatures(IWin32Window owner, IStorageAccount account, string tableName)
        {
        }
    }
}
