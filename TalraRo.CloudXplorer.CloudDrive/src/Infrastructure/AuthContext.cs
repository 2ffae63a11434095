// The tokens of one signed-in account, as the token service returns them.
using System;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    internal class AuthContext
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonIgnore]
        public DateTime ExpiresAtUtc { get; set; }
    }
}
