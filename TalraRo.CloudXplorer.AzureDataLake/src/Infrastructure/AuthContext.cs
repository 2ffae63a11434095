using System;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// The tokens of one signed-in account, as the token endpoint returns them.
    /// </summary>
    public class AuthContext
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonIgnore]
        public DateTime ExpiresAtUtc { get; set; }

        [JsonIgnore]
        public string TenantId { get; set; }
    }
}
