using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.Json
{
    /// <summary>
    /// The error body: <c>{"error": {"code": "...", "message": "..."}}</c>.
    /// </summary>
    class ErrorResponse
    {
        [JsonProperty("error")]
        public ErrorDetails Error { get; set; }

        public class ErrorDetails
        {
            [JsonProperty("code")]
            public string Code { get; set; }

            [JsonProperty("message")]
            public string Message { get; set; }
        }
    }
}
