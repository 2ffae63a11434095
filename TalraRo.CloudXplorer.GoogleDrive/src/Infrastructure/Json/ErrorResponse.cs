namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Error response.
    /// </summary>
    [DataContract]
    internal class ErrorResponse
    {
        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        [DataMember(Name = "error")]
        public Error Error { get; set; }

        /// <summary>
        /// Gets or sets a key/value object of additional data as defined by the service.
        /// </summary>
        /// <value>The additional data.</value>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
