/*
 * Wraps an EncryptionModel for the given bucket; the encryption dialog creates it and reaches the
 * bucket through Model.
 */
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class EncryptionController
    {
        public EncryptionModel Model { get; private set; }

        public EncryptionController(S3Bucket bucket)
        {
            Model = new EncryptionModel(bucket);
        }
    }
}
