/*
 * Where a bucket's access logs go: target bucket name and key prefix.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3LoggingConfig
    {
        public string Prefix { get; set; }

        public string BucketName { get; set; }
    }
}
