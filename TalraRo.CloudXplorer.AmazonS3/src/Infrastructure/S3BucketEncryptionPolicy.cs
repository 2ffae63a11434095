/*
 * Holds one bucket's chosen encryption method and optional key ARN.
 */
namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    internal class S3BucketEncryptionPolicy
    {
        public S3Bucket Bucket { get; set; }

        public S3EncryptionMethod Method { get; set; }

        public string KeyArn { get; set; }
    }
}
