using System;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    /// <summary>
    /// Loads the chosen files into a FilePropertiesModel and adds up their sizes.
    /// </summary>
    internal class FilePropertiesController
    {
        public FilePropertiesModel Model { get; private set; }

        public FilePropertiesController(ICloudItem[] items)
        {
            if (items == null) throw new ArgumentNullException("items");

            Model = new FilePropertiesModel(items.Any(x => x.StorageAccount.AccountInfo.IsReadOnly));
            Model.SetItems(items[0].GetParent(), items.Cast<FileItem>().Select(x => x.File).ToArray());
        }

        /// <summary>
        /// The listed lengths are known, so the total needs no request; the callbacks keep the
        /// shape of the folder dialog's calculation.
        /// </summary>
        public Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            if (!cancelCallback())
            {
                Model.CalcLength = Model.Items.Sum(x => x.Properties.Length ?? 0);
                updateCallback();
            }

            return Task.FromResult(0);
        }
    }
}
