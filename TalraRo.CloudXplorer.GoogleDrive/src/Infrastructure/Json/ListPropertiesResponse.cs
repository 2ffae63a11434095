namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A page of a file's properties.
    /// </summary>
    [DataContract]
    internal class ListPropertiesResponse
    {
        [DataMember(Name = "items", EmitDefaultValue = false)]
        public IEnumerable<Property> Value { get; set; }

        [DataMember(Name = "nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
