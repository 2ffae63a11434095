using System;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    /// <summary>
    /// The JSON names match the token endpoint response.
    /// </summary>
    internal class AuthContext
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        /// <summary>
        /// Set from ExpiresIn when a response arrives and never read from JSON. Only this value
        /// decides when GetContext refreshes.
        /// </summary>
        [JsonIgnore]
        public DateTime ExpiresAtUtc { get; set; }
    }
}
