/*
 * Describes an unfinished multipart upload: an id that must be non-empty (null or empty throws
 * ArgumentNullException), its storage class, start time and initiator.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3MultipartUpload
    {
        public string Id { get; private set; }

        public S3MultipartUpload(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            Id = id;
        }

        public S3StorageClass StorageClass { get; set; }

        public DateTime CreatedAt { get; set; }

        public S3Owner InitiatedBy { get; set; }
    }
}
