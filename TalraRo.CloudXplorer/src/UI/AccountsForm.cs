/*
 * Lists storage accounts in a dialog and lets the user add, edit and delete them through
 * AccountsController. For these actions the form does not touch the list view directly. It changes
 * Controller.Model.Accounts, and a ListChanged handler mirrors each add, change, delete or reset
 * into listView. The first fill happens in Load, where ResetBindings raises Reset. The New button
 * opens a context menu that is rebuilt from the registered account managers on every popup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.Licensing.Helpers;
using Properties = TalraRo.CloudXplorer.UI.Properties;


namespace TalraRo.CloudXplorer.UI
{
    class AccountsForm : Form
    {
        public AccountsForm(IList<StorageAccount> accounts)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new AccountsController(accounts);
            // Row positions in listView must match indexes in Accounts, because ItemChanged and
            // ItemDeleted act on e.NewIndex directly.
            Controller.Model.Accounts.ListChanged += (sender, e) =>
            {
                switch (e.ListChangedType)
                {
                    case ListChangedType.ItemAdded:
                        AddListViewItem(-1, ((BindingList<StorageAccount>)sender)[e.NewIndex]);
                        break;

                    case ListChangedType.ItemChanged:
                        // A changed account is shown by removing its row and inserting a new one
                        // at the same index, so its text and icon are recomputed.
                        listView.Items.RemoveAt(e.NewIndex);
                        AddListViewItem(e.NewIndex, Controller.Model.Accounts[e.NewIndex]);
                        break;

                    case ListChangedType.ItemDeleted:
                        listView.Items.RemoveAt(e.NewIndex);
                        break;

                    case ListChangedType.Reset:
                        BindModel(Controller.Model);
                        break;
                }
            };
        }

        public AccountsController Controller { get; private set; }

        /// <summary>
        /// BeginUpdate and EndUpdate wrap the clear and refill so the list redraws once. The
        /// finally block runs EndUpdate even if adding a row throws.
        /// </summary>
        private void BindModel(AccountsModel model)
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                foreach (StorageAccount acc in model.Accounts)
                {
                    AddListViewItem(-1, acc);
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }

        /// <summary>
        /// A negative index appends the row and any other index inserts it at that position. The
        /// row text is the account's ToString and its image key is the account type's name. The new
        /// row is then selected, so after an add or an edit the affected account is the selection.
        /// </summary>
        private void AddListViewItem(int index, StorageAccount acc)
        {
            ListViewItem item = new ListViewItem(acc.ToString())
            {
                ImageKey = acc.Type.ToString()
            };

            if (index < 0)
            {
                listView.Items.Add(item);
            }
            else
            {
                listView.Items.Insert(index, item);
            }

            item.Selected = true;
        }

        private void AccountsForm_Load(object sender, EventArgs e)
        {
            // Without a valid license only adding is blocked; edit and delete stay available.
            if (!LicenseHelper.HasValidLicense())
            {
                newButton.Enabled = false;
            }

            NativeMethods.SetWindowTheme(new HandleRef(this, listView.Handle), "explorer", null);
            listView.SmallImageList = IoC.Resolve<ImageManager>().SmallImageList.ImageList;
            // This raises Reset, which runs BindModel. It happens here, after the small image list
            // is assigned, rather than in the constructor.
            Controller.Model.Accounts.ResetBindings();
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and Delete are enabled only with a selection, and their handlers read
            // SelectedIndices[0].
            deleteButton.Enabled = editButton.Enabled = (listView.SelectedItems.Count > 0);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // MultiSelect is off, so the first selected index is the only one, and it equals the
            // account's index in the model.
            int index = listView.SelectedIndices[0];
            Controller.RemoveAccount(index);
        }

        private void newButton_Click(object sender, EventArgs e)
        {
            // The menu opens just below the button, and its Popup handler fills in the items.
            contextMenu.Show(newButton, new System.Drawing.Point(0, newButton.Height));
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                int index = listView.SelectedIndices[0];
                Controller.EditAccount(this, index);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is marked handled up front and reset only in the default branch. Insert and
            // Delete are therefore consumed even when their button is disabled.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Insert:
                    if (newButton.Enabled)
                    {
                        newButton_Click(sender, EventArgs.Empty);
                    }
                    break;

                case Keys.Delete:
                    if (deleteButton.Enabled)
                    {
                        deleteButton_Click(sender, EventArgs.Empty);
                    }
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void contextMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;

            Cursor = Cursors.WaitCursor;
            try
            {
                // MergeOrder carries the StorageAccountType set in contextMenu_Popup. The callback
                // warns with the duplicate account's name.
                Controller.AddAccount(this, (StorageAccountType)menuItem.MergeOrder,
                    acc => TaskDialogMessageBox.Show(this,
                        string.Format(Properties.Resources.AccountAlreadyExists, acc.AccountInfo.AccountName),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK, MessageBoxIcon.Warning));
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void contextMenu_Popup(object sender, EventArgs e)
        {
            // Managers with a null or empty DisplayName get no entry; the rest are sorted by
            // display name.
            var items = IoC.ResolveAll<IStorageAccountManager>()
                .Where(x => !string.IsNullOrEmpty(x.DisplayName))
                .Select(x => new Tuple<StorageAccountType, string>(x.AccountType, x.DisplayName));

            // Items are cleared and recreated on every popup. Each stores its account type as an
            // int in MergeOrder for contextMenuItem_Click to cast back.
            contextMenu.MenuItems.Clear();
            foreach (var item in items.OrderBy(x => x.Item2))
            {
                MenuItem menuItem = new MenuItem()
                {
                    MergeOrder = (int)item.Item1,
                    Text = item.Item2
                };
                
                menuItem.Click += contextMenuItem_Click;
                contextMenu.MenuItems.Add(menuItem);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.GroupBox groupBox;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountsForm));
            this.deleteButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.newButton = new System.Windows.Forms.Button();
            this.listView = new System.Windows.Forms.ListView();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            groupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.ColumnHeader nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            groupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Controls.Add(this.deleteButton);
            groupBox.Controls.Add(this.editButton);
            groupBox.Controls.Add(this.newButton);
            groupBox.Controls.Add(this.listView);
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.editButton_Click);
            // 
            // newButton
            // 
            resources.ApplyResources(this.newButton, "newButton");
            this.newButton.Name = "newButton";
            this.newButton.UseVisualStyleBackColor = true;
            this.newButton.Click += new System.EventHandler(this.newButton_Click);
            // 
            // listView
            // 
            resources.ApplyResources(this.listView, "listView");
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            nameColumnHeader});
            this.listView.FullRowSelect = true;
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listView_KeyDown);
            // 
            // nameColumnHeader
            // 
            resources.ApplyResources(nameColumnHeader, "nameColumnHeader");
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // contextMenu
            // 
            this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
            // 
            // AccountsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.okButton);
            this.Controls.Add(groupBox);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AccountsForm_Load);
            groupBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button deleteButton;
        private System.Windows.Forms.Button editButton;
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.Button newButton;
    }
}
