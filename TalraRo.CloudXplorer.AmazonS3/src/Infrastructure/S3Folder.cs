using System;
using System.Linq;
using System.Security.Permissions;
using System.Threading.Tasks;
using Amazon.S3;
using Amazon.S3.Model;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.IO;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// A folder is a key prefix within a bucket, not a stored object of its own; two folders are
    /// equal when bucket and prefix match, whatever their parent.
    /// </summary>
    [Serializable]
    public class S3Folder : IS3Item, ISerializable, IEquatable<S3Folder>
    {
        internal S3Folder(S3Bucket bucket, string prefix)
            : this(bucket, null, prefix)
        {
        }

        internal S3Folder(S3Bucket bucket, S3Folder parent, string prefix)
        {
            Prefix = prefix;
            Parent = parent;
            Bucket = bucket;
            // The name is the last path segment with trailing slashes ignored, e.g. "photos/2020/"
            // gives "2020"; an empty prefix gives an empty name.
            Name = prefix.TrimEnd('/').Split('/').LastOrDefault();
        }

        /// <summary>
        /// The full path of the included objects, after the bucket name.
        /// </summary>
        internal string Prefix { get; private set; }

        /// <summary>
        /// The name of the folder.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The bucket containing the object.
        /// </summary>
        public S3Bucket Bucket { get; private set; }

        /// <summary>
        /// The parent of the folder or <c>null</c> if the parent is the bucket root.
        /// </summary>
        public S3Folder Parent { get; private set; }

        /// <summary>
        /// Allows users to tag objects with custom data.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// The URI of the folder.
        /// </summary>
        public string Uri
        {
            get
            {
                return string.Format("{0}/{1}", Bucket.Uri.TrimEnd('/'), Prefix.Trim('/'));
            }
        }

        #region ISerializable

        /// <summary>
        /// Constructor for the serialization of objects.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected S3Folder(SerializationInfo info, StreamingContext context)
        {
            Prefix = info.GetString("Prefix");
            Parent = (S3Folder)info.GetValue("Parent", typeof(S3Folder));
            Bucket = (S3Bucket)info.GetValue("Bucket", typeof(S3Bucket));
            // Name is not serialized; it is rebuilt from the prefix the same way as in the main
            // constructor.
            Name = Prefix.TrimEnd('/').Split('/').LastOrDefault();
        }

        #endregion

        /// <summary>
        /// Gets a folder reference relative to this folder.
        /// </summary>
        /// <param name="name">The name of the folder.</param>
        /// <returns>A folder reference relative to this folder.</returns>
        public S3Folder GetFolderReference(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Joining with a trailing empty element keeps the child prefix ending in "/", e.g.
            // prefix "a/" and name "b" give "a/b/". On an empty prefix the result starts with "/".
            return new S3Folder(Bucket, this, string.Join("/", Prefix.TrimEnd('/'), name.TrimEnd('/'), string.Empty));
        }

        /// <summary>
        /// Gets an object reference relative to this folder.
        /// </summary>
        /// <param name="name">The name of the object.</param>
        /// <returns>An object reference relative to this folder.</returns>
        public S3Object GetObjectReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // The object key is the prefix followed directly by the name, so the prefix is
            // expected to end in "/" already.
            return GetObjectReference(new ObjectProperties(Prefix + name));
        }

        internal S3Object GetObjectReference(ObjectProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            return new S3Object(Bucket, this, properties);
        }

        /// <summary>
        /// An asynchronous request to put the folder to the server.
        /// </summary>
        /// <returns>Task for creating the folder on the server.</returns>
        public Task CreateAsync()
        {
            // A folder is made by putting an empty object whose key is the prefix itself, which
            // acts as the placeholder for the folder.
            return S3RequestExecutor.Execute(Bucket, client =>
                client.PutObjectAsync(new PutObjectRequest
                {
                    Key = Prefix,
                    BucketName = Bucket.Name,
                    InputStream = new MemoryStream(),
                    ContentType = "application/octet-stream"
                }));
        }
            
        /// <summary>
        /// An asynchronous request to retrieve this folder and all the folders and objects below it from the server. 
        /// The folder hierarchy will be fully populated but all objects will be placed in the root folder.
        /// </summary>
        /// <param name="includeVersions">Determines if additional versions of the objects should be included.</param>
        /// <returns>Task for retrieving folders and objects from the server.</returns>
        public Task<IEnumerable<IS3Item>> ListObjectsHierarchyAsync(bool includeVersions = false)
        {
            // Placeholders are kept here so that empty folders still show up in the hierarchy.
            return Bucket.ListObjectsAsync(Prefix, this, skipPlaceHolder: false,
                flattenHierarchy: true, includeVersions: includeVersions);
        }

        /// <summary>
        /// An asynchronous request to retrieve this folder and all the folders and objects below it from the server.
        /// </summary>
        /// <param name="skipPlaceHolder">Skip reading any placeholder objects. Placeholder objects might otherwise affect the returned results.</param>
        /// <param name="flattenHierarchy">Determine of the return result should be hierarchical or return everything in the root folder.</param>
        /// <param name="includeVersions">Determines if additional versions of the objects should be included.</param>
        /// <returns>Task for retrieving folders and objects from the server.</returns>
        public Task<IEnumerable<IS3Item>> ListObjectsAsync(bool skipPlaceHolder, bool flattenHierarchy, bool includeVersions = false)
        {
            return Bucket.ListObjectsAsync(Prefix, this, skipPlaceHolder, flattenHierarchy, includeVersions);
        }

        #region IEquatable

        /// <summary>
        /// Indicates whether the specified folder is equal to the current folder.
        /// </summary>
        public bool Equals(S3Folder other)
        {
            // Prefix comparison uses the current culture, while GetHashCode uses the default
            // string hash.
            return other != null && Bucket.Equals(other.Bucket) && string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture);
        }

        #endregion

        #region Object Overrides

        public override bool Equals(object obj)
        {
            var folder = obj as S3Folder;
            if (folder != null)
            {
                return Equals(folder);
            }

            // For anything that is not a folder this falls back to reference equality, which is
            // false.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash combines the same two fields that Equals compares, keeping equal folders in
            // the same hash bucket.
            return Bucket.GetHashCode() ^ Prefix.GetHashCode();
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Serializes the object.
        /// </summary>
        /// <param name="info">Serialization information object.</param>
        /// <param name="context">Serialization context.</param>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            // The parent chain is serialized recursively, so a deep folder carries all its
            // ancestors.
            info.AddValue("Parent", Parent);
            info.AddValue("Bucket", Bucket);
        }

        #endregion
    }
}
