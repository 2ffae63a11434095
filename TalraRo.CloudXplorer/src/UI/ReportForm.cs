/*
 * Window that lists the blobs of a chosen storage account and container in a virtual list view and
 * lets the user sort, export or jump to a result. Picking an account loads its containers through
 * ReportController. Report runs a cancellable listing whose results live in
 * Controller.Model.Result, and the list view builds rows on demand from that list, reusing a
 * single cached item. Both operations disable the selectors and enable Cancel while running, then
 * restore them; every await is followed by an IsDisposed check because the form may close
 * meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    partial class ReportForm : Form
    {
        #region Properties

        public ReportController Controller { get; private set; }

        /// <summary>
        /// Non-null only while a report listing runs: it is set in reportButton_Click and cleared
        /// in that method's finally block, so Abort and column sorting use it to detect a running
        /// report.
        /// </summary>
        public CancellationTokenSource CancellationToken { get; private set; }

        #endregion


        #region Constructors

        public ReportForm()
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new ReportController();
        }

        #endregion


        #region Methods

        #region Private

        /// <summary>
        /// Requests cancellation of the running report, if any; with no report running, or when
        /// cancellation was already requested, it does nothing.
        /// </summary>
        private void Abort()
        {
            if (CancellationToken != null && !CancellationToken.IsCancellationRequested)
            {
                CancellationToken.Cancel();
            }
        }

        private void EnableReportButton()
        {
            // Report needs both an account and a container; e.g. an account with no containers
            // leaves the button disabled.
            reportButton.Enabled = accountComboBox.SelectedItem != null && containerComboBox.SelectedItem != null;
        }

        #endregion

        #endregion

        #region Event Handlers

        private void ReportForm_Load(object sender, EventArgs e)
        {
            // load account combo box
            var accounts = IoC.Resolve<AccountManager>().Accounts;
            accountComboBox.DataSource = accounts;
            // Selecting an account triggers accountComboBox_SelectedIndexChanged, which loads that
            // account's containers; an empty account list leaves nothing selected.
            accountComboBox.SelectedItem = accounts.FirstOrDefault();

            resultsListView.SmallImageList = IoC.Resolve<ImageManager>().SmallImageList.ImageList;

            // set sort order indicators
            resultsListView.SetSortIcon(Controller.Model.SortIndex, Controller.Model.SortDescending ? SortOrder.Descending : SortOrder.Ascending);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing the form cancels a running report so the listing is asked to stop rather
            // than run on for a closed window.
            Abort();
        }

        private void resultsListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            var newSortIndex = e.Column;
            // Clicking the current sort column flips the direction, and a new column always starts
            // ascending. E.g. sorted by column 1 descending, clicking column 1 gives ascending,
            // while clicking column 2 gives column 2 ascending.
            var newSortDescending = Controller.Model.SortIndex == newSortIndex ? !Controller.Model.SortDescending : false;
            
            // A non-null CancellationToken means a report is running; in that case the model is
            // left unsorted and only the header icon below changes.
            if (CancellationToken == null)
            {
                // don't bother if not cancellable
                Cursor = Cursors.WaitCursor;
                try
                {
                    Controller.Model.Sort(newSortIndex, newSortDescending);
                    // refresh list view cache
                    resultsListView.ClearCache();
                    resultsListView.Invalidate();
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }

            // set sort order indicators
            resultsListView.SetSortIcon(newSortIndex, newSortDescending ? SortOrder.Descending : SortOrder.Ascending);
        }

        private void resultsListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var model = Controller.Model;

            // check for a cached item
            var listView = ((ExtendedListView)sender);
            // Only one item is cached, keyed by its index; a hit reuses it without rebuilding the
            // path, icon and tooltip.
            if (listView.CacheIndex == e.ItemIndex && listView.CacheItem != null)
            {
                e.Item = listView.CacheItem;
                return;
            }

            // otherwise create a new item and cache it
            var item = model.Result[e.ItemIndex];

            e.Item = new ListViewItem
            {
                Tag = item,
                Text = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item),
            };

            var shellInfo = ListManager.GetShellInfo(item, true, true, false);

            if (shellInfo != null)
            {
                e.Item.ImageIndex = IoC.Resolve<ImageManager>().IndexOfKey(shellInfo.IconKey, true);
                // Containers and folders get no tooltip. Other items use the ItemInfoTip format
                // with literal \r\n sequences turned into real newlines, and show
                // Resources.Unknown when the size is empty.
                e.Item.ToolTipText = (item is ICloudContainerItem) || (item is ICloudFolderItem) ? null : string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.ItemInfoTip.Replace(@"\r\n", Environment.NewLine),
                    item.Name,
                    shellInfo.TypeName,
                    (!string.IsNullOrEmpty(shellInfo.Size) ? shellInfo.Size : Resources.Unknown),
                    shellInfo.LastModified);
                // The type name is stored in the item's Tag only when no tag is set, so an
                // existing tag is kept.
                if (item.Tag == null)
                {
                    item.Tag = shellInfo.TypeName;
                }
            }
            else
            {
                e.Item.ToolTipText = item.Name;
                // An image index of -1 means the row shows no icon.
                e.Item.ImageIndex = -1;
            }

            // Subitems follow the Size, Date Modified and Type columns after the path column; any
            // missing value becomes an empty string so the columns stay aligned.
            e.Item.SubItems.AddRange(new[]
                {
                    (shellInfo == null || shellInfo.Size == null ? string.Empty : shellInfo.Size),
                    (shellInfo == null || shellInfo.LastModified == null ? string.Empty : shellInfo.LastModified), 
                    (shellInfo == null || shellInfo.TypeName == null ? string.Empty : shellInfo.TypeName), 
                });

            // add to cache
            listView.Cache(e.Item, e.ItemIndex);
        }

        private async void accountComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            goButton.Enabled = false;

            // Old results and containers are cleared first so nothing from the previous account
            // stays visible while loading.
            resultsListView.VirtualListSize = 0;
            resultsListView.ClearCache();
            containerComboBox.SelectedItem = null;
            containerComboBox.DataSource = Enumerable.Empty<ICloudItem>();
            containerComboBox.Enabled = reportButton.Enabled = accountComboBox.Enabled = false;
            cancelButton.Enabled = true;
            cancelButton.Focus();

            try
            {
                Cursor = Cursors.AppStarting;
                try
                {
                    await Controller.ListContainersAsync(new HandleRef(this, Handle), (StorageAccount)accountComboBox.SelectedItem);
                    if (IsDisposed)
                    {
                        // was potentially disposed/recreated
                        return;
                    }
                }
                finally
                {
                    if (!IsDisposed)
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (IsDisposed)
                {
                    // was potentially disposed/recreated
                    return;
                }
                // Prefers the inner exception's message when one exists, otherwise the exception's
                // own.
                TaskDialogMessageBox.Show(this, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Reached after success or after a shown error alike, so the controls are re-enabled
            // and the containers rebound from the model in both cases.
            cancelButton.Enabled = false;
            containerComboBox.Enabled = accountComboBox.Enabled = true;
            EnableReportButton();

            containerComboBox.DataSource = Controller.Model.Containers;
            // Changing the selection raises containerComboBox_SelectedIndexChanged, which
            // re-evaluates the report button now that a container may be selected.
            containerComboBox.SelectedItem = Controller.Model.Containers.FirstOrDefault();
        }

        private void containerComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableReportButton();
        }

        private async void reportButton_Click(object sender, EventArgs e)
        {
            resultsListView.VirtualListSize = 0;
            resultsListView.ClearCache();

            containerComboBox.Enabled = reportButton.Enabled = accountComboBox.Enabled = false;
            exportButton.Enabled = false;
            cancelButton.Enabled = true;
            cancelButton.Focus();

            try
            {
                Cursor = Cursors.AppStarting;
                // The source belongs to this block and is disposed when it ends; the property is
                // nulled first in the finally below, so Abort never sees a disposed source.
                using (CancellationToken = new CancellationTokenSource())
                {
                    try
                    {
                        await Controller.ListBlobsAsync(new HandleRef(this, Handle), (StorageAccount)accountComboBox.SelectedItem, (ICloudItem)containerComboBox.SelectedItem, CancellationToken.Token);
                        if (IsDisposed)
                        {
                            // was potentially disposed/recreated
                            return;
                        }
                    }
                    finally
                    {
                        CancellationToken = null;
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                if (IsDisposed)
                {
                    // was potentially disposed/recreated
                    return;
                }
                TaskDialogMessageBox.Show(this, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            cancelButton.Enabled = false;

            containerComboBox.Enabled = accountComboBox.Enabled = true;
            exportButton.Enabled = true;
            EnableReportButton();

            // The virtual list size is set from Result.Count, so RetrieveVirtualItem is asked for
            // exactly that many rows.
            resultsListView.VirtualListSize = Controller.Model.Result.Count;
            resultsListView.Invalidate();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Abort();

            // Container loading has no token, so there this only disables the button; after a
            // report, reportButton_Click re-enables the other controls once the listing returns.
            cancelButton.Enabled = false;
        }

        private void ReportForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Tells ReportManager through HideUI once this window has closed.
            IoC.Resolve<ReportManager>().HideUI();
        }

        private async void exportButton_Click(object sender, EventArgs e)
        {
            // Nothing happens if the user dismisses the save dialog.
            if (saveFileDialog.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                var fileName = saveFileDialog.FileName;
                try
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        await Controller.ExportAsync(fileName);
                        if (IsDisposed)
                        {
                            // was potentially disposed/recreated
                            return;
                        }
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }
                    TaskDialogMessageBox.Show(this, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void resultsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            goButton.Enabled = resultsListView.SelectedIndices.Count > 0;
        }

        private void goButton_Click(object sender, EventArgs e)
        {
            if (resultsListView.SelectedIndices.Count > 0)
            {
                // MultiSelect is off, so the first selected index is the only one.
                var item = Controller.Model.Result[resultsListView.SelectedIndices[0]];
                var blobItem = item as ICloudBlobItem;
                // A blob is shown by selecting its parent in the hierarchy and the blob in the
                // list; any other item is itself selected in the hierarchy.
                if (blobItem != null)
                {
                    var parent = item.GetParent();
                    if (!Equals(parent, IoC.Resolve<HierarchyManager>().SelectedItem))
                    {
                        // different folder is selected, so queue the item to be selected when done
                        IoC.Resolve<ListManager>().SelectItemsAfterPopulate = new[] {item};
                        IoC.Resolve<HierarchyManager>().SelectedItem = parent;
                    }
                    else
                    {
                        // The parent is already selected, so the item is selected directly in the
                        // current list.
                        IoC.Resolve<ListManager>().SelectedItems = new[] {item};
                    }
                }
                else
                {
                    IoC.Resolve<HierarchyManager>().SelectedItem = item;
                }
            }
        }

        private void resultsListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            goButton_Click(this, EventArgs.Empty);
        }

        private void resultsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled is set first and reset in the default branch, so only Return is consumed and
            // other keys keep their normal behaviour.
            e.Handled = true;
            switch (e.KeyCode)
            {
                case Keys.Return:
                    goButton_Click(this, EventArgs.Empty);
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        #endregion

    }
}
