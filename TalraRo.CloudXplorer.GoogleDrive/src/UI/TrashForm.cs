/*
 * A dialog that shows the trashed items of one account and lets the user restore or permanently
 * delete the selected items, or empty the whole trash. The Load event triggers the first refresh,
 * which fills the list through TrashController.ListAsync. Each action handler disables the list
 * and buttons, awaits the work, returns early if the form was disposed meanwhile, and re-enables
 * the controls in a finally block. Restore and delete go through ExecuteAsync, which processes the
 * items in parallel behind a progress dialog and records the finished ones in completedItems. The
 * handlers then remove only the rows for those finished items.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    #region TrashForm Class

    /// <summary>
    /// Represents the trash form;
    /// </summary>
    internal partial class TrashForm : Form
    {
        /// <summary>
        /// Attribute set requested from ShellInfoHelper for every row; the same value is used for
        /// each item.
        /// </summary>
        private const ShellInfoAttributes ShellAttributes = (ShellInfoAttributes)245;

        /// <summary>
        /// Items the last ExecuteAsync run finished; only their rows are removed afterwards.
        /// </summary>
        private readonly List<ICloudItem> completedItems = new List<ICloudItem>();

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="TrashForm"/> class.
        /// </summary>
        /// <param name="account">The account holding the trash.</param>
        public TrashForm(IStorageAccount account)
        {
            // Creates the designer controls and wires their events, including Load, which starts
            // the first refresh.
            InitializeComponent();

            FormHelper.Init(this);

            this.Controller = new TrashController(account);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public TrashController Controller { get; private set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Restores or deletes items in parallel behind a progress dialog. Callers pass at least
        /// one item, because items[0] supplies the account shown in the source label. Errors other
        /// than cancellation are reported here and not rethrown, so the caller always goes on to
        /// remove the rows of the items that did finish.
        /// </summary>
        private async Task ExecuteAsync(ICloudItem[] items, bool restore)
        {
            // Captured on the UI thread so that the worker callbacks below can update the dialog
            // through Send.
            var context = SynchronizationContext.Current;

            // Cleared so that items finished in an earlier run are not counted as finished in this
            // one.
            this.completedItems.Clear();

            var dialog = new OperationsProgressDialog()
                        {
                            Action = restore ? OperationAction.Moving : OperationAction.Deleting,
                            Mode = OperationMode.Preflight,
                            ShowsTimeRemaining = false,
                            EstimatesTimeRemaining = false,
                            DisplaysTargetPath = false,
                            TotalCount = (uint)items.Length,
                            SourcePath = string.Format("{0}:{1}", items[0].StorageAccount.AccountInfo, "trash")
                        };

            dialog.ShowDialog(this);

            // Cancelled from inside the loop when the user cancels the progress dialog, which
            // stops ParallelHelper from starting further items.
            var token = new CancellationTokenSource();

            try
            {
                await ParallelHelper.ForEachAsync(items, TaskHelper.Dop, async x =>
                    {
                        // Send runs synchronously on the UI thread, so each item waits for its
                        // dialog update. Value is raised before the item's work starts, so it
                        // counts started items. Cancellation is checked at the start of each item,
                        // and items already running carry on.
                        context.Send(_ =>
                            {
                                dialog.ItemPath = x.Name;
                                dialog.Value++;

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                        // Anything that is not a FolderItem is treated as a FileItem, matching the
                        // two types ListAsync produces.
                        if (restore)
                        {
                            if (x is FolderItem)
                            {
                                await ((FolderItem)x).Folder.UndeleteAsync();
                            }
                            else
                            {
                                await ((FileItem)x).File.UndeleteAsync();
                            }
                        }
                        else
                        {
                            if (x is FolderItem)
                            {
                                await ((FolderItem)x).Folder.DeleteAsync(false);
                            }
                            else
                            {
                                await ((FileItem)x).File.DeleteAsync(false);
                            }
                        }

                        // The lambda can run for several items at once, so access to the shared
                        // list is locked. An item is added only after its operation completes
                        // without throwing.
                        lock (this.completedItems)
                        {
                            this.completedItems.Add(x);
                        }
                    }, token.Token);
            }
            catch (Exception ex)
            {
                // Cancellation is silent. Other errors are shown only while the form still exists.
                if (!this.IsDisposed && !ExceptionHelper.IsCanceled(ex))
                {
                    TaskDialogMessageBox.Show(this,
                                            ExceptionHelper.GetExceptionMessage(ex),
                                            Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the dialog is always closed.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        private void TrashForm_Load(object sender, EventArgs e)
        {
            ListViewHelper.SetupTheme(this.itemsListView);

            // The list shares the image manager's small image list, so the ImageIndex values set
            // during refresh point at the right icons.
            this.itemsListView.SmallImageList = IoC.Resolve<Common.Infrastructure.IImageManager>().SmallImageList;

            this.refreshButton_Click(this, EventArgs.Empty);
        }

        private void itemsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled by default; the flag is reset at the end only for keys the switch does not
            // catch.
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.Delete:
                    // The delete handler checks the selection itself, so Delete with nothing
                    // selected does nothing.
                    this.deleteMenuItem_Click(this, EventArgs.Empty);
                    return;
                case Keys.Apps:
                    if (this.itemsListView.SelectedIndices.Count > 0)
                    {
                        // Opens the menu under the last selected row, at the bottom-left corner of
                        // its bounds.
                        var selected = this.itemsListView.Items[this.itemsListView.SelectedIndices[this.itemsListView.SelectedIndices.Count - 1]];

                        this.contextMenu.Show(this.itemsListView, new Point(selected.Bounds.Left, selected.Bounds.Bottom));
                    }
                    return;
                case Keys.F5:
                    // Checked so that F5 cannot start a second load while one is already running.
                    if (this.refreshButton.Enabled)
                    {
                        this.refreshButton_Click(this, EventArgs.Empty);
                    }
                    return;
                case Keys.Control | Keys.A:
                    var lvI = new NativeMethods.LVITEM
                                    {
                                        mask = NativeMethods.LVIF_STATE,
                                        stateMask = NativeMethods.LVIS_SELECTED,
                                        state = NativeMethods.LVIS_SELECTED
                                    };
                    // LVM_SETITEMSTATE with item index -1 applies the state to every item, which
                    // selects all rows in a single message.
                    NativeMethods.SendMessageLVITEM(new HandleRef(this, this.itemsListView.Handle), NativeMethods.LVM_SETITEMSTATE, -1, ref lvI);

                    return;
            }

            e.Handled = false;
        }

        private async void refreshButton_Click(object sender, EventArgs e)
        {
            // Old rows are removed before loading, so if the listing fails the list stays empty.
            this.itemsListView.Items.Clear();
            this.itemsListView.Enabled = false;
            this.refreshButton.Enabled = this.emptyButton.Enabled = false;

            try
            {
                this.Cursor = Cursors.AppStarting;

                try
                {
                    var items = await this.Controller.ListAsync(new HandleRef(this, this.Handle));

                    // The form can be closed while the listing is awaited; touching its controls
                    // after that is skipped.
                    if (this.IsDisposed)
                    {
                        return;
                    }

                    // BeginUpdate and EndUpdate batch the row additions into one repaint.
                    this.itemsListView.BeginUpdate();

                    try
                    {
                        foreach (var item in items)
                        {
                            var li = new ListViewItem()
                                        {
                                            Tag = item,
                                            Text = item.Name,
                                        };

                            var info = new ShellInfo()
                                    {
                                        Attributes = ShellAttributes,
                                        FileAttributes = item is FolderItem ? FileAttributes.Directory : FileAttributes.Normal
                                    };

                            ShellInfoHelper.GetShellInfo(item, info);

                            if (!string.IsNullOrEmpty(info.IconKey))
                            {
                                var m = IoC.Resolve<Common.Infrastructure.IImageManager>();

                                // The icon is loaded only for the first item with a given key;
                                // later items reuse the stored index.
                                if (!m.ContainsKey(info.IconKey, true))
                                {
                                    var icon = ShellInfoHelper.GetIcon(info.IconKey, true, item.IsLink);

                                    if (icon != null)
                                    {
                                        m.AddImage(icon, info.IconKey, true);

                                        icon.Dispose();
                                    }
                                }

                                li.ImageIndex = m.IndexOfKey(info.IconKey, true);
                            }
                            else
                            {
                                // An index of -1 shows no image when ShellInfoHelper gives no icon
                                // key.
                                li.ImageIndex = -1;
                            }

                            string owner = null;

                            if (item is FolderItem)
                            {
                                var folder = ((FolderItem)item).Folder;

                                if (folder.Properties.Owner != null)
                                {
                                    owner = folder.Properties.Owner.ToString();
                                }
                            }
                            else
                            {
                                var file = ((FileItem)item).File;

                                if (file.Properties.Owner != null)
                                {
                                    owner = file.Properties.Owner.ToString();
                                }
                            }

                            // The order must match the designer's columns after Name: owner, size,
                            // last modified. Missing values become empty strings.
                            li.SubItems.AddRange(new[]
                                                    {
                                                        owner ?? string.Empty,
                                                        info.Size ?? string.Empty,
                                                        info.LastModified ?? string.Empty
                                                    });

                            this.itemsListView.Items.Add(li);
                        }
                    }
                    finally
                    {
                        this.itemsListView.EndUpdate();
                    }
                }
                finally
                {
                    // Controls are re-enabled even when listing fails, before the outer catch
                    // reports the error.
                    if (!this.IsDisposed)
                    {
                        this.itemsListView.Enabled = true;
                        this.itemsListView.Focus();
                        this.refreshButton.Enabled = this.emptyButton.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.IsDisposed)
                {
                    return;
                }

                TaskDialogMessageBox.Show(this,
                                        ExceptionHelper.GetExceptionMessage(ex),
                                        Properties.Resources.CloudXplorer,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Asks for confirmation, empties the whole trash through the controller, and clears the
        /// list only if that succeeds. On failure the rows stay and the error is shown.
        /// </summary>
        private async void emptyButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(this,
                                    Properties.Resources.EmptyTrash,
                                    Properties.Resources.CloudXplorer,
                                    MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            this.itemsListView.Enabled = false;
            this.refreshButton.Enabled = this.emptyButton.Enabled = false;

            try
            {
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    await this.Controller.EmptyTrashAsync(new HandleRef(this, this.Handle));

                    if (this.IsDisposed)
                    {
                        return;
                    }

                    this.itemsListView.Items.Clear();
                }
                finally
                {
                    if (!this.IsDisposed)
                    {
                        this.itemsListView.Enabled = true;
                        this.itemsListView.Focus();
                        this.refreshButton.Enabled = this.emptyButton.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.IsDisposed)
                {
                    return;
                }

                TaskDialogMessageBox.Show(this,
                                        ExceptionHelper.GetExceptionMessage(ex),
                                        Properties.Resources.CloudXplorer,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Restores the selected items through ExecuteAsync and then removes the rows of the items
        /// that finished. Rows for items that failed or were never started because of cancellation
        /// stay in the list.
        /// </summary>
        private async void restoreMenuItem_Click(object sender, EventArgs e)
        {
            if (this.itemsListView.SelectedIndices.Count > 0)
            {
                if (TaskDialogMessageBox.Show(this,
                        Properties.Resources.Restore,
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                // Indices and items are captured before the await. The list and buttons stay
                // disabled until the removal is done, so these indices still point at the same
                // rows.
                var idxs = this.itemsListView.SelectedIndices.Cast<int>().ToArray();
                var selected = idxs
                                .Select(x => this.itemsListView.Items[x].Tag)
                                .Cast<ICloudItem>()
                                .ToArray();

                this.itemsListView.Enabled = false;
                this.refreshButton.Enabled = this.emptyButton.Enabled = false;

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    try
                    {
                        await this.ExecuteAsync(selected, true);

                        if (this.IsDisposed)
                        {
                            return;
                        }

                        this.itemsListView.BeginUpdate();

                        try
                        {
                            // Only rows whose item finished are removed, in descending index order
                            // so that no removal shifts a row still waiting to go. Example: with
                            // rows 2 and 5 finished, 5 is removed and then 2; in ascending order,
                            // removing 2 would move the old row 5 to index 4.
                            foreach (var idx in idxs.Where(x => this.completedItems.Contains((ICloudItem)this.itemsListView.Items[x].Tag)).OrderByDescending(x => x))
                            {
                                this.itemsListView.Items.RemoveAt(idx);
                            }
                        }
                        finally
                        {
                            this.itemsListView.EndUpdate();
                        }
                    }
                    finally
                    {
                        if (!this.IsDisposed)
                        {
                            this.itemsListView.Enabled = true;
                            this.itemsListView.Focus();
                            this.refreshButton.Enabled = this.emptyButton.Enabled = true;
                            this.Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (this.IsDisposed)
                    {
                        return;
                    }

                    TaskDialogMessageBox.Show(this,
                                            ExceptionHelper.GetExceptionMessage(ex),
                                            Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Same flow as restoreMenuItem_Click, except ExecuteAsync is told to delete permanently
        /// and a different confirmation text is used.
        /// </summary>
        private async void deleteMenuItem_Click(object sender, EventArgs e)
        {
            if (this.itemsListView.SelectedIndices.Count > 0)
            {
                if (TaskDialogMessageBox.Show(this,
                        Properties.Resources.DeleteForever,
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    return;
                }

                var idxs = this.itemsListView.SelectedIndices.Cast<int>().ToArray();
                var selected = idxs
                                .Select(x => this.itemsListView.Items[x].Tag)
                                .Cast<ICloudItem>()
                                .ToArray();

                this.itemsListView.Enabled = false;
                this.refreshButton.Enabled = this.emptyButton.Enabled = false;

                try
                {
                    this.Cursor = Cursors.WaitCursor;

                    try
                    {
                        await this.ExecuteAsync(selected, false);

                        if (this.IsDisposed)
                        {
                            return;
                        }

                        this.itemsListView.BeginUpdate();

                        try
                        {
                            // The same descending, finished-only removal as in restore, for the
                            // same reason.
                            foreach (var idx in idxs.Where(x => this.completedItems.Contains((ICloudItem)this.itemsListView.Items[x].Tag)).OrderByDescending(x => x))
                            {
                                this.itemsListView.Items.RemoveAt(idx);
                            }
                        }
                        finally
                        {
                            this.itemsListView.EndUpdate();
                        }
                    }
                    finally
                    {
                        if (!this.IsDisposed)
                        {
                            this.itemsListView.Enabled = true;
                            this.itemsListView.Focus();
                            this.refreshButton.Enabled = this.emptyButton.Enabled = true;
                            this.Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (this.IsDisposed)
                    {
                        return;
                    }

                    TaskDialogMessageBox.Show(this,
                                            ExceptionHelper.GetExceptionMessage(ex),
                                            Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                }
            }
        }

        private void itemsListView_MouseUp(object sender, MouseEventArgs e)
        {
            // The menu opens at the cursor, and only when something is selected, because both menu
            // actions work on the selection.
            if (e.Button == MouseButtons.Right && this.itemsListView.SelectedIndices.Count > 0)
            {
                this.contextMenu.Show(this.itemsListView, e.Location);
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes with a Cancel result, the same result the designer assigns to this button.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        #endregion
    }

    #endregion
}
