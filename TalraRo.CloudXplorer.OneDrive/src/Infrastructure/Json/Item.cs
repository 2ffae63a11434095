using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure.Json
{
    /// <summary>
    /// A drive item as the service returns it (a file, a folder, or an item shared from another drive).
    /// </summary>
    internal class Item
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("size")]
        public long? Size { get; set; }

        [JsonProperty("eTag")]
        public string ETag { get; set; }

        [JsonProperty("createdDateTime")]
        public DateTime? CreatedDateTime { get; set; }

        [JsonProperty("lastModifiedDateTime")]
        public DateTime? LastModifiedDateTime { get; set; }

        [JsonProperty("webUrl")]
        public string WebUrl { get; set; }

        [JsonProperty("@content.downloadUrl")]
        public string DownloadUrl { get; set; }

        [JsonProperty("parentReference")]
        public ItemReference ParentReference { get; set; }

        [JsonProperty("folder")]
        public Folder Folder { get; set; }

        [JsonProperty("file")]
        public FileFacet File { get; set; }

        [JsonProperty("remoteItem")]
        public Item RemoteItem { get; set; }
    }

    /// <summary>
    /// Points at an item by id, drive id or path.
    /// </summary>
    internal class ItemReference
    {
        [JsonProperty("driveId", NullValueHandling = NullValueHandling.Ignore)]
        public string DriveId { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("path", NullValueHandling = NullValueHandling.Ignore)]
        public string Path { get; set; }
    }

    /// <summary>
    /// The folder facet; its presence marks an item as a folder.
    /// </summary>
    internal class Folder
    {
        [JsonProperty("childCount", NullValueHandling = NullValueHandling.Ignore)]
        public int? ChildCount { get; set; }
    }

    /// <summary>
    /// The file facet; its presence marks an item as a file.
    /// </summary>
    internal class FileFacet
    {
        [JsonProperty("mimeType", NullValueHandling = NullValueHandling.Ignore)]
        public string MimeType { get; set; }
    }

    /// <summary>
    /// One page of children; NextLink addresses the next page.
    /// </summary>
    internal class ItemCollection
    {
        [JsonProperty("value")]
        public List<Item> Value { get; set; }

        [JsonProperty("@odata.nextLink")]
        public string NextLink { get; set; }
    }

    internal class CreateFolderRequest
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("folder")]
        public Folder Folder { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    internal class CopyMoveRequest
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty("parentReference", NullValueHandling = NullValueHandling.Ignore)]
        public ItemReference Parent { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    internal class RenameRequest
    {
        [JsonProperty("name")]
        public string NewName { get; set; }
    }

    /// <summary>
    /// Asks the service to create a file from the content at a URL.
    /// </summary>
    internal class UploadFromUrlRequest
    {
        [JsonProperty("@content.sourceUrl")]
        public string SourceUrl { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("file")]
        public FileFacet File { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    internal class UploadSessionRequest
    {
        [JsonProperty("item")]
        public IDictionary<string, object> Item { get; set; }
    }

    internal class UploadSession
    {
        [JsonProperty("uploadUrl")]
        public string UploadUrl { get; set; }

        [JsonProperty("expirationDateTime")]
        public DateTime? ExpirationDateTime { get; set; }

        [JsonProperty("nextExpectedRanges")]
        public List<string> NextExpectedRanges { get; set; }
    }

    /// <summary>
    /// The status a copy monitor reports.
    /// </summary>
    internal class OperationStatus
    {
        [JsonProperty("operation")]
        public string Operation { get; set; }

        [JsonProperty("percentageComplete")]
        public double PercentageComplete { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("resourceId")]
        public string ResourceId { get; set; }

        [JsonProperty("statusDescription")]
        public string StatusDescription { get; set; }
    }

    internal class ErrorResponse
    {
        [JsonProperty("error")]
        public ErrorDetail Error { get; set; }
    }

    internal class ErrorDetail
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
