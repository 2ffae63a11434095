using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal class BucketPropertiesController
    {
        public BucketPropertiesModel Model { get; private set; }

        /// <summary>
        /// Items must be bucket items; the parent comes from the first.
        /// </summary>
        public BucketPropertiesController(ICloudItem[] items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            Model = new BucketPropertiesModel();
            Model.SetItems(items[0].GetParent(), items.Cast<BucketItem>().Select(x => x.Bucket).ToArray());
        }

        /// <summary>
        /// Adds up the sizes of every stored file version of each bucket, one bucket at a time,
        /// showing the running total; stops once cancelCallback reports true.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();
            try
            {
                foreach (var bucket in Model.Items)
                {
                    var files = await Task.Run(() => new BackBlazeStorage(bucket.Account).ListFilesAsync(bucket, null, true, CancellationToken.None));
                    if (cancelCallback())
                        return;
                    Model.CalcLength = Model.CalcLength.GetValueOrDefault() + files.Sum(x => x.Properties.Length ?? 0);
                    updateCallback();
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            if (!cancelCallback() && !Model.CalcLength.HasValue)
            {
                Model.CalcLength = 0;
                updateCallback();
            }
        }
    }
}
