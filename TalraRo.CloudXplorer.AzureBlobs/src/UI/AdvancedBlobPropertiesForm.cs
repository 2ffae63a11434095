/*
 * A dialog that shows a blob's content type, encoding, language, cache control and disposition,
 * and writes the results into the controller's model. On load the text boxes are filled from the
 * model while an initialization flag mutes their TextChanged handlers. After that, any user edit
 * marks its box by setting its Tag. On OK, each unmarked box sets its model value to null and each
 * marked box stores its trimmed text. In read-only mode OK closes with a Cancel result and leaves
 * the model unchanged.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal sealed partial class AdvancedBlobPropertiesForm : Form
    {
        #region Private Properties

        /// <summary>
        /// This is true only while BlobPropertiesForm_Load fills the boxes, so those programmatic
        /// Text assignments are not treated as user edits.
        /// </summary>
        private bool IsInitializing { get; set; }

        #endregion

        #region Public Fields

        public AdvancedBlobPropertiesController Controller { get; private set; }

        #endregion

        #region Public Contructors

        public AdvancedBlobPropertiesForm(string contentType, string contentEncoding, string contentLanguage, string cacheControl, string contentDisposition, bool isReadOnly)
        {
            InitializeComponent();
            this.Init();

            // Load fires only when the form is shown, which is after this line runs, so Controller
            // is already set when BlobPropertiesForm_Load reads it.
            Controller = new AdvancedBlobPropertiesController(contentType, contentEncoding, contentLanguage, cacheControl, contentDisposition, isReadOnly);
        }

        #endregion

        #region Event Handlers

        private void BlobPropertiesForm_Load(object sender, EventArgs e)
        {
            IsInitializing = true;
            try
            {
                var model = Controller.Model;

                contentTypeTextBox.Text = model.ContentType;
                contentLanguageTextBox.Text = model.ContentLanguage;
                contentEncodingTextBox.Text = model.ContentEncoding;
                cacheControlTextBox.Text = model.CacheControl;
                contentDispositionTextBox.Text = model.ContentDisposition;

                if (Controller.Model.IsReadOnly)
                {
                    // A read-only TextBox normally switches to the grey control background.
                    // Forcing the Window color keeps the boxes looking like ordinary fields while
                    // still blocking edits.
                    contentTypeTextBox.ReadOnly = contentEncodingTextBox.ReadOnly = contentDispositionTextBox.ReadOnly =
                    contentLanguageTextBox.ReadOnly = cacheControlTextBox.ReadOnly = true;
                    contentTypeTextBox.BackColor = contentEncodingTextBox.BackColor = contentDispositionTextBox.BackColor =
                    contentLanguageTextBox.BackColor = cacheControlTextBox.BackColor = System.Drawing.SystemColors.Window;
                }
            }
            finally
            {
                // The finally block resets the flag even if filling a box throws; otherwise no
                // later edit would ever be marked.
                IsInitializing = false;
            }
        }

        private void contentTypeTextBox_TextChanged(object sender, EventArgs e)
        {
            if (IsInitializing) { return; }

            // Any non-null Tag marks the box as edited, and the object itself carries no data.
            // Typing and then restoring the original text still counts as an edit.
            contentTypeTextBox.Tag = new object();
        }

        private void contentEncodingTextBox_TextChanged(object sender, EventArgs e)
        {
            if (IsInitializing) { return; }

            contentEncodingTextBox.Tag = new object();
        }

        private void contentLanguageTextBox_TextChanged(object sender, EventArgs e)
        {
            if (IsInitializing) { return; }

            contentLanguageTextBox.Tag = new object();
        }

        private void cacheControlTextBox_TextChanged(object sender, EventArgs e)
        {
            if (IsInitializing) { return; }

            cacheControlTextBox.Tag = new object();
        }

        private void contentDispositionTextBox_TextChanged(object sender, EventArgs e)
        {
            if (IsInitializing) { return; }

            contentDispositionTextBox.Tag = new object();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var model = Controller.Model;

            if (model.IsReadOnly)
            {
                // Read-only mode returns Cancel, so nothing in the model is touched.
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // An untouched box yields null rather than the value it loaded. For example, a box
            // loaded with "text/plain" and never edited stores null, a box edited to " gzip "
            // stores "gzip", and a box the user cleared stores an empty string.
            if (contentTypeTextBox.Tag == null) { model.ContentType = null; }
            else { model.ContentType = contentTypeTextBox.Text.Trim(); }

            if (contentEncodingTextBox.Tag == null) { model.ContentEncoding = null; }
            else { model.ContentEncoding = contentEncodingTextBox.Text.Trim(); }

            if (contentLanguageTextBox.Tag == null) { model.ContentLanguage = null; }
            else { model.ContentLanguage = contentLanguageTextBox.Text.Trim(); }

            if (cacheControlTextBox.Tag == null) { model.CacheControl = null; }
            else { model.CacheControl = cacheControlTextBox.Text.Trim(); }

            if (contentDispositionTextBox.Tag == null) { model.ContentDisposition = null; }
            else { model.ContentDisposition = contentDispositionTextBox.Text.Trim(); }

            DialogResult = DialogResult.OK;
            Close();
        }

        #endregion
    }
}
