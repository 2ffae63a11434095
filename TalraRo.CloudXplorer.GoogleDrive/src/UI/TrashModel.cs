/*
 * Holds the storage account whose trash TrashController lists and empties; it is set once when the
 * model is constructed.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal class TrashModel
    {
        public IStorageAccount Account { get; private set; }

        public TrashModel(IStorageAccount account)
        {
            this.Account = account;
        }
    }
}
