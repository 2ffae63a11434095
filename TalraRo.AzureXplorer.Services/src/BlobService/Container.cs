/*
 * Represents one blob container of a storage account and sends signed REST calls for it: reading
 * and writing its access policy and metadata, and listing its blobs one page at a time. Each call
 * builds a request from the container URI and signs it with shared-key credentials taken from the
 * account. It then sends the request and treats any status other than OK as an error. The whole
 * attempt runs inside a retry policy chosen at construction. The write calls refresh the ETag and
 * last-modified time in Properties, which also supplies Name. Serialization stores only the
 * account and properties.
 */
#region Using Directives

using System;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Collections.Specialized;

using TalraRo.AzureXplorer.Common;

#endregion

namespace TalraRo.AzureXplorer.Services.BlobService
{
    [Serializable]
    public class Container : ISerializable
    {
        /// <summary>
        /// Set only by the constructors from Account.Retries and never serialized, so it is
        /// recomputed whenever an instance is deserialized.
        /// </summary>
        internal RetryPolicy RetryPolicy { get; private set; }

        internal Container(IStorageAccount account, ContainerProperties properties)
        {
            Account = account;
            Properties = properties;
            // A retry count of zero or less selects RetryPolicies.NoRetry, while a count of 3, for
            // example, selects RetryPolicies.RetryN(3); account must not be null because it is
            // dereferenced here.
            RetryPolicy = account.Retries <= 0 ? new RetryPolicy(RetryPolicies.NoRetry) : RetryPolicies.RetryN(account.Retries);
        }

        protected Container(SerializationInfo info, StreamingContext context)
        {
            // The keys must match those written by GetObjectData; the retry policy is not among
            // the stored values, so it is rebuilt below from the restored account.
            Account = (StorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            Properties = (ContainerProperties)info.GetValue("Properties", typeof(ContainerProperties));
            RetryPolicy = Account.Retries <= 0 ? new RetryPolicy(RetryPolicies.NoRetry) : RetryPolicies.RetryN(Account.Retries);
        }

        /// <summary>
        /// Gets the accout to which the container belongs.
        /// </summary>
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// Gets access to the underlying container properties.
        /// </summary>
        public ContainerProperties Properties { get; private set; }

        /// <summary>
        /// Determines whether the specified <see cref="Container"/> is equivalent to the current instance.
        /// </summary>
        /// <returns>
        /// true if the specified object is equivalent to the current Object; otherwise, false.
        /// </returns>
        /// <param name="obj">Another object to compare to. </param >
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            var container = obj as Container;
            if (container != null)
            {
                // Two containers are equal when their accounts are equal and their names match
                // ignoring case under the current culture, so "Logs" and "logs" compare equal.
                return Account.Equals(container.Account) && String.Compare(Name, container.Name, StringComparison.CurrentCultureIgnoreCase) == 0;
            }

            // Reached only when obj is null or not a Container, so the reference comparison here
            // yields false.
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// A hash code for the current Object.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            return Account.GetHashCode() ^ Name.GetHashCode();
        }

        public string Name
        {
            get { return Properties.Name; }
        }

        public string Uri
        {
            // Recomputed on every access from the account and Name, so it follows the account's
            // current endpoint settings.
            get { return UriHelper.ConstructBlobUri(Account, Name).AbsoluteUri; }
        }

        public bool IsRoot
        {
            // Ordinal and case-sensitive, so a container named "$ROOT" is not treated as root.
            get { return String.CompareOrdinal(Name, "$root") == 0; }
        }

        private Uri MakeRequestUri()
        {
            return UriHelper.ConstructBlobUri(Account, Name);
        }

        public IEnumerable<IBlobItem> ListBlobs()
        {
            // Lists with the "/" delimiter from the container root, skips blobs whose names end in
            // "$$$.$$$" and excludes snapshots.
            return ListBlobs(null, null, true, false, false);
        }

        public BlobDirectory GetDirectoryReference(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                // An empty name is rejected here as well, with the same exception type as null.
                throw new ArgumentNullException("name");
            }

            // A trailing slash is appended, so the name "logs" becomes "logs/".
            return new BlobDirectory(this, String.Concat(name, '/'));
        }

        public Blob GetBlobReference(BlobType type, string name)
        {
            // Any type other than PageBlob falls through to a block blob reference.
            if (type == BlobType.PageBlob)
            {
                return GetPageBlobReference(name);
            }

            return GetBlockBlobReference(name);
        }

