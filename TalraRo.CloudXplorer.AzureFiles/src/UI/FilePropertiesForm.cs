/*
 * Shows and edits the properties of one or more Azure Files items through a
 * FilePropertiesController and its model. On Load the general tab is filled from the model, the
 * size is computed in the background, and for a single item the last-modified time and ETag are
 * refreshed. The metadata tab loads lazily on first selection, and grid edits flag the model as
 * modified, which enables Apply. OK and Apply copy the grid into the model and save it through the
 * controller while a progress dialog is shown. m_savingInProgress keeps saves from overlapping and
 * blocks cancel during a save, while the Tag of the grid and of the metadata tab page act as
 * flags.
 */
namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.AzureFiles.Helpers;
    using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
    using TalraRo.CloudXplorer.AzureFiles.Properties;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Interop;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.UI;

    internal class FilePropertiesForm : Form
    {
        /// <summary>
        /// Set by OK and Apply before saving and cleared in their finally blocks if the form still
        /// exists; while it is set, Cancel, Escape and further OK or Apply clicks do nothing.
        /// </summary>
        private bool m_savingInProgress;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage metaDataTabPage;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.DataGridView metaDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Property;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        private System.Windows.Forms.Button advancedButton;
        private System.Windows.Forms.TextBox urlTextBox;
        private System.Windows.Forms.TextBox etagTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.Button signaturesButton;

        /// <summary>
        /// The controller is built from the given items after the designer controls exist, and
        /// every handler below reads its Model, so the form only works once this constructor has
        /// finished.
        /// </summary>
        public FilePropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();
            FormHelper.Init(this);
            Controller = new FilePropertiesController(items);
        }

        public FilePropertiesController Controller { get; private set; }

        #region Controller
        /// <summary>
        /// Rebuilds metadata only when the grid Tag is non-null, which the edit and delete handlers
        /// set. Rows whose key or value is empty are dropped, so clearing a value removes that
        /// entry, and the grid's blank new-row is skipped too. Spaces in keys become underscores,
        /// so "my key"="x" is saved as "my_key"="x". Because this is a NameValueCollection, two
        /// rows whose keys end up the same are merged under one name.
        /// </summary>
        private void CommitData()
        {
            var model = Controller.Model;
            //
            // Update metadata
            //
            if (metaDataGridView.Tag != null)
            {
                var metadata = new NameValueCollection();
                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    var key = (string) row.Cells[0].Value;
                    var value = (string) row.Cells[1].Value;
                    if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
                    {
                        metadata.Add(key.Replace(' ', '_'), value);
                    }
                }

                model.Metadata = metadata;
            }
        }
        #endregion

        #region UI
        /// <summary>
        /// Only the metadata grid is toggled here; the buttons are protected by m_savingInProgress
        /// instead.
        /// </summary>
        private void EnableControls(bool enable)
        {
            metaDataGridView.Enabled = enable;
        }

        #region CallBacks
        /// <summary>
        /// Runs when the form loads, filling the general tab from the model, then starting the size
        /// calculation and, for a single item, a refresh of its properties.
        /// </summary>
        private async void PropertiesForm_Load(object sender, EventArgs e)
        {
            FilePropertiesModel filePropertiesModel = Controller.Model;

            // No metadata for multiple items
            if (filePropertiesModel.Items.Length > 1)
            {
                // Removing the tab means tabControl_Selected never fires for it when several items
                // are shown.
                tabControl.TabPages.Remove(metaDataTabPage);
            }

            nameTextBox.Text = filePropertiesModel.Name;
            typeTextBox.Text = filePropertiesModel.TypeName;
            urlTextBox.Text = filePropertiesModel.Url;
            modifiedTextBox.Text = filePropertiesModel.LastModified;
            etagTextBox.Text = filePropertiesModel.ETag;

            var icon = filePropertiesModel.Icon;
            if (icon != null)
            {
                pictureBox.Image = icon.ToBitmap();
            }

            // This listener only ever enables Apply; Apply turns itself off again after a
            // successful save.
            filePropertiesModel.PropertyChanged += (s, args) =>
            {
                if (filePropertiesModel.IsModified)
                {
                    applyButton.Enabled = true;
                }
            };

            // Appends the item name to the designer title, e.g. "Properties" and "a.txt" give
            // "Properties - a.txt".
            Text = string.Join(" - ", this.Text, filePropertiesModel.Name);

            // BeginInvoke queues the size calculation to run after Load returns. The callbacks let
            // the controller write the size text and check IsDisposed, so it can stop updating a
            // closed form.
            BeginInvoke(new MethodInvoker(async () =>
            {
                await Controller.CalcLength(() => sizeTextBox.Text = filePropertiesModel.Length, () => IsDisposed);
            }));

            // Get latest properties
            if (filePropertiesModel.Items.Length == 1)
            {
                var file = filePropertiesModel.Items[0];
                // Advanced stays disabled until the fetch ends, so its dialog cannot open with
                // values the fetch is about to replace.
                advancedButton.Enabled = false;
                try
                {
                    await Controller.GetPropertiesAsync(file);
                    // The form may be closed while the await is pending; after that its controls
                    // must not be touched.
                    if (IsDisposed) return;

                    modifiedTextBox.Text = filePropertiesModel.LastModified;
                    etagTextBox.Text = filePropertiesModel.ETag;
                }
                catch (Exception)
                {
                    // Nothing to see here
                }
                finally
                {
                    if (!IsDisposed)
                    {
                        advancedButton.Enabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// While a save runs this does nothing, so the dialog result cannot change in the middle of
        /// a save.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Saves and closes. The same progress dialog, commit and error handling are repeated in
        /// applyButton_Click, so a change to one usually belongs in both.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;
                EnableControls(false);
                var parent = Controller.Model.Parent;
                // SourcePath has the form "{account info}:{absolute path of the parent}", built
                // from the storage manager registered for Azure Files.
                var dialog = new OperationsProgressDialog()
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode = OperationMode.Preflight,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format(@"{0}:{1}",
                        parent.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles).GetAbsolutePath(parent))
                };
                dialog.ResetTimer();
                dialog.ShowDialog(this);

                // The grid is copied into the model only now, after the progress dialog is up and
                // right before SaveModel reads the model.
                CommitData();

                bool cancelled = false;
                try
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        try
                        {
                            // A true result means the save was cancelled, and the form then stays
                            // open.
                            cancelled = await Controller.SaveModel(dialog, parent);
                        }
                        finally
                        {
                            if (!IsDisposed)
                            {
                                m_savingInProgress = false;
                                EnableControls(true);
                                Cursor = Cursors.Default;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // If the form was closed during the save, no message is shown.
                        if (IsDisposed) return;
                        // Cancellations are not reported; other errors are shown in a message box
                        // owned by the progress dialog window.
                        if (!ExceptionHelper.IsCanceled(ex))
                        {
                            TaskDialogMessageBox.Show(dialog.Handle,
                                                      string.Format(Error.CannotSaveProperties,
                                                                    ExceptionHelper.GetExceptionMessage(ex)),
                                                      Resources.CloudXplorer,
                                                      MessageBoxButtons.OK,
                                                      MessageBoxIcon.Error);
                        }
                        // After an error the form stays open; the outer finally still closes the
                        // progress dialog.
                        return;
                    }
                }
                finally
                {
                    // Runs on every path, including the early returns above, so the progress
                    // dialog is never left open.
                    dialog.CloseDialog();
                    dialog.Dispose();
                }

                // The dialog closes with OK only when the save was not cancelled and the form
                // still exists.
                if (!cancelled && !IsDisposed)
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
        }

        /// <summary>
        /// KeyPreview is set in InitializeComponent, so Escape reaches the form even when a child
        /// control has focus, and it goes through the same save guard as the Cancel button.
        /// </summary>
        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The bitmap made from the icon in Load belongs to this form, so it is disposed here.
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        /// <summary>
        /// Works like OK but keeps the form open. After a save that was not cancelled it turns
        /// Apply off, clears the grid Tag so the next commit skips metadata unless it is edited
        /// again, and shows the new last-modified time and ETag.
        /// </summary>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;
                EnableControls(false);
                var parent = Controller.Model.Parent;
                var dialog = new OperationsProgressDialog()
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode = OperationMode.Preflight,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format(@"{0}:{1}",
                        parent.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles).GetAbsolutePath(parent))
                };
                dialog.ResetTimer();
                dialog.ShowDialog(this);

                CommitData();

                try
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        try
                        {
                            if (!await Controller.SaveModel(dialog, parent) && !IsDisposed)
                            {
                                applyButton.Enabled = false;
                                metaDataGridView.Tag = null;
                                modifiedTextBox.Text = Controller.Model.LastModified;
                                etagTextBox.Text = Controller.Model.ETag;
                            }
                        }
                        finally
                        {
                            if (!IsDisposed)
                            {
                                m_savingInProgress = false;
                                EnableControls(true);
                                Cursor = Cursors.Default;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (IsDisposed) return;
                        if (!ExceptionHelper.IsCanceled(ex))
                        {
                            TaskDialogMessageBox.Show(dialog.Handle,
                                                      string.Format(Error.CannotSaveProperties,
                                                                    ExceptionHelper.GetExceptionMessage(ex)),
                                                      Resources.CloudXplorer,
                                                      MessageBoxButtons.OK,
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
        }

        /// <summary>
        /// Loads metadata once, for a single item only: a non-null tab page Tag means a load has
        /// started or finished. The Tag is set before the await, so selecting the tab again during
        /// a load does not start a second one.
        /// </summary>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            FilePropertiesModel filePropertiesModel = Controller.Model;
            if (filePropertiesModel.Items.Length > 1 || e.TabPage.Tag != null) return;

            var file = filePropertiesModel.Items[0];
            if (e.TabPage == metaDataTabPage)
            {
                e.TabPage.Tag = new object();
                // While the grid is disabled, the CellValueChanged and UserDeletedRow handlers
                // ignore changes.
                metaDataGridView.Enabled = false;
                // For read-only items the grid lets the user view rows but not edit or delete
                // them.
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
                        await Controller.LoadMetadataAsync(file);
                        if (IsDisposed) return;

                        // The grid is enabled after the rows are added, so the CellValueChanged
                        // that Rows.Add raises does not mark the metadata modified.
                        var metadata = Controller.Model.Metadata;
                        if (metadata != null)
                        {
                            foreach (string key in metadata.Keys)
                            {
                                metaDataGridView.Rows.Add(key, metadata[key]);
                            }
                        }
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
                    if (IsDisposed) return;
                    // Clearing the Tag lets the load be tried again the next time the tab is
                    // selected; until then the grid stays disabled.
                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(this,
                                              string.Format(Error.CannotRetrieveMetadata,
                                                            ExceptionHelper.GetExceptionMessage(ex)),
                                              Resources.CloudXplorer,
                                              MessageBoxButtons.OK,
                                              MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// RowIndex below zero means a header cell and is ignored. Setting the grid Tag makes
        /// CommitData rebuild the metadata, and IsModified is the flag the Load listener checks
        /// before it enables Apply.
        /// </summary>
        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Deleting a row changes no cell value, so it has to flag the change separately.
        /// </summary>
        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Opens the advanced dialog with the current content headers and the read-only flag. After
        /// OK, only the values it returns as non-null are copied back; a null leaves the model
        /// value as it was.
        /// </summary>
        private void advancedButton_Click(object sender, EventArgs e)
        {
            var model = Controller.Model;
            using (var advancedPropertiesForm = new AdvancedFilePropertiesForm(model.ContentType,
                                                                               model.ContentEncoding,
                                                                               model.ContentLanguage,
                                                                               model.CacheControl,
                                                                               model.ContentDisposition,
                                                                               model.IsReadOnly))
            {
                if (advancedPropertiesForm.ShowDialog(this) == DialogResult.OK)
                {
                    if (advancedPropertiesForm.Controller.Model.ContentType != null)
                    {
                        model.ContentType = advancedPropertiesForm.Controller.Model.ContentType;
                    }
                    if (advancedPropertiesForm.Controller.Model.ContentEncoding != null)
                    {
                        model.ContentEncoding = advancedPropertiesForm.Controller.Model.ContentEncoding;
                    }
                    if (advancedPropertiesForm.Controller.Model.ContentLanguage != null)
                    {
                        model.ContentLanguage = advancedPropertiesForm.Controller.Model.ContentLanguage;
                    }
                    if (advancedPropertiesForm.Controller.Model.CacheControl != null)
                    {
                        model.CacheControl = advancedPropertiesForm.Controller.Model.CacheControl;
                    }
                    if (advancedPropertiesForm.Controller.Model.ContentDisposition != null)
                    {
                        model.ContentDisposition = advancedPropertiesForm.Controller.Model.ContentDisposition;
                    }
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects the whole URL in the read-only box; any other key is passed on unhandled.
        /// </summary>
        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            Keys keyData = e.KeyData;
            if (keyData == (Keys.A | Keys.Control))
            {
                urlTextBox.SelectAll();
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Opens the shared access signature dialog for all the shown items, typed as files.
        /// </summary>
        private void signaturesButton_Click(object sender, EventArgs e)
        {
            using (var signaturesForm = new ServiceSharedAccessSignatureForm(
                Controller.Model.Items, ServiceSharedAccessSignatureObjectType.File))
            {
                signaturesForm.ShowDialog(this);
            }
        }
        #endregion
        #endregion

        #region Win32
        /// <summary>
        /// The model is disposed along with the form's components, so it must not be used after the
        /// form is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// okButton and cancelButton are locals, reachable only through AcceptButton, CancelButton
        /// and their click handlers. KeyPreview is turned on here so PropertiesForm_KeyDown
        /// receives Escape.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Button okButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePropertiesForm));
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label typeLabel;
            System.Windows.Forms.Label urlLabel;
            System.Windows.Forms.Label sizeLabel;
            System.Windows.Forms.Label modifiedLabel;
            System.Windows.Forms.Label eTagLabel;
            System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.signaturesButton = new System.Windows.Forms.Button();
            this.etagTextBox = new System.Windows.Forms.TextBox();
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.advancedButton = new System.Windows.Forms.Button();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.metaDataTabPage = new System.Windows.Forms.TabPage();
            this.metaDataGridView = new System.Windows.Forms.DataGridView();
            this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.applyButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            typeLabel = new System.Windows.Forms.Label();
            urlLabel = new System.Windows.Forms.Label();
            sizeLabel = new System.Windows.Forms.Label();
            modifiedLabel = new System.Windows.Forms.Label();
            eTagLabel = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.metaDataTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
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
            // modifiedLabel
            // 
            resources.ApplyResources(modifiedLabel, "modifiedLabel");
            modifiedLabel.Name = "modifiedLabel";
            // 
            // eTagLabel
            // 
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.metaDataTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.signaturesButton);
            this.generalTabPage.Controls.Add(this.etagTextBox);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
            this.generalTabPage.Controls.Add(this.advancedButton);
            this.generalTabPage.Controls.Add(eTagLabel);
            this.generalTabPage.Controls.Add(modifiedLabel);
            this.generalTabPage.Controls.Add(sizeLabel);
            this.generalTabPage.Controls.Add(urlLabel);
            this.generalTabPage.Controls.Add(typeLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // signaturesButton
            // 
            resources.ApplyResources(this.signaturesButton, "signaturesButton");
            this.signaturesButton.Name = "signaturesButton";
            this.signaturesButton.UseVisualStyleBackColor = true;
            this.signaturesButton.Click += new System.EventHandler(this.signaturesButton_Click);
            // 
            // etagTextBox
            // 
            this.etagTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.etagTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.etagTextBox, "etagTextBox");
            this.etagTextBox.Name = "etagTextBox";
            this.etagTextBox.ReadOnly = true;
            // 
            // modifiedTextBox
            // 
            this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // urlTextBox
            // 
            resources.ApplyResources(this.urlTextBox, "urlTextBox");
            this.urlTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.urlTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.ReadOnly = true;
            this.urlTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.urlTextBox_KeyDown);
            // 
            // advancedButton
            // 
            resources.ApplyResources(this.advancedButton, "advancedButton");
            this.advancedButton.Name = "advancedButton";
            this.advancedButton.UseVisualStyleBackColor = true;
            this.advancedButton.Click += new System.EventHandler(this.advancedButton_Click);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // metaDataTabPage
            // 
            this.metaDataTabPage.Controls.Add(this.metaDataGridView);
            resources.ApplyResources(this.metaDataTabPage, "metaDataTabPage");
            this.metaDataTabPage.Name = "metaDataTabPage";
            this.metaDataTabPage.UseVisualStyleBackColor = true;
            // 
            // metaDataGridView
            // 
            resources.ApplyResources(this.metaDataGridView, "metaDataGridView");
            this.metaDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.metaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.metaDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.metaDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.metaDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.metaDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.metaDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Property,
            this.Value});
            this.metaDataGridView.MultiSelect = false;
            this.metaDataGridView.Name = "metaDataGridView";
            this.metaDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            rowsCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.RowsDefaultCellStyle = rowsCellStyle;
            this.metaDataGridView.RowTemplate.Height = 24;
            this.metaDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.metaDataGridView_CellValueChanged);
            this.metaDataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.metaDataGridView_UserDeletedRow);
            // 
            // Property
            // 
            resources.ApplyResources(this.Property, "Property");
            this.Property.Name = "Property";
            // 
            // Value
            // 
            resources.ApplyResources(this.Value, "Value");
            this.Value.Name = "Value";
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // FilePropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.applyButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FilePropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.metaDataTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
