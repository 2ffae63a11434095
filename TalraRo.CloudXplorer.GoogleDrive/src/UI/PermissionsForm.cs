using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    /// <summary>
    /// Lists who an item is shared with; permissions are added, edited and removed here and
    /// written in one batch on OK.
    /// </summary>
    internal class PermissionsForm : Form
    {
        private readonly ListView permissionsListView = new ListView { Name = "permissionsListView", Left = 12, Top = 12, Width = 420, Height = 220, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        private readonly Button addButton = new Button { Name = "addButton", Text = "Add...", Left = 12, Top = 242 };
        private readonly Button editButton = new Button { Name = "editButton", Text = "Edit...", Left = 93, Top = 242 };
        private readonly Button removeButton = new Button { Name = "removeButton", Text = "Remove", Left = 174, Top = 242 };
        private readonly Button okButton = new Button { Name = "okButton", Text = "OK", Left = 276, Top = 282 };
        private readonly Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Left = 357, Top = 282, DialogResult = DialogResult.Cancel };

        public PermissionsController Controller { get; private set; }

        public PermissionsForm(ICloudItem item)
        {
            this.Controller = new PermissionsController(item);
            Text = "Permissions - " + item.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(444, 317);
            permissionsListView.Columns.Add("Name", 150);
            permissionsListView.Columns.Add("Email", 170);
            permissionsListView.Columns.Add("Role", 90);
            Controls.AddRange(new Control[] { permissionsListView, addButton, editButton, removeButton, okButton, cancelButton });
            CancelButton = cancelButton;
            FormHelper.Init(this);

            addButton.Click += (s, e) => Edit(null);
            editButton.Click += (s, e) => Edit(Selected);
            permissionsListView.DoubleClick += (s, e) => Edit(Selected);
            removeButton.Click += (s, e) => { Controller.Remove(Selected); Fill(); };
            permissionsListView.SelectedIndexChanged += (s, e) => EnableButtons();
            okButton.Click += OkButton_Click;
            Load += PermissionsForm_Load;
        }

        private Permission Selected
        {
            get { return permissionsListView.SelectedItems.Count > 0 ? (Permission)permissionsListView.SelectedItems[0].Tag : null; }
        }

        private void EnableButtons()
        {
            bool writable = Controller.Model.Loaded && !Controller.Model.Item.StorageAccount.IsReadOnly;
            addButton.Enabled = okButton.Enabled = writable;
            // The owner's permission can be neither edited nor removed.
            editButton.Enabled = removeButton.Enabled = writable && Selected != null && Selected.Role != "owner";
        }

        private void Fill()
        {
            permissionsListView.BeginUpdate();
            permissionsListView.Items.Clear();
            foreach (var permission in Controller.Model.Permissions)
            {
                permissionsListView.Items.Add(new ListViewItem(new[] { permission.Name ?? permission.Type, permission.EmailAddress, permission.Role }) { Tag = permission });
            }

            permissionsListView.EndUpdate();
            EnableButtons();
        }

        private void Edit(Permission permission)
        {
            using (var form = new AddPermissionForm(permission))
            {
                if (form.ShowDialog(this) == DialogResult.OK && !string.IsNullOrEmpty(form.Controller.Model.EmailAddress) || form.DialogResult == DialogResult.OK && form.Controller.Model.Type == "anyone")
                {
                    Controller.Set(permission, form.Controller.Model.ToPermission());
                    Fill();
                }
            }
        }

        private async void PermissionsForm_Load(object sender, EventArgs e)
        {
            EnableButtons();
            Cursor = Cursors.AppStarting;
            try
            {
                await Controller.LoadAsync();
                Fill();
            }
            catch (Exception ex)
            {
                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private async void OkButton_Click(object sender, EventArgs e)
        {
            Enabled = false;
            try
            {
                await Controller.SaveAsync();
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                Enabled = true;
                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    internal class PermissionsModel
    {
        public ICloudItem Item { get; set; }

        public bool Loaded { get; set; }

        /// <summary>The permissions as the service holds them.</summary>
        public List<Permission> Original { get; set; } = new List<Permission>();

        /// <summary>The permissions as the user has edited them.</summary>
        public List<Permission> Permissions { get; set; } = new List<Permission>();
    }

    internal class PermissionsController
    {
        public PermissionsModel Model { get; private set; }

        public PermissionsController(ICloudItem item)
        {
            Model = new PermissionsModel { Item = item };
        }

        public async Task LoadAsync()
        {
            var permissions = Model.Item is FileItem
                ? await ((FileItem)Model.Item).File.GetPermissionsAsync()
                : await ((FolderItem)Model.Item).Folder.GetPermissionsAsync();
            Model.Original = permissions.ToList();
            Model.Permissions = permissions.ToList();
            Model.Loaded = true;
        }

        /// <summary>Replaces an edited permission, or adds a new one when old is null.</summary>
        public void Set(Permission old, Permission permission)
        {
            int index = old == null ? -1 : Model.Permissions.IndexOf(old);
            if (index >= 0)
            {
                Model.Permissions[index] = permission;
            }
            else
            {
                Model.Permissions.Add(permission);
            }
        }

        public void Remove(Permission permission)
        {
            Model.Permissions.Remove(permission);
        }

        /// <summary>Sends the differences: new ones have no id, removed ones are gone, edited ones changed role.</summary>
        public Task SaveAsync()
        {
            var added = Model.Permissions.Where(x => string.IsNullOrEmpty(x.Id)).ToList();
            var deleted = Model.Original.Where(x => !Model.Permissions.Any(p => p.Id == x.Id)).ToList();
            var updated = Model.Permissions.Where(x => !string.IsNullOrEmpty(x.Id) && Model.Original.Any(o => o.Id == x.Id && o.Role != x.Role)).ToList();
            return Model.Item is FileItem
                ? ((FileItem)Model.Item).File.SetPermissionsAsync(added, updated, deleted)
                : ((FolderItem)Model.Item).Folder.SetPermissionsAsync(added, updated, deleted);
        }
    }
}
