/*
 * Upload target for one bucket: the URL to send file data to and the token to authorise that
 * upload with.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    [DataContract]
    internal class UploadUrlResponse
    {
        [DataMember(Name = "bucketId", EmitDefaultValue = false)]
        public string BucketId { get; set; }

        [DataMember(Name = "uploadUrl", EmitDefaultValue = false)]
        public string Url { get; set; }

        /// <summary>
        /// The token is separate from the account's own credentials and is returned with this URL.
        /// </summary>
        [DataMember(Name = "authorizationToken", EmitDefaultValue = false)]
        public string Token { get; set; }

        [JsonExtensionData(ReadData = true)]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
