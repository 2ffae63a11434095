/*
 * Lets the user pick several local files and hands their paths to the selected item's storage
 * manager with ForceOverwrite, so same-named targets are replaced.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonUploadFilesCommand : RibbonUploadBaseCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUploadFiles; }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;

                if (item != null)
                {
                    // Multiselect lets FileNames hold every chosen path; if the dialog is
                    // cancelled, nothing is uploaded.
                    using (var dialog = new OpenFileDialog { Filter = Properties.Resources.AllFiles, Title = Properties.Resources.UploadFilesTitle, Multiselect = true, DereferenceLinks = false, SupportMultiDottedExtensions = true})
                    {
                        if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // The call is not awaited, so the finally block resets the wait cursor
                            // as soon as the upload has been started.
                            IoC.Resolve<IStorageManager>(item.StorageAccount.Type).UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, item, UploadBehavior.ForceOverwrite);
                        }
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
