using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.Json;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// The WebHDFS REST client of one Data Lake Store account: references, listings, sign-out and
    /// the signing of requests with the account's bearer token.
    /// </summary>
    public class DataLakeStorage
    {
        private static readonly Authentication s_auth = new Authentication();

        public DataLakeStorage(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            this.Account = account;
        }

        /// <summary>
        /// The sign-in state of every account (kept in the program's auth file by AuthManager).
        /// </summary>
        internal static Authentication Auth
        {
            get { return s_auth; }
        }

        public IStorageAccount Account { get; private set; }

        public Folder GetFolderReference(string name)
        {
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var folder = new Folder(this.Account, null, parts[0]);
            return parts.Length > 1 ? folder.GetFolderReference(string.Join("/", parts.Skip(1))) : folder;
        }

        public File GetFileReference(string name)
        {
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 1)
            {
                return this.GetFolderReference(string.Join("/", parts.Take(parts.Length - 1))).GetFileReference(parts.Last());
            }

            return new File(this.Account, new FileProperties(parts[0]));
        }

        /// <summary>
        /// The folders and files of a folder (null: the account's root); flattened, those of every
        /// folder below as well.
        /// </summary>
        public async Task<IEnumerable<IDataLakeItem>> ListFilesAsync(HandleRef owner, Folder folder, bool flatten, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri,
                folder == null ? string.Empty : folder.Properties.Name.TrimEnd('/'));

            var query = new UriQueryBuilder();
            query.Add("op", "LISTSTATUS");

            HttpWebRequest request = Request.Get(new Uri(url), query);
            var response = await RequestHelper.GetResponseAsync<ListStatusResponse>(request, async () =>
            {
                await SignRequestAsync(this.Account, request);
            });

            var result = new List<IDataLakeItem>();
            if (response == null || response.FileStatuses == null || response.FileStatuses.FileStatus == null)
            {
                return result;
            }

            foreach (var status in response.FileStatuses.FileStatus)
            {
                if ("DIRECTORY".Equals(status.Type, StringComparison.OrdinalIgnoreCase))
                {
                    var child = folder == null ? this.GetFolderReference(status.PathSuffix) : folder.GetFolderReference(status.PathSuffix);
                    result.Add(child);
                    if (flatten)
                    {
                        result.AddRange(await this.ListFilesAsync(owner, child, true, token));
                    }
                }
                else
                {
                    var file = folder == null ? this.GetFileReference(status.PathSuffix) : folder.GetFileReference(status.PathSuffix);
                    file.Properties.Length = status.Length;
                    file.Properties.LastModifiedUtc = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(status.ModificationTime);
                    result.Add(file);
                }
            }

            return result;
        }

        /// <summary>
        /// Every folder and file of the account.
        /// </summary>
        public Task<IEnumerable<IDataLakeItem>> ListFilesHierarchyAsync(HandleRef owner, CancellationToken token)
        {
            return this.ListFilesAsync(owner, null, true, token);
        }

        /// <summary>
        /// Forgets the account's tokens; the next request signs in again.
        /// </summary>
        public Task SignOut()
        {
            return Auth.SignOut(this.Account);
        }

        /// <summary>
        /// Sets the account's bearer token on the request, signing in first where there is none.
        /// </summary>
        public static async Task SignRequestAsync(IStorageAccount account, HttpWebRequest request)
        {
            var context = await Auth.GetContext(ApplicationHelper.HandleRef, account);
            if (context == null || string.IsNullOrEmpty(context.AccessToken))
            {
                throw new DataLakeStorageException(Error.AuthenticationFailed)
                {
                    HttpErrorCode = (int)HttpStatusCode.Unauthorized
                };
            }

            request.Headers[HttpRequestHeader.Authorization] = string.Format("{0} {1}", context.TokenType ?? "Bearer", context.AccessToken);
        }
    }
}
