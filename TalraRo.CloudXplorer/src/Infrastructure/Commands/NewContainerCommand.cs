/*
 * Creates a new container under the current parent item only when the list is idle, no items are
 * selected, and the storage manager resolved for the parent's account type allows it. Execute
 * repeats the CanExecute check itself, so callers need not.
 */
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class NewContainerCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }

            // A selection of one or more items disables creation; a null or empty array does not.
            if (state.Items != null && state.Items.Length > 0)
            {
                return false;
            }

            ICloudItem parentFolder = state.Parent;
            // The short-circuit keeps a null parent from being dereferenced for its account type.
            return (parentFolder != null) && IoC
                .Resolve<IStorageManager>(parentFolder.StorageAccount.Type)
                .CanCreateNewContainer(parentFolder);
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                ICloudItem parentFolder = state.Parent;
                if (parentFolder != null)
                {
                    IoC
                        .Resolve<IStorageManager>(parentFolder.StorageAccount.Type)
                        .CreateNewContainer(ApplicationHelper.HandleRef, parentFolder);
                }
            }
        }
    }
}
