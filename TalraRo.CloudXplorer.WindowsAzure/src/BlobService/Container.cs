/*
 * Represents one blob container in a storage account and talks to the blob service over signed
 * HTTP requests for delete, access policy, metadata and listing. Every call follows the same path:
 * build a request for the container URI through ContainerRequest, sign it with credentials made
 * from the account key, send it, check the status code, all inside RetryPolicy.Invoke. Results are
 * captured from inside the retried lambda and returned once Invoke finishes. Listing pages through
 * the service with a continuation marker and lazily yields directory and blob references.
 * Successful set calls copy the returned ETag and Last-Modified into Properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.WindowsAzure.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    [Serializable]
    public class Container : ISerializable
    {
        internal Container(IStorageAccount account, ContainerProperties properties)
        {
            Account = account;
            Properties = properties;
            // The retry policy is taken from BlobStorage rather than passed in, so every container
            // built here shares the same way of getting one.
            RetryPolicy = BlobStorage.GetRetryPolicy();
        }

        protected Container(SerializationInfo info, StreamingContext context)
        {
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            Properties = (ContainerProperties)info.GetValue("Properties", typeof(ContainerProperties));
            // RetryPolicy is not among the serialized values, so it must be fetched again here;
            // without it every request method would fail on a null policy.
            RetryPolicy = BlobStorage.GetRetryPolicy();
        }
        
        public IStorageAccount Account { get; private set; }
        public ContainerProperties Properties { get; private set; }
        internal RetryPolicy RetryPolicy { get; private set; }

        /// <summary>
        /// Two containers are equal when their accounts are equal and their names match ignoring
        /// case under the current culture.
        /// </summary>
        public override bool Equals(object obj)
        {
            var c = obj as Container;
            if (c != null)
                return Account.Equals(c.Account) && String.Compare(Name, c.Name, StringComparison.CurrentCultureIgnoreCase) == 0;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Account.GetHashCode() ^ Name.GetHashCode();
        }
        
        #region Uri and Name

        public string Name
        {
            get { return Properties.Name; }
        }

        public string Uri
        {
            get { return UriHelper.CreateRequestUri(Account, Name).AbsoluteUri; }
        }

        public bool IsRoot
        {
            // Only the exact, case-sensitive name "$root" counts as the root container.
            get { return String.CompareOrdinal(Name, "$root") == 0; }
        }

        private System.Uri MakeRequestUri()
        {
            return UriHelper.CreateRequestUri(Account, Name);
        }

        #endregion

        #region Delete

        public void Delete()
        {
            // The request is built and signed inside the lambda, so each retry sends a fresh
            // HttpWebRequest rather than reusing one already sent.
            RetryPolicy.Invoke(() =>
            {
                var request = ContainerRequest.Delete(MakeRequestUri());
                Credentials.SignRequest(request);

                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        // Only 200 and 202 count as success; any other status that did not raise a
                        // WebException is turned into an exception.
                        if (response.StatusCode != HttpStatusCode.OK &&
                            response.StatusCode != HttpStatusCode.Accepted)
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                }
                catch (WebException exc)
                {
                    // exc.Response is null when no HTTP response arrived, for example on a
                    // connection failure; that case goes straight to translation.
                    var response = (HttpWebResponse)exc.Response;
                    if (response != null)
                    {
                        // A missing (404), gone (410) or conflicting (409) container is treated as
                        // already deleted: the error response is closed and Delete returns
                        // normally.
                        if (response.StatusCode == HttpStatusCode.NotFound ||
                            response.StatusCode == HttpStatusCode.Gone ||
                            response.StatusCode == HttpStatusCode.Conflict)
                        {
                            response.Close();
                            return;
                        }
                    }
                    throw ExceptionHelper.TranslateWebException(exc);
                }
            });
        }

        #endregion

        #region ListBlobs

        /// <summary>
        /// Lists the top level only: no prefix, no parent directory, "/" as delimiter, placeholder
        /// blobs skipped. Nothing is sent until the result is enumerated.
        /// </summary>
        public IEnumerable<IBlobItem> ListBlobs()
        {
            return ListBlobs(null, null, true, false, ListingInclude.None);
        }

        #endregion

        #region GetBlobReference

        /// <summary>
        /// Retrieves a reference to a directory in the container.
        /// </summary>
        /// <param name="name">
        /// A string containing the name of the directory, or in the case of a
        /// directory residing in a subdirectory, the path to the directory
        /// relative to the container.
        /// </param>
        /// <returns>A <see cref="BlobDirectory"/> object.</returns>
        public BlobDirectory GetDirectoryReference(string name)
        {
            // A null or empty name is rejected. A trailing '/' is appended, so "logs" becomes the
            // directory prefix "logs/".
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            return new BlobDirectory(this, name + '/');
        }
        
        /// <summary>
        /// Retrieves a reference to a blob in the container.
        /// </summary>
        /// <param name="type">The type of blob.</param>
        /// <param name="name">
        /// A string containing the name of the blob, or in the case of a blob
        /// residing in a subdirectory, the path to the blob relative to the
        /// container.
        /// </param>
        /// <returns>A <see cref="Blob"/> object.</returns>
        public Blob GetBlobReference(BlobType type, string name)
        {
            // Any type other than PageBlob yields a block blob reference.
            return type == BlobType.PageBlob ? GetPageBlobReference(name) : GetBlockBlobReference(name);
        }
        
        /// <summary>
        /// Retrieves a reference to a page blob in the container.
        /// </summary>
        /// <param name="name">
        /// A string containing the name of the blob, or in the case of a blob
        /// residing in a subdirectory, the path to the blob relative to the
        /// container.
        /// </param>
        /// <returns>A <see cref="PageBlob"/> object.</returns>
        public Blob GetPageBlobReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            // No request is sent; the reference is built only from the name, with Length set to -1
            // and the page blob type.
            return GetBlobReference(new BlobProperties(name)
            {
                Length = -1L,
                BlobType = BlobType.PageBlob
            });
        }
        
        /// <summary>
        /// Retrieves a reference to a block blob in the container.
        /// </summary>
        /// <param name="name">
        /// A string containing the name of the blob, or in the case of a blob
        /// residing in a subdirectory, the path to the blob relative to the
        /// container.
        /// </param>
        /// <returns>A <see cref="BlockBlob"/> object.</returns>
        public Blob GetBlockBlobReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            return GetBlobReference(new BlobProperties(name)
            {
                Length = -1L,
                BlobType = BlobType.BlockBlob
            });
        }

        internal Blob GetBlobReference(BlobProperties properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");
            // The concrete class follows properties.BlobType, so a listing entry and a locally
            // made reference both go through this one switch.
            return properties.BlobType == BlobType.PageBlob ? (Blob)new PageBlob(this, properties) : new BlockBlob(this, properties);
        }

        #endregion

        #region Access Control List

        public ContainerPermissions GetAcl()
        {
            ContainerPermissions permissions = null;
            // permissions is assigned inside the response callback and read after Invoke returns;
            // a non-OK status throws instead.
            RetryPolicy.Invoke(() =>
            {
                var request = ContainerRequest.GetAcl(MakeRequestUri());
                Credentials.SignRequest(request);

                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        permissions = ContainerResponse.GetAcl(response);
                    else
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                });
            });
            return permissions;
        }

        public void SetAcl(ContainerPermissions permissions)
        {
            if (permissions == null)
                throw new ArgumentNullException("permissions");

            RetryPolicy.Invoke(() =>
            {
                Stream requestBody;
                // ContainerRequest.SetAcl may hand back a body stream. Because it is created
                // inside the lambda, each retry gets a new body.
                var request = ContainerRequest.SetAcl(MakeRequestUri(), permissions, out requestBody);
                // ContentLength and signing must both come before GetRequestStream, since
                // HttpWebRequest headers cannot be changed once the request stream is opened.
                if (requestBody != null)
                    request.ContentLength = requestBody.Length;
                Credentials.SignRequest(request);

                if (requestBody != null)
                {
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        StreamHelper.CopyStream(requestBody, requestStream);
                    }
                }

                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);

                    // The new ETag and Last-Modified from the response are stored, with the time
                    // converted to UTC, so Properties matches the service after the change.
                    Properties.ETag = response.Headers["ETag"];
                    Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                });
            });
        }

        #endregion

        #region Metadata

        public NameValueCollection GetMetadata()
        {
            NameValueCollection metadata = null;
            RetryPolicy.Invoke(() =>
            {
                var request = ContainerRequest.GetMetadata(MakeRequestUri());
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        metadata = Response.GetMetadata(response, "x-ms-meta-");
                    else
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                });
            });
            return metadata;
        }

        public void SetMetadata(NameValueCollection metadata)
        {
            RetryPolicy.Invoke(() =>
            {
                // metadata is not checked for null here; it is handed to ContainerRequest
                // unchanged.
                var request = ContainerRequest.SetMetadata(MakeRequestUri(), metadata);
                Credentials.SignRequest(request);

                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);

                    Properties.ETag = response.Headers["ETag"];
                    Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                });
            });
        }

        #endregion

        /// <summary>
        /// Returns a flat enumerable collection of all the blobs in the container,
        /// placed in directories according to their names.
        /// </summary>
        public IEnumerable<IBlobItem> ListBlobsHierarchy(ListingInclude includes)
        {
            // Flattened listing sends no delimiter, so the service returns every blob under the
            // prefix and the directory tree is rebuilt locally from the blob names. Placeholder
            // blobs are kept.
            return ListBlobs(null, null, false, true, includes);
        }
        
        #region Private Implementation

        /// <summary>
        /// Iterator method: each page is requested only when enumeration reaches it. A failure on a
        /// later page therefore surfaces in the middle of enumeration.
        /// </summary>
        internal IEnumerable<IBlobItem> ListBlobs(string prefix, BlobDirectory parent, bool skipPlaceHolder, bool flattenHierarchy, ListingInclude includes)
        {
            // Paging starts with an empty marker; each response supplies the next one, and a null
            // marker ends the loop.
            var marker = String.Empty;
            do
            {
                var context = new ListingContext
                {
                    Prefix = prefix,
                    Marker = marker,
                    Delimiter = flattenHierarchy ? null : "/",
                    Includes = includes
                };
                var response = ListBlobsImpl(context);
                marker = response.Marker;

                // On each page, directory prefixes are yielded before that page's blobs.
                foreach (var blobPrefix in response.BlobPrefixes)
                    yield return new BlobDirectory(this, parent, blobPrefix);

                foreach (var properties in response.Blobs)
                {
                    // When skipPlaceHolder is set, blobs whose names end in "$$$.$$$" are left out
                    // (ordinal match).
                    if (skipPlaceHolder && properties.Name.EndsWith("$$$.$$$", StringComparison.Ordinal))
                        continue;

                    var dir = parent;
                    if (flattenHierarchy)
                    {
                        // The prefix is cut off only when the name is longer than it, then the
                        // rest is split on both '/' and '\'. Example: prefix "a/", name
                        // "a/b/c/f.txt" gives "b/c/f.txt" and segments ["b","c","f.txt"].
                        string[] segments = String.IsNullOrEmpty(prefix) || properties.Name.Length <= prefix.Length
                            ? properties.Name.Split(new[] { '/', '\\' })
                            : properties.Name.Substring(prefix.Length).Split(new[] { '/', '\\' });
                        // The last segment is the blob itself. In the example, dir becomes "b" and
                        // then "b/c", and the blob is created through that directory. A single
                        // segment leaves dir as parent.
                        if (segments.Length > 1)
                        {
                            // With no parent, the first directory is created at container level;
                            // otherwise it is created under the given parent.
                            dir = (dir == null ? GetDirectoryReference(segments[0]) : parent.GetDirectoryReference(segments[0]));
                            for (int i = 1; i < segments.Length - 1; ++i)
                                dir = dir.GetDirectoryReference(segments[i]);
                        }
                    }

                    yield return (dir == null ? GetBlobReference(properties) : dir.GetBlobReference(properties));
                }

            }
            while (marker != null);
        }

        /// <summary>
        /// Fetches exactly one page for the given context; ListBlobs drives the paging around it.
        /// </summary>
        internal ListBlobsResponse ListBlobsImpl(ListingContext context)
        {
            ListBlobsResponse result = null;
            RetryPolicy.Invoke(() =>
            {
                var request = ContainerRequest.ListBlobs(MakeRequestUri(), context);
                Credentials.SignRequest(request);
                
                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                        result = ContainerResponse.ListBlobs(response);
                    else
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                });
            });
            return result;
        }

        #endregion

        /// <summary>
        /// Writes Account and Properties under the same keys the deserialization constructor reads.
        /// RetryPolicy is left out on purpose.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
        }

        /// <summary>
        /// New credentials are built on every access from the current account info. An AccountKey
        /// that is not valid base64 makes Convert.FromBase64String throw a FormatException when a
        /// request is signed.
        /// </summary>
        internal SharedKeyCredentials Credentials
        {
            get
            {
                return new SharedKeyCredentials
                {
                    AccountName = Account.AccountInfo.AccountName,
                    AccountKey = Convert.FromBase64String(Account.AccountInfo.AccountKey)
                };
            }
        }

    }
}
