/*
 * One lifecycle rule: an id that must be non-empty (null or empty throws ArgumentNullException), a
 * key prefix, an enabled flag, an optional expiration and a transition list that starts empty.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3LifecycleRule
    {
        public string Id { get; private set; }

        public S3LifecycleRule(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            Id = id;
            Transitions = new List<S3LifecycleTransition>();
        }

        public string Prefix { get; set; }

        public bool Enabled { get; set; }

        public S3LifecycleRuleExpiration Expiration { get; set; }

        public List<S3LifecycleTransition> Transitions { get; private set; }
    }
}
