/*
 * A modal dialog that asks the controller to load one slot's role instances when the form loads,
 * then fills a grouped list from Controller.Model.RoleInstances once the callback reports success,
 * or shows the error message if it fails. Selection in the list turns the OK button on and off. OK
 * or a double-click copies the selected item's Tag into the model and closes with DialogResult.OK,
 * so callers read the choice from Controller.Model after ShowDialog returns. An optional leading
 * all entry comes before the instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Lists the role instances of one deployment slot, grouped by role, and stores the chosen one
    /// in Controller.Model.SelectedRoleInstance before closing with OK.
    /// </summary>
    class SelectRoleInstanceForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private ListView roleInstancesListView;
        private Button okButton;

        /// <summary>
        /// Set once in the constructor and read only when the load callback fills the list; when
        /// true, item 0 is the all entry rather than a role instance.
        /// </summary>
        private bool _AddAllItem;

        public SelectRoleInstanceController Controller { get; private set; }

        public SelectRoleInstanceForm(ISubscriptionProperties subscription, HostedService service, DeploymentSlot slot, bool addAllItem)
        {
            InitializeComponent();
            // Falls back to the system icon title font when the shell returns no font.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

            // Created before Load can fire, so Controller is never null inside the load handler or
            // the button handlers.
            Controller = new SelectRoleInstanceController(subscription, service, slot);
            _AddAllItem = addAllItem;

            Utils.SetExplorerTheme(roleInstancesListView);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Button cancelButton;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SelectRoleInstanceForm));
            this.roleInstancesListView = new ListView();
            this.okButton = new Button();
            cancelButton = new Button();
            ColumnHeader nameColumnHeader = new ColumnHeader();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // nameColumnHeader
            // 
            resources.ApplyResources(nameColumnHeader, "nameColumnHeader");
            // 
            // roleInstancesListView
            // 
            this.roleInstancesListView.Columns.AddRange(new ColumnHeader[] {
            nameColumnHeader});
            this.roleInstancesListView.FullRowSelect = true;
            resources.ApplyResources(this.roleInstancesListView, "roleInstancesListView");
            this.roleInstancesListView.MultiSelect = false;
            this.roleInstancesListView.Name = "roleInstancesListView";
            this.roleInstancesListView.ShowItemToolTips = true;
            this.roleInstancesListView.UseCompatibleStateImageBehavior = false;
            this.roleInstancesListView.View = View.Details;
            this.roleInstancesListView.SelectedIndexChanged += new EventHandler(this.roleInstancesListView_SelectedIndexChanged);
            this.roleInstancesListView.DoubleClick += new EventHandler(this.roleInstancesListView_DoubleClick);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Enabled = false;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // SelectRoleInstanceForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.roleInstancesListView);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectRoleInstanceForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.SelectRoleInstanceForm_Load);
            this.ResumeLayout(false);
        }

        void SelectRoleInstanceForm_Load(object sender, EventArgs e)
        {
            // The callback resets this cursor first thing on both success and failure, but not
            // when the form is already disposed.
            Cursor = Cursors.WaitCursor;

            Controller.LoadRoleInstances(exc =>
            {
                // The load callback can arrive after the dialog was closed, and touching disposed
                // controls would throw.
                if (IsDisposed) return;
                Cursor = Cursors.Default;

                if (exc == null)
                {
                    roleInstancesListView.BeginUpdate();
                    try
                    {
                        if (_AddAllItem)
                        {
                            // Add the all item
                            var allItem = new ListViewItem { Text = "(" + Resources.All + ")" };
                            // The all item has no Tag, so choosing it leaves SelectedRoleInstance
                            // null.
                            roleInstancesListView.Items.Add(allItem);
                        }

                        // Items keep the model's order, and groups appear in the order their role
                        // names are first met; for instances of roles A, B, A the groups are A
                        // then B.
                        foreach (var roleInstance in Controller.Model.RoleInstances)
                        {
                            var item = new ListViewItem
                                       {
                                           Text = roleInstance.Name,
                                           Tag = roleInstance
                                       };

                            // Role names are compared ignoring case, so instances of "WebRole" and
                            // "webrole" share one group headed by whichever spelling came first.
                            var roleGroup = roleInstancesListView.Groups.Cast<ListViewGroup>().FirstOrDefault(x => String.Equals(x.Header, roleInstance.RoleName, StringComparison.InvariantCultureIgnoreCase));
                            if (roleGroup == null)
                            {
                                roleGroup = new ListViewGroup(roleInstance.RoleName);
                                roleInstancesListView.Groups.Add(roleGroup);
                            }
                            item.Group = roleGroup;

                            roleInstancesListView.Items.Add(item);
                        }
                    }
                    finally
                    {
                        roleInstancesListView.EndUpdate();

                        // Runs even if filling the list failed, selecting the all item when
                        // present, otherwise the first instance, which also enables OK through
                        // SelectedIndexChanged.
                        if (roleInstancesListView.Items.Count > 0)
                        {
                            roleInstancesListView.Items[0].Selected = roleInstancesListView.Items[0].Focused = true;
                        }
                        roleInstancesListView.Focus();
                    }

                }
                else
                {
                    // Prefers the inner exception's message, so a wrapping exception gives way to
                    // the underlying cause.
                    VsMessageBox.Show((exc.InnerException ?? exc).Message, icon: MessageBoxIcon.Stop);
                }
            });
        }

        void roleInstancesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // okButton_Click reads SelectedItems[0], so OK must stay disabled while nothing is
            // selected.
            okButton.Enabled = roleInstancesListView.SelectedItems.Count > 0;
        }

        void okButton_Click(object sender, EventArgs e)
        {
            // Every item except the all entry must carry a RoleInstance in Tag, or this cast
            // throws.
            Controller.Model.SelectedRoleInstance = (RoleInstance)roleInstancesListView.SelectedItems[0].Tag;

            // Setting DialogResult before Close is what lets the caller of ShowDialog see OK and
            // not Cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        void roleInstancesListView_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking empty space must not bypass the selection check on OK.
            if (okButton.Enabled)
            {
                // Reuses the OK path so a double-click stores the selection and closes the dialog
                // exactly as pressing OK does.
                okButton_Click(sender, e);
            }
        }
    }
}