        public Blob GetPageBlobReference(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            // Builds the reference from fresh properties with Length -1; the BlobType set here is
            // what makes GetBlobReference(BlobProperties) create a PageBlob.
            return GetBlobReference(new BlobProperties(name) {Length = -1, BlobType = BlobType.PageBlob});
        }

        public Blob GetBlockBlobReference(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            // Only null is rejected, unlike GetDirectoryReference, which also rejects an empty
            // name.
            return GetBlobReference(new BlobProperties(name) {Length = -1, BlobType = BlobType.BlockBlob});
        }

        internal Blob GetBlobReference(BlobProperties properties)
        {
            if (properties == null) throw new ArgumentNullException("properties");
            // The concrete class follows the BlobType in properties, and anything other than
            // PageBlob becomes a BlockBlob.
            if (properties.BlobType == BlobType.PageBlob)
            {
                return new PageBlob(this, properties);
            }

            return new BlockBlob(this, properties);
        }

        internal SharedKeyCredentials Credentials
        {
            get{
                // Rebuilt on each access, decoding the account key from Base64, so a malformed key
                // raises FormatException at the first signed request.
                return new SharedKeyCredentials
                           {
                               AccountName = Account.AccountName,
                               AccountKey = Convert.FromBase64String(Account.AccountKey)
                           };
            }
        }
        
