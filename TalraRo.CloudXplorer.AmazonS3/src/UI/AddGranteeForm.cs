/*
 * Dialog that asks for a single grantee string. The OK button is enabled only while the trimmed
 * text is non-empty. Clicking OK stores the trimmed text in the controller's model and closes the
 * dialog with DialogResult.OK, where the caller reads it back.
 */
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    using System;
    using System.Windows.Forms;


    internal partial class AddGranteeForm : Form
    {
        public AddGranteeForm()
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new AddGranteeController();            
        }

        public AddGranteeController Controller { get; private set; }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only input such as "   " trims to length 0 and disables OK.
            okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        private void AddGranteeForm_Load(object sender, EventArgs e)
        {
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The stored value is trimmed, so leading and trailing spaces never reach the model.
            Controller.Model.Grantee = textBox.Text.Trim();
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
