namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    #region

    using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
    using TalraRo.CloudXplorer.AmazonS3.Properties;
    using TalraRo.CloudXplorer.Common;

    #endregion

    /// <summary>
    /// Command that applies server-side encryption (the bucket's policy, else AES256) by copying
    /// each object onto itself with that encryption, on the same items as <see cref="DecryptCommand"/>.
    /// </summary>
    class EncryptCommand : DecryptCommand
    {
        protected override string[] Confirmations
        {
            get { return new[] { Resources.EncryptBucket, Resources.EncryptFoldersAndObjects, Resources.EncryptObjects }; }
        }

        /// <summary>
        /// The bucket's default policy decides the method and key; without one, AES256 is used.
        /// </summary>
        protected override (S3EncryptionMethod Method, string KeyId) GetTargetEncryption(ObjectItem item)
        {
            var policy = IoC.Resolve<S3BucketEncryptionPolicyManager>().Get(item.Object.Bucket);
            return policy != null ? (policy.Method, policy.KeyArn) : (S3EncryptionMethod.AES256, null);
        }
    }
}