        public ContainerPermissions GetAcl()
        {
            ContainerPermissions permissions = null;
            // Each attempt builds and signs a new request; the callback stores its result in the
            // captured local, which is returned once Invoke finishes.
            RetryPolicy.Invoke(
                delegate
                    {
                        var request = ContainerRequest.GetAcl(MakeRequestUri());

                        Credentials.SignRequest(request);
                        RequestHelper.SendRequest(
                            request,
                            response =>
                                {
                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        permissions = ContainerResponse.GetAcl(response);
                                        return;
                                    }
                                    // Any status other than OK becomes the exception produced by
                                    // ExceptionHelper, and that exception leaves the delegate
                                    // through RetryPolicy.Invoke.
                                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                });
                    });
            return permissions;
        }

        public void SetAcl(ContainerPermissions permissions)
        {
            if (permissions == null)
            {
                throw new ArgumentNullException("permissions");
            }

            RetryPolicy.Invoke(
                () =>
                    {
                        Stream stream;

                        // The body stream comes back through the out parameter and may be null.
                        // When it is present, Content-Length is set before signing because the
                        // shared-key signature covers that header.
                        HttpWebRequest request = ContainerRequest.SetAcl(MakeRequestUri(), permissions, out stream);
                        if (stream != null)
                        {
                            request.ContentLength = stream.Length;
                        }

                        Credentials.SignRequest(request);
                        // The body is written only after signing, since opening the request stream
                        // fixes the headers.
                        if (stream != null)
                        {
                            using (Stream writeStream = request.GetRequestStream())
                            {
                                StreamHelper.CopyStream(stream, writeStream);
                            }
                        }

                        RequestHelper.SendRequest(
                            request,
                            response =>
                                {
                                    if (response.StatusCode != HttpStatusCode.OK)
                                    {
                                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                    }

                                    // Copies the new ETag and last-modified time into Properties
                                    // so later reads reflect this write.
                                    Properties.ETag = response.Headers["ETag"];
                                    Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                });
                    });
        }

        public NameValueCollection GetMetadata()
        {
            NameValueCollection metadata = null;

            RetryPolicy.Invoke(
                delegate
                    {
                        var request = ContainerRequest.GetMetadata(MakeRequestUri());

                        Credentials.SignRequest(request);
                        RequestHelper.SendRequest(
                            request,
                            response =>
                                {
                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        // Only headers with the "x-ms-meta-" prefix are collected
                                        // into the returned collection.
                                        metadata = Response.GetMetadata(response, "x-ms-meta-");
                                        return;
                                    }

                                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                });
                    });
            return metadata;
        }

        public void SetMetadata(NameValueCollection metadata)
        {
            RetryPolicy.Invoke(
                () =>
                    {
                        var request = ContainerRequest.SetMetadata(MakeRequestUri(), metadata);

                        Credentials.SignRequest(request);
                        RequestHelper.SendRequest(
                            request,
                            response =>
                                {
                                    if (response.StatusCode != HttpStatusCode.OK)
                                    {
                                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                    }

                                    // The cached ETag and last-modified time are refreshed, as in
                                    // SetAcl.
                                    Properties.ETag = response.Headers["ETag"];
                                    Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                });
                    });
        }

        public IEnumerable<IBlobItem> ListBlobsHierarchy(bool skipDummy, bool includeSnapshots)
        {
            // Passes flattenHierarchy true, which sends no delimiter, so blobs at every depth come
            // back and their directories are rebuilt from the name segments.
            return ListBlobs(null, null, skipDummy, true, includeSnapshots);
        }

        public IEnumerable<IBlobItem> ListBlobsHierarchy(bool includeSnapshots)
        {
            // Same as the other overload, but dummy blobs ending in "$$$.$$$" are kept.
            return ListBlobs(null, null, false, true, includeSnapshots);
        }

        internal IEnumerable<IBlobItem> ListBlobs(string prefix, BlobDirectory parent, bool skipDummy, bool flattenHierarchy, bool includeSnapshots)
        {
            // The iterator is lazy: no request is sent until enumeration starts, and each further
            // page is fetched only after the previous page has been consumed. Request errors
            // therefore surface during enumeration. The empty marker requests the first page, and
            // the loop ends when a response carries a null marker.
            string nextMarker = String.Empty;
            do
            {
                var context = new ListingContext
                                  {
                                      Prefix = prefix,
                                      Marker = nextMarker,
                                      Delimiter = flattenHierarchy ? null : ("/"),
                                      IncludeSnapshots = includeSnapshots
                                  };

                var response = ListBlobsImpl(context);
                nextMarker = response.Marker;

                // Directory prefixes of a page are yielded before that page's blobs, each attached
                // to parent.
                foreach (var dir in response.BlobPrefixes)
                {
                    yield return new BlobDirectory(this, parent, dir);
                }

                foreach (BlobProperties prop in response.Blobs)
                {
                    // The comparison is ordinal, so only the exact "$$$.$$$" suffix is skipped.
                    if (skipDummy && prop.Name.EndsWith("$$$.$$$", StringComparison.Ordinal))
                    {
                        continue; // Skip this dummy blob
                    }

                    BlobDirectory blobDirectory = parent;
                    if (flattenHierarchy)
                    {
                        // For example, with prefix "a/" and name "a/b/c/x.txt" the remainder
                        // "b/c/x.txt" gives the tokens [b, c, x.txt]. Both '/' and '\' separate
                        // tokens. If the prefix is empty or not shorter than the name, the whole
                        // name is split.
                        string[] tokens = (string.IsNullOrEmpty(prefix) || prop.Name.Length <= prefix.Length) 
                            ? prop.Name.Split(new char[] { '/', '\\' }) 
                            : prop.Name.Substring(prefix.Length).Split(new char[] { '/', '\\' });

                        if (tokens.Length > 1)
                        {
                            // At this point blobDirectory is null exactly when parent is null, so
                            // the first segment hangs off the container or off parent.
                            blobDirectory = blobDirectory == null
                                                ? GetDirectoryReference(tokens[0])
                                                : parent.GetDirectoryReference(tokens[0]);

                            // Stops before the last token because it is the blob's own name; in
                            // the example above, only b and then c become directories.
                            for (int i = 1; i < tokens.Length - 1; i++)
                            {
                                blobDirectory = blobDirectory.GetDirectoryReference(tokens[i]);
                            }
                        }
                    }

                    // When no directory applies, the blob reference comes from the container
                    // itself.
                    yield return blobDirectory == null
                                    ? GetBlobReference(prop)
                                    : blobDirectory.GetBlobReference(prop);
                }

            }
            while (nextMarker != null); 
        }

        internal ListBlobsResponse ListBlobsImpl(ListingContext context)
        {
            // Fetches one page for the given listing context; ListBlobs calls it repeatedly to
            // follow the markers.
            ListBlobsResponse result = null;

            RetryPolicy.Invoke(
                delegate
                    {
                        var request = ContainerRequest.ListBlobs(MakeRequestUri(), context);

                        Credentials.SignRequest(request);
                        RequestHelper.SendRequest(
                            request,
                            response =>
                                {
                                    if (response.StatusCode == HttpStatusCode.OK)
                                    {
                                        result = ContainerResponse.ListBlobs(response);
                                        return;
                                    }
                                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                });
                    });
            return result;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Only the account and properties are stored; the deserialization constructor reads
            // them back under the same keys.
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
        }
    }
}
