/*
 * Shows and edits five headers of an S3 object (content type, encoding, language, cache control,
 * disposition), held in the model of an ObjectHeadersController. On load the text boxes are filled
 * from the model, either directly or, when the model carries an object, after awaiting the
 * controller's property load. Each box's TextChanged handler marks the box as edited by giving its
 * Tag a new object, except while the load itself is writing values in. On OK, edited boxes write
 * their trimmed text back to the model and untouched ones become null, so the caller can tell
 * which headers the user changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
 
namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal partial class ObjectHeadersForm : Form
    {
        /// <summary>
        /// True only while the load copies model values into the boxes, so the TextChanged handlers
        /// do not mistake that programmatic assignment for a user edit.
        /// </summary>
        private bool m_isInitializing;

        public ObjectHeadersForm(S3Object obj, bool isReadOnly)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new ObjectHeadersController(obj, isReadOnly);
        }

        public ObjectHeadersForm(string contentType, string contentEncoding, string contentLanguage, string cacheControl, string contentDisposition, bool isReadOnly)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new ObjectHeadersController(contentType, contentEncoding, contentLanguage, cacheControl, contentDisposition, isReadOnly);
        }

        public ObjectHeadersController Controller { get; private set; }

        private async void ObjectPropertiesForm_Load(object sender, EventArgs e)
        {
            if (Controller.Model.IsReadOnly)
            {
                contentTypeTextBox.ReadOnly = contentEncodingTextBox.ReadOnly = contentLanguageTextBox.ReadOnly = cacheControlTextBox.ReadOnly = contentDispositionTextBox.ReadOnly = true;
                // Read-only boxes are otherwise drawn with the grey control background; assigning
                // the window colour keeps them looking like normal fields.
                contentTypeTextBox.BackColor = contentEncodingTextBox.BackColor = contentLanguageTextBox.BackColor = cacheControlTextBox.BackColor = contentDispositionTextBox.BackColor = SystemColors.Window;
            }

            // Setting Text raises TextChanged at once, so the flag must be up before the
            // assignments; the finally clears it even if an assignment throws.
            Action propertiesLoadAction = () =>
            {
                m_isInitializing = true;
                try
                {
                    var model = Controller.Model;

                    contentTypeTextBox.Text = model.ContentType;
                    contentEncodingTextBox.Text = model.ContentEncoding;
                    contentLanguageTextBox.Text = model.ContentLanguage;
                    cacheControlTextBox.Text = model.CacheControl;
                    contentDispositionTextBox.Text = model.ContentDisposition;
                }
                finally
                {
                    m_isInitializing = false;
                }
            };

            // With no object there is nothing to fetch, so the boxes are filled straight from the
            // values the model already holds.
            if (Controller.Model.Object == null)
            {
                propertiesLoadAction();
                return;
            }

            Cursor = Cursors.WaitCursor;
            try
            {
                try
                {
                    await Controller.LoadPropertiesAsync(Controller.Model.Object);
                    // The user can close the dialog while the await is pending, and touching
                    // controls of a disposed form would fail, so the fill is skipped.
                    if (IsDisposed)
                    {
                        return;
                    }
                    propertiesLoadAction();
                }
                finally
                {
                    if (!IsDisposed)
                    {
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from either the load or the fill land here; the boxes are left
                // unfilled, and the error is shown only while the dialog is still open.
                if (IsDisposed)
                {
                    return;
                }
                TaskDialogMessageBox.Show(
                    this,
                    string.Format(Error.CannotRetrieveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                    Resources.CloudXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Any user change, even one that restores the original text, marks the box as edited;
        /// nothing here resets the Tag to null afterwards.
        /// </summary>
        private void contentTypeTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_isInitializing)
            {
                contentTypeTextBox.Tag = new object();
            }
        }

        private void contentEncodingTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_isInitializing)
            {
                contentEncodingTextBox.Tag = new object();
            }
        }

        private void contentLanguageTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_isInitializing)
            {
                contentLanguageTextBox.Tag = new object();
            }
        }

        private void cacheControlTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_isInitializing)
            {
                cacheControlTextBox.Tag = new object();
            }
        }

        private void contentDispositionTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!m_isInitializing)
            {
                contentDispositionTextBox.Tag = new object();
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var model = Controller.Model;

            // In read-only mode the model is left as it is and the result is Cancel, so the caller
            // sees no change although OK was pressed.
            if (model.IsReadOnly)
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return;
            }

            // A null Tag means the box was never edited, so the header becomes null; an edited box
            // gives trimmed text, so " text/plain " becomes "text/plain" and a cleared box gives
            // an empty string, not null.
            if (contentTypeTextBox.Tag == null)
            {
                model.ContentType = null;
            }
            else
            {
                model.ContentType = contentTypeTextBox.Text.Trim();
            }

            if (contentEncodingTextBox.Tag == null)
            {
                model.ContentEncoding = null;
            }
            else
            {
                model.ContentEncoding = contentEncodingTextBox.Text.Trim();
            }

            if (contentLanguageTextBox.Tag == null)
            {
                model.ContentLanguage = null;
            }
            else
            {
                model.ContentLanguage = contentLanguageTextBox.Text.Trim();
            }

            if (cacheControlTextBox.Tag == null)
            {
                model.CacheControl = null;
            }
            else
            {
                model.CacheControl = cacheControlTextBox.Text.Trim();
            }

            if (contentDispositionTextBox.Tag == null)
            {
                model.ContentDisposition = null;
            }
            else
            {
                model.ContentDisposition = contentDispositionTextBox.Text.Trim();
            }

            // Setting DialogResult before Close lets the code that showed the dialog read OK and
            // then use the updated model.
            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
