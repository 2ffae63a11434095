using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    /// <summary>
    /// Brings deleted objects back: each selected ghost (an older version shown in a listing with
    /// versions) is copied onto its key, so it becomes the live object again.
    /// </summary>
    internal class RestoreCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null || state.Items.Length == 0 || state.Items[0].StorageAccount.IsReadOnly)
            {
                return false;
            }
            return state.Items.OfType<ObjectItem>().Any(x => x.IsGhost && !x.Object.Properties.IsDeleteMarker);
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (!CanExecute(state))
            {
                return;
            }
            var items = state.Items.OfType<ObjectItem>().Where(x => x.IsGhost && !x.Object.Properties.IsDeleteMarker).ToList();
            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in items)
                    {
                        var version = item.Object;
                        var live = version.Parent == null
                            ? version.Bucket.GetObjectReference(version.Path)
                            : version.Parent.GetObjectReference(version.Name);
                        await live.CopyFromAsync(version, false);
                        NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, item.GetParent());
                    }
                });
            }
            catch (Exception ex)
            {
                TaskDialogMessageBox.Show(ApplicationHelper.Owner, string.Format(Error.CannotRestoreVersions, ex.GetExceptionMessage()),
                    Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
