namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A page of a file's permissions.
    /// </summary>
    [DataContract]
    internal class ListPermissionsResponse
    {
        [DataMember(Name = "items", EmitDefaultValue = false)]
        public IEnumerable<Permission> Value { get; set; }

        [DataMember(Name = "nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
