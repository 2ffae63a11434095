namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Item.
    /// </summary>
    [DataContract]
    internal class Item
    {
        /// <summary>
        /// The id.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// The title.
        /// </summary>
        [DataMember(Name = "title", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// The mime type.
        /// </summary>
        [DataMember(Name = "mimeType", EmitDefaultValue = false)]
        public string MimeType { get; set; }

        /// <summary>
        /// The description.
        /// </summary>
        [DataMember(Name = "description", EmitDefaultValue = false)]
        public string Description { get; set; }

        /// <summary>
        /// The etag.
        /// </summary>
        [DataMember(Name = "etag", EmitDefaultValue = false)]
        public string Etag { get; set; }

        /// <summary>
        /// Is the item shared or not.
        /// </summary>
        [DataMember(Name = "shared", EmitDefaultValue = false)]
        public bool IsShared { get; set; }

        /// <summary>
        /// The version.
        /// </summary>
        [DataMember(Name = "version", EmitDefaultValue = false)]
        public long? Version { get; set; }

        /// <summary>
        /// The web content link.
        /// </summary>
        [DataMember(Name = "webContentLink", EmitDefaultValue = false)]
        public string WebContentLink { get; set; }

        /// <summary>
        /// The web view link.
        /// </summary>
        [DataMember(Name = "webViewLink", EmitDefaultValue = false)]
        public string WebViewLink { get; set; }

        /// <summary>
        /// The icon link.
        /// </summary>
        [DataMember(Name = "iconLink", EmitDefaultValue = false)]
        public string IconLink { get; set; }

        /// <summary>
        /// The thumbnail link.
        /// </summary>
        [DataMember(Name = "thumbnailLink", EmitDefaultValue = false)]
        public string ThumbnailLink { get; set; }

        /// <summary>
        /// The down load url.
        /// </summary>
        [DataMember(Name = "downloadUrl", EmitDefaultValue = false)]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// The created date.
        /// </summary>
        [DataMember(Name = "createdDate", EmitDefaultValue = false)]
        public DateTimeOffset? CreatedDateTime { get; set; }

        /// <summary>
        /// The md5 checksum.
        /// </summary>
        [DataMember(Name = "md5Checksum", EmitDefaultValue = false)]
        public string Md5Checksum { get; set; }

        /// <summary>
        /// The size.
        /// </summary>
        [DataMember(Name = "fileSize", EmitDefaultValue = false)]
        public long? Size { get; set; }

        /// <summary>
        /// The head revision id.
        /// </summary>
        [DataMember(Name = "headRevisionId", EmitDefaultValue = false)]
        public string HeadRevisionId { get; set; }

        /// <summary>
        /// The idenity of who shared the item.
        /// </summary>
        [DataMember(Name = "sharingUser", EmitDefaultValue = false)]
        public Identity SharedBy { get; set; }

        /// <summary>
        /// The idenity of who last modified the item.
        /// </summary>
        [DataMember(Name = "lastModifyingUser", EmitDefaultValue = false)]
        public Identity LastModifiedBy { get; set; }

        /// <summary>
        /// The owners.
        /// </summary>
        [DataMember(Name = "owners", EmitDefaultValue = false)]
        public IdentitySet Owners { get; set; }

        /// <summary>
        /// The parent references.
        /// </summary>
        [DataMember(Name = "parents", EmitDefaultValue = false)]
        public IEnumerable<ParentReference> Parents { get; set; }

        /// <summary>
        /// The permissions.
        /// </summary>
        [DataMember(Name = "permissions", EmitDefaultValue = false)]
        public IEnumerable<Permission> Permissions { get; set; }

        /// <summary>
        /// The last modified date.
        /// </summary>
        [DataMember(Name = "modifiedDate", EmitDefaultValue = false)]
        public DateTimeOffset? LastModifiedDateTime { get; set; }

        /// <summary>
        /// The original file name.
        /// </summary>
        [DataMember(Name = "originalFilename", EmitDefaultValue = false)]
        public string OriginalFileName { get; set; }

        /// <summary>
        /// The export links.
        /// </summary>
        [DataMember(Name = "exportLinks", EmitDefaultValue = false)]
        public IDictionary<string, string> ExportLinks { get; set; }

        /// <summary>
        /// Gets or sets a key/value object of additional data as defined by the service.
        /// </summary>
        /// <value>The additional data.</value>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
