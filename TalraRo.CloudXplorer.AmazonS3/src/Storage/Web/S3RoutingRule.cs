/*
 * One website routing rule: a condition and the redirect applied when it matches.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3RoutingRule
    {
        public S3RoutingRuleCondition Condition { get; set; }

        public S3RoutingRuleRedirect Redirect { get; set; }
    }
}
