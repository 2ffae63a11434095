/*
 * Moves objects to a storage class on a fixed date or after a number of days.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3LifecycleTransition
    {
        public DateTime? AbsoluteDate { get; set; }

        public int? Days { get; set; }

        public S3StorageClass StorageClass { get; set; }
    }
}
