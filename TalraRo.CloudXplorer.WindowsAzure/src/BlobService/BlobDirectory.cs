/*
 * Represents a virtual folder inside a container as a blob-name prefix. Child directories and blob
 * references are built by appending to that prefix, and each listing call forwards the prefix and
 * this directory to Container.ListBlobs. Two directories are equal when they share a container and
 * prefix. Serialization stores Prefix, Parent and Container, and the display Name is always
 * recomputed from Prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Api developed similar to the Azure library for convenience
    /// when using different services
    /// </summary>
    [Serializable]
    public class BlobDirectory : IBlobItem, ISerializable
    {
        internal BlobDirectory(Container container, string prefix)
            : this(container, null, prefix)
        {
        }

        /// <summary>
        /// Parent stays null when the two-argument constructor is used. Name is derived from the
        /// prefix rather than passed in, so the two cannot disagree.
        /// </summary>
        internal BlobDirectory(Container container, BlobDirectory parent, string prefix)
        {
            Prefix = prefix;
            Parent = parent;
            Container = container;

            Name = BlobHelper.GetName(prefix);
        }

        /// <summary>
        /// To support de-serialization
        /// </summary>
        protected BlobDirectory(SerializationInfo info, StreamingContext context)
        {
            Prefix = (string)info.GetValue("Prefix", typeof(string));
            Parent = (BlobDirectory)info.GetValue("Parent", typeof(BlobDirectory));
            Container = (Container)info.GetValue("Container", typeof(Container));

            // Name is not among the serialized values, so it is rebuilt from Prefix the same way
            // the normal constructor does it.
            Name = BlobHelper.GetName(Prefix);
        }

        internal string Prefix { get; private set; }

        public object Tag { get; set; }

        public string Name { get; private set; }

        public Container Container { get; private set; }

        public BlobDirectory Parent { get; private set; }

        public override bool Equals(object obj)
        {
            BlobDirectory directory = obj as BlobDirectory;
            // Prefixes are compared case-sensitively under the current culture within the same
            // container. Any object that is not a BlobDirectory falls back to object.Equals.
            return directory != null ? Container.Equals(directory.Container) && string.Compare(Prefix, directory.Prefix, StringComparison.CurrentCulture) == 0 : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same two members Equals compares, so equal directories land in the same
            // bucket.
            return Container.GetHashCode() ^ Prefix.GetHashCode();
        }

        public BlobDirectory GetDirectoryReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // The join always ends in "/" because an empty string is joined last. For example,
            // Prefix "a/b/" and name "c/" become "a/b" + "/" + "c" + "/" = "a/b/c/".
            return new BlobDirectory(Container, this, string.Join("/", Prefix.TrimEnd('/'), name.TrimEnd('/'), string.Empty));
        }

        public IEnumerable<IBlobItem> ListBlobsHierarchy(ListingInclude includes)
        {
            // Same as ListBlobs(false, true, includes): placeholder blobs are not skipped and the
            // hierarchy is flattened.
            return Container.ListBlobs(Prefix, this, false, true, includes);
        }

        public IEnumerable<IBlobItem> ListBlobs(bool skipPlaceHolder, bool flattenHierarchy, ListingInclude includes)
        {
            return Container.ListBlobs(Prefix, this, skipPlaceHolder, flattenHierarchy, includes);
        }

        public IEnumerable<IBlobItem> ListBlobs()
        {
            // Skips placeholders, keeps the hierarchy unflattened, and requests no extra listing
            // data.
            return Container.ListBlobs(Prefix, this, true, false, ListingInclude.None);
        }

        public Blob GetBlobReference(BlobType type, string name)
        {
            // Any type other than PageBlob yields a block blob reference.
            return type == BlobType.PageBlob ? GetPageBlobReference(name) : GetBlockBlobReference(name);
        }

        public Blob GetBlockBlobReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // The name is appended to Prefix with no separator, so Prefix must already end in "/".
            // Only a local object is built here with Length -1, and nothing is sent.
            return GetBlobReference(new BlobProperties(Prefix + name) { Length = -1, BlobType = BlobType.BlockBlob });
        }


        public Blob GetPageBlobReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            return GetBlobReference(new BlobProperties(Prefix + name) { Length = -1, BlobType = BlobType.PageBlob });
        }

        internal Blob GetBlobReference(BlobProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // The blob type selects the concrete class, and both kinds get this directory as their
            // parent.
            return properties.BlobType == BlobType.PageBlob ? (Blob)new PageBlob(Container, this, properties) : new BlockBlob(Container, this, properties);
        }

        // workaround to create a "directory blob"
        public void Create()
        {
            // The folder is made visible by uploading an empty block blob named "$$$.$$$" under
            // the prefix.
            Blob blob = GetBlockBlobReference("$$$.$$$");
            blob.Put(new MemoryStream(new byte[0]));
        }

        public string Uri
        {
            // Container Uri ".../c" and prefix "a/" give ".../c/a/".
            get { return string.Join("/", Container.Uri, Prefix); }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            // Parent is serialized along with this directory, so the whole ancestor chain travels
            // with it.
            info.AddValue("Parent", Parent);
            info.AddValue("Container", Container);
        }
    }
}
