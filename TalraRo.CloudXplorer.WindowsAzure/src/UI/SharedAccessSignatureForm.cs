/*
 * Dialog that builds shared access signatures for the given containers or blobs. Each picker,
 * checkbox or policy change writes one value into Controller.Model. The Model's PropertyChanged
 * handler, attached in Load, rebuilds the grid's rows from Controller.CreateSignatures. A stored
 * policy is carried in policyTextBox.Tag and applied when the box's text changes. A context menu,
 * opened by right-click or the Apps key, copies the selected cells.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal class SharedAccessSignatureForm : Form
    {
        private System.ComponentModel.IContainer components;
        private DateTimePicker startDateTimePicker;
        private Label expiryLabel;
        private CheckBox listCheckBox;
        private CheckBox deleteCheckBox;
        private CheckBox writeCheckBox;
        private CheckBox readCheckBox;
        private Label permissionsLabel;
        private DateTimePicker expiryDateTimePicker;
        private Label policyLabel;
        private TextBox policyTextBox;
        private DataGridView signaturesGridView;
        private Button browseButton;
        private BindingSource bindingSource;
        private Button clearPolicyButton;
        private Label startLabel;
        private ContextMenu contextMenu;
        private MenuItem copyMenuItem;
        private DataGridViewTextBoxColumn Property;
        private DataGridViewTextBoxColumn Method;
        private DataGridViewTextBoxColumn Value;

        /// <summary>
        /// Created in the constructor; every control handler reads or writes its Model.
        /// </summary>
        public SharedAccessSignatureController Controller { get; private set; }

        public SharedAccessSignatureForm(object[] items, SharedAccessSignatureObjectType objectType)
        {
            InitializeComponent();

            Font = SystemFonts.DialogFont;

            // Without AutoGenerateColumns, only the three designer columns appear, bound by
            // DataPropertyName to ObjectName, Method and Signature.
            signaturesGridView.AutoGenerateColumns = false;
            signaturesGridView.DataSource = bindingSource;

            Controller = new SharedAccessSignatureController(items, objectType);
        }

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
            components = new System.ComponentModel.Container();
            Button closeButton;
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(SharedAccessSignatureForm));
            var alternatingRowsCellStyle = new DataGridViewCellStyle();
            var rowsCellStyle = new DataGridViewCellStyle();
            startLabel = new Label();
            startDateTimePicker = new DateTimePicker();
            expiryLabel = new Label();
            listCheckBox = new CheckBox();
            deleteCheckBox = new CheckBox();
            writeCheckBox = new CheckBox();
            readCheckBox = new CheckBox();
            permissionsLabel = new Label();
            expiryDateTimePicker = new DateTimePicker();
            policyLabel = new Label();
            policyTextBox = new TextBox();
            signaturesGridView = new DataGridView();
            Property = new DataGridViewTextBoxColumn();
            Method = new DataGridViewTextBoxColumn();
            Value = new DataGridViewTextBoxColumn();
            browseButton = new Button();
            clearPolicyButton = new Button();
            contextMenu = new ContextMenu();
            copyMenuItem = new MenuItem();
            bindingSource = new BindingSource(components);
            closeButton = new Button();
            ((System.ComponentModel.ISupportInitialize)signaturesGridView).BeginInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource).BeginInit();
            SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // startLabel
            // 
            resources.ApplyResources(startLabel, "startLabel");
            startLabel.Name = "startLabel";
            // 
            // startDateTimePicker
            // 
            startDateTimePicker.Checked = false;
            resources.ApplyResources(startDateTimePicker, "startDateTimePicker");
            startDateTimePicker.Format = DateTimePickerFormat.Custom;
            startDateTimePicker.Name = "startDateTimePicker";
            startDateTimePicker.ShowCheckBox = true;
            startDateTimePicker.ValueChanged += new EventHandler(startDateTimePicker_ValueChanged);
            // 
            // expiryLabel
            // 
            resources.ApplyResources(expiryLabel, "expiryLabel");
            expiryLabel.Name = "expiryLabel";
            // 
            // listCheckBox
            // 
            resources.ApplyResources(listCheckBox, "listCheckBox");
            listCheckBox.Name = "listCheckBox";
            listCheckBox.UseVisualStyleBackColor = true;
            listCheckBox.CheckedChanged += new EventHandler(listCheckBox_CheckedChanged);
            // 
            // deleteCheckBox
            // 
            resources.ApplyResources(deleteCheckBox, "deleteCheckBox");
            deleteCheckBox.Name = "deleteCheckBox";
            deleteCheckBox.UseVisualStyleBackColor = true;
            deleteCheckBox.CheckedChanged += new EventHandler(deleteCheckBox_CheckedChanged);
            // 
            // writeCheckBox
            // 
            resources.ApplyResources(writeCheckBox, "writeCheckBox");
            writeCheckBox.Name = "writeCheckBox";
            writeCheckBox.UseVisualStyleBackColor = true;
            writeCheckBox.CheckedChanged += new EventHandler(writeCheckBox_CheckedChanged);
            // 
            // readCheckBox
            // 
            resources.ApplyResources(readCheckBox, "readCheckBox");
            readCheckBox.Name = "readCheckBox";
            readCheckBox.UseVisualStyleBackColor = true;
            readCheckBox.CheckedChanged += new EventHandler(readCheckBox_CheckedChanged);
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";
            // 
            // expiryDateTimePicker
            // 
            expiryDateTimePicker.Checked = false;
            resources.ApplyResources(expiryDateTimePicker, "expiryDateTimePicker");
            expiryDateTimePicker.Format = DateTimePickerFormat.Custom;
            expiryDateTimePicker.Name = "expiryDateTimePicker";
            expiryDateTimePicker.ShowCheckBox = true;
            expiryDateTimePicker.ValueChanged += new EventHandler(expiryDateTimePicker_ValueChanged);
            // 
            // policyLabel
            // 
            resources.ApplyResources(policyLabel, "policyLabel");
            policyLabel.Name = "policyLabel";
            // 
            // policyTextBox
            // 
            policyTextBox.BackColor = SystemColors.Window;
            resources.ApplyResources(policyTextBox, "policyTextBox");
            policyTextBox.Name = "policyTextBox";
            policyTextBox.ReadOnly = true;
            policyTextBox.TextChanged += new EventHandler(policyTextBox_TextChanged);
            // 
            // signaturesGridView
            // 
            alternatingRowsCellStyle.BackColor = SystemColors.ControlLight;
            signaturesGridView.AlternatingRowsDefaultCellStyle = alternatingRowsCellStyle;
            resources.ApplyResources(signaturesGridView, "signaturesGridView");
            signaturesGridView.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            signaturesGridView.BackgroundColor = SystemColors.Window;
            signaturesGridView.BorderStyle = BorderStyle.Fixed3D;
            signaturesGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            signaturesGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            signaturesGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            signaturesGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            signaturesGridView.Columns.AddRange(new DataGridViewColumn[] { Property, Method, Value });
            signaturesGridView.Name = "signaturesGridView";
            signaturesGridView.ReadOnly = true;
            signaturesGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            signaturesGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsCellStyle.WrapMode = DataGridViewTriState.True;
            signaturesGridView.RowsDefaultCellStyle = rowsCellStyle;
            signaturesGridView.RowTemplate.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
            signaturesGridView.RowTemplate.Height = 24;
            signaturesGridView.RowTemplate.Resizable = DataGridViewTriState.True;
            signaturesGridView.StandardTab = true;
            signaturesGridView.KeyUp += new KeyEventHandler(signaturesGridView_KeyUp);
            signaturesGridView.MouseUp += new MouseEventHandler(signaturesGridView_MouseUp);
            // 
            // Property
            // 
            Property.DataPropertyName = "ObjectName";
            resources.ApplyResources(Property, "Property");
            Property.Name = "Property";
            Property.ReadOnly = true;
            // 
            // Method
            // 
            Method.DataPropertyName = "Method";
            Method.FillWeight = 60F;
            resources.ApplyResources(Method, "Method");
            Method.Name = "Method";
            Method.ReadOnly = true;
            // 
            // Value
            // 
            Value.DataPropertyName = "Signature";
            Value.FillWeight = 200F;
            resources.ApplyResources(Value, "Value");
            Value.Name = "Value";
            Value.ReadOnly = true;
            // 
            // browseButton
            // 
            resources.ApplyResources(browseButton, "browseButton");
            browseButton.Name = "browseButton";
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new EventHandler(browseButton_Click);
            // 
            // clearPolicyButton
            // 
            resources.ApplyResources(clearPolicyButton, "clearPolicyButton");
            clearPolicyButton.Name = "clearPolicyButton";
            clearPolicyButton.UseVisualStyleBackColor = true;
            clearPolicyButton.Click += new EventHandler(clearPolicyButton_Click);
            // 
            // contextMenu
            // 
            contextMenu.MenuItems.AddRange(new MenuItem[] { copyMenuItem });
            // 
            // copyMenuItem
            // 
            copyMenuItem.Index = 0;
            resources.ApplyResources(copyMenuItem, "copyMenuItem");
            copyMenuItem.Click += new EventHandler(copyMenuItem_Click);
            // 
            // bindingSource
            // 
            bindingSource.AllowNew = false;
            bindingSource.DataSource = typeof(SharedAccessSignatureContainer);
            // 
            // SharedAccessSignatureForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = closeButton;
            Controls.Add(clearPolicyButton);
            Controls.Add(browseButton);
            Controls.Add(signaturesGridView);
            Controls.Add(policyTextBox);
            Controls.Add(policyLabel);
            Controls.Add(closeButton);
            Controls.Add(expiryLabel);
            Controls.Add(listCheckBox);
            Controls.Add(deleteCheckBox);
            Controls.Add(writeCheckBox);
            Controls.Add(readCheckBox);
            Controls.Add(permissionsLabel);
            Controls.Add(expiryDateTimePicker);
            Controls.Add(startLabel);
            Controls.Add(startDateTimePicker);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SharedAccessSignatureForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(SharedAccessSignatureForm_Load);
            ((System.ComponentModel.ISupportInitialize)signaturesGridView).EndInit();
            ((System.ComponentModel.ISupportInitialize)bindingSource).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        private void SharedAccessSignatureForm_Load(object sender, EventArgs e)
        {
            // The default expiry is one hour ahead in local time, so 14:00 now gives 15:00.
            expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);

            // List permission is offered only for object types other than Blob.
            listCheckBox.Enabled = Controller.Model.ObjectType != SharedAccessSignatureObjectType.Blob;

            // The handler is attached before the expiry picker and read box are checked below, so
            // any PropertyChanged those changes raise already rebuilds the grid.
            Controller.Model.PropertyChanged += (s, ee) =>
            {
                Cursor = Cursors.WaitCursor;
                // DoEvents lets the wait cursor paint before the possibly slow signature
                // generation runs.
                Application.DoEvents();

                try
                {
                    try
                    {
                        bindingSource.Clear();
                        // If CreateSignatures throws InvalidOperationException, the exception is
                        // swallowed and the grid stays cleared.
                        bindingSource.DataSource = Controller.CreateSignatures();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
                finally
                {
                    // The cursor is restored whether or not generation succeeded.
                    Cursor = Cursors.Default;
                }
            };

            expiryDateTimePicker.Checked = true;
            readCheckBox.Checked = true;
        }

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            // An unchecked picker means no start time, so the model gets null rather than the
            // picker's stale value.
            if (!startDateTimePicker.Checked)
            {
                Controller.Model.StartTime = null;
                return;
            }

            Controller.Model.StartTime = startDateTimePicker.Value;
        }

        private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            // Same rule as the start picker: unchecked clears ExpiryTime to null.
            if (!expiryDateTimePicker.Checked)
            {
                Controller.Model.ExpiryTime = null;
                return;
            }

            Controller.Model.ExpiryTime = expiryDateTimePicker.Value;
        }

        private void readCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Each permission checkbox maps to exactly one Model flag.
            Controller.Model.ReadAccess = readCheckBox.Checked;
        }

        private void writeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.WriteAccess = writeCheckBox.Checked;
        }

        private void deleteCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.DeleteAccess = deleteCheckBox.Checked;
        }

        private void listCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.ListAccess = listCheckBox.Checked;
        }

        /// <summary>
        /// The text change is the trigger, so callers set Tag before Text; the handler then reads
        /// the policy from Tag.
        /// </summary>
        private void policyTextBox_TextChanged(object sender, EventArgs e)
        {
            SharedAccessPolicy policy = (SharedAccessPolicy)policyTextBox.Tag;
            Controller.Model.Policy = policy;

            if (policy == null)
            {
                // With no policy every field is editable again. For blobs, List is also unchecked
                // so no List flag stays set.
                startLabel.Enabled = startDateTimePicker.Enabled = true;
                expiryLabel.Enabled = expiryDateTimePicker.Enabled = true;
                permissionsLabel.Enabled = readCheckBox.Enabled = writeCheckBox.Enabled = deleteCheckBox.Enabled = true;
                listCheckBox.Enabled = Controller.Model.ObjectType != SharedAccessSignatureObjectType.Blob;

                if (!listCheckBox.Enabled)
                {
                    listCheckBox.Checked = false;
                }
            }
            else
            {
                // A field the policy fixes is disabled and shows the policy's value, while a field
                // it leaves open stays editable. For example, a policy with an expiry but no start
                // leaves the start picker enabled and unchecked, and locks the expiry picker to
                // the policy's time.
                startLabel.Enabled = startDateTimePicker.Enabled = !policy.StartTime.HasValue;
                startDateTimePicker.Checked = policy.StartTime.HasValue;
                if (startDateTimePicker.Checked)
                {
                    startDateTimePicker.Value = policy.StartTime.Value;
                }

                expiryLabel.Enabled = expiryDateTimePicker.Enabled = !policy.ExpiryTime.HasValue;
                expiryDateTimePicker.Checked = policy.ExpiryTime.HasValue;
                if (expiryDateTimePicker.Checked)
                {
                    expiryDateTimePicker.Value = policy.ExpiryTime.Value;
                }

                // None means the policy leaves permissions to the signature, so the checkboxes
                // stay editable.
                bool hasPermissions = policy.Permissions != SharedAccessPermissions.None;

                permissionsLabel.Enabled = readCheckBox.Enabled = writeCheckBox.Enabled = deleteCheckBox.Enabled = !hasPermissions;
                listCheckBox.Enabled = !hasPermissions && Controller.Model.ObjectType != SharedAccessSignatureObjectType.Blob;
                if (hasPermissions)
                {
                    readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Read);
                    writeCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Write);
                    deleteCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Delete);
                    // Copying the policy's permissions into the checkboxes raises their
                    // CheckedChanged handlers, which update the Model flags.
                    listCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.List);
                }
                else if (!listCheckBox.Enabled)
                {
                    listCheckBox.Checked = false;
                }
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            // Items must be non-empty. The first item picks the container whose policies are
            // offered, and a blob contributes its Container.
            object firstItem = Controller.Model.Items[0];
            using (var form = new ContainerPolicyForm(null, Controller.Model.Policy, firstItem is Container ? (Container)firstItem : ((Blob)firstItem).Container))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    var selectedPolicy = form.Controller.Model.SelectedPolicy;
                    // Tag is set before Text, because the TextChanged handler reads the policy
                    // from Tag.
                    policyTextBox.Tag = selectedPolicy;
                    policyTextBox.Text = selectedPolicy.Id;
                }
            }
        }

        private void clearPolicyButton_Click(object sender, EventArgs e)
        {
            // Same order as browse: clear Tag first so the TextChanged handler sees a null policy
            // and re-enables every field.
            policyTextBox.Tag = null;
            policyTextBox.Text = string.Empty;
        }

        private void signaturesGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // The menu opens at the mouse position, in grid coordinates.
                contextMenu.Show(signaturesGridView, new System.Drawing.Point(e.X, e.Y));
            }
        }

        private void copyMenuItem_Click(object sender, EventArgs e)
        {
            // GetClipboardContent returns null when nothing is selected. With ClipboardCopyMode
            // set to EnableWithoutHeaderText, only cell text is copied.
            var dataObject = signaturesGridView.GetClipboardContent();
            if (dataObject != null)
            {
                try
                {
                    // Clipboard.SetDataObject can throw when the clipboard is held by another
                    // process; such failures are dropped and nothing is copied.
                    Clipboard.SetDataObject(dataObject);
                }
                catch (Exception)
                {
                }
            }
        }

        private void signaturesGridView_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Apps)
            {
                if (signaturesGridView.SelectedCells.Count > 0 || signaturesGridView.SelectedRows.Count > 0)
                {
                    System.Drawing.Rectangle cellRectangle;

                    // A selected row takes precedence, and the menu opens at its top-left corner;
                    // otherwise it opens at the first selected cell.
                    if (signaturesGridView.SelectedRows.Count > 0)
                    {
                        cellRectangle = signaturesGridView.GetRowDisplayRectangle(signaturesGridView.SelectedRows[0].Index, true);
                    }
                    else
                    {
                        cellRectangle = signaturesGridView.GetCellDisplayRectangle(
                            signaturesGridView.SelectedCells[0].ColumnIndex, signaturesGridView.SelectedCells[0].RowIndex, true);
                    }

                    contextMenu.Show(signaturesGridView, cellRectangle.Location);
                }
            }
        }
    }
}
