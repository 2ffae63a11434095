/*
 * A dialog that edits four content headers of a blob through a binding source set to the
 * controller's model. A text box counts as edited once its Tag is set by a TextChanged raised
 * outside Load. On OK, the model properties of the boxes left unedited are set to null, and then
 * the dialog closes with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class AdvancedBlobPropertiesForm : Form
    {
        /// <summary>
        /// True only while Load attaches the model, which is when binding fills the boxes.
        /// </summary>
        private bool _IsInitializing;
        private AdvancedBlobPropertiesController _Controller;

        public AdvancedBlobPropertiesForm(AdvancedBlobPropertiesController controller)
        {
            this.InitializeComponent();

            _Controller = controller;
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        private void BlobPropertiesForm_Load(object sender, EventArgs e)
        {
            // Binding raises TextChanged for each box, and this flag keeps those events from
            // marking the boxes as edited.
            _IsInitializing = true;
            bindingSource.DataSource = _Controller.Model;
            _IsInitializing = false;
        }

        private void contentTypeTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_IsInitializing)
            {
                // Any non-null Tag marks the box as edited, even if the text is later typed back
                // to its first value.
                contentTypeTextBox.Tag = new object();
            }
        }

        private void contentEncodingTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_IsInitializing)
            {
                contentEncodingTextBox.Tag = new object();
            }
        }

        private void contentLanguageTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_IsInitializing)
            {
                contentLanguageTextBox.Tag = new object();
            }
        }

        private void cacheControlTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!_IsInitializing)
            {
                cacheControlTextBox.Tag = new object();
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            AdvancedBlobPropertiesModel model = _Controller.Model;
            // A box that wasn't edited leaves its property null, whatever value the binding
            // showed.
            if (contentTypeTextBox.Tag == null)
            {
                model.ContentType = null;
            }
            if (contentEncodingTextBox.Tag == null)
            {
                model.ContentEncoding = null;
            }
            if (contentLanguageTextBox.Tag == null)
            {
                model.ContentLanguage = null;
            }
            if (cacheControlTextBox.Tag == null)
            {
                model.CacheControl = null;
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
