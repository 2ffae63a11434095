using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.Commands
{
    /// <summary>
    /// Brings deleted or noncurrent objects back: each selected ghost (an older generation shown
    /// in a listing with versions) is copied onto its name, so it becomes the live object again.
    /// </summary>
    internal class RestoreCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null || state.Items.Length == 0 || state.Items[0].StorageAccount.IsReadOnly) return false;

            return state.Items.OfType<ObjectItem>().Any(x => x.IsGhost);
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (!CanExecute(state)) return;

            var items = state.Items.OfType<ObjectItem>().Where(x => x.IsGhost).ToList();
            try
            {
                foreach (var item in items)
                {
                    var version = item.Object;
                    var live = version.Parent == null ? version.Bucket.GetObjectReference(version.Path) : version.Parent.GetObjectReference(version.Name);
                    await live.CopyFromAsync(version);
                    NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, item.GetParent());
                }
            }
            catch (Exception ex)
            {
                TaskDialogMessageBox.Show(ApplicationHelper.Owner, string.Format(Error.CannotRestoreVersions, ex.GetExceptionMessage()),
                    Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
