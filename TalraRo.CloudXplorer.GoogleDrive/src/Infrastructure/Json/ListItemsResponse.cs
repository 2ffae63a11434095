namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Response to a list files request.
    /// </summary>
    [DataContract]
    internal class ListItemsResponse
    {
        /// <summary>
        /// The files.
        /// </summary>
        [DataMember(Name = "items", EmitDefaultValue = false)]
        public IEnumerable<Item> Value { get; set; }

        /// <summary>
        /// The next page token.
        /// </summary>
        [DataMember(Name = "nextPageToken")]
        public string NextPageToken { get; set; }

        /// <summary>
        /// Gets or sets a key/value object of additional data as defined by the service.
        /// </summary>
        /// <value>The additional data.</value>
        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
