/*
 * A bucket's versioning status and whether deleting versions requires MFA.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3VersioningConfig
    {
        public bool EnableMfaDelete { get; set; }

        public S3VersioningStatus Status { get; set; }
    }
}
