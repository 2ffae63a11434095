/*
 * Plain data types for the OneDrive side: AuthContext maps a token response's snake_case JSON
 * fields to properties, and AsyncOperation holds an operation's name, progress percentage, status,
 * location and error text.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    internal class AuthContext
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
        [JsonProperty("scope")]
        public string Scope { get; set; }
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        /// <summary>
        /// Skipped by JSON reading and writing, so it stays at its default unless code sets it.
        /// </summary>
        [JsonIgnore]
        public DateTime ExpiresAtUtc { get; set; }
    }

    [Serializable]
    internal class AsyncOperation
    {
        public string Operation { get; set; }

        public int Percentage { get; set; }

        public AsyncOperationStatus Status { get; set; }

        public string Location { get; set; }

        public string ErrorMessage { get; set; }
    }
}
