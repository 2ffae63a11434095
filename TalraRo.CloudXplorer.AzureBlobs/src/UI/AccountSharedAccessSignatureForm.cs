/*
 * Lets the user build a shared access signature for a storage account. Each control's change
 * handler copies its value into the controller's model. The model's PropertyChanged event, hooked
 * up on Load, asks the controller for a fresh signature and shows it in a read-only text box.
 * Unparsable IP text leaves the model value null. A failed signature leaves the box empty, and
 * neither case raises to the user. The Load handler sets the read, list and resource defaults only
 * after subscribing, so those first choices already drive the signature text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    class AccountSharedAccessSignatureForm : Form
    {
        private IContainer components;
        private DateTimePicker startDateTimePicker;
        private CheckBox listCheckBox;
        private CheckBox deleteCheckBox;
        private CheckBox writeCheckBox;
        private CheckBox readCheckBox;
        private DateTimePicker expiryDateTimePicker;
        private ComboBox apiVersionComboBox;
        private CheckBox createCheckBox;
        private ComboBox protocolComboBox;
        private Label startLabel;
        private Label expiryLabel;
        /// <summary>
        /// Shows the invalid-address warning for the IP range fields.
        /// </summary>
        private ErrorProvider errorProvider;
        private TextBox ipRangeToTextBox;
        private TextBox ipRangeFromTextBox;
        private TextBox signatureTextBox;
        private CheckBox addCheckBox;
        private CheckBox blobResourceCheckBox;
        private CheckBox containerResourceCheckBox;
        private CheckBox serviceResourceCheckBox;

        /// <summary>
        /// Holds the model that all change handlers below write into, and the signature logic that
        /// reads it back.
        /// </summary>
        public AccountSharedAccessSignatureController Controller { get; private set; }

        public AccountSharedAccessSignatureForm(AccountItem item)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new AccountSharedAccessSignatureController(item);
        }

        /// <summary>
        /// Selecting index 0 in both combo boxes runs their handlers before the subscription below,
        /// so the model starts with no explicit API version and HTTPS not required. Expiry defaults
        /// to one day ahead in local time; for example, opened at 09:30 it becomes 09:30 the next
        /// day.
        /// </summary>
        private void AccountSharedAccessSignatureForm_Load(object sender, EventArgs e)
        {
            protocolComboBox.SelectedIndex = 0;
            apiVersionComboBox.SelectedIndex = 0;
            expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddDays(1);

            // Regenerates the signature on every model property change. WaitCursor plus DoEvents
            // lets the cursor repaint before CreateSignature runs on the UI thread.
            Controller.Model.PropertyChanged += (s, ee) =>
            {
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                try
                {
                    signatureTextBox.Text = Controller.CreateSignature();
                }
                catch (Exception)
                {
                    // Any failure blanks the box, so no signature from an earlier set of options
                    // stays visible.
                    signatureTextBox.Text = String.Empty;
                }

                finally
                {
                    this.Cursor = Cursors.Default;
                }
            };

            // Set after the subscription so that any change events they cause already refresh the
            // signature text.
            readCheckBox.Checked = listCheckBox.Checked = true;
            blobResourceCheckBox.Checked = containerResourceCheckBox.Checked = serviceResourceCheckBox.Checked = true;
        }

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            // When the picker's own checkbox is cleared, null is stored as the start time instead
            // of the picker's date.
            Controller.Model.StartTime = startDateTimePicker.Checked ? startDateTimePicker.Value : (DateTime?)null;
        }

        private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            Controller.Model.ExpiryTime = expiryDateTimePicker.Value;
        }

        private void addCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.AddAccess = addCheckBox.Checked;
        }

        private void readCheckBox_CheckedChanged(object sender, EventArgs e)
        {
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

        private void createCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.CreateAccess = createCheckBox.Checked;
        }

        private void apiVersionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = apiVersionComboBox.SelectedIndex;
            // Index 0 stores null and leaves the version choice to the controller; any other entry
            // passes its text as the version.
            if (index == 0)
            {
                Controller.Model.ApiVersion = null;
                return;
            }

            Controller.Model.ApiVersion = (string)apiVersionComboBox.SelectedItem;
        }

        private void ipRangeFromTextBox_TextChanged(object sender, System.EventArgs e)
        {
            IPAddress ip;
            string ipAddress = ipRangeFromTextBox.Text.Trim();

            if (!String.IsNullOrEmpty(ipAddress) && IPAddress.TryParse(ipAddress, out ip))
            {
                errorProvider.SetError(ipRangeToTextBox, null);
                Controller.Model.IpAddressFrom = ip.ToString();
            }
            else
            {
                Controller.Model.IpAddressFrom = null;
                errorProvider.SetError(ipRangeToTextBox, Properties.Error.InvalidIpAddress);
            }
        }

        private void ipRangeToTextBox_TextChanged(object sender, EventArgs e)
        {
            IPAddress ip;
            string ipAddress = ipRangeToTextBox.Text.Trim();

            // Same rules as the start of the range: trimmed, parsed, and stored as null when empty
            // or invalid.
            if (!String.IsNullOrEmpty(ipAddress) && IPAddress.TryParse(ipAddress, out ip))
            {
                errorProvider.SetError(ipRangeToTextBox, null);
                Controller.Model.IpAddressTo = ip.ToString();
            }
            else
            {
                Controller.Model.IpAddressTo = null;
                errorProvider.SetError(ipRangeToTextBox, Properties.Error.InvalidIpAddress);
            }
        }

        private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int index = protocolComboBox.SelectedIndex;
            // Index 0 allows any protocol; every other index requires HTTPS.
            if (index == 0)
            {
                Controller.Model.IsHttpsOnly = false;
                return;
            }

            Controller.Model.IsHttpsOnly = true;
        }

        private void blobResourceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.ObjectResource = blobResourceCheckBox.Checked;
        }

        private void containerResourceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.ContainerResource = containerResourceCheckBox.Checked;
        }

        private void serviceResourceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Controller.Model.ServiceResource = serviceResourceCheckBox.Checked;
        }

        private void copyClipboardButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on empty text, which is what the box holds after a
                // failed signature, and also when the clipboard is busy. Both are ignored, so the
                // click then does nothing.
                Clipboard.SetText(signatureTextBox.Text);
            }
            catch (Exception)
            {
            }
        }

        private void signatureTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Marked handled up front and reset only in the default branch, so Ctrl+A is consumed
            // and every other key keeps its normal behaviour in the read-only box.
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.Control | Keys.A:
                    signatureTextBox.SelectAll();
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not from the finalizer
            // path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the dialog from localized resources. The start picker begins unchecked, so there
        /// is no start time. The signature box is read-only, and the close button doubles as the
        /// form's CancelButton, returning DialogResult.Cancel. The API version list holds one
        /// resource string and the protocol list two.
        /// </summary>
        private void InitializeComponent()
        {
            Button closeButton;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AccountSharedAccessSignatureForm));
            this.startLabel = new Label();
            this.startDateTimePicker = new DateTimePicker();
            this.expiryLabel = new Label();
            this.listCheckBox = new CheckBox();
            this.deleteCheckBox = new CheckBox();
            this.writeCheckBox = new CheckBox();
            this.readCheckBox = new CheckBox();
            this.expiryDateTimePicker = new DateTimePicker();
            this.apiVersionComboBox = new ComboBox();
            this.createCheckBox = new CheckBox();
            this.protocolComboBox = new ComboBox();
            this.errorProvider = new ErrorProvider();
            this.ipRangeToTextBox = new TextBox();
            this.ipRangeFromTextBox = new TextBox();
            this.signatureTextBox = new TextBox();
            this.addCheckBox = new CheckBox();
            this.serviceResourceCheckBox = new CheckBox();
            this.containerResourceCheckBox = new CheckBox();
            this.blobResourceCheckBox = new CheckBox();
            closeButton = new Button();
            Label apiVersionLabel = new Label();
            Label protocolLabel = new Label();
            Label ipRangeLabel = new Label();
            Label permissionsLabel = new Label();
            Label ipRangeToLabel = new Label();
            Button copyClipboardButton = new Button();
            Label resourcesLabel = new Label();
            ((ISupportInitialize)this.errorProvider).BeginInit();
            this.SuspendLayout();

            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(apiVersionLabel, "apiVersionLabel");
            apiVersionLabel.Name = "apiVersionLabel";

            resources.ApplyResources(protocolLabel, "protocolLabel");
            protocolLabel.Name = "protocolLabel";

            resources.ApplyResources(ipRangeLabel, "ipRangeLabel");
            ipRangeLabel.Name = "ipRangeLabel";

            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";

            resources.ApplyResources(ipRangeToLabel, "ipRangeToLabel");
            ipRangeToLabel.Name = "ipRangeToLabel";

            resources.ApplyResources(copyClipboardButton, "copyClipboardButton");
            copyClipboardButton.Name = "copyClipboardButton";
            copyClipboardButton.UseVisualStyleBackColor = true;
            copyClipboardButton.Click += new EventHandler(this.copyClipboardButton_Click);

            resources.ApplyResources(resourcesLabel, "resourcesLabel");
            resourcesLabel.Name = "resourcesLabel";

            resources.ApplyResources(this.startLabel, "startLabel");
            this.startLabel.Name = "startLabel";

            this.startDateTimePicker.Checked = false;
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Format = DateTimePickerFormat.Custom;
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.ShowCheckBox = true;
            this.startDateTimePicker.ValueChanged += new EventHandler(this.startDateTimePicker_ValueChanged);

            resources.ApplyResources(this.expiryLabel, "expiryLabel");
            this.expiryLabel.Name = "expiryLabel";

            resources.ApplyResources(this.listCheckBox, "listCheckBox");
            this.listCheckBox.Name = "listCheckBox";
            this.listCheckBox.UseVisualStyleBackColor = true;
            this.listCheckBox.CheckedChanged += new EventHandler(this.listCheckBox_CheckedChanged);

            resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
            this.deleteCheckBox.Name = "deleteCheckBox";
            this.deleteCheckBox.UseVisualStyleBackColor = true;
            this.deleteCheckBox.CheckedChanged += new EventHandler(this.deleteCheckBox_CheckedChanged);

            resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
            this.writeCheckBox.Name = "writeCheckBox";
            this.writeCheckBox.UseVisualStyleBackColor = true;
            this.writeCheckBox.CheckedChanged += new EventHandler(this.writeCheckBox_CheckedChanged);

            resources.ApplyResources(this.readCheckBox, "readCheckBox");
            this.readCheckBox.Name = "readCheckBox";
            this.readCheckBox.UseVisualStyleBackColor = true;
            this.readCheckBox.CheckedChanged += new EventHandler(this.readCheckBox_CheckedChanged);

            resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
            this.expiryDateTimePicker.Format = DateTimePickerFormat.Custom;
            this.expiryDateTimePicker.Name = "expiryDateTimePicker";
            this.expiryDateTimePicker.ValueChanged += new EventHandler(this.expiryDateTimePicker_ValueChanged);

            this.apiVersionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.apiVersionComboBox.Items.AddRange(new object[] {
                resources.GetString("apiVersionComboBox.Items")});
            resources.ApplyResources(this.apiVersionComboBox, "apiVersionComboBox");
            this.apiVersionComboBox.Name = "apiVersionComboBox";
            this.apiVersionComboBox.SelectedIndexChanged += new EventHandler(this.apiVersionComboBox_SelectedIndexChanged);

            resources.ApplyResources(this.createCheckBox, "createCheckBox");
            this.createCheckBox.Name = "createCheckBox";
            this.createCheckBox.UseVisualStyleBackColor = true;
            this.createCheckBox.CheckedChanged += new EventHandler(this.createCheckBox_CheckedChanged);

            this.protocolComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.protocolComboBox.Items.AddRange(new object[] {
                resources.GetString("protocolComboBox.Items"),
                resources.GetString("protocolComboBox.Items1")});
            resources.ApplyResources(this.protocolComboBox, "protocolComboBox");
            this.protocolComboBox.Name = "protocolComboBox";
            this.protocolComboBox.SelectedIndexChanged += new EventHandler(this.protocolComboBox_SelectedIndexChanged);

            this.errorProvider.ContainerControl = this;
            resources.ApplyResources(this.errorProvider, "errorProvider");

            this.errorProvider.SetIconPadding(this.ipRangeToTextBox, (int)resources.GetObject("ipRangeToTextBox.IconPadding"));
            resources.ApplyResources(this.ipRangeToTextBox, "ipRangeToTextBox");
            this.ipRangeToTextBox.Name = "ipRangeToTextBox";
            this.ipRangeToTextBox.TextChanged += new EventHandler(this.ipRangeToTextBox_TextChanged);

            resources.ApplyResources(this.ipRangeFromTextBox, "ipRangeFromTextBox");
            this.ipRangeFromTextBox.Name = "ipRangeFromTextBox";
            this.ipRangeFromTextBox.TextChanged += new EventHandler(this.ipRangeFromTextBox_TextChanged);

            this.signatureTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.signatureTextBox, "signatureTextBox");
            this.signatureTextBox.BackColor = SystemColors.Window;
            this.signatureTextBox.Name = "signatureTextBox";
            this.signatureTextBox.ReadOnly = true;
            this.signatureTextBox.KeyDown += new KeyEventHandler(this.signatureTextBox_KeyDown);

            resources.ApplyResources(this.addCheckBox, "addCheckBox");
            this.addCheckBox.Name = "addCheckBox";
            this.addCheckBox.UseVisualStyleBackColor = true;
            this.addCheckBox.CheckedChanged += new EventHandler(this.addCheckBox_CheckedChanged);

            resources.ApplyResources(this.serviceResourceCheckBox, "serviceResourceCheckBox");
            this.serviceResourceCheckBox.Name = "serviceResourceCheckBox";
            this.serviceResourceCheckBox.UseVisualStyleBackColor = true;
            this.serviceResourceCheckBox.CheckedChanged += new EventHandler(this.serviceResourceCheckBox_CheckedChanged);

            resources.ApplyResources(this.containerResourceCheckBox, "containerResourceCheckBox");
            this.containerResourceCheckBox.Name = "containerResourceCheckBox";
            this.containerResourceCheckBox.UseVisualStyleBackColor = true;
            this.containerResourceCheckBox.CheckedChanged += new EventHandler(this.containerResourceCheckBox_CheckedChanged);

            resources.ApplyResources(this.blobResourceCheckBox, "blobResourceCheckBox");
            this.blobResourceCheckBox.Name = "blobResourceCheckBox";
            this.blobResourceCheckBox.UseVisualStyleBackColor = true;
            this.blobResourceCheckBox.CheckedChanged += new EventHandler(this.blobResourceCheckBox_CheckedChanged);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(this.blobResourceCheckBox);
            this.Controls.Add(this.containerResourceCheckBox);
            this.Controls.Add(this.serviceResourceCheckBox);
            this.Controls.Add(resourcesLabel);
            this.Controls.Add(this.addCheckBox);
            this.Controls.Add(copyClipboardButton);
            this.Controls.Add(this.signatureTextBox);
            this.Controls.Add(this.ipRangeToTextBox);
            this.Controls.Add(this.ipRangeFromTextBox);
            this.Controls.Add(ipRangeToLabel);
            this.Controls.Add(ipRangeLabel);
            this.Controls.Add(this.protocolComboBox);
            this.Controls.Add(protocolLabel);
            this.Controls.Add(this.createCheckBox);
            this.Controls.Add(this.apiVersionComboBox);
            this.Controls.Add(apiVersionLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.expiryLabel);
            this.Controls.Add(this.listCheckBox);
            this.Controls.Add(this.deleteCheckBox);
            this.Controls.Add(this.writeCheckBox);
            this.Controls.Add(this.readCheckBox);
            this.Controls.Add(permissionsLabel);
            this.Controls.Add(this.expiryDateTimePicker);
            this.Controls.Add(this.startLabel);
            this.Controls.Add(this.startDateTimePicker);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountSharedAccessSignatureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.AccountSharedAccessSignatureForm_Load);
            ((ISupportInitialize)this.errorProvider).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
