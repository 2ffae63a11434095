/*
 * Loads the file properties model from the selected items. These must be a non-empty array of file
 * items, and the parent is taken from the first item.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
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

            this.Model = new FilePropertiesModel();

            this.Model.SetItems(items[0].GetParent(), items.Cast<FileItem>().Select(x => x.File).ToArray());
        }
    }
}
