namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Newtonsoft.Json;

    /// <summary>
    /// Parent reference.
    /// </summary>
    [DataContract]
    internal class ParentReference
    {
        /// <summary>
        /// The id of the parent.
        /// </summary>
        [DataMember(Name = "id", EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// A link back to this reference.
        /// </summary>
        [DataMember(Name = "selfLink", EmitDefaultValue = false)]
        public string SelfLink { get; set; }

        /// <summary>
        /// A link to the parent.
        /// </summary>
        [DataMember(Name = "parentLink", EmitDefaultValue = false)]
        public string ParentLink { get; set; }

        /// <summary>
        /// Whether or not the parent is the root folder.
        /// </summary>
        [DataMember(Name = "isRoot", EmitDefaultValue = false)]
        public bool IsRoot { get; set; }

        /// <summary>
        /// Gets or sets a key/value object of additional data as defined by the service.
        /// </summary>
        /// <value>The additional data.</value>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
