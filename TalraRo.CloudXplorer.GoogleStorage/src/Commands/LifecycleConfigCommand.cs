using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.UI;

namespace TalraRo.CloudXplorer.GoogleStorage.Commands
{
    /// <summary>
    /// Opens the lifecycle rules of the selected bucket.
    /// </summary>
    internal class LifecycleConfigCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            var item = GetItem(state);
            if (item != null && item.StorageAccount.IsReadOnly) return false;

            return item is BucketItem;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            using (var form = new LifecycleForm(((BucketItem)GetItem(state)).Bucket))
            {
                form.ShowDialog(ApplicationHelper.Owner);
            }
        }

        private static ICloudItem GetItem(CommandState state)
        {
            return state.Items != null && state.Items.Length > 0 ? state.Items.First() : state.Parent;
        }
    }
}
