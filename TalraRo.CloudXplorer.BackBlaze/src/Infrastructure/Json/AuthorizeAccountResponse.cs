using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json
{
    /// <summary>
    /// The answer to b2_authorize_account: the token and the addresses the other calls go to.
    /// </summary>
    [DataContract]
    internal class AuthorizeAccountResponse
    {
        [DataMember(Name = "accountId", EmitDefaultValue = false)]
        public string AccountId { get; set; }

        [DataMember(Name = "authorizationToken", EmitDefaultValue = false)]
        public string Token { get; set; }

        [DataMember(Name = "apiUrl", EmitDefaultValue = false)]
        public string ApiUrl { get; set; }

        [DataMember(Name = "downloadUrl", EmitDefaultValue = false)]
        public string DownloadUrl { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }
}
