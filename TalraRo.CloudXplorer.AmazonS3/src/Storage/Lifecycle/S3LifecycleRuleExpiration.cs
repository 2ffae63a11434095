/*
 * When objects expire: a fixed date or a number of days, both optional.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3LifecycleRuleExpiration
    {
        public DateTime? AbsoluteDate { get; set; }

        public int? Days { get; set; }
    }
}
