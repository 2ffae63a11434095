/*
 * Shows the properties of one or more file shares and saves changes to them. The general tab shows
 * read-only details, the policies and metadata tabs load their data the first time they are
 * selected, and content headers are edited in a separate dialog. All data lives in the
 * SharePropertiesModel held by the controller created in the constructor, and the form only copies
 * values between that model and its controls. OK and Apply run the same save sequence: set
 * m_savingInProgress, show a progress dialog, copy grid edits into the model with CommitData,
 * await Controller.SaveModel, then close the progress dialog in a finally block. The tab pages'
 * Tag and the metadata grid's Tag are flags shared between handlers, marking tabs that are loaded
 * and metadata that was edited.
 */
#region Using Directives

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

using Error = TalraRo.CloudXplorer.AzureFiles.Properties.Error;

#endregion

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    /// <summary>
    /// A dialog whose fields are its controls and a single saving flag; share data is read from and
    /// written to Controller.Model.
    /// </summary>
    internal class SharePropertiesForm : Form
    {

        #region Fields (1) 

        /// <summary>
        /// Set while a save started by OK or Apply is running, so Cancel, Escape, OK and Apply are
        /// ignored until it finishes. It is cleared only if the form still exists when the save
        /// ends.
        /// </summary>
        private bool m_savingInProgress;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the <see cref="SharePropertiesForm"/> class.
        /// </summary>
        /// <param name="items">The items.</param>
        public SharePropertiesForm(ICloudItem[] items)
        {
            // Builds the controls from the designer code and attaches the form, button, grid and
            // tab handlers.
            InitializeComponent();

            // Runs after InitializeComponent, so it acts on the controls the designer has already
            // created.
            FormHelper.Init(this);

            // The controller is created after InitializeComponent, so designer-raised events must
            // not use Controller.
            Controller = new SharePropertiesController(items);
        }

        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public SharePropertiesController Controller { get; private set; }

        #endregion 

        #region Methods (15) 


        // Private Methods (15) 

        private void CommitData()
        {
            // Copies the grid's metadata into the model only when the grid's Tag marks a user
            // edit. Otherwise the model's metadata is left as loaded.
            SharePropertiesModel model = Controller.Model;

            // The Tag is set by the CellValueChanged and UserDeletedRow handlers and cleared after
            // a successful Apply.
            if (metaDataGridView.Tag != null)
            {
                // NameValueCollection.Add keeps repeated names under one key, so two rows named
                // "owner" with values "a" and "b" become one key holding both values.
                var meta = new NameValueCollection();

                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    // An empty cell holds null, which the cast lets through and the check below
                    // drops.
                    var key = (string) row.Cells[0].Value;
                    var value = (string) row.Cells[1].Value;

                    // Rows with an empty name or value are dropped, including the grid's blank
                    // new-entry row.
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        // Spaces in names become underscores, e.g. "build id" is saved as
                        // "build_id".
                        meta.Add(key.Replace(' ', '_'), value);
                    }
                }

                // Replaces the whole collection, so deleted rows disappear from the saved
                // metadata.
                model.Metadata = meta;
            }
        }

        /// <summary>
        /// Accepts any input, so the validation branches in OK and Apply never return early.
        /// </summary>
        private bool ValidateData()
        {
            return true;
        }

        /// <summary>
        /// Runs once when the form loads: it removes tabs for a multiple selection, fills the
        /// general tab from the model, hooks PropertyChanged and starts the size calculation.
        /// </summary>
        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            SharePropertiesModel model = Controller.Model;

            // multiple selection
            if (model.Items.Length > 1)
            {
                // The metadata and policies tabs load data for Items[0] only, so they are removed
                // when several shares are selected.
                tabControl.TabPages.Remove(metadataTabPage);
                tabControl.TabPages.Remove(policiesTabPage);
            }

            // These boxes are filled once here; only the modified time and ETag are shown again,
            // after a successful Apply.
            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            modifiedTextBox.Text = model.LastModified;
            etagTextBox.Text = model.ETag;
            quotaTextBox.Text = model.Quota;

            // This only enables Apply. Apply's own success path is what disables it again.
            model.PropertyChanged +=
                delegate
                    {
                        // A property change that leaves IsModified false does not touch the Apply
                        // button.
                        if (model.IsModified)
                        {
                            applyButton.Enabled = true;
                        }
                    };

            // Appends the share name to the title, e.g. "Properties - reports".
            Text = string.Join(" - ", Text, model.Name);

            // Deferred with BeginInvoke so the size calculation starts after the form has loaded.
            // The callback checks IsDisposed because the result can arrive after the form is
            // closed.
            BeginInvoke((MethodInvoker) (async delegate
                                       {
                                           // CalcLength gets a callback that writes the size into
                                           // the text box and a function returning IsDisposed,
                                           // through which it can see that the form was closed.
                                           await Controller.CalcLength(
                                                                       delegate
                                                                           {
                                                                               if (!IsDisposed)
                                                                               {
                                                                                   // Length is read when the callback runs, so the box
                                                                                   // shows what the model holds at that moment.
                                                                                   sizeTextBox.Text = model.Length;
                                                                               }
                                                                           },
                                                                       () => IsDisposed);
                                       }));
        }

        /// <summary>
        /// Also reached from the Escape key through PropertiesForm_KeyDown.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // A save is running, so the form stays open.
            if (m_savingInProgress)
            {
                return;
            }

            // Setting DialogResult before Close makes ShowDialog return Cancel to the caller.
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// An async void handler: the click returns to the message loop at the await, and
        /// exceptions from the save are caught below instead of escaping.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            // A second click during an awaited save lands here, because the await lets the message
            // loop process clicks.
            if (m_savingInProgress)
            {
                return;
            }

            if (!ValidateData())
            {
                return;
            }
            
            // Set before the progress dialog is shown so that a second click during the save
            // returns early.
            m_savingInProgress = true;

            // Parent is the item whose path is shown in the progress dialog.
            ICloudItem item = Controller.Model.Parent;

            // SourcePath is the account info, a colon, then the absolute path from the Azure Files
            // storage manager resolved through IoC; for account info "acct" and path "/reports" it
            // reads "acct:/reports".
            var dialog = new OperationsProgressDialog
                             {
                                 Action = OperationAction.ApplyingAttributes,
                                 Mode = OperationMode.Preflight,
                                 ShowsTimeRemaining = false,
                                 DisplaysTargetPath = false,
                                 SourcePath = string.Format("{0}:{1}", item.StorageAccount.AccountInfo,
                                                            IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles)
                                                                .GetAbsolutePath(item))
                             };

            dialog.ResetTimer();
            dialog.ShowDialog(this);

            // Runs after the progress dialog is shown and before SaveModel, so the model holds the
            // grid's edits when it is saved.
            CommitData();

            // Three nested blocks: the innermost finally clears the flag and cursor, the catch
            // reports errors, and the outer finally closes the dialog; the inner finally runs
            // before the catch, so the flag is already cleared when an error box appears.
            try
            {
                try
                {
                    // Set inside the try, so the inner finally restores the cursor on every exit.
                    Cursor = Cursors.WaitCursor;

                    try
                    {
                        // When SaveModel returns true, the form stays open. The progress dialog is
                        // still closed in the outer finally.
                        if (await Controller.SaveModel(dialog))
                        {
                            return;
                        }

                        // The form may have been closed while awaiting, so no control is touched
                        // after this.
                        if (IsDisposed)
                        {
                            return;
                        }
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            m_savingInProgress = false;
                            Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On a closed form the error is dropped without a message box.
                    if (IsDisposed)
                    {
                        return;
                    }

                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        // The error is parented to the progress dialog, which is still open at
                        // this point. Cancellations are not reported.
                        TaskDialogMessageBox.Show(dialog.Handle,
                                                  string.Format(Error.CannotSaveProperties,
                                                                ExceptionHelper.GetExceptionMessage(ex)),
                                                  Resources.CloudXplorer, MessageBoxButtons.OK,
                                                  MessageBoxIcon.Error);
                    }

                    // The form stays open with the grid's edits already in the model and the grid
                    // Tag still set, so OK or Apply can try the save again.
                    return;
                }
            }
            finally
            {
                // Runs on every path, including the early returns, so the progress dialog never
                // outlives the save.
                dialog.CloseDialog();
                dialog.Dispose();
            }

            // Reached only when SaveModel returned false and the form is still alive.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Handles keys for the whole form.
        /// </summary>
        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so Escape reaches the form even when a child control has focus. It
            // follows the same rule as Cancel while saving.
            if (e.KeyData == Keys.Escape)
            {
                // The KeyEventArgs is passed on as EventArgs; cancelButton_Click uses neither
                // argument.
                cancelButton_Click(sender, e);
                // Marks Escape as handled so no later handler acts on it.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Runs after the form has closed, once it can no longer be shown.
        /// </summary>
        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The image is disposed explicitly when the form closes.
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        /// <summary>
        /// Differs from OK after a successful save: it disables Apply, clears the metadata edit
        /// mark and refreshes the modified time and ETag; on failure it resets the cursor and keeps
        /// the form open.
        /// </summary>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (m_savingInProgress)
            {
                return;
            }

            if (!ValidateData())
            {
                return;
            }

            // Same guard and sequence as OK, but the form stays open after a successful save.
            m_savingInProgress = true;

            ICloudItem item = Controller.Model.Parent;
            
            var dialog = new OperationsProgressDialog
                             {
                                 Action = OperationAction.ApplyingAttributes,
                                 Mode = OperationMode.Preflight,
                                 ShowsTimeRemaining = false,
                                 DisplaysTargetPath = false,
                                 SourcePath = string.Format("{0}:{1}", item.StorageAccount.AccountInfo,
                                                            IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles)
                                                                .GetAbsolutePath(item))
                             };

            dialog.ResetTimer();
            dialog.ShowDialog(this);
            
            // As in OK, grid edits reach the model only after the progress dialog is shown and
            // right before SaveModel.
            CommitData();

            try
            {
                try
                {
                    Cursor = Cursors.WaitCursor;

                    try
                    {
                        // A true result leaves the form as it was, with Apply still enabled and
                        // the grid Tag still set.
                        if (await Controller.SaveModel(dialog))
                        {
                            return;
                        }

                        if (IsDisposed)
                        {
                            return;
                        }

                        // The metadata Tag is cleared so that the next save resends metadata only
                        // if it is edited again.
                        applyButton.Enabled = false;
                        metaDataGridView.Tag = null;
                        // The save updates the last-modified time and ETag, so they are shown
                        // again from the model.
                        modifiedTextBox.Text = Controller.Model.LastModified;
                        etagTextBox.Text = Controller.Model.ETag;
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            m_savingInProgress = false;
                            Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    // The inner finally has already restored the cursor and cleared the saving
                    // flag by the time this catch runs.
                    Cursor = Cursors.Default;

                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        TaskDialogMessageBox.Show(dialog.Handle,
                                                  string.Format(Error.CannotSaveProperties,
                                                                ExceptionHelper.GetExceptionMessage(ex)),
                                                  Resources.CloudXplorer, MessageBoxButtons.OK,
                                                  MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// An async void handler that loads the policies or metadata tab the first time it is
        /// selected, for a single share only; the tab switch finishes while the load is still
        /// running.
        /// </summary>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            SharePropertiesModel model = Controller.Model;

            // The tab page Tag marks data that is loaded or loading, so each tab fetches its data
            // only once.
            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }

            // With one item selected, this is the share whose data the tab loads.
            Share share = model.Items[0];

            if (e.TabPage == policiesTabPage)
            {
                // The Tag is set before the await, so selecting the tab again during the load does
                // not start a second fetch.
                e.TabPage.Tag = new object();

                // Policies cannot be edited until the permissions are loaded.
                policiesButton.Enabled = false;

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // policiesButton_Click later hands Controller.Model.SharePolicies to the
                        // policies form.
                        await Controller.LoadPermissionsAsync(share);

                        // Returning here runs the finally, which re-enables the button, and skips
                        // the metadata branch.
                        return;
                    }
                    finally
                    {
                        // On a closed form the cursor and button are left alone.
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;

                            // The finally runs before the catch, so the button is enabled again
                            // even when the load failed.
                            policiesButton.Enabled = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    // The mark is cleared so that the next selection of the tab retries the load.
                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(this,
                                              string.Format(Error.CannotRetrieveSharePermissions,
                                                            ExceptionHelper.GetExceptionMessage(ex)),
                                              Resources.CloudXplorer, MessageBoxButtons.OK,
                                              MessageBoxIcon.Error);

                    return;
                }
            }

            if (e.TabPage == metadataTabPage)
            {
                e.TabPage.Tag = new object();

                // While the grid is disabled, the CellValueChanged and UserDeletedRow handlers
                // ignore changes, so loading does not mark the share as modified.
                metaDataGridView.Enabled = false;

                // A read-only share gets a grid that cannot be edited and rows that cannot be
                // deleted.
                if (Controller.Model.IsReadOnly)
                {
                    metaDataGridView.ReadOnly = true;
                    metaDataGridView.AllowUserToDeleteRows = false;
                }

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // The grid stays disabled until this load succeeds.
                        await Controller.LoadMetadataAsync(share);

                        if (IsDisposed)
                        {
                            return;
                        }

                        // Metadata may be null after the load; the grid is then left empty.
                        NameValueCollection meta = Controller.Model.Metadata;

                        if (meta != null)
                        {
                            foreach (string key in meta.Keys)
                            {
                                // One row per key; a key with several values shows them joined by
                                // commas, as the NameValueCollection indexer returns them.
                                metaDataGridView.Rows.Add(key, meta[key]);
                            }
                        }

                        // Reached only after a successful load; after a failure the grid stays
                        // disabled and its change handlers keep ignoring changes until a retry
                        // succeeds.
                        metaDataGridView.Enabled = true;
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
                    if (IsDisposed)
                    {
                        return;
                    }

                    // The mark is cleared so that the next selection of the tab retries the load.
                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(this,
                                              string.Format(Error.CannotRetrieveMetadata,
                                                            ExceptionHelper.GetExceptionMessage(ex)),
                                              Resources.CloudXplorer, MessageBoxButtons.OK,
                                              MessageBoxIcon.Error);
                }
            }
        }

        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A negative RowIndex means a header cell. Any real edit marks the grid for CommitData
            // and sets IsModified, which enables Apply.
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                // Only a non-null Tag is checked, so any new object works as the mark.
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // Deleting a row counts as an edit, because CommitData rebuilds the metadata from the
            // remaining rows.
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Opens the advanced header dialog, which the designer wires to advancedButton, with the
        /// model's five content headers and its read-only flag.
        /// </summary>
        private void headersButton_Click(object sender, EventArgs e)
        {
            SharePropertiesModel model = Controller.Model;

            // The using block disposes the dialog after its values have been copied back.
            using (var form = new AdvancedFilePropertiesForm(model.ContentType,
                                                             model.ContentEncoding,
                                                             model.ContentLanguage,
                                                             model.CacheControl,
                                                             model.ContentDisposition,
                                                             model.IsReadOnly))
            {
                // Only values that are not null are copied back. A null leaves the model's header
                // unchanged, while an empty string overwrites it.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    if (form.Controller.Model.ContentType != null)
                    {
                        model.ContentType = form.Controller.Model.ContentType;
                    }

                    if (form.Controller.Model.ContentEncoding != null)
                    {
                        model.ContentEncoding = form.Controller.Model.ContentEncoding;
                    }

                    if (form.Controller.Model.ContentLanguage != null)
                    {
                        model.ContentLanguage = form.Controller.Model.ContentLanguage;
                    }
                    
                    if (form.Controller.Model.CacheControl != null)
                    {
                        model.CacheControl = form.Controller.Model.CacheControl;
                    }
                    
                    if (form.Controller.Model.ContentDisposition != null)
                    {
                        model.ContentDisposition = form.Controller.Model.ContentDisposition;
                    }
                }
            }
        }

        private void urlTextBox_KeyDown(object sender,
                                        KeyEventArgs e)
        {
            // Ctrl+A selects the whole address. Every other key keeps its default handling.
            e.Handled = true;

            switch (e.KeyData)
            {
                // KeyData includes the modifiers, so this case matches Ctrl+A only when no other
                // modifier is held.
                case Keys.A | Keys.Control:
                    urlTextBox.SelectAll();
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Opens the access policy editor with the model's current policies and passes IsReadOnly
        /// on to it.
        /// </summary>
        private void policiesButton_Click(object sender, EventArgs e)
        {
            using (var form = new SharedAccessPolicyForm(Controller.Model.SharePolicies,
                                                         Controller.Model.IsReadOnly))
            {
                // The policies are replaced only on OK, with a new list taken from the policies
                // form.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.Model.SharePolicies = form.Controller.Model.Policies.ToList();
                }
            }
        }

        /// <summary>
        /// Opens the signature dialog for all selected items; its result is ignored and nothing is
        /// read back.
        /// </summary>
        private void signaturesButton_Click(object sender, EventArgs e)
        {
            using (var form = new ServiceSharedAccessSignatureForm(Controller.Model.Items,
                                                                   ServiceSharedAccessSignatureObjectType.Share))
            {
                form.ShowDialog(this);
            }
        }

        #endregion 

        #region Designer

        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private IContainer components = null;
        private TabPage generalTabPage;
        private TabPage metadataTabPage;
        private Button applyButton;
        private TextBox nameTextBox;
        private TabControl tabControl;
        private PictureBox pictureBox;
        /// <summary>
        /// Holds two text columns, name then value, which CommitData reads as Cells[0] and
        /// Cells[1].
        /// </summary>
        private DataGridView metaDataGridView;
        private Button advancedButton;
        private TextBox urlTextBox;
        private TextBox sizeTextBox;
        private TextBox typeTextBox;
        private TextBox etagTextBox;
        private TextBox modifiedTextBox;
        private DataGridViewTextBoxColumn propertyColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private TabPage policiesTabPage;
        private Button policiesButton;
        private Button signaturesButton;
        private TextBox quotaTextBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout code: ApplyResources sets each control's text, size and position from
        /// the form's resource file, and every event handler in this class is attached here.
        /// </summary>
        private void InitializeComponent()
        {
            Button okButton;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SharePropertiesForm));
            Button cancelButton;
            Label typeLabel;
            Label urlLabel;
            Label sizeLabel;
            Label eTagLabel;
            Label modifiedLabel;
            Label policiesLabel;
            Label quotaLabel;
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.tabControl = new TabControl();
            this.generalTabPage = new TabPage();
            this.quotaTextBox = new TextBox();
            this.signaturesButton = new Button();
            this.etagTextBox = new TextBox();
            this.modifiedTextBox = new TextBox();
            this.sizeTextBox = new TextBox();
            this.typeTextBox = new TextBox();
            this.urlTextBox = new TextBox();
            this.advancedButton = new Button();
            this.nameTextBox = new TextBox();
            this.pictureBox = new PictureBox();
            this.policiesTabPage = new TabPage();
            this.policiesButton = new Button();
            this.metadataTabPage = new TabPage();
            this.metaDataGridView = new DataGridView();
            this.propertyColumn = new DataGridViewTextBoxColumn();
            this.valueColumn = new DataGridViewTextBoxColumn();
            this.applyButton = new Button();
            okButton = new Button();
            cancelButton = new Button();
            typeLabel = new Label();
            urlLabel = new Label();
            sizeLabel = new Label();
            eTagLabel = new Label();
            modifiedLabel = new Label();
            policiesLabel = new Label();
            quotaLabel = new Label();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((ISupportInitialize) (this.pictureBox)).BeginInit();
            this.policiesTabPage.SuspendLayout();
            this.metadataTabPage.SuspendLayout();
            ((ISupportInitialize) (this.metaDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new EventHandler(this.cancelButton_Click);
            // 
            // typeLabel
            // 
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";
            // 
            // urlLabel
            // 
            resources.ApplyResources(urlLabel, "urlLabel");
            urlLabel.Name = "urlLabel";
            // 
            // sizeLabel
            // 
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";
            // 
            // eTagLabel
            // 
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            // 
            // modifiedLabel
            // 
            resources.ApplyResources(modifiedLabel, "modifiedLabel");
            modifiedLabel.Name = "modifiedLabel";
            // 
            // policiesLabel
            // 
            policiesLabel.ForeColor = SystemColors.ControlDarkDark;
            resources.ApplyResources(policiesLabel, "policiesLabel");
            policiesLabel.Name = "policiesLabel";
            // 
            // quotaLabel
            // 
            resources.ApplyResources(quotaLabel, "quotaLabel");
            quotaLabel.Name = "quotaLabel";
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.policiesTabPage);
            this.tabControl.Controls.Add(this.metadataTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.quotaTextBox);
            this.generalTabPage.Controls.Add(quotaLabel);
            this.generalTabPage.Controls.Add(this.signaturesButton);
            this.generalTabPage.Controls.Add(this.etagTextBox);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(eTagLabel);
            this.generalTabPage.Controls.Add(modifiedLabel);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
            this.generalTabPage.Controls.Add(this.advancedButton);
            this.generalTabPage.Controls.Add(sizeLabel);
            this.generalTabPage.Controls.Add(urlLabel);
            this.generalTabPage.Controls.Add(typeLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // quotaTextBox
            // 
            resources.ApplyResources(this.quotaTextBox, "quotaTextBox");
            this.quotaTextBox.BackColor = SystemColors.Window;
            this.quotaTextBox.BorderStyle = BorderStyle.None;
            this.quotaTextBox.Name = "quotaTextBox";
            this.quotaTextBox.ReadOnly = true;
            // 
            // signaturesButton
            // 
            resources.ApplyResources(this.signaturesButton, "signaturesButton");
            this.signaturesButton.Name = "signaturesButton";
            this.signaturesButton.UseVisualStyleBackColor = true;
            this.signaturesButton.Click += new EventHandler(this.signaturesButton_Click);
            // 
            // etagTextBox
            // 
            this.etagTextBox.BackColor = SystemColors.Window;
            this.etagTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.etagTextBox, "etagTextBox");
            this.etagTextBox.Name = "etagTextBox";
            this.etagTextBox.ReadOnly = true;
            // 
            // modifiedTextBox
            // 
            this.modifiedTextBox.BackColor = SystemColors.Window;
            this.modifiedTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = SystemColors.Window;
            this.sizeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = SystemColors.Window;
            this.typeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // urlTextBox
            // 
            resources.ApplyResources(this.urlTextBox, "urlTextBox");
            this.urlTextBox.BackColor = SystemColors.Window;
            this.urlTextBox.BorderStyle = BorderStyle.None;
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.ReadOnly = true;
            this.urlTextBox.KeyDown += new KeyEventHandler(this.urlTextBox_KeyDown);
            // 
            // advancedButton
            // 
            resources.ApplyResources(this.advancedButton, "advancedButton");
            this.advancedButton.Name = "advancedButton";
            this.advancedButton.UseVisualStyleBackColor = true;
            this.advancedButton.Click += new EventHandler(this.headersButton_Click);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = SystemColors.Window;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // policiesTabPage
            // 
            this.policiesTabPage.Controls.Add(policiesLabel);
            this.policiesTabPage.Controls.Add(this.policiesButton);
            resources.ApplyResources(this.policiesTabPage, "policiesTabPage");
            this.policiesTabPage.Name = "policiesTabPage";
            this.policiesTabPage.UseVisualStyleBackColor = true;
            // 
            // policiesButton
            // 
            resources.ApplyResources(this.policiesButton, "policiesButton");
            this.policiesButton.Name = "policiesButton";
            this.policiesButton.UseVisualStyleBackColor = true;
            this.policiesButton.Click += new EventHandler(this.policiesButton_Click);
            // 
            // metadataTabPage
            // 
            this.metadataTabPage.Controls.Add(this.metaDataGridView);
            resources.ApplyResources(this.metadataTabPage, "metadataTabPage");
            this.metadataTabPage.Name = "metadataTabPage";
            this.metadataTabPage.UseVisualStyleBackColor = true;
            // 
            // metaDataGridView
            // 
            resources.ApplyResources(this.metaDataGridView, "metaDataGridView");
            this.metaDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.metaDataGridView.BackgroundColor = SystemColors.Window;
            this.metaDataGridView.BorderStyle = BorderStyle.Fixed3D;
            this.metaDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.metaDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.metaDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.metaDataGridView.Columns.AddRange(new DataGridViewColumn[]
                                                       {
                                                           this.propertyColumn,
                                                           this.valueColumn
                                                       });
            this.metaDataGridView.MultiSelect = false;
            this.metaDataGridView.Name = "metaDataGridView";
            this.metaDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.metaDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.metaDataGridView.RowTemplate.Height = 24;
            this.metaDataGridView.RowTemplate.Resizable = DataGridViewTriState.True;
            this.metaDataGridView.CellValueChanged += new DataGridViewCellEventHandler(this.metaDataGridView_CellValueChanged);
            this.metaDataGridView.UserDeletedRow += new DataGridViewRowEventHandler(this.metaDataGridView_UserDeletedRow);
            // 
            // propertyColumn
            // 
            resources.ApplyResources(this.propertyColumn, "propertyColumn");
            this.propertyColumn.Name = "propertyColumn";
            // 
            // valueColumn
            // 
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new EventHandler(this.applyButton_Click);
            // 
            // SharePropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.applyButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "SharePropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((ISupportInitialize) (this.pictureBox)).EndInit();
            this.policiesTabPage.ResumeLayout(false);
            this.metadataTabPage.ResumeLayout(false);
            ((ISupportInitialize) (this.metaDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

    }

}
