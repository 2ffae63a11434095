using Newtonsoft.Json;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.Json
{
    /// <summary>
    /// The WebHDFS LISTSTATUS answer: <c>{"FileStatuses": {"FileStatus": [...]}}</c>.
    /// </summary>
    class ListStatusResponse
    {
        [JsonProperty("FileStatuses")]
        public FileStatuses FileStatuses { get; set; }
    }

    class FileStatuses
    {
        [JsonProperty("FileStatus")]
        public List<FileStatus> FileStatus { get; set; }
    }

    /// <summary>
    /// One entry: its name within the folder, FILE or DIRECTORY, its length and its time (ms since 1970, UTC).
    /// </summary>
    class FileStatus
    {
        [JsonProperty("pathSuffix")]
        public string PathSuffix { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("length")]
        public long Length { get; set; }

        [JsonProperty("modificationTime")]
        public long ModificationTime { get; set; }
    }
}
