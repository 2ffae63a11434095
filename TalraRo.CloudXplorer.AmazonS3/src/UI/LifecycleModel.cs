/*
 * Holds a bucket and a bindable list of its lifecycle rules. SetLifecycle replaces the list
 * contents from a configuration and treats null as no rules.
 */
using System.ComponentModel;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class LifecycleModel
    {
        public S3Bucket Bucket { get; private set; }

        public BindingList<S3LifecycleRule> Rules { get; private set; }

        public LifecycleModel(S3Bucket bucket)
        {
            Bucket = bucket;
            Rules = new BindingList<S3LifecycleRule>();
        }

        public void SetLifecycle(S3LifecycleConfig config)
        {
            // List-change events are suspended while refilling, so bound controls get one reset
            // instead of an event per item. The finally block turns events back on even if adding
            // throws.
            Rules.RaiseListChangedEvents = false;
            try
            {
                Rules.Clear();
                if (config != null)
                {
                    foreach (var rule in config.Rules)
                    {
                        Rules.Add(rule);
                    }
                }
            }
            finally
            {
                Rules.RaiseListChangedEvents = true;
                Rules.ResetBindings();
            }
        }
    }
}
