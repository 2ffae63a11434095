/*
 * Moves lifecycle rules between a bucket and its LifecycleModel. GetLifecycleConfigAsync fetches
 * the bucket's configuration on a thread-pool task and then loads it into Model.Rules.
 * SetLifecycleConfigAsync copies the current rules into a new configuration and sends it.
 */
using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class LifecycleController
    {
        public LifecycleModel Model { get; private set; }

        public LifecycleController(S3Bucket bucket)
        {
            Model = new LifecycleModel(bucket);
        }

        public Task SetLifecycleConfigAsync()
        {
            S3Bucket bucket = Model.Bucket;

            // Rules are copied on the calling thread before the background task starts, so later
            // additions or removals do not reach this request.
            var config = new S3LifecycleConfig();
            foreach (S3LifecycleRule r in Model.Rules)
            {
                config.Rules.Add(r);
            }

            return Task.Run(async () =>
                                {
                                    // An empty rule list sends null rather than an empty
                                    // configuration.
                                    await bucket.SetLifecycleAsync(config.Rules.Count > 0 ? config : null);
                                });
        }

        public async Task GetLifecycleConfigAsync()
        {
            S3Bucket bucket = Model.Bucket;

            S3LifecycleConfig config = await Task.Run(
                async () =>
                        {
                            S3LifecycleConfig data = await bucket.GetLifecycleAsync();
                            return data;
                        });

            // Runs after the await, back in the caller's context, so rules bound to UI controls
            // are refilled there.
            Model.SetLifecycle(config);
        }
    }
}
