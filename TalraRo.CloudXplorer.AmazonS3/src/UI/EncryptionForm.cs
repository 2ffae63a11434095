/*
 * Dialog that edits a bucket's default encryption policy through an
 * S3BucketEncryptionPolicyManager resolved from IoC. On load it copies any existing policy into
 * the controls. The check box, the two radio buttons, the key combo and the key text box each
 * re-run EnableOkButton, which allows OK only for a complete choice. On OK a new policy is built
 * from the controls and set, or the existing policy is removed when encryption is unchecked.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal partial class EncryptionForm : Form
    {
        public EncryptionForm(S3Bucket bucket)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new EncryptionController(bucket);
        }

        public EncryptionController Controller { get; private set; }

        private void EnableOkButton()
        {
            // OK is allowed when encryption is off, when AES is chosen, or when KMS is chosen with
            // combo index 0, or with index 1 and a non-blank ARN. For example, KMS with index 1
            // and the text "  " trims to empty and disables OK.
            okButton.Enabled = !encryptionCheckBox.Checked || 
                               (encryptionCheckBox.Checked && (aesRadioButton.Checked || (kmsRadioButton.Checked && 
                                   (keyComboBox.SelectedIndex == 0 || (keyComboBox.SelectedIndex == 1 && !string.IsNullOrEmpty(keyArnTextBox.Text.Trim()))))));
        }

        private void EncryptionForm_Load(object sender, EventArgs e)
        {
            S3Bucket bucket = Controller.Model.Bucket;

            // The caption is used as a format string and receives the bucket name.
            Text = string.Format(Text, bucket.Name);

            var manager = IoC.Resolve<S3BucketEncryptionPolicyManager>();
            var policy = manager.Get(bucket);

            // Without a policy the designer defaults remain: encryption unchecked and AES
            // selected.
            if (policy != null)
            {
                encryptionCheckBox.Checked = true;
                if (policy.Method == S3EncryptionMethod.KMS)
                {
                    kmsRadioButton.Checked = true;
                    // Index 0 means no explicit key ARN and index 1 means a custom ARN typed in
                    // the text box, matching how okButton_Click reads the combo.
                    keyComboBox.SelectedIndex = string.IsNullOrEmpty(policy.KeyArn) ? 0 : 1;
                    keyArnTextBox.Text = policy.KeyArn ?? String.Empty;
                }
            }
        }

        private void encryptionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            encryptionPanel.Enabled = encryptionCheckBox.Checked;
            EnableOkButton();
        }

        private void kmsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            kmsPanel.Enabled = kmsRadioButton.Checked;
            // With no selection, the index checks in EnableOkButton would fail, so the first entry
            // is chosen. This also fires SelectedIndexChanged, which sets the text box's enabled
            // state.
            if (keyComboBox.SelectedIndex < 0)
            {
                keyComboBox.SelectedIndex = 0;
            }
            EnableOkButton();
        }

        private void keyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The ARN text box is editable only for the custom-key entry.
            keyArnTextBox.Enabled = keyComboBox.SelectedIndex == 1;
            EnableOkButton();
        }

        private void keyArnTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void aesRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            S3Bucket bucket = Controller.Model.Bucket;

            var manager = IoC.Resolve<S3BucketEncryptionPolicyManager>();
            S3BucketEncryptionPolicy policy = manager.Get(bucket);

            if (encryptionCheckBox.Checked)
            {
                // A fresh policy replaces whatever Get returned rather than editing it.
                policy = new S3BucketEncryptionPolicy
                                {
                                    Bucket = bucket,
                                    Method = aesRadioButton.Checked ? S3EncryptionMethod.AES256 : S3EncryptionMethod.KMS
                                };

                if (policy.Method == S3EncryptionMethod.KMS)
                {
                    // Index 0, or no selection at -1, stores a null ARN; only index 1 takes the
                    // trimmed text.
                    policy.KeyArn = keyComboBox.SelectedIndex <= 0 ? null : keyArnTextBox.Text.Trim();
                }

                manager.Set(policy);
            }
            else if (policy != null)
            {
                // When encryption is unchecked and no policy exists, nothing is sent.
                manager.Remove(policy);
            }

            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
