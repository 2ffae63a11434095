/*
 * Modal dialog that asks for a blob name and creates an append blob with it through
 * CreateAppendBlobController. While the request runs, the input and OK button are disabled and a
 * wait cursor shows. On success the dialog closes with DialogResult.OK; on failure it shows the
 * error and stays open for another try.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    class CreateAppendBlobForm : Form
    {
        private IContainer components;
        private TextBox textBox;
        private Button okButton;

        public CreateAppendBlobController Controller { get; private set; }

        public CreateAppendBlobForm(ICloudItem parent)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new CreateAppendBlobController(parent);
        }

        private void CreateAppendBlobForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, System.EventArgs e)
        {
            // OK is usable only while the name has a non-blank character; for example, "   " keeps
            // it disabled.
            okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            // Disabled before the await so that a second click or Enter cannot start a duplicate
            // request.
            textBox.Enabled = false;
            okButton.Enabled = false;

            try
            {                
                this.Cursor = Cursors.WaitCursor;

                try
                {
                    await Controller.CreateAsync(textBox.Text.Trim());
                    // The dialog may have been closed during the await, for example with Cancel,
                    // which stays enabled. Touching its controls then would act on a disposed
                    // form.
                    if (this.IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
                    // Runs before the outer catch, so the controls are usable again by the time an
                    // error message appears.
                    if (!this.IsDisposed)
                    {
                        textBox.Enabled = true;
                        okButton.Enabled = true;
                        this.Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.IsDisposed)
                {
                    return;
                }

                // Returning here keeps the dialog open with the typed name, so the user can
                // correct it.
                TaskDialogMessageBox.Show(
                    this,
                    ExceptionHelper.GetExceptionMessage(ex),
                    Resources.CloudXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                    );

                return;
            }

            // Reached only when CreateAsync finished without throwing and the form is still alive.
            DialogResult = System.Windows.Forms.DialogResult.OK;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CreateAppendBlobForm));
            this.textBox = new TextBox();
            this.okButton = new Button();
            Label label = new Label();
            Button cancelButton = new Button();
            this.SuspendLayout();

            resources.ApplyResources(label, "label");
            label.Name = "label";

            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new EventHandler(this.cancelButton_Click);

            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += new EventHandler(this.textBox_TextChanged);

            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler(this.okButton_Click);

            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.textBox);
            this.Controls.Add(label);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateAppendBlobForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.CreateAppendBlobForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
