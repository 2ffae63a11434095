/*
 * Runs a storage search for one account and shows the hits in a virtual list view. The search
 * button starts an awaited SearchController.SearchAsync call, and its results reach the view
 * through the ListChanged event of the controller's model. The list view then fetches rows on
 * demand from that model. While a search runs, a CancellationTokenSource is held in a property.
 * The cancel button or closing the form cancels it through Abort. Double-clicking a hit, pressing
 * Return or clicking the go button selects the hit in the main hierarchy and list views.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
    partial class SearchForm : Form
    {
        public SearchController Controller
        {
            get;
            private set;
        }

        /// <summary>
        /// Non-null only while a search is awaiting: it is created just before SearchAsync and
        /// disposed and cleared in the finally block after it, so Abort does nothing outside a
        /// search.
        /// </summary>
        public CancellationTokenSource CancellationToken
        {
            get;
            private set;
        }

        public SearchForm()
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new SearchController();
        }

        /// <summary>
        /// Cancels the running search once. The null check covers the idle case, and the
        /// IsCancellationRequested check stops a second cancel from repeating the request when both
        /// the cancel button and form closing fire.
        /// </summary>
        void Abort()
        {
            if (CancellationToken != null)
            {
                if (!CancellationToken.IsCancellationRequested)
                {
                    CancellationToken.Cancel();
                }
            }
        }

        /// <summary>
        /// The search button needs both an account and a query with some non-blank text, so a query
        /// of "   " trims to length 0 and leaves it disabled.
        /// </summary>
        void EnableSearchButton()
        {
            searchButton.Enabled = accountComboBox.SelectedItem != null && searchTextBox.Text.Trim().Length > 0;
        }

        void SearchForm_Load(object sender, EventArgs e)
        {
            // The combo box binds to a snapshot list of accounts, so accounts added to the manager
            // afterwards do not appear until the form loads again.
            var accounts = IoC.Resolve<AccountManager>().Accounts.ToList();

            accountComboBox.DataSource = accounts;
            accountComboBox.SelectedItem = accounts.FirstOrDefault();

            var model = Controller.Model;
            // The row count is pushed to the virtual list view with BeginInvoke, so the handler
            // posts to the UI thread whichever thread raised ListChanged. Invalidate then repaints
            // rows already shown.
            model.Result.ListChanged += (ss, ee) =>
            {
                BeginInvoke(new MethodInvoker(() =>
                {
                    resultsListView.VirtualListSize = model.GetCount();
                    resultsListView.Invalidate();
                }));
            };

            resultsListView.SmallImageList = IoC.Resolve<ImageManager>().SmallImageList.ImageList;
        }

        /// <summary>
        /// Clears the old results, then searches. An absolute URI typed as the query can redirect
        /// the search to the matching account and path.
        /// </summary>
        async void searchButton_Click(object sender, EventArgs e)
        {
            goButton.Enabled = false;
            // Zeroing the virtual size and the row cache stops earlier results from being drawn
            // while the new search fills the model.
            resultsListView.VirtualListSize = 0;
            resultsListView.ClearCache();

            var query = searchTextBox.Text.Trim();
            var depthSearch = depthSearchRadioButton.Checked;

            StorageAccount matchedAccount = (StorageAccount)accountComboBox.SelectedItem;

            Uri uri;
            // Each storage manager tries to parse the URI, and the first one that yields an
            // account wins. An account equal to the parsed one is preferred. Otherwise the first
            // account of the same type is used. If no account of that type exists, the click ends
            // without searching.
            if (Uri.TryCreate(query, UriKind.Absolute, out uri))
            {
                var managers = IoC.ResolveAll<IStorageManager>();
                var accountManager = IoC.Resolve<AccountManager>();
                var accounts = accountManager.Accounts;

                foreach (var manager in managers)
                {
                    string path;
                    var uriAccount = manager.ParseUri(query, out path);
                    if (uriAccount != null)
                    {
                        var foundAccount = accounts != null ? accounts.FirstOrDefault(x => uriAccount.Equals(x)) : null;
                        if (foundAccount == null)
                        {
                            // try again but ignore entered credentials
                            foundAccount = accounts.FirstOrDefault(x => x.Type == uriAccount.Type);
                            if (foundAccount == null)
                            {
                                return;
                            }

                            accountComboBox.SelectedItem = foundAccount;
                        }
                        else
                        {
                            accountComboBox.SelectedItem = foundAccount;
                        }

                        matchedAccount = foundAccount;
                        // The URI path becomes the query with its leading separators removed. For
                        // example "/images/2020" becomes "images/2020". URI queries always run as
                        // a depth search, whatever radio button is checked.
                        query = (path ?? string.Empty).TrimStart('/', '\\');
                        depthSearch = true;
                        break;
                    }
                }
            }

            // Input controls stay disabled until the search finishes, fails or is cancelled. This
            // makes the cancel button the only way to act on the running search.
            searchTextBox.Enabled = accountComboBox.Enabled = false;
            searchButton.Enabled = false;

            cancelButton.Enabled = true;
            cancelButton.Focus();

            try
            {
                Cursor = Cursors.AppStarting;

                CancellationToken = new CancellationTokenSource();
                try
                {
                    await Controller.SearchAsync(new HandleRef(this, this.Handle), query, matchedAccount, depthSearch, CancellationToken.Token);

                    // Closing the form while awaiting aborts the search and disposes the form.
                    // Touching controls after that point would act on disposed objects, so the
                    // method returns early.
                    if (IsDisposed)
                    {
                        return;
                    }

                    resultsListView.Focus();
                }
                finally
                {
                    // Disposing and clearing the source here, even on failure, turns later Abort
                    // calls into no-ops.
                    CancellationToken.Dispose();
                    CancellationToken = null;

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

                // When an exception has an inner exception, the inner exception's message is the
                // one shown to the user.
                TaskDialogMessageBox.Show(this, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // This point is reached after success, cancellation or a reported error, and it
            // re-enables input for the next search.
            cancelButton.Enabled = false;

            searchButton.Enabled = true;
            searchTextBox.Enabled = accountComboBox.Enabled = true;
        }

        void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableSearchButton();
        }

        void accountComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableSearchButton();
        }

        void closeButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        void SearchForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            IoC.Resolve<SearchManager>().HideUI();
        }

        void cancelButton_Click(object sender, EventArgs e)
        {
            cancelButton.Enabled = false;
            Abort();
        }

        void SearchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Abort();
        }

        /// <summary>
        /// Builds the row for a virtual list index on demand. The list view keeps one cached row
        /// with its index, and a repeated request for that same index returns the cached row
        /// without rebuilding it.
        /// </summary>
        void resultsListView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var model = Controller.Model;
            if (resultsListView.CacheIndex == e.ItemIndex && resultsListView.CacheItem != null)
            {
                e.Item = resultsListView.CacheItem;
                return;
            }

            var item = model.Get(e.ItemIndex);

            e.Item = new ListViewItem
                {
                    Tag = item,
                    Text = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item),
                };
            
            var shellInfo = ListManager.GetShellInfo(item, true, true, false);
            if (shellInfo != null)
            {
                e.Item.ImageIndex = IoC.Resolve<ImageManager>().IndexOfKey(shellInfo.IconKey, true);
                // Containers and folders get no tooltip. Other items get a tooltip built from the
                // ItemInfoTip resource, where each literal "\r\n" is first replaced by a real
                // newline. A missing size shows as the Unknown text.
                e.Item.ToolTipText = (item is ICloudContainerItem || item is ICloudFolderItem)
                    ? null
                    : string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.ItemInfoTip.Replace(@"\r\n", Environment.NewLine),
                        item.Name,
                        shellInfo.TypeName,
                        string.IsNullOrEmpty(shellInfo.Size) ? Resources.Unknown : shellInfo.Size,
                        shellInfo.LastModified);

                // The item's Tag keeps the shell type name only if the Tag is not already set, so
                // an existing Tag is never overwritten.
                if (item.Tag == null)
                {
                    item.Tag = shellInfo.TypeName;
                }
            }
            else
            {
                e.Item.ToolTipText = item.Name;
                e.Item.ImageIndex = -1;
            }

            var container = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetContainer(item);

            // The sub-items follow the column order after the path column: container, size, date
            // modified, then type. Any missing value becomes an empty string, and container items
            // leave their own container column blank.
            e.Item.SubItems.AddRange(new[]
                {
                    item is ICloudContainerItem || container == null ? string.Empty : container.Name ?? string.Empty,
                    shellInfo == null || shellInfo.Size == null ? string.Empty : shellInfo.Size,
                    shellInfo == null || shellInfo.LastModified == null ? string.Empty : shellInfo.LastModified,
                    shellInfo == null || shellInfo.TypeName == null ? string.Empty : shellInfo.TypeName,
                });

            resultsListView.Cache(e.Item, e.ItemIndex);
        }

        void resultsListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            goButton_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only Return is marked handled and opens the selection. All other keys keep their default
        /// list view handling.
        /// </summary>
        void resultsListView_KeyDown(object sender, KeyEventArgs e)
        {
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

        /// <summary>
        /// The search button is the accept button only while the query box has focus. This way,
        /// Enter there starts a search, while Enter in the results list reaches the KeyDown handler
        /// instead.
        /// </summary>
        void searchTextBox_Enter(object sender, EventArgs e)
        {
            AcceptButton = searchButton;
        }

        void searchTextBox_Leave(object sender, EventArgs e)
        {
            AcceptButton = null;
        }

        /// <summary>
        /// Shows the selected hit in the main views. Only the first selected index is used, since
        /// the list is single-select. A blob item is shown inside its parent: the parent is
        /// selected in the hierarchy and the blob is queued for selection once the list is filled.
        /// If the parent is already selected, the blob is selected directly. Any other item is
        /// selected in the hierarchy itself.
        /// </summary>
        void goButton_Click(object sender, EventArgs e)
        {
            if (resultsListView.SelectedIndices.Count > 0)
            {
                var item = Controller.Model.Get(resultsListView.SelectedIndices[0]);
                var blobItem = item as ICloudBlobItem;
                if (blobItem != null)
                {
                    var parent = item.GetParent();
                    if (!Equals(parent, IoC.Resolve<HierarchyManager>().SelectedItem))
                    {
                        IoC.Resolve<ListManager>().SelectItemsAfterPopulate = new[] { item }; // select the item after the list has been displayed
                        IoC.Resolve<HierarchyManager>().SelectedItem = parent;
                    }
                    else
                    {
                        IoC.Resolve<ListManager>().SelectedItems = new[] { item }; // if the folder is already selected then we need to select the item manually
                    }
                }
                else
                {
                    IoC.Resolve<HierarchyManager>().SelectedItem = item;
                }
            }
        }

        void resultsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Go is only available while a row is selected.
            goButton.Enabled = resultsListView.SelectedIndices.Count > 0;
        }
    }
}
