/*
 * Implements table management for Amazon SimpleDB, where domains take the place of tables.
 * GetClient builds a client for an account and logs each request; DeleteTable and EnumerateTables
 * call the service through that client. CreateTable, ShowProperties and GetUI open forms built
 * from the account and work through them instead. Signature support is reported as false for any
 * account, and the Signatures method does nothing.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.UI;
using Amazon.SimpleDB;
using Amazon.SimpleDB.Model;

namespace TalraRo.TableXplorer.SimpleDB
{
    public class StorageTableManager : IStorageTableManager, IStorageAccountContext
    {
        public StorageAccountType Type
        {
            get { return StorageAccountType.AmazonSimpleDB; }
        }
        
        internal static AmazonSimpleDBClient GetClient(IStorageAccount acc)
        {
            if (acc == null)
            {
                throw new ArgumentNullException("acc");
            }

            // The region is parsed from the account's AdditionalInfo and supplies the default
            // host.
            SimpleDBRegion region = SimpleDBRegion.Parse(acc.AccountInfo.AdditionalInfo);

            // The scheme follows the account's HTTPS flag, and UseHttp below is kept in step with
            // it.
            // The SimpleDBEndpoint setting (host[:port]) replaces the region's host, e.g. to reach a local service.
            string endpoint = (acc.AccountInfo.UseHttps ? "https://" : "http://") + (System.Configuration.ConfigurationManager.AppSettings["SimpleDBEndpoint"] ?? region.Endpoint);

            // The account name and key are passed as the access key ID and secret key.
            var client = new AmazonSimpleDBClient(acc.AccountInfo.AccountName, acc.AccountInfo.AccountKey,
                new AmazonSimpleDBConfig()
                {
                    UseHttp = !acc.AccountInfo.UseHttps,
                    ServiceURL = endpoint
                });
            // Every request goes to the request log, as the Azure tables provider's operation context hands on the Azure ones.
            client.BeforeRequestEvent += (sender, e) =>
            {
                var args = (Amazon.Runtime.WebServiceRequestEventArgs)e;
                // The logged URI holds only the endpoint and the Action parameter, and the method
                // is always logged as POST.
                Log.LogRequest("POST", new Uri(args.Endpoint, "?Action=" + args.Parameters["Action"]), args.Headers);
            };
            return client;
        }

        public string CreateTable(IWin32Window owner, IStorageAccount account)
        {
            // The wait cursor covers the form's construction and is cleared in finally even if the
            // dialog throws.
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                using (CreateDomainForm form = new CreateDomainForm(account))
                {
                    if (form.ShowDialog(owner) == DialogResult.OK)
                    {
                        return form.Controller.Model.TableName;
                    }
                    // Null tells the caller the dialog was cancelled and no domain name is
                    // available.
                    return null;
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
                // there is no UI here
                var client = GetClient(account);
                client.DeleteDomain(new DeleteDomainRequest()
                {
                    DomainName = tableName
                });
            }
            catch (AmazonSimpleDBException ex)
            {
                // Only SimpleDB service errors are rewrapped, with the message built by
                // ExceptionHelper and no inner exception; other exceptions pass through unchanged.
                throw new ApplicationException(ExceptionHelper.GetExceptionMessage(ex));
            }
        }

        public System.Collections.Generic.IEnumerable<string> EnumerateTables(IStorageAccount account)
        {
            var listDomains = new System.Collections.Generic.List<string>();

            var client = GetClient(account);
            string nextToken = null;

            // Each ListDomains response may carry a NextToken, and the loop keeps requesting pages
            // until it is null, so two pages mean two calls.
            do
            {
                var request = client.ListDomains(new ListDomainsRequest()
                {
                    NextToken = nextToken
                });

                if (request.DomainNames != null)
                {
                    listDomains.AddRange(request.DomainNames);
                }

                nextToken = request.NextToken;

            } while (nextToken != null);

            // Sorting is deferred, so it runs over the filled list when the caller enumerates the
            // result, ignoring case under the current culture.
            return listDomains.OrderBy(x => x, StringComparer.CurrentCultureIgnoreCase);
        }

        public bool CanShowProperties(IStorageAccount account, string tableName)
        {
            // Only the name is checked; the account is not consulted.
            return !string.IsNullOrEmpty(tableName);
        }

        public void ShowProperties(IWin32Window owner, IStorageAccount account, string tableName)
        {
            if (!string.IsNullOrEmpty(tableName))
            {
                DomainPropertiesForm form = new DomainPropertiesForm(account, tableName);
                // owner.Handle is read directly, so owner must not be null.
                FormHelper.ShowForm(new System.Runtime.InteropServices.HandleRef(owner, owner.Handle), form);
            }
        }

        public ITableForm GetUI(IStorageAccount account, string tableName, int? topRows)
        {
            var widget = new DomainUIForm(account, tableName);
            // Rows are loaded before the form is returned, with topRows passed through unchanged.
            widget.LoadData(topRows);
            return widget;
        }

        public bool SupportsSignatures(IStorageAccount account)
        {
            return false;
        }

        public void Signatures(IWin32Window owner, IStorageAccount account, string tableName)
        {
            // not supported
        }
    }
}
