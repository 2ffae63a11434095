// Loads the selected files into the file properties model and sums their sizes.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class FilePropertiesController
    {
        public FilePropertiesModel Model { get; private set; }

        public FilePropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            Model = new FilePropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0].GetParent(), items.Cast<FileItem>().Select(x => x.File).ToArray());
        }

        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();
            var context = SynchronizationContext.Current;
            var items = Model.Items;
            var length = await Task.Run(() => items.Sum(x => x.Properties.Length.GetValueOrDefault()));

            if (!cancelCallback())
            {
                Model.CalcLength = length;
                updateCallback();
            }
        }
    }
}
