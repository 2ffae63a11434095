/*
 * A dialog that lists a container's contents in a virtual-mode list view with path, size, date
 * modified and type columns, backed by a ReportController and its model. Loading the form sets the
 * title and sort icon and starts an asynchronous listing, whose callback sizes the virtual list to
 * the result count. Rows are built on demand in RetrieveVirtualItem and stored in the model's item
 * cache, which each new listing or re-sort clears. Closing the form aborts the controller's
 * listing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;
using VSXtra.Shell;
using BlobService = TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.UI
{
    class ReportForm : Form
    {
        private IContainer components;
        private Button closeButton;
        private ListView resultsListView;
        private ImageList imageList;

        public ReportForm(BlobService.Container container)
        {
            InitializeComponent();

            // Falls back to the system icon-title font when the shell returns none.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

            Controller = new ReportController(container);
        }

        public ReportController Controller { get; private set; }

        #region Event Handlers

        private void ReportForm_Load(object sender, EventArgs e)
        {
            this.Text = string.Format("{0}::{1}", Controller.Model.Container.Name, Controller.Model.Container.Account.ToString());

            Utils.SetExplorerTheme(resultsListView);

            // SortType packs column and direction: the value divided by 2 is the column index, and
            // an even value means ascending while an odd one means descending.
            NativeHelper.SetSortIcon(this.resultsListView, (int)Controller.Model.SortType / 2, (int)Controller.Model.SortType % 2 == 0 ? SortOrder.Ascending : SortOrder.Descending);

            // Starts the first listing right away; the handler ignores its sender and args, so
            // passing nulls is fine.
            this.reportButton_Click(null, null);
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void ReportForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops a listing that is still running when the dialog closes.
            Controller.Abort();
        }

        private void resultsListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            int colNum = e.Column;
            // Example: clicking column 1 while SortType is 2 gives 3 (descending), and clicking it
            // again gives 2. Clicking a different column starts at that column's ascending value.
            SortType st = ((int)Controller.Model.SortType == colNum * 2) ? (SortType)(colNum * 2 + 1) : (SortType)(colNum * 2);

            // While a listing is loading the model is not re-sorted, but the header icon below is
            // still updated.
            if (!Controller.IsLoading)
            {
                VsUIShell.SetWaitCursor();
                Controller.Model.Sort(st);
                // Cached rows were built for the old order, so they are dropped before the list
                // redraws.
                Controller.Model.ClearCachedItem();
                resultsListView.Invalidate();
            }

            NativeHelper.SetSortIcon(this.resultsListView, (int)st / 2, (int)st % 2 == 0 ? SortOrder.Ascending : SortOrder.Descending);
        }

        private void resultsListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            ReportModel model = Controller.Model;

            var item = Controller.Model.GetCachedItem(e.ItemIndex);
            if (item != null)
            {
                e.Item = item;
                return;
            }

            // On a cache miss, the row is built from the model's result at this index.
            var blobItem = model.Result[e.ItemIndex];
            e.Item = new ListViewItem
            {
                Tag = blobItem,
                Text = blobItem.AbsolutePath,
            };

            var info = BlobHelper.GetShellInfo(blobItem, imageList, true);
            if (info != null)
            {
                e.Item.ImageIndex = imageList.Images.IndexOfKey(info.IconIndex.ToString(CultureInfo.InvariantCulture));

                // Folders get no tooltip. For blobs, the literal backslash-r backslash-n sequences
                // in the resource template become real line breaks before formatting.
                e.Item.ToolTipText = blobItem is BlobDirectory ? null :
                     string.Format(CultureInfo.CurrentCulture, Resources.ItemInfoTip.Replace(@"\r\n", Environment.NewLine),
                        blobItem.Name, // 1
                        info.TypeName, // 2
                        info.Size, // 3
                        ((Blob)blobItem).Properties.Length, // 4
                        info.LastModified, // 5
                        blobItem.Uri // 6
                        );

                // Stores the shell type name on the item only if it has no tag yet.
                if (blobItem.Tag == null)
                {
                    blobItem.Tag = info.TypeName;
                }
            }
            else
            {
                e.Item.ToolTipText = blobItem.Name;
                e.Item.ImageIndex = -1; // show no icon
            }

            // Sub-items follow the column order after path: size, date modified, type. Missing
            // shell info gives empty cells.
            e.Item.SubItems.AddRange(new[]
            {
                info == null || info.Size == null ? string.Empty : info.Size,
                info == null || info.LastModified == null ? string.Empty : info.LastModified,
                info == null || info.TypeName == null ? string.Empty : info.TypeName,
            });

            Controller.Model.SetCachedItem(e.ItemIndex, e.Item);
        }

        #endregion

        #region Private Methods

        private void reportButton_Click(object sender, EventArgs e)
        {
            // Emptying the list and its cache first keeps stale rows from being requested while
            // the new listing runs.
            resultsListView.VirtualListSize = 0;
            Controller.Model.ClearCachedItem();

            // show wait cursor
            this.Cursor = Cursors.AppStarting;
            Controller.ListBlobs(exc =>
            {
                // The callback may run after the form has been closed and disposed, and then it
                // must not touch the controls.
                if (this.IsDisposed)
                {
                    return;
                }

                // restore normal cursor
                this.Cursor = Cursors.Default;

                // A cancellation is not reported; other errors show the inner exception's message
                // when there is one.
                if (exc != null && !(exc is OperationCanceledException))
                {
                    MessageBox.Show(this,
                        (exc.InnerException ?? exc).Message,
                        Resources.AzureXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                resultsListView.VirtualListSize = Controller.Model.Result.Count;
                resultsListView.Invalidate();
            });
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ColumnHeader pathColumnHeader;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportForm));
            this.closeButton = new System.Windows.Forms.Button();
            this.resultsListView = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            pathColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader dateModifiedColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader typeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // pathColumnHeader
            // 
            resources.ApplyResources(pathColumnHeader, "pathColumnHeader");
            // 
            // sizeColumnHeader
            // 
            resources.ApplyResources(sizeColumnHeader, "sizeColumnHeader");
            // 
            // dateModifiedColumnHeader
            // 
            resources.ApplyResources(dateModifiedColumnHeader, "dateModifiedColumnHeader");
            // 
            // typeColumnHeader
            // 
            resources.ApplyResources(typeColumnHeader, "typeColumnHeader");
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // resultsListView
            // 
            resources.ApplyResources(this.resultsListView, "resultsListView");
            this.resultsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            pathColumnHeader,
            sizeColumnHeader,
            dateModifiedColumnHeader,
            typeColumnHeader});
            this.resultsListView.FullRowSelect = true;
            this.resultsListView.HideSelection = false;
            this.resultsListView.MultiSelect = false;
            this.resultsListView.Name = "resultsListView";
            this.resultsListView.ShowGroups = false;
            this.resultsListView.ShowItemToolTips = true;
            this.resultsListView.SmallImageList = this.imageList;
            this.resultsListView.UseCompatibleStateImageBehavior = false;
            this.resultsListView.View = System.Windows.Forms.View.Details;
            this.resultsListView.VirtualMode = true;
            this.resultsListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.resultsListView_ColumnClick);
            this.resultsListView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.resultsListView_RetrieveVirtualItem);
            // 
            // imageList
            // 
            this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageList, "imageList");
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ReportForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.resultsListView);
            this.Controls.Add(this.closeButton);
            this.Name = "ReportForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReportForm_FormClosing);
            this.Load += new System.EventHandler(this.ReportForm_Load);
            this.ResumeLayout(false);
        }
    }
}
