using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Helpers;
using TalraRo.CloudXplorer.OneDrive.Properties;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "TalraRo.CloudXplorer.OneDrive.UI.CreateNewFolderController.#ctor(TalraRo.CloudXplorer.Common.Storage.ICloudItem)", Justification = "Cannot dispose in this scope")]
    internal class CreateNewFolderForm : Form
    {
        private System.ComponentModel.IContainer components;
        private TextBox textBox;
        private Button okButton;

        public CreateNewFolderController Controller { get; private set; }

        public CreateNewFolderForm(ICloudItem parent)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new CreateNewFolderController(parent);
        }

        private void CreateNewFolderForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only names keep OK disabled; the same trimmed text is what gets created.
            okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        [SuppressMessage("Microsoft.Usage", "CA2204:LiteralsShouldBeSpelledCorrectly", MessageId = "operationTask", Justification = "operationTask refers to a parameter name, all ok")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Catches a general exception")]
        private async void okButton_Click(object sender, EventArgs e)
        {
            // Inputs stay disabled during the await so the request cannot be sent twice.
            textBox.Enabled = false;
            okButton.Enabled = false;
            Cursor = Cursors.WaitCursor;
            try
            {
                try
                {
                    await Controller.CreateAsync(textBox.Text.Trim());
                    // The form can be closed while awaiting, and touching a disposed form's
                    // controls would throw.
                    if (IsDisposed) { return; }
                }
                finally
                {
                    // Inputs are restored on failure too, so the user can correct the name and
                    // retry.
                    if (!IsDisposed)
                    {
                        textBox.Enabled = true;
                        okButton.Enabled = true;
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception te)
            {
                if (!IsDisposed)
                {
                    // On error the message is shown and the dialog stays open; only success sets
                    // OK and closes.
                    TaskDialogMessageBox.Show(
                        this,
                        ExceptionHelper.GetExceptionMessage(te),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewFolderForm));
            textBox = new TextBox();
            okButton = new Button();
            var label = new Label();
            var cancelButton = new Button();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(label, "label");
            label.Name = "label";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // textBox
            // 
            resources.ApplyResources(textBox, "textBox");
            textBox.Name = "textBox";
            textBox.TextChanged += textBox_TextChanged;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // dialog
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(textBox);
            this.Controls.Add(label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateNewFolderForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += CreateNewFolderForm_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
