/*
 * A bucket's website settings: an index document that must be non-empty and is fixed after
 * construction, an optional error document, an optional redirect for all requests, and a routing
 * rule list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3WebsiteConfig
    {
        public string ErrorDocument { get; set; }

        public string IndexDocument
        {
            get;
            private set;
        }

        public S3RoutingRuleRedirect RedirectAll { get; set; }

        public List<S3RoutingRule> Rules { get; private set; }

        public S3WebsiteConfig(string index)
        {
            if (string.IsNullOrEmpty(index))
            {
                throw new ArgumentNullException("index");
            }

            IndexDocument = index;
            Rules = new List<S3RoutingRule>();
        }
    }
}
