namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// A page of a file's revisions.
    /// </summary>
    [DataContract]
    internal class ListRevisionsResponse
    {
        [DataMember(Name = "items", EmitDefaultValue = false)]
        public IEnumerable<Item> Value { get; set; }

        [DataMember(Name = "nextPageToken")]
        public string NextPageToken { get; set; }
    }
}
