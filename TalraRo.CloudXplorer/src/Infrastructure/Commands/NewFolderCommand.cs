/*
 * Mirrors the container command for folders: a new folder is created under the current parent only
 * while the list is idle, nothing is selected, and the parent's storage manager reports it can
 * create one there.
 */
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Blocks creation while the list manager is still loading its contents.
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }

            if (state.Items != null && state.Items.Length > 0)
            {
                return false;
            }

            ICloudItem parentFolder = state.Parent;
            return
                (parentFolder != null) &&
                IoC.Resolve<IStorageManager>(parentFolder.StorageAccount.Type).CanCreateNewFolder(parentFolder);
        }

        public override void Execute(CommandState state)
        {
            // Repeats the guard so a direct call to Execute also respects these conditions.
            if (this.CanExecute(state))
            {
                ICloudItem parentFolder = state.Parent;
                if (parentFolder != null)
                {
                    IoC
                        .Resolve<IStorageManager>(parentFolder.StorageAccount.Type)
                        .CreateNewFolder(ApplicationHelper.HandleRef, parentFolder);
                }
            }
        }
    }
}
