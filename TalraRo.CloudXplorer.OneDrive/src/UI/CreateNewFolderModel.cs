using System.Diagnostics.CodeAnalysis;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "No unmanaged resources directly owned by this class")]
    internal class CreateNewFolderModel
    {
        /// <summary>
        /// The item the new folder goes under, either an account or a folder.
        /// </summary>
        public ICloudItem Parent { get; private set; }

        public CreateNewFolderModel(ICloudItem parent)
        {
            Parent = parent;
        }
    }
}
