namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// The metadata of a file upload.
    /// </summary>
    [DataContract]
    internal class CreateFileRequest
    {
        [DataMember(Name = "title", EmitDefaultValue = false)]
        public string Name { get; set; }

        [DataMember(Name = "mimeType", EmitDefaultValue = false)]
        public string MimeType { get; set; }

        [DataMember(Name = "parents", EmitDefaultValue = false)]
        public IEnumerable<ParentReference> Parents { get; set; }
    }
}
