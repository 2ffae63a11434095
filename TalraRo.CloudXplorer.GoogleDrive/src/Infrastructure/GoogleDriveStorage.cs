namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using Common;
    using Common.Storage;
    using GoogleDrive.Helpers;
    using Json;

    /// <summary>
    /// Represents a Google Drive storage account.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "Most lines relate to Json contracts")]
    internal class GoogleDriveStorage
    {
        /// <summary>
        /// Gets the Google Drive API URI (the GoogleDriveApiUri setting, e.g. a local stand-in).
        /// </summary>
        public static readonly string ApiUri = System.Configuration.ConfigurationManager.AppSettings["GoogleDriveApiUri"] ?? "https://www.googleapis.com";

        /// <summary>
        /// Gets the Google Drive base URI.
        /// </summary>
        public static readonly string BaseUri = ApiUri + "/drive/v2";
        
        /// <summary>
        /// Gets the Google Drive upload base URI (the GoogleDriveUploadUri setting).
        /// </summary>
        public static readonly string UploadBaseUri = System.Configuration.ConfigurationManager.AppSettings["GoogleDriveUploadUri"] ?? ApiUri + "/upload/drive/v2";

        /// <summary>
        /// Gets the folder mime type defined by Google.
        /// </summary>
        public const string FolderMimeType = "application/vnd.google-apps.folder";

        /// <summary>
        /// Gets the Google authentication.
        /// </summary>
        public static Authentication Auth { get; private set; }

        /// <summary>
        /// Every storage instance shares this one Authentication, so sign-in state is kept per
        /// account rather than per instance.
        /// </summary>
        static GoogleDriveStorage()
        {
            Auth = new Authentication();
        }

        /// <summary>
        /// Gets the account.
        /// </summary>
        /// <value>
        /// The account.
        /// </value>
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleDriveStorage" /> class.
        /// </summary>
        /// <param name="account">The account.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="account"/> is <see langword="null" />.</para>
        /// </exception>
        public GoogleDriveStorage(IStorageAccount account)
        {
            // The account is fixed for the life of the instance and is used to sign every request
            // it sends.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            this.Account = account;
        }

        /// <summary>
        /// Signs the request.
        /// </summary>
        /// <param name="account">The account that owns the request.</param>
        /// <param name="request">The request.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="account"/> is <see langword="null" />.</para>
        /// <para>-or-</para>
        /// <para><paramref name="request"/> is <see langword="null" />.</para>
        /// </exception>
        public static async Task SignRequestAsync(IStorageAccount account, HttpWebRequest request)
        {
            // Uses the application's own handle as the owner of any sign-in prompt.
            await SignRequestAsync(ApplicationHelper.HandleRef, account, request);
        }

        /// <summary>
        /// Signs the request.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="account">The account that owns the request.</param>
        /// <param name="request">The request.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="account"/> is <see langword="null" />.</para>
        /// <para>-or-</para>
        /// <para><paramref name="request"/> is <see langword="null" />.</para>
        /// </exception>
        public static async Task SignRequestAsync(HandleRef owner, IStorageAccount account, HttpWebRequest request)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (request == null)
            {
                throw new ArgumentNullException("request");
            }

            // Waits until Auth yields a context for this account. A null result simply asks again,
            // with no delay and no limit on attempts.
            AuthContext context;
            while ((context = await Auth.GetContext(owner, account)) == null)
            {
            }

            // The header takes the form "<TokenType> <AccessToken>", for example "Bearer abc123".
            request.Headers["Authorization"] = context.TokenType + " " + context.AccessToken;
        }

        /// <summary>
        /// Creates a reference to the specified folder.
        /// </summary>
        /// <param name="name">The folder name.</param>
        /// <exception cref="System.ArgumentNullException">
        /// <para><paramref name="name"/> is <see langword="null" />.</para>
        /// </exception>
        public Folder GetFolderReference(string name)
        {
            // An empty name is rejected with the same exception as null, so a folder reference
            // always has at least one character.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // The name always ends in exactly one '/'. For example, "a/b//" becomes "a/b/", and
            // "/" becomes "/".
            var properties = new FolderProperties(name.TrimEnd(new[] { '/' }) + "/");
            return new Folder(this.Account, properties);
        }

        /// <summary>
        /// Creates a reference to the specified file.
        /// </summary>
        /// <param name="name">The filename.</param>
        /// <returns>
        /// A reference to the specified file.
        /// </returns>
        public File GetFileReference(string name)
        {
            // Unlike folders, an empty file name is accepted; only null is rejected.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return new File(this.Account, new FileProperties(name));
        }

        /// <summary>
        /// Signs out of the account.
        /// </summary>
        public async Task SignOut()
        {
            await Auth.SignOut(this.Account);
        }

        /// <summary>
        /// Empty the trash.
        /// </summary>
        /// <param name="owner">The onwer.</param>
        /// <returns>
        /// A task that represents the asynchronous operation.
        /// </returns>
        public async Task EmptyTrashAsync(HandleRef owner)
        {
            string uri = BaseUri + "/files/trash";
            // A single DELETE on the trash collection removes every trashed item. The request is
            // signed through the callback so that RequestHelper can sign it when it is sent.
            var request = Request.Delete(new Uri(uri));
            (await RequestHelper.SendRequestAsync(request, async () => await SignRequestAsync(owner, this.Account, request))).Dispose(); // the answer is not read: its connection is freed
        }

        /// <summary>
        /// Lists the trashed files and folders.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns>
        /// A collection of files and folders in the trash.
        /// </returns>
        public async Task<IEnumerable<IGoogleDriveItem>> ListTrashedAsync(HandleRef owner)
        {
            // Default list contains hidden items
            // https://developers.google.com/drive/v2/reference/files/list#examples
            var children = new List<IGoogleDriveItem>();
            string uri = BaseUri + "/files";
            string nextToken = null;

            while (true)
            {
                // Build list request

                var query = new UriQueryBuilder();
                // Only items trashed directly are listed. Children that are in the trash only
                // because their folder was trashed are left out.
                query.Add("q", "trashed=true and explicitlyTrashed=true");
                // The first page goes out without a pageToken. Each later page passes back the
                // token from the previous response.
                if (!string.IsNullOrEmpty(nextToken)) { query.Add("pageToken", nextToken); }

                // Request items page

                var request = Request.Get(new Uri(uri), query);
                // A new request is built for every page, because each request carries its own
                // query and signature.
                var response = await RequestHelper.GetResponseAsync<ListItemsResponse>(request, async () => await SignRequestAsync(owner, this.Account, request));
                if (response == null) { break; }
                if (response != null)
                {
                    if (response.Value != null)
                    {
                        // Parse items

                        foreach (var item in response.Value)
                        {
                            // Items are classed by mime type alone, and the comparison ignores
                            // case. Anything that is not the folder type becomes a File.
                            if (FolderMimeType.Equals(item.MimeType, StringComparison.OrdinalIgnoreCase))
                            {
                                // Folder

                                var folder = Folder.Parse(this.Account, null, item);
                                if (folder != null) { children.Add(folder); }
                            }
                            else
                            {
                                // File

                                var file = File.Parse(this.Account, null, item);
                                if (file != null) { children.Add(file); }
                            }
                        }
                    }

                    // Parse continuation

                    nextToken = response.NextPageToken;
                    // A missing or empty token marks the last page. A null response ends the
                    // listing early.
                    if (string.IsNullOrEmpty(nextToken))
                    {
                        // Reached end of children
                        break;
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Lists the files in all folders (flatten the hierarchy).
        /// </summary>
        public Task<IEnumerable<IGoogleDriveItem>> ListFilesHierarchyAsync()
        {
            // Starts at the drive root and walks every folder below it.
            return this.ListFilesAsync(null, true);
        }

        /// <summary>
        /// Lists the files in the specified folder and optionally flattens the hierarchy.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="flattenHierarchy">If set to <c>true</c> the hierarchy is flattened; otherwise it is not.</param>
        /// <returns>
        /// The files in the specified folder.
        /// </returns>
        public async Task<IEnumerable<IGoogleDriveItem>> ListFilesAsync(Folder parent, bool flattenHierarchy)
        {
            var children = new List<IGoogleDriveItem>();
            // A null parent means the drive root, which the query addresses by the alias "root".
            var parentId = parent == null ? "root" : parent.Properties.Id;
            string uri = BaseUri + "/files";
            string nextToken = null;

            while (true)
            {
                // Build list request

                var query = new UriQueryBuilder();
                // The query becomes, for example, "trashed=false and 'abc' in parents". Only
                // direct, untrashed children of that folder are matched.
                query.AddFormat("q", "trashed=false and '{0}' in parents", parentId);
                if (!string.IsNullOrEmpty(nextToken)) { query.Add("pageToken", nextToken); }

                // Request items page

                var request = Request.Get(new Uri(uri), query);
                // This overload signs with the application handle as owner, unlike
                // ListTrashedAsync, which takes the owner as a parameter.
                var response = await RequestHelper.GetResponseAsync<ListItemsResponse>(request, async () => await SignRequestAsync(this.Account, request));
                if (response == null) { break; }
                if (response != null)
                {
                    if (response.Value != null)
                    {
                        // Parse items

                        foreach (var item in response.Value)
                        {
                            if (FolderMimeType.Equals(item.MimeType, StringComparison.OrdinalIgnoreCase))
                            {
                                // Folder

                                var folder = Folder.Parse(this.Account, parent, item);
                                if (folder != null) { children.Add(folder); }
                            }
                            else
                            {
                                // File

                                var file = File.Parse(this.Account, parent, item);
                                if (file != null) { children.Add(file); }
                            }
                        }
                    }

                    // Parse continuation

                    nextToken = response.NextPageToken;
                    // The loop ends on a missing or empty token, or on a null response.
                    if (string.IsNullOrEmpty(nextToken))
                    {
                        // Reached end of children
                        break;
                    }
                }
            }

            // The walk is depth first and each subfolder is listed in turn, so a deep tree costs
            // one request per folder, plus one more for every extra page.
            if (flattenHierarchy)
            {
                // Iterates over a snapshot, because children grows inside the loop and a List
                // cannot be changed while it is being enumerated.
                var current = new List<IGoogleDriveItem>(children);
                foreach (var file in current)
                {
                    if (file is Folder)
                    {
                        var subChildren = await this.ListFilesAsync((Folder)file, flattenHierarchy);
                        foreach (var subChild in subChildren)
                        {
                            // Descendants are added after all direct children. The result order is
                            // this level first, then each subfolder's subtree in the order the
                            // subfolders were listed.
                            children.Add(subChild);
                        }
                    }
                }
            }

            return children;
        }
    }
}
