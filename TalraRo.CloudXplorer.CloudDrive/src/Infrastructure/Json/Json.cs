// The JSON bodies of the Cloud Drive node API that the storage classes send and read.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json
{
    public class ContentProperties
    {
        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("contentType")]
        public string ContentType { get; set; }

        [JsonProperty("md5")]
        public string Md5 { get; set; }
    }

    public class File
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("parents")]
        public string[] Parents { get; set; }

        [JsonProperty("eTagResponse")]
        public string ETag { get; set; }

        [JsonProperty("modifiedDate")]
        public DateTime? ModifiedDate { get; set; }

        [JsonProperty("contentProperties")]
        public ContentProperties ContentProperties { get; set; }
    }

    public class FileList
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("nextToken")]
        public string NextToken { get; set; }

        [JsonProperty("data")]
        public File[] Data { get; set; }
    }

    public class Endpoint
    {
        [JsonProperty("contentUrl")]
        public string ContentUrl { get; set; }

        [JsonProperty("metadataUrl")]
        public string MetadataUrl { get; set; }
    }

    public class CreateFileRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("kind")]
        public string Kind { get; set; }

        [JsonProperty("parents", NullValueHandling = NullValueHandling.Ignore)]
        public string[] Parents { get; set; }
    }

    public class MoveFileRequest
    {
        [JsonProperty("fromParent")]
        public string FromParentId { get; set; }

        [JsonProperty("childId")]
        public string ItemId { get; set; }
    }

    public class RenameRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    public class Error
    {
        [JsonProperty("code", Required = Required.Always)]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    public class GeneralError
    {
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
