/*
 * Holds an S3 access control list: an owner, required and fixed at construction, and a mutable
 * list of grants that starts empty.
 */
using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3AccessControlPolicy
    {
        public S3Owner Owner { get; private set; }

        public S3AccessControlPolicy(S3Owner owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            Owner = owner;
            Grants = new List<S3Grant>();
        }

        public List<S3Grant> Grants { get; private set; }
    }
}
