/*
 * Holds the bucket whose encryption policy the encryption dialog edits; the bucket is fixed at
 * construction.
 */
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class EncryptionModel
    {
        public S3Bucket Bucket { get; private set; }

        public EncryptionModel(S3Bucket bucket)
        {
            Bucket = bucket;
        }
    }
}
