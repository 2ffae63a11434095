/*
 * One uploaded part of a multipart upload: a number fixed at construction, with its size,
 * last-modified time and ETag.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3Part
    {
        public int Number { get; private set; }

        public long Size { get; set; }

        public DateTime LastModified { get; set; }

        public string ETag { get; set; }

        public S3Part(int number)
        {
            Number = number;
        }
    }
}
