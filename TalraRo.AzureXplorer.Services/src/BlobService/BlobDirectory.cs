using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Represents a virtual directory blob in the Windows Azure blob service.
    /// </summary>
    [Serializable]
    public class BlobDirectory : IBlobItem, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the BlobDirectory class with the specified container.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="prefix"></param>
        internal BlobDirectory(Container container, string prefix)
            : this(container, null, prefix)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BlobDirectory class with the specified container and a parent directory.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="parent"></param>
        /// <param name="prefix"></param>
        internal BlobDirectory(Container container, BlobDirectory parent, string prefix)
        {
            // Name is always derived from the prefix rather than stored on its own.
            Prefix = prefix;
            Parent = parent;
            Container = container;
            Name = BlobHelper.GetName(prefix);
        }

        #region Serialization

        /// <summary>
        /// Initializes a new instance of the BlobDirectory class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected BlobDirectory(SerializationInfo info, StreamingContext context)
        {
            // The keys must match GetObjectData. Name is not serialized and is rebuilt from
            // Prefix.
            Prefix = (string)info.GetValue("Prefix", typeof(string));
            // Parent is serialized too, so the whole chain up to the root travels with the object.
            Parent = (BlobDirectory)info.GetValue("Parent", typeof(BlobDirectory));
            Container = (Container)info.GetValue("Container", typeof(Container));
            Name = BlobHelper.GetName(Prefix);
        }

        #endregion

        /// <summary>
        /// Gets the prefix/name/path of this directory.
        /// </summary>
        internal string Prefix { get; private set; }

        /// <summary>
        /// Gets and sets and object.
        /// </summary>
        public object Tag { get; set; }

        /// <summary>
        /// Returns the absolute path of this blob starting with the container name.
        /// </summary>
        public string AbsolutePath { get { return Prefix; } }

        /// <summary>
        /// Returns the name of this directory.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Returns the container instance that this directory is defined in.
        /// </summary>
        public Container Container { get; private set; }

        /// <summary>
        /// Returns the parent directory of this directory. Returns null if this directory is the root folder of the container.
        /// </summary>
        public BlobDirectory Parent { get; private set; }

        #region Overrides

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals(object obj)
        {
            BlobDirectory other = obj as BlobDirectory;
            if (other != null)
            {
                // Two directories are equal when they have the same container and a prefix that
                // matches under the current culture.
                return (Container.Equals(other.Container) && (string.Compare(Prefix, other.Prefix, StringComparison.CurrentCulture) == 0));
            }
            // Any object that is not a BlobDirectory falls back to reference equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the same two fields that Equals compares.
            return Container.GetHashCode() ^ (Prefix.GetHashCode());
        }

        #endregion

        #region BlobDirectory

        /// <summary>
        /// Creates a reference to a virtual subdirectory of this directory.
        /// </summary>
        /// <param name="name">The name of the subdirectory.</param>
        /// <returns></returns>
        public BlobDirectory GetDirectoryReference(string name)
        {
            // Trailing slashes are trimmed and exactly one is added back, e.g. prefix "a/" and
            // name "b/" give "a/b/". The trailing empty element supplies that final slash.
            if (name == null) throw new ArgumentNullException("name");

            // Create a new BlobDirectory instance
            return new BlobDirectory(Container, this, string.Join("/", new[] { Prefix.TrimEnd('/'), name.TrimEnd('/'), String.Empty }));
        }

        /// <summary>
        /// Returns a list of the blobs and virtual subdirectories that are in this virtual directory.
        /// </summary>
        public IEnumerable<IBlobItem> ListBlobsHierarchy(bool includeSnapshots)
        {
            // Passing this directory as the parent links each returned item back to it.
            return Container.ListBlobs(Prefix, this, false, true, includeSnapshots);
        }

        /// <summary>
        /// Returns a list of the blobs in this virtual directory.
        /// </summary>
        public IEnumerable<IBlobItem> ListBlobs()
        {
            return Container.ListBlobs(Prefix, this, true, false, false);
        }

        /// <summary>
        /// Creates a reference to a blob in this container. The blob can be concrete or virtual.
        /// It does not currently check if the blob/path on the server.
        /// </summary>
        /// <param name="type">The type of blob to create.</param>
        /// <param name="name">Name of the blob to create a reference for.</param>
        /// <returns>An instance of the PageBlob or BlockBlob class.</returns>
        public Blob GetBlobReference(BlobType type, string name)
        {
            // Any type other than PageBlob yields a block blob reference.
            if (type == BlobType.PageBlob)
            {
                return GetPageBlobReference(name);
            }
            else
            {
                return GetBlockBlobReference(name);
            }
        }

        /// <summary>
        /// Creates a reference to a blob in this container. The blob can be concrete or virtual.
        /// It does not currently check if the blob/path on the server.
        /// </summary>
        /// <param name="name">Name of the blob to create a reference for.</param>
        /// <returns>Block blob object</returns>
        public Blob GetBlockBlobReference(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            // The blob name is the prefix followed by name, unchanged, e.g. "a/b/" + "c.txt" gives
            // "a/b/c.txt".
            return GetBlobReference(new BlobProperties(Prefix + name) { Length = -1, BlobType = BlobType.BlockBlob });
        }

        /// <summary>
        /// Creates a reference to a blob in this container. The blob can be concrete or virtual.
        /// It does not currently check if the blob/path on the server.
        /// </summary>
        /// <param name="name">Name of the blob to create a reference for.</param>
        /// <returns>Page blob object</returns>
        public Blob GetPageBlobReference(string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            return GetBlobReference(new BlobProperties(Prefix + name) { Length = -1, BlobType = BlobType.PageBlob });
        }

        /// <summary>
        /// Creates a reference to a blob in this container. The blob can be concrete or virtual.
        /// It does not currently check if the blob/path on the server.
        /// </summary>
        /// <param name="properties"></param>
        /// <returns>An instance of the PageBlob or BlockBlob class.</returns>
        internal Blob GetBlobReference(BlobProperties properties)
        {
            if (properties == null) throw new ArgumentNullException("properties");
            // A type other than PageBlob yields a BlockBlob.
            return (properties.BlobType == BlobType.PageBlob)
                       ? (Blob)new PageBlob(Container, this, properties)
                       : new BlockBlob(Container, this, properties);
        }

        /// <summary>
        /// Creates the directory in Blob Storage service.
        /// </summary>
        public void Create()
        {
            // Create a temporary blob inside this virtual directory 
            Blob blob = GetBlockBlobReference("$$$.$$$");
            // Blob storage has no real folders; a folder exists while some blob carries its
            // prefix. An empty blob named "$$$.$$$" is uploaded in a single request to make the
            // prefix exist.
            blob.Put(new MemoryStream(new byte[0]));
        }

        #endregion

        /// <summary>
        /// The container URI and the prefix are joined with "/". The prefix ends in "/" when it was
        /// built by GetDirectoryReference.
        /// </summary>
        public string Uri { get { return String.Join("/", new[] { Container.Uri, Prefix }); } }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key names must match those read by the deserializing constructor.
            info.AddValue("Prefix", Prefix);
            info.AddValue("Parent", Parent);
            info.AddValue("Container", Container);
        }
    }
}
