/*
 * Holds a bucket's lifecycle rules in a list that starts empty and is never replaced.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3LifecycleConfig
    {
        public List<S3LifecycleRule> Rules { get; private set; }

        public S3LifecycleConfig()
        {
            Rules = new List<S3LifecycleRule>();
        }
    }
}
