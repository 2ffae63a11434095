/*
 * Dialog that edits four blob header values through a controller's model, which is bound to text
 * boxes. Each TextChanged handler marks its box by setting Tag, but only after loading has
 * finished. On OK, any field whose box was never marked is set to null in the model, so only
 * values the user edited carry through.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal partial class AdvancedBlobPropertiesForm : Form
    {
        private bool IsInitializing { get; set; }
        public AdvancedBlobPropertiesController Controller { get; private set; }

        public AdvancedBlobPropertiesForm(string contentType, string contentEncoding, string contentLanguage, string cacheControl)
        {
            InitializeComponent();
            // InitializeComponent has already run, so until Load the binding source points only at
            // the model type and holds no values.
            this.Controller = new AdvancedBlobPropertiesController(contentType, contentEncoding, contentLanguage, cacheControl);
            this.Font = SystemFonts.DialogFont;
        }

        private void BlobPropertiesForm_Load(object sender, EventArgs e)
        {
            this.IsInitializing = true;

            // Assigning the data source pushes the model values into the text boxes and raises
            // TextChanged; the flag set just above keeps those events from counting as edits.
            this.bindingSource.DataSource = this.Controller.Model;

            this.IsInitializing = false;
        }


        private void contentTypeTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this.IsInitializing)
                return;

            // Any non-null Tag marks the field as edited; clearing the box still counts as an
            // edit.
            this.contentTypeTextBox.Tag = new object();
        }

        private void contentEncodingTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this.IsInitializing)
                return;

            this.contentEncodingTextBox.Tag = new object();
        }

        private void contentLanguageTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this.IsInitializing)
                return;

            this.contentLanguageTextBox.Tag = new object();
        }

        private void cacheControlTextBox_TextChanged(object sender, EventArgs e)
        {
            if (this.IsInitializing)
                return;

            this.cacheControlTextBox.Tag = new object();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var model = this.Controller.Model;

            // Example: if only the content type box was typed in, the other three model values
            // become null and only ContentType keeps its text.
            if (this.contentTypeTextBox.Tag == null)
                model.ContentType = null;

            if (this.contentEncodingTextBox.Tag == null)
                model.ContentEncoding = null;

            if (this.contentLanguageTextBox.Tag == null)
                model.ContentLanguage = null;

            if (this.cacheControlTextBox.Tag == null)
                model.CacheControl = null;

            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
