/*
 * When a routing rule applies: an HTTP error code, a key prefix, or both.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3RoutingRuleCondition
    {
        public string HttpErrorCode { get; set; }

        public string KeyPrefix { get; set; }
    }
}
