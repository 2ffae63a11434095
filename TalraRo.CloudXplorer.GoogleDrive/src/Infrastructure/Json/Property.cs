namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json
{
    using System.Runtime.Serialization;

    /// <summary>
    /// A custom file property.
    /// </summary>
    [DataContract]
    internal class Property
    {
        [DataMember(Name = "key", EmitDefaultValue = false)]
        public string Key { get; set; }

        [DataMember(Name = "value", EmitDefaultValue = false)]
        public string Value { get; set; }

        [DataMember(Name = "visibility", EmitDefaultValue = false)]
        public string Visibility { get; set; }
    }
}
