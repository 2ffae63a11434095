namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services.BlobService;
    using VSXtra.Shell;

    /// <summary>
    /// Search form.
    /// </summary>
    internal partial class SearchForm : Form
    {
        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public SearchController Controller { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchForm"/> class.
        /// </summary>
        /// <param name="container">The container.</param>
        public SearchForm(Container container)
        {
            this.InitializeComponent();

            // Use the Visual Studio font with fall back on IconTitleFont
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

            this.Controller = new SearchController(container);
        }

        /// <summary>
        /// Loads the Search form.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void SearchForm_Load(object sender, EventArgs e)
        {
            Utils.SetExplorerTheme(this.resultsListView);

            var model = this.Controller.Model;
            // BeginInvoke posts the update to the UI thread without blocking the thread that
            // raised ListChanged. The virtual list only requests rows below VirtualListSize, so it
            // must follow the model count.
            model.Result.ListChanged += (ss, ee) =>
                {
                    // Async invoke
                    this.BeginInvoke((MethodInvoker)(() =>
                        {
                            this.resultsListView.VirtualListSize = model.GetCount();
                            this.resultsListView.Invalidate();
                        }));
                };
        }

        /// <summary>
        /// Handles the Click event of the searchButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void searchButton_Click(object sender, EventArgs e)
        {
            // Input stays disabled while a search runs. The callback re-enables it on success,
            // failure or cancellation.
            this.searchTextBox.Enabled = false;
            this.searchButton.Enabled = false;
            this.cancelButton.Enabled = true;
            this.cancelButton.Focus();
            // The row count is reset and cached items dropped first, so no ListViewItem from an
            // earlier search is reused for the same index.
            this.resultsListView.VirtualListSize = 0;

            this.Controller.Model.ClearCachedItem();

            this.Cursor = Cursors.AppStarting;

            this.Controller.Search(this.searchTextBox.Text.Trim(), exc =>
                {
                    // The callback can arrive after the form has closed, and touching disposed
                    // controls would throw.
                    if (this.IsDisposed)
                    {
                        return;
                    }

                    this.Cursor = Cursors.Default;
                    // Cancellation is not reported as an error. The inner exception's message is
                    // shown when there is one.
                    if (exc != null && !(exc is OperationCanceledException))
                    {
                        MessageBox.Show(
                            this,
                            (exc.InnerException ?? exc).Message,
                            Resources.AzureXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    else
                    {
                        this.resultsListView.Focus();
                    }

                    this.cancelButton.Enabled = false;
                    this.searchButton.Enabled = true;
                    this.searchTextBox.Enabled = true;
                });
        }

        /// <summary>
        /// Handles the Click event of the closeButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Handles the Click event of the cancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Only Cancel is disabled here; the search callback restores the other controls once
            // the search stops.
            this.cancelButton.Enabled = false;
            this.Controller.Abort();
        }

        /// <summary>
        /// Handles the FormClosing event of the SearchForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FormClosingEventArgs"/> instance containing the event data.</param>
        private void SearchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing aborts any running search; its callback then returns early because the form
            // is disposed.
            this.Controller.Abort();
        }

        /// <summary>
        /// Handles the RetrieveVirtualItem event of the resultsListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RetrieveVirtualItemEventArgs"/> instance containing the event data.</param>
        private void resultsListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var model = this.Controller.Model;

            // Try to get item from cache first
            e.Item = model.GetCachedItem(e.ItemIndex);
            if (e.Item != null)
            {
                return;
            }

            var item = model.Get(e.ItemIndex);
            e.Item = new ListViewItem
            {
                Tag = item,
                Text = item.AbsolutePath.Trim('/', '\\')
            };

            var shellInfo = BlobHelper.GetShellInfo(item, this.imageList, smallIcon: true);
            if (shellInfo != null)
            {
                // The image key is the icon index as an invariant string, e.g. icon 12 gives key
                // "12". A missing key gives -1, which shows no image.
                e.Item.ImageIndex = this.imageList.Images.IndexOfKey(shellInfo.IconIndex.ToString(CultureInfo.InvariantCulture));
                // Directories get no tooltip. Every other item is cast to Blob, so it must be one
                // or the cast throws. The resource's literal \r\n text becomes a real line break.
                e.Item.ToolTipText = item is BlobDirectory ? null : string.Format(
                    CultureInfo.CurrentCulture,
                    Resources.ItemInfoTip.Replace(@"\r\n", Environment.NewLine),
                    item.Name,
                    shellInfo.TypeName,
                    shellInfo.Size,
                    ((Blob)item).Properties.Length,
                    shellInfo.LastModified,
                    item.Uri);
                // An existing Tag is kept; the type name is stored only when Tag is empty.
                if (item.Tag == null)
                {
                    item.Tag = shellInfo.TypeName;
                }
            }
            else
            {
                e.Item.ToolTipText = item.Name;
                // Without shell info the row has no icon and shows the name as its tooltip.
                e.Item.ImageIndex = -1;
            }

            // Sub items follow the column order size, date modified, type; missing values become
            // empty strings.
            e.Item.SubItems.AddRange(new[]
                {
                    shellInfo == null || shellInfo.Size == null ? string.Empty : shellInfo.Size,
                    shellInfo == null || shellInfo.LastModified == null ? string.Empty : shellInfo.LastModified,
                    shellInfo == null || shellInfo.TypeName == null ? string.Empty : shellInfo.TypeName
                });

            model.SetCachedItem(e.ItemIndex, e.Item);
        }

        /// <summary>
        /// Handles the MouseDoubleClick event of the resultsListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void resultsListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // MultiSelect is off, so at most one index is selected; with none selected nothing
            // happens.
            if (this.resultsListView.SelectedIndices.Count > 0)
            {
                this.Controller.Model.Get(this.resultsListView.SelectedIndices[0]);
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the resultsListView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void resultsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter is consumed; every other key keeps its default handling.
            e.Handled = true;
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    // The double-click handler ignores its arguments, so nulls are passed.
                    this.resultsListView_MouseDoubleClick(null, null);
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableSearchButton();
        }

        private void searchTextBox_Enter(object sender, EventArgs e)
        {
            // Enter starts a search only while the search box has focus. Elsewhere it reaches the
            // list view's key handler.
            this.AcceptButton = this.searchButton;
        }

        private void searchTextBox_Leave(object sender, EventArgs e)
        {
            this.AcceptButton = null;
        }

        private void EnableSearchButton()
        {
            // Whitespace-only text keeps the button disabled.
            this.searchButton.Enabled = this.searchTextBox.Text.Trim().Length > 0;
        }
    }
}
