/*
 * Shows five content header values from the controller's model in text boxes, locks them when the
 * model is read-only, and on OK writes back only the values the user changed. Load fills the boxes
 * while m_isInitializing is set, so the TextChanged handlers ignore that fill. Each handler marks
 * its box as edited by storing a fresh object in its Tag. On OK, each model property gets the
 * trimmed text of a marked box, or null for an untouched one, and the form closes with
 * DialogResult OK; in read-only mode it closes with Cancel and writes nothing.
 */
using TalraRo.CloudXplorer.Common;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureFiles.UI {
    internal partial class AdvancedFilePropertiesForm : Form {
        /// <summary>
        /// True only while Load copies model values into the boxes, so that those programmatic Text
        /// assignments are not recorded as user edits.
        /// </summary>
        private bool m_isInitializing;

        public AdvancedFilePropertiesController Controller { get; private set; }

        public AdvancedFilePropertiesForm(string contentType, string contentEncoding, string contentLanguage,
            string cacheControl, string contentDisposition, bool isReadOnly) {

            InitializeComponent();
            // Load reads its starting values from Controller.Model, and OK writes its results back
            // to that same model.
            Controller = new AdvancedFilePropertiesController(contentType, contentEncoding, contentLanguage,
                cacheControl, contentDisposition, isReadOnly);
            FormHelper.Init(this);
        }

        private void BlobPropertiesForm_Load(object sender, EventArgs e) {
            m_isInitializing = true;
            // The try/finally clears the flag even if an assignment throws; if the flag stayed
            // set, later typing would never be marked as an edit.
            try {

                this.contentTypeTextBox.Text = Controller.Model.ContentType;
                this.contentEncodingTextBox.Text = Controller.Model.ContentEncoding;
                this.contentLanguageTextBox.Text = Controller.Model.ContentLanguage;
                this.cacheControlTextBox.Text = Controller.Model.CacheControl;
                this.contentDispositionTextBox.Text = Controller.Model.ContentDisposition;

                if (Controller.Model.IsReadOnly) {
                    this.contentTypeTextBox.ReadOnly =
                          this.contentEncodingTextBox.ReadOnly =
                          this.contentLanguageTextBox.ReadOnly =
                          this.cacheControlTextBox.ReadOnly =
                          this.contentDispositionTextBox.ReadOnly = true;

                    // A read-only WinForms TextBox normally gets a grey background, so this sets
                    // the normal window colour back while input stays blocked.
                    this.contentLanguageTextBox.BackColor =
                          this.cacheControlTextBox.BackColor =
                          this.contentEncodingTextBox.BackColor =
                          this.contentTypeTextBox.BackColor =
                          this.contentDispositionTextBox.BackColor = SystemColors.Window;
                }
            } finally {
                m_isInitializing = false;
            }
        }

        private void contentTypeTextBox_TextChanged(object sender, EventArgs e) {
            if (!m_isInitializing) {
                // Any non-null Tag marks the box as edited, and the object carries no data. Typing
                // and then restoring the original text still counts as an edit.
                this.contentTypeTextBox.Tag = new object();
            }
        }

        private void contentEncodingTextBox_TextChanged(object sender, EventArgs e) {
            if (!m_isInitializing) {
                this.contentEncodingTextBox.Tag = new object();
            }
        }

        private void contentLanguageTextBox_TextChanged(object sender, EventArgs e) {
            if (!m_isInitializing) {
                this.contentLanguageTextBox.Tag = new object();
            }
        }

        private void cacheControlTextBox_TextChanged(object sender, EventArgs e) {
            if (!m_isInitializing) {
                this.cacheControlTextBox.Tag = new object();
            }
        }

        private void contentDispositionTextBox_TextChanged(object sender, EventArgs e) {
            if (!m_isInitializing) {
                this.contentDispositionTextBox.Tag = new object();
            }
        }

        private void okButton_Click(object sender, EventArgs e) {
            var model = Controller.Model;
            // When read-only, OK behaves like Cancel and the model keeps its initial values.
            if (model.IsReadOnly) {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
                return;
            }

            // A null value means the header was not touched, while an edited box gives its trimmed
            // text, which can be an empty string. For example, if the user clears "text/plain",
            // ContentType becomes "", but an untouched encoding box leaves ContentEncoding as
            // null.
            if (this.contentTypeTextBox.Tag == null) {
                model.ContentType = null;
            } else {
                model.ContentType = this.contentTypeTextBox.Text.Trim();
            }

            if (this.contentEncodingTextBox.Tag == null) {
                model.ContentEncoding = null;
            } else {
                model.ContentEncoding = this.contentEncodingTextBox.Text.Trim();
            }

            if (this.contentLanguageTextBox.Tag == null) {
                model.ContentLanguage = null;
            } else {
                model.ContentLanguage = this.contentLanguageTextBox.Text.Trim();
            }

            if (this.cacheControlTextBox.Tag == null) {
                model.CacheControl = null;
            } else {
                model.CacheControl = this.cacheControlTextBox.Text.Trim();
            }

            if (this.contentDispositionTextBox.Tag == null) {
                model.ContentDisposition = null;
            } else {
                model.ContentDisposition = this.contentDispositionTextBox.Text.Trim();
            }
            // The designer gives this OK button no DialogResult, so the result is set here before
            // closing.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
    }
}
