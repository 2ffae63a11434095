// The Cloud Drive client of one account: endpoints, request signing, references, listing and sign-out.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.CloudDrive.Helpers;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    internal class CloudDriveStorage
    {
        /// <summary>
        /// Endpoint discovery; the setting CloudDriveEndpointUrl points it at another server.
        /// </summary>
        public static readonly string EndpointUrl =
            ConfigurationManager.AppSettings["CloudDriveEndpointUrl"] ?? "https://drive.amazonaws.com/drive/v1/account/endpoint";

        public static readonly Authentication Auth = new Authentication();

        private static readonly ConcurrentDictionary<IStorageAccount, Endpoint> s_endpoints = new ConcurrentDictionary<IStorageAccount, Endpoint>();

        private readonly IStorageAccount m_account;

        public CloudDriveStorage(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            m_account = account;
        }

        /// <summary>
        /// The metadata base URL of the account, or with content the base URL for file bytes.
        /// </summary>
        public static async Task<string> GetEndpoint(IStorageAccount account, bool content = false)
        {
            Endpoint endpoint;
            if (!s_endpoints.TryGetValue(account, out endpoint))
            {
                var request = Request.Get(new Uri(EndpointUrl), null);
                endpoint = await RequestHelper.GetResponseAsync<Endpoint>(request, () => SignRequestAsync(account, request));
                s_endpoints[account] = endpoint;
            }

            return content ? endpoint.ContentUrl : endpoint.MetadataUrl;
        }

        public static async Task SignRequestAsync(IStorageAccount account, HttpWebRequest request)
        {
            var context = await Auth.GetContext(ApplicationHelper.HandleRef, account);
            if (context == null || string.IsNullOrEmpty(context.AccessToken))
            {
                throw new CloudDriveStorageException(Properties.Error.AuthenticationFailed) { HttpErrorCode = 401 };
            }

            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + context.AccessToken;
        }

        /// <summary>
        /// A folder reference by its path from the root ("a/b/" gives b with parent a).
        /// </summary>
        public Folder GetFolderReference(string path)
        {
            Folder folder = null;
            foreach (var part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                folder = folder == null
                    ? new Folder(m_account, null, new BaseProperties(part + "/"))
                    : folder.GetFolderReference(part);
            }

            return folder;
        }

        public File GetFileReference(string name)
        {
            return new File(m_account, new FileProperties(name));
        }

        public async Task<string> GetRootFolderIdAsync(string uri)
        {
            var request = Request.Get(new Uri(uri.TrimEnd('/') + "/nodes"), new UriQueryBuilder { { "filters", "isRoot:true" } });
            var list = await RequestHelper.GetResponseAsync<FileList>(request, () => SignRequestAsync(m_account, request));
            var root = list == null || list.Data == null ? null : list.Data.FirstOrDefault();
            if (root == null)
            {
                throw new CloudDriveStorageException("No root folder") { HttpErrorCode = 404 };
            }

            return root.Id;
        }

        /// <summary>
        /// The node id of a folder (the root for null); a reference made from a path gets its id
        /// looked up by name, parent by parent, and keeps it.
        /// </summary>
        internal async Task<string> GetIdAsync(string uri, Folder folder)
        {
            if (folder == null)
            {
                return await GetRootFolderIdAsync(uri);
            }

            if (string.IsNullOrEmpty(folder.Properties.Id))
            {
                var parentId = await GetIdAsync(uri, folder.Parent);
                var node = (await ListChildrenAsync(uri, parentId, folder.Name, CancellationToken.None))
                    .FirstOrDefault(x => x.Kind == "FOLDER");
                if (node == null)
                {
                    throw new CloudDriveStorageException(string.Format("{0} not found", folder.Properties.Name)) { HttpErrorCode = 404 };
                }

                folder.Properties.Id = node.Id;
            }

            return folder.Properties.Id;
        }

        private async Task<List<Json.File>> ListChildrenAsync(string uri, string parentId, string name, CancellationToken token)
        {
            var result = new List<Json.File>();
            string nextToken = null;
            do
            {
                token.ThrowIfCancellationRequested();
                var query = new UriQueryBuilder();
                if (name != null)
                {
                    query.Add("filters", "name:" + name);
                }
                if (nextToken != null)
                {
                    query.Add("startToken", nextToken);
                }

                var request = Request.Get(new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}/children", parentId)), query);
                var list = await RequestHelper.GetResponseAsync<FileList>(request, () => SignRequestAsync(m_account, request));
                if (list == null || list.Data == null)
                {
                    break;
                }

                result.AddRange(list.Data);
                nextToken = list.NextToken;
            }
            while (!string.IsNullOrEmpty(nextToken));

            return result;
        }

        /// <summary>
        /// The children of folder (the root for null); with flatten, all its descendants.
        /// </summary>
        public async Task<IEnumerable<ICloudDriveItem>> ListFilesAsync(HandleRef owner, Folder folder, bool flatten, CancellationToken token)
        {
            var uri = await GetEndpoint(m_account);
            var result = new List<ICloudDriveItem>();
            var id = await GetIdAsync(uri, folder);

            foreach (var node in await ListChildrenAsync(uri, id, null, token))
            {
                if (node.Kind == "FOLDER")
                {
                    var child = Folder.Parse(m_account, folder, node);
                    result.Add(child);
                    if (flatten)
                    {
                        result.AddRange(await ListFilesAsync(owner, child, true, token));
                    }
                }
                else
                {
                    var file = File.Parse(m_account, folder, node);
                    if (file != null)
                    {
                        result.Add(file);
                    }
                }
            }

            return result;
        }

        public Task<IEnumerable<ICloudDriveItem>> ListFilesHierarchyAsync(HandleRef owner, CancellationToken token)
        {
            return ListFilesAsync(owner, null, true, token);
        }

        /// <summary>
        /// The file called name in parent (the root for null), or null.
        /// </summary>
        public async Task<File> FindFile(string uri, Folder parent, string name)
        {
            var parentId = await GetIdAsync(uri, parent);
            var node = (await ListChildrenAsync(uri, parentId, name, CancellationToken.None))
                .FirstOrDefault(x => x.Kind != "FOLDER" && x.Name == name);
            return node == null ? null : File.Parse(m_account, parent, node);
        }

        public Task SignOut()
        {
            Endpoint endpoint;
            s_endpoints.TryRemove(m_account, out endpoint);
            return Auth.SignOut(m_account);
        }
    }
}
