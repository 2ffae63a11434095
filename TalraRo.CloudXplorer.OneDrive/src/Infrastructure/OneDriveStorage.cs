using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Helpers;
using TalraRo.CloudXplorer.OneDrive.Infrastructure.Json;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// Entry point to a OneDrive account: endpoints, request signing, references and listing.
    /// </summary>
    internal class OneDriveStorage
    {
        /// <summary>
        /// Service address of personal accounts.
        /// </summary>
        public const string ConsumerEndpoint = "https://api.onedrive.com/v1.0";

        /// <summary>
        /// Service address of business accounts; {0} is the tenant.
        /// </summary>
        public const string BusinessEndpoint = "https://{0}-my.sharepoint.com/_api/v2.0";

        /// <summary>
        /// The appSettings key that replaces the service address (it may hold {0} for the tenant).
        /// </summary>
        public const string EndpointSettingName = "OneDriveEndpoint";

        public static Authentication Auth { get; private set; }

        static OneDriveStorage()
        {
            Auth = new Authentication();
        }

        public IStorageAccount Account { get; private set; }

        public OneDriveStorage(IStorageAccount account)
        {
            if (account == null) throw new ArgumentNullException("account");

            Account = account;
        }

        /// <summary>
        /// Gets the base address of the account's drive API, without a trailing slash.
        /// </summary>
        public static string GetEndpoint(IStorageAccount account)
        {
            if (account == null) throw new ArgumentNullException("account");

            var tenant = account.AccountInfo.AdditionalInfo;
            var configured = ConfigurationManager.AppSettings[EndpointSettingName];
            var endpoint = !string.IsNullOrEmpty(configured) ? configured : (string.IsNullOrEmpty(tenant) ? ConsumerEndpoint : BusinessEndpoint);

            return string.Format(endpoint, tenant).TrimEnd('/');
        }

        public static Task SignRequestAsync(IStorageAccount account, HttpWebRequest request)
        {
            return SignRequestAsync(ApplicationHelper.HandleRef, account, request);
        }

        public static async Task SignRequestAsync(HandleRef owner, IStorageAccount account, HttpWebRequest request)
        {
            if (account == null) throw new ArgumentNullException("account");
            if (request == null) throw new ArgumentNullException("request");

            var context = await Auth.GetContext(owner, account);

            if (context == null) throw new OperationCanceledException();

            // The auth file keeps no token type, so tokens read back from it are bearer tokens.
            request.Headers["Authorization"] = (string.IsNullOrEmpty(context.TokenType) ? "bearer" : context.TokenType) + " " + context.AccessToken;
        }

        public Folder GetFolderReference(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            return new Folder(Account, new FolderProperties(string.Empty, name.TrimEnd('/') + "/"));
        }

        public File GetFileReference(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            return new File(Account, null, new FileProperties(string.Empty, name));
        }

        public Task SignOut()
        {
            return Auth.SignOut(Account);
        }

        /// <summary>
        /// Reads the state of a server operation from its monitor address. The monitor needs no
        /// signature. A completed operation gives the address of the resulting item as Location.
        /// </summary>
        public async Task<AsyncOperation> GetOperationStatus(string monitorUri)
        {
            if (string.IsNullOrEmpty(monitorUri)) throw new ArgumentNullException("monitorUri");

            var request = Request.Get(new Uri(monitorUri));
            request.AllowAutoRedirect = false;
            var status = await request.GetResponseAsync<OperationStatus>(() => Task.FromResult(0));

            if (status == null) return null;

            var result = new AsyncOperation
            {
                Operation = status.Operation,
                Percentage = (int)status.PercentageComplete,
                ErrorMessage = status.StatusDescription
            };

            switch ((status.Status ?? string.Empty).ToLowerInvariant())
            {
                case "completed":
                    result.Status = AsyncOperationStatus.Completed;
                    result.ErrorMessage = null;
                    if (!string.IsNullOrEmpty(status.ResourceId))
                        result.Location = GetEndpoint(Account) + "/drive/items/" + status.ResourceId;
                    break;
                case "failed":
                    result.Status = AsyncOperationStatus.Failed;
                    break;
                case "notstarted":
                    result.Status = AsyncOperationStatus.NotStarted;
                    break;
                default:
                    result.Status = AsyncOperationStatus.InProgress;
                    break;
            }

            return result;
        }

        public Task<IEnumerable<IOneDriveItem>> ListFilesHierarchyAsync(HandleRef owner, CancellationToken token)
        {
            return ListFilesAsync(owner, null, true, token);
        }

        /// <summary>
        /// Lists the children of a folder (the drive root when parent is null), page by page, and
        /// with flattenHierarchy the whole subtree below it, depth first.
        /// </summary>
        public async Task<IEnumerable<IOneDriveItem>> ListFilesAsync(HandleRef owner, Folder parent, bool flattenHierarchy, CancellationToken token)
        {
            var children = new List<IOneDriveItem>();
            var endpoint = GetEndpoint(Account);
            string uri;

            if (parent == null)
            {
                uri = endpoint + "/drive/root/children";
            }
            else if (parent.Properties.IsRemote && !string.IsNullOrEmpty(parent.Properties.RemoteId))
            {
                uri = endpoint + string.Format("/drives/{0}/items/{1}/children", parent.Properties.RemoteDriveId, parent.Properties.RemoteId);
            }
            else if (!string.IsNullOrEmpty(parent.Id))
            {
                uri = endpoint + (string.IsNullOrEmpty(parent.Properties.RemoteDriveId)
                    ? string.Format("/drive/items/{0}/children", parent.Id)
                    : string.Format("/drives/{0}/items/{1}/children", parent.Properties.RemoteDriveId, parent.Id));
            }
            else
            {
                var remoteFolder = parent.GetRemoteParent();
                var relPath = remoteFolder == null ? null : new FolderItem(parent).GetRelativePath(new FolderItem(remoteFolder));

                uri = remoteFolder == null
                    ? endpoint + string.Format("/drive/root:/{0}:/children", parent.Properties.Name.TrimEnd('/'))
                    : endpoint + string.Format("/drives/{0}/items/{1}:/{2}:/children", remoteFolder.Properties.RemoteDriveId, remoteFolder.Properties.RemoteId, relPath);
            }

            while (!string.IsNullOrEmpty(uri))
            {
                token.ThrowIfCancellationRequested();

                var request = Request.Get(new Uri(uri));
                var page = await request.GetResponseAsync<ItemCollection>(async () => await SignRequestAsync(owner, Account, request));

                if (page == null) break;

                if (page.Value != null)
                {
                    foreach (var item in page.Value)
                    {
                        if (item.RemoteItem != null && item.RemoteItem.Folder != null)
                        {
                            children.Add(Folder.ParseRemote(Account, parent, item));
                        }
                        else if (item.Folder != null)
                        {
                            children.Add(Folder.Parse(Account, parent, item));
                        }
                        else
                        {
                            var file = File.Parse(Account, parent, item);
                            if (file != null) children.Add(file);
                        }
                    }
                }

                uri = page.NextLink;
            }

            if (flattenHierarchy)
            {
                foreach (var folder in new List<IOneDriveItem>(children).OfType<Folder>())
                {
                    children.AddRange(await ListFilesAsync(owner, folder, true, token));
                }
            }

            return children;
        }
    }
}
