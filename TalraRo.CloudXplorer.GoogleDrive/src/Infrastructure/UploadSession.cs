namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    /// <summary>
    /// An unfinished resumable upload: the session address the service gave for a target file.
    /// </summary>
    public class UploadSession
    {
        public string TargetPath { get; set; }

        public string UploadId { get; set; }

        public long Length { get; set; }
    }
}
