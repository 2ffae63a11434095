namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Request to create a new folder.
    /// </summary>
    [DataContract]
    internal class CreateFolderRequest
    {
        /// <summary>
        /// The folder name.
        /// </summary>
        [DataMember(Name = "title", EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// The parent resources.
        /// </summary>
        [DataMember(Name = "parents", EmitDefaultValue = false)]
        public IEnumerable<ParentReference> Parents { get; set; }

        /// <summary>
        /// The mime type.
        /// </summary>
        /// <value>The mime type.</value>
        [DataMember(Name = "mimeType", EmitDefaultValue = false)]
        public string MimeType { get; set; }

        /// <summary>
        /// Gets or sets a key/value object of additional data as defined by the service.
        /// </summary>
        /// <value>The additional data.</value>
        [JsonExtensionData(WriteData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
