/*
 * A dialog collects a name and a domain name for a new traffic profile and binds both to the
 * controller's model. OK stays enabled only while both fields hold non-blank text. Clicking OK
 * passes creation to the controller with a callback, which either closes the dialog with OK or
 * shows the error and lets the user retry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    class AddTrafficProfileForm : Form
    {
        private IContainer components;
        private TextBox nameTextBox;
        private TextBox domainNameTextBox;
        private Button okButton;
        private BindingSource bindingSource;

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
            components = new Container();
            Label nameLabel;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AddTrafficProfileForm));
            bindingSource = new BindingSource(components);
            nameTextBox = new TextBox();
            domainNameTextBox = new TextBox();
            okButton = new Button();
            nameLabel = new Label();
            Label domainNameLabel = new Label();
            Button cancelButton = new Button();
            Label domainSuffixLabel = new Label();
            ((ISupportInitialize)bindingSource).BeginInit();
            SuspendLayout();
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // domainNameLabel
            // 
            resources.ApplyResources(domainNameLabel, "domainNameLabel");
            domainNameLabel.Name = "domainNameLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // domainSuffixLabel
            // 
            resources.ApplyResources(domainSuffixLabel, "domainSuffixLabel");
            domainSuffixLabel.Name = "domainSuffixLabel";
            // 
            // bindingSource
            // 
            bindingSource.DataSource = typeof(AddTrafficProfileModel);
            // 
            // nameTextBox
            // 
            nameTextBox.DataBindings.Add(new Binding("Text", bindingSource, "Name", true));
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.Name = "nameTextBox";
            nameTextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            // 
            // domainNameTextBox
            // 
            domainNameTextBox.DataBindings.Add(new Binding("Text", bindingSource, "DomainName", true));
            resources.ApplyResources(domainNameTextBox, "domainNameTextBox");
            domainNameTextBox.Name = "domainNameTextBox";
            domainNameTextBox.TextChanged += new EventHandler(domainNameTextBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // AddTrafficProfileForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(domainSuffixLabel);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(domainNameTextBox);
            Controls.Add(domainNameLabel);
            Controls.Add(nameTextBox);
            Controls.Add(nameLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddTrafficProfileForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(AddTrafficProfileForm_Load);
            ((ISupportInitialize)bindingSource).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        public AddTrafficProfileController Controller { get; private set; }

        public AddTrafficProfileForm(ISubscriptionProperties subscription)
        {
            InitializeComponent();

            Font = VsUIShell.GetShellFont()
                ?? SystemFonts.IconTitleFont;

            Controller = new AddTrafficProfileController(subscription);
        }

        /// <summary>
        /// Trim makes whitespace-only input count as empty, so a name of "  " gives length 0 and OK
        /// stays disabled.
        /// </summary>
        private void EnableOKButton()
        {
            okButton.Enabled = nameTextBox.Text.Trim().Length > 0
                && domainNameTextBox.Text.Trim().Length > 0
                ? true : false;
        }

        private void AddTrafficProfileForm_Load(object sender, EventArgs e)
        {
            // The designer bound only the model type, so swapping in the controller's instance
            // here makes both text box bindings read and write that model.
            bindingSource.DataSource = Controller.Model;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Disabled before the call so a second click cannot start another creation while one
            // is pending; the callback re-enables it through EnableOKButton.
            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;

            Controller.CreateProfile(
                exc =>
                {
                    // The callback may run after the dialog has been closed and disposed, so in
                    // that case it does nothing.
                    if (IsDisposed)
                    { return; }

                    Cursor = Cursors.Default;
                    EnableOKButton();
                    if (exc == null)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                    else
                    {
                        // Shows the inner exception's message when there is one, but an
                        // AzureException with extended error information shows the service's own
                        // error message instead.
                        var message = (exc.InnerException ?? exc).Message;
                        var azure = exc as AzureException;
                        if (azure != null && azure.ExtendedErrorInformation != null)
                        {
                            message = azure.ExtendedErrorInformation.ErrorMessage;
                        }
                        VsMessageBox.Show(message, null, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                });
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOKButton();
        }

        private void domainNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOKButton();
        }
    }
}
