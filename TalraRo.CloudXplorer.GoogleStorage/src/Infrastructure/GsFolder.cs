/*
 * Models a folder inside a bucket as a key prefix ending in '/', holding only that prefix, its
 * bucket and an optional parent. Child folders and objects are built by appending to the prefix.
 * Listing goes to the bucket, and creation is a signed HTTP PUT. The bucket and prefix together
 * decide equality. Serialization stores the prefix, parent and bucket, and rebuilds the display
 * name from the prefix on load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    [Serializable]
    public class GsFolder
        : IGsItem, ISerializable, IEquatable<GsFolder>
    {
        internal GsFolder(GsBucket bucket, string prefix)
            : this(bucket, null, prefix)
        { }

        internal GsFolder(GsBucket bucket, GsFolder parent, string prefix)
        {
            Prefix = prefix;
            Parent = parent;
            Bucket = bucket;
            // The name is the last prefix segment: "photos/2020/" trims to "photos/2020" and
            // splits to give "2020".
            Name = prefix.TrimEnd('/').Split('/').LastOrDefault();
        }

        internal string Prefix { get; private set; }

        public string Name { get; private set; }

        public GsBucket Bucket { get; private set; }

        public GsFolder Parent { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// Joins the bucket URI and the prefix with exactly one slash, so a bucket URI ending in
        /// "/bucket/" and the prefix "photos/2020/" give ".../bucket/photos/2020".
        /// </summary>
        public string Uri
        {
            get
            {
                string baseUri = this.Bucket.Uri;
                string name = Prefix.Trim('/');
                return string.Format(
                    "{0}/{1}", baseUri.TrimEnd('/'), name);
            }
        }

        protected GsFolder(
            SerializationInfo info,
            StreamingContext context)
        {
            Prefix = info.GetString("Prefix");
            Parent = (GsFolder)info.GetValue("Parent", typeof(GsFolder));
            Bucket = (GsBucket)info.GetValue("Bucket", typeof(GsBucket));
            // Name is not among the serialized values; it is derived from Prefix again, just as
            // the main constructor does.
            Name = Prefix.TrimEnd('/').Split('/').LastOrDefault();
        }

        public GsFolder GetFolderReference(string name)
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");

            // Trailing slashes are stripped and an empty last part is joined so the new prefix
            // ends in a single '/': prefix "photos/" with name "2020/" becomes "photos/2020/".
            return new GsFolder(
                Bucket,
                this,
                String.Join("/", 
                    Prefix.TrimEnd('/'),
                    name.TrimEnd('/'),
                    String.Empty));
        }

        public GsObject GetObjectReference(string name)
        {
            if (name == null) throw new ArgumentNullException("name");

            // The object key is the raw prefix plus the name, so "photos/" and "a.jpg" give
            // "photos/a.jpg"; an empty name passes here, unlike in GetFolderReference.
            return GetObjectReference(new ObjectProperties(Prefix + name));
        }

        internal GsObject GetObjectReference(ObjectProperties properties)
        {
            if (properties == null) throw new ArgumentNullException("properties");

            return new GsObject(Bucket, this, properties);
        }

        public Task CreateAsync()
        {
            // The PUT targets the folder URI with a trailing slash and an empty body, so the
            // folder exists as a zero-length object named by its prefix; signing runs in the
            // callback with the bucket's account.
            var request = Request.Put(new Uri(Uri + "/"), null);
            return RequestHelper.SendRequestAsync(request, new MemoryStream(), "binary/octet-stream",
                async () => await GsStorage.SignRequestAsync(Bucket.Account, request), null);
        }

        public Task<IEnumerable<IGsItem>> ListObjectsHierarchyAsync(bool includeVersions = false)
        {
            // Passes skipPlaceHolder false and flattenHierarchy true to the bucket listing, scoped
            // to this prefix.
            return Bucket.ListObjectsAsync(Prefix, this, false, true, includeVersions);
        }

        public Task<IEnumerable<IGsItem>> ListObjectsAsync(bool skipPlaceHolder, bool flattenHierarchy,
            bool includeVersions = false)
        {
            return Bucket.ListObjectsAsync(Prefix, this, skipPlaceHolder, flattenHierarchy, includeVersions);
        }

        public bool Equals(GsFolder other)
        {
            // Parent and Tag take no part in equality, so two references to the same prefix in the
            // same bucket are equal however they were reached.
            return Bucket.Equals(other.Bucket) && String.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            var other = obj as GsFolder;
            if (other != null)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.Bucket.GetHashCode() ^ Prefix.GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("Parent", Parent);
            info.AddValue("Bucket", Bucket);
        }
    }
}
