using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class LifecycleRuleController
    {
        public LifecycleRuleModel Model { get; private set; }

        public LifecycleRuleController(S3Bucket bucket, S3LifecycleRule rule)
        {
            Model = new LifecycleRuleModel(bucket) { Rule = rule };
        }
    }

    internal class LifecycleRuleModel
    {
        public S3Bucket Bucket { get; private set; }

        /// <summary>
        /// The rule being edited (null for a new one); the form replaces it when OK is clicked.
        /// </summary>
        public S3LifecycleRule Rule { get; set; }

        public LifecycleRuleModel(S3Bucket bucket)
        {
            Bucket = bucket;
        }
    }
}
