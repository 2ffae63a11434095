/*
 * Redirect target: host, HTTP redirect code, protocol, and a replacement key prefix or a whole
 * replacement key.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3RoutingRuleRedirect
    {
        public string HostName { get; set; }

        public string HttpRedirect { get; set; }

        public string Protocol { get; set; }

        public string ReplaceKeyPrefix { get; set; }

        public string ReplaceKey { get; set; }
    }
}
