/*
 * Represents a virtual folder in a blob container, defined by a name prefix that ends in '/' and
 * linked to its container and parent folder. It derives child folder prefixes and builds typed
 * blob references by joining the prefix and a blob name. It sends listing calls to the container
 * with this prefix and itself as parent. Creating a folder writes an empty placeholder block blob,
 * because the folder itself is only a shared prefix.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    [Serializable]
    public class Folder : IBlobItem, System.Runtime.Serialization.ISerializable, IEquatable<Folder>
    {
        /// <summary>
        /// Builds a folder that has no parent folder.
        /// </summary>
        internal Folder(Container container, string prefix)
            : this(container, null, prefix)
        { }

        internal Folder(Container container, Folder parent, string prefix)
        {
            Prefix = prefix;
            Parent = parent;
            Container = container;
        }

        protected Folder(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Parent is restored recursively, so deserializing a folder also rebuilds its whole
            // ancestor chain.
            Prefix = info.GetValue("Prefix", typeof(string)) as string;
            Parent = info.GetValue("Parent", typeof(Folder)) as Folder;
            Container = info.GetValue("Container", typeof(Container)) as Container;
        }

        internal string Prefix { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// Last non-empty segment of the prefix: "a/b/" gives "b". An empty prefix has no segments,
        /// so the result is null.
        /// </summary>
        public string Name
        {
            get { return Prefix.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault(); }
        }

        public Container Container { get; private set; }

        public Folder Parent { get; private set; }

        /// <summary>
        /// Parent and Tag are not compared: equality depends only on the container and a
        /// culture-sensitive prefix match.
        /// </summary>
        public bool Equals(Folder other)
        {
            return Container.Equals(other.Container) && String.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Folder;

            if (other != null)
                return Equals(other);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the same two values that Equals compares.
            return Container.GetHashCode() ^ Prefix.GetHashCode();
        }

        public Folder GetFolderReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            // Joins the trimmed prefix, the trimmed name and an empty string, so the result always
            // ends in '/': prefix "a/b/" with name "c" or "c/" gives "a/b/c/".
            return new Folder(Container, this, String.Join("/",
                                                           Prefix.TrimEnd('/'),
                                                           name.TrimEnd('/'),
                                                           String.Empty)); // add trailing '/' at the end
        }

        /// <summary>
        /// Lists everything under the prefix, flattened, with placeholder blobs included, using the
        /// caller's include flags.
        /// </summary>
        public Task<IEnumerable<IBlobItem>> ListBlobsHierarchyAsync(ListInclude includes)
        {
            return Container.ListBlobsAsync(Prefix,
                                            parent: this,
                                            skipPlaceHolder: false,
                                            flattenHierarchy: true, 
                                            includes: includes);
        }

        public Task<IEnumerable<IBlobItem>> ListBlobsAsync(bool skipPlaceHolder, bool flattenHierarchy, ListInclude includes)
        {
            return Container.ListBlobsAsync(Prefix,
                                            parent: this,
                                            skipPlaceHolder: skipPlaceHolder,
                                            flattenHierarchy: flattenHierarchy,
                                            includes: includes);
        }

        /// <summary>
        /// Default listing: only the folder's direct level, with placeholder blobs hidden and no
        /// extra include flags.
        /// </summary>
        public Task<IEnumerable<IBlobItem>> ListBlobsAsync()
        {
            return Container.ListBlobsAsync(Prefix,
                                            parent: this, 
                                            skipPlaceHolder: true,
                                            flattenHierarchy: false,
                                            includes: ListInclude.None);
        }
        
        /// <summary>
        /// Page and append types get their own references; any other type value gives a block blob.
        /// </summary>
        public Blob GetBlobReference(BlobType type, string name)
        {
            if (type == BlobType.PageBlob)
                return GetPageBlobReference(name);

            if (type == BlobType.AppendBlob)
                return GetAppendBlobReference(name);

            return GetBlockBlobReference(name);
        }

        public Blob GetAppendBlobReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            // The blob name is the prefix plus the name, so the prefix is expected to end in '/'.
            // Length is set to -1 instead of a real size, because no length has been read for this
            // reference.
            return GetBlobReference(
                new BlobProperties(Prefix + name)
                {
                    Length = -1L,
                    BlobType = BlobType.AppendBlob
                });
        }

        public Blob GetBlockBlobReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            return GetBlobReference(
                new BlobProperties(Prefix + name)
                    {
                        Length = -1L,
                        BlobType = BlobType.BlockBlob
                    });
        }

        public Blob GetPageBlobReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            return GetBlobReference(
                new BlobProperties(Prefix + name)
                    {
                        Length = -1L,
                        BlobType = BlobType.PageBlob
                    });
        }

        /// <summary>
        /// Picks the blob class from properties.BlobType and gives the new blob this folder and its
        /// container. Any type other than page or append gives a BlockBlob.
        /// </summary>
        internal Blob GetBlobReference(BlobProperties properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            if (properties.BlobType == BlobType.PageBlob)
                return new PageBlob(Container, this, properties);

            if (properties.BlobType == BlobType.AppendBlob)
                return new AppendBlob(Container, this, properties);

            return new BlockBlob(Container, this, properties);
        }

        public Task CreateAsync()
        {
            // Uploads a zero-byte stream, so the folder prefix exists in storage even when the
            // folder holds no real blobs.
            return GetBlockBlobReference("$$$.$$$").PutAsync(new MemoryStream(new Byte[0]));
        }

        public string Uri
        {
            get
            {
                // Takes the container URI's path part without a trailing '/' and appends the
                // prefix with its slashes trimmed. Then it re-adds the container's query string,
                // if it has one. For example, a container path ending in "/c" and the prefix
                // "a/b/" give a path ending in "/c/a/b", plus the container's query.
                var uri = new Uri(Container.Uri);

                string newUri = String.Format("{0}/{1}",
                                              uri.GetLeftPart(UriPartial.Path).TrimEnd('/'),
                                              Prefix.Trim('/'));

                if (!String.IsNullOrEmpty(uri.Query))
                    newUri += uri.Query;

                return newUri;
            }
        }

        /// <summary>
        /// Tag is not written, so it is lost when the folder is serialized.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("Parent", Parent);
            info.AddValue("Container", Container);
        }
    }
}
