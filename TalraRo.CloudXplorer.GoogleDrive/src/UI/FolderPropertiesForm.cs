/*
 * Shows the properties of one or more Google Drive items in a dialog, and for a single folder lets
 * the user edit its key/value metadata. The constructor builds a FolderPropertiesController, and
 * Load copies the controller's model into read-only text boxes and starts an asynchronous size
 * calculation. The metadata tab is filled lazily the first time it is selected. Grid edits set the
 * grid's Tag as a dirty marker, and OK or Apply turn the rows into private properties and save
 * them through the controller behind a progress dialog. The m_savingInProgress flag is shared by
 * cancel, OK and Apply so that a save and a close never overlap.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal class FolderPropertiesForm : Form
    {
        /// <summary>
        /// Set while a metadata save is awaited. Cancel, OK and Apply ignore clicks while it is
        /// set, and it is cleared in finally blocks only if the form still exists.
        /// </summary>
        private bool m_savingInProgress;

        private IContainer components;
        private TabPage generalTabPage;
        private Button applyButton;
        private TextBox nameTextBox;
        private TabControl tabControl;
        private PictureBox pictureBox;
        private TextBox sizeTextBox;
        private TextBox typeTextBox;
        private TextBox pathTextBox;
        private TextBox modifiedTextBox;
        private TextBox sharedTextBox;
        private TextBox etagTextBox;
        private TextBox createdTextBox;
        private TabPage metaDataTabPage;
        private DataGridView metaDataGridView;
        private DataGridViewTextBoxColumn Property;
        private DataGridViewTextBoxColumn Value;

        public FolderPropertiesController Controller { get; private set; }

        public FolderPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new FolderPropertiesController(items);
        }

        /// <summary>
        /// Returns null when the grid's Tag is null, meaning there have been no edits since loading
        /// or since the last successful Apply; callers treat null as nothing to save. Otherwise it
        /// returns the grid's full surviving content, not only the changes. Rows with an empty key
        /// or value are dropped, such as the blank new-row line. Spaces in keys become underscores,
        /// so "my key" is saved as "my_key".
        /// </summary>
        private List<Property> CommitData()
        {
            List<Property> properties = null;

            if (metaDataGridView.Tag != null)
            {
                properties = new List<Property>();

                foreach (var rowObj in metaDataGridView.Rows)
                {
                    var row = (DataGridViewRow)rowObj;
                    var key = (string) row.Cells[0].Value;
                    var value = (string)row.Cells[1].Value;

                    if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
                    {
                        properties.Add(new Property(key.Replace(' ', '_')) { Value = value, Visibility = "private" });
                    }
                }
            }

            return properties;
        }

        /// <summary>
        /// Only the grid is toggled. The buttons stay clickable, and m_savingInProgress guards them
        /// instead.
        /// </summary>
        private void EnableControls(bool enable)
        {
            metaDataGridView.Enabled = enable;
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            // Metadata editing applies to a single item, so the tab is removed for a
            // multi-selection; tabControl_Selected makes the same check.
            if (model.Items.Length > 1)
            {
                tabControl.TabPages.Remove(metaDataTabPage);
            }

            // Appends the name to the designer title; for example, title "T" and name "Docs" give
            // "T - Docs".
            Text = String.Join(" - ", Text, model.Name);

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.Type;
            pathTextBox.Text = model.Path;
            createdTextBox.Text = model.CreatedAt;
            modifiedTextBox.Text = model.LastModifiedAt;
            etagTextBox.Text = model.ETag;
            sharedTextBox.Text = model.Shared;

            // Posting through BeginInvoke lets Load finish before the size work starts. CalcLength
            // receives a callback that writes model.Length into the size box and a check of
            // IsDisposed for a form closed meanwhile.
            BeginInvoke((MethodInvoker) (async () =>
                {
                    await Controller.CalcLength(() => sizeTextBox.Text = model.Length, () => IsDisposed);
                }));
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// When nothing was edited, CommitData returns null and the save is skipped, falling
        /// straight through to close.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                var properties = CommitData();

                if (properties != null)
                {
                    m_savingInProgress = true;

                    EnableControls(false);

                    // The model's Parent is both the save target and the source of the progress
                    // dialog's "account:absolutePath" text.
                    var folder = Controller.Model.Parent;
                    
                    using (var dialog = new OperationsProgressDialog
                        {
                            Action = OperationAction.ApplyingAttributes,
                            Mode = OperationMode.Preflight,
                            ShowsTimeRemaining = false,
                            DisplaysTargetPath = false,
                            SourcePath = String.Format("{0}:{1}", folder.StorageAccount.AccountInfo,
                                                       IoC.Resolve<IStorageManager>(StorageAccountType.GoogleDrive).
                                                           GetAbsolutePath(folder))
                        })
                    {
                        dialog.ResetTimer();

                        dialog.ShowDialog(this);

                        try
                        {
                            Cursor = Cursors.WaitCursor;

                            try
                            {
                                // A true result, or a form disposed during the await, returns and
                                // keeps the dialog open; false falls through to close the form.
                                if (await Controller.SaveMetadataAsync(dialog, folder, properties) || IsDisposed)
                                {
                                    return;
                                }
                            }
                            finally
                            {
                                // This inner finally runs before the catch below, so the UI is
                                // re-enabled on success, on a true result and on failure. It is
                                // skipped when the form is already gone.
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
                            if (IsDisposed)
                            {
                                return;
                            }

                            // Cancellation is silent; other errors are reported, owned by the
                            // progress window, and the form stays open for another try.
                            if (!ExceptionHelper.IsCanceled(ex))
                            {
                                TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }

                            return;
                        }
                        finally
                        {
                            // The progress dialog is closed on every path, including the early
                            // returns.
                            dialog.CloseDialog();
                        }
                    }
                }

                // Reached when there were no edits or the save returned false; the result is
                // Cancel even after a save.
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape goes through the cancel handler so it respects the saving flag. KeyPreview
            // lets the form see the key before the focused control.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Follows the same flow as OK but keeps the form open.
        /// </summary>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                var properties = CommitData();

                if (properties == null)
                {
                    return;
                }

                m_savingInProgress = true;

                EnableControls(false);

                var folder = Controller.Model.Parent;

                using (var dialog = new OperationsProgressDialog
                    {
                        Action = OperationAction.ApplyingAttributes,
                        Mode = OperationMode.Preflight,
                        ShowsTimeRemaining = false,
                        DisplaysTargetPath = false,
                        SourcePath = String.Format("{0}:{1}", folder.StorageAccount.AccountInfo,
                                                   IoC.Resolve<IStorageManager>(StorageAccountType.GoogleDrive).
                                                       GetAbsolutePath(folder))
                    })
                {
                    dialog.ResetTimer();

                    dialog.ShowDialog(this);

                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        try
                        {
                            if (!(await Controller.SaveMetadataAsync(dialog, folder, properties) || IsDisposed))
                            {
                                // After a save that returns false, the grid counts as clean: Apply
                                // is disabled and the next CommitData returns null until there is
                                // another edit.
                                applyButton.Enabled = false;
                                metaDataGridView.Tag = null;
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
                        if (IsDisposed)
                        {
                            return;
                        }

                        if (!ExceptionHelper.IsCanceled(ex))
                        {
                            TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)), Resources.CloudXplorer,
                                          MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        return;
                    }
                    finally
                    {
                        dialog.CloseDialog();
                    }
                }
            }
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl+A is consumed, selecting all text in the path box; any other key gets
            // Handled reset to false below.
            e.Handled = true;

            switch (e.KeyData)
            {
                case (Keys.A | Keys.Control):
                    ((TextBox)sender).SelectAll();
                    return;
            }

            e.Handled = false;
        }

        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // A negative row index excludes header cells. While the grid is disabled, during
            // loading or saving, changes are not counted as user edits.
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                // Any non-null Tag marks the grid dirty for CommitData.
                metaDataGridView.Tag = new Object();
                applyButton.Enabled = true;
            }
        }

        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new Object();
                applyButton.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on every tab switch but loads metadata at most once. A non-null tab Tag means the
        /// load is done or running, and multi-item selections are skipped.
        /// </summary>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            var model = Controller.Model;

            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }

            var folder = (Folder) model.Items[0];

            if (Equals(e.TabPage, metaDataTabPage))
            {
                e.TabPage.Tag = new Object();
                // The grid stays disabled until loading finishes, so value changes made before
                // then are not treated as edits.
                metaDataGridView.Enabled = false;

                // For a read-only model the rows are shown but cannot be edited or deleted.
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
                        await Controller.LoadMetadataAsync(folder);

                        // The form may have closed during the await, so its controls are not
                        // touched afterwards.
                        if (IsDisposed)
                        {
                            return;
                        }

                        metaDataGridView.Enabled = true;

                        var metadata = Controller.Model.Metadata;

                        if (metadata != null)
                        {
                            foreach (var property in metadata)
                            {
                                metaDataGridView.Rows.Add(property.Key, property.Value);
                            }
                        }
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

                    // Clearing the tab Tag lets the next selection of the tab retry the load.
                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(this, string.Format(Error.CannotRetrieveMetadata, ExceptionHelper.GetExceptionMessage(ex)), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It also wires the handlers above: button clicks, tab selection, grid
        /// edit and delete events, and form Load and KeyDown. okButton and cancelButton are locals,
        /// reachable afterwards only through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            Button okButton;
            var resources = new ComponentResourceManager(typeof(FolderPropertiesForm));
            Button cancelButton;
            Label typeLabel, pathLabel, sizeLabel, modifiedLabel, sharedLabel, eTagLabel, createdLabel;
            var rowsCellStyle = new DataGridViewCellStyle();
            typeTextBox = new TextBox();
            pathTextBox = new TextBox();
            sizeTextBox = new TextBox();
            tabControl = new TabControl();
            generalTabPage = new TabPage();
            modifiedTextBox = new TextBox();
            sharedTextBox = new TextBox();
            etagTextBox = new TextBox();
            createdTextBox = new TextBox();
            nameTextBox = new TextBox();
            pictureBox = new PictureBox();
            metaDataTabPage = new TabPage();
            metaDataGridView = new DataGridView();
            Property = new DataGridViewTextBoxColumn();
            Value = new DataGridViewTextBoxColumn();
            applyButton = new Button();
            okButton = new Button();
            cancelButton = new Button();
            typeLabel = new Label();
            pathLabel = new Label();
            sizeLabel = new Label();
            modifiedLabel = new Label();
            sharedLabel = new Label();
            eTagLabel = new Label();
            createdLabel = new Label();
            tabControl.SuspendLayout();
            generalTabPage.SuspendLayout();
            ((ISupportInitialize)pictureBox).BeginInit();
            metaDataTabPage.SuspendLayout();
            ((ISupportInitialize)metaDataGridView).BeginInit();
            SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            // 
            // typeLabel
            // 
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";
            // 
            // pathLabel
            // 
            resources.ApplyResources(pathLabel, "pathLabel");
            pathLabel.Name = "pathLabel";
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
            // sharedLabel
            // 
            resources.ApplyResources(sharedLabel, "sharedLabel");
            sharedLabel.Name = "sharedLabel";
            // 
            // eTagLabel
            // 
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            // 
            // createdLabel
            // 
            resources.ApplyResources(createdLabel, "createdLabel");
            createdLabel.Name = "createdLabel";
            // 
            // typeTextBox
            // 
            typeTextBox.BackColor = SystemColors.Window;
            typeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(typeTextBox, "typeTextBox");
            typeTextBox.Name = "typeTextBox";
            typeTextBox.ReadOnly = true;
            // 
            // pathTextBox
            // 
            resources.ApplyResources(pathTextBox, "pathTextBox");
            pathTextBox.BackColor = SystemColors.Window;
            pathTextBox.BorderStyle = BorderStyle.None;
            pathTextBox.Name = "pathTextBox";
            pathTextBox.ReadOnly = true;
            pathTextBox.KeyDown += urlTextBox_KeyDown;
            // 
            // sizeTextBox
            // 
            sizeTextBox.BackColor = SystemColors.Window;
            sizeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(sizeTextBox, "sizeTextBox");
            sizeTextBox.Name = "sizeTextBox";
            sizeTextBox.ReadOnly = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Controls.Add(generalTabPage);
            tabControl.Controls.Add(metaDataTabPage);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Selected += tabControl_Selected;
            // 
            // generalTabPage
            // 
            generalTabPage.Controls.Add(modifiedTextBox);
            generalTabPage.Controls.Add(modifiedLabel);
            generalTabPage.Controls.Add(sharedTextBox);
            generalTabPage.Controls.Add(etagTextBox);
            generalTabPage.Controls.Add(createdTextBox);
            generalTabPage.Controls.Add(sharedLabel);
            generalTabPage.Controls.Add(eTagLabel);
            generalTabPage.Controls.Add(createdLabel);
            generalTabPage.Controls.Add(sizeTextBox);
            generalTabPage.Controls.Add(typeTextBox);
            generalTabPage.Controls.Add(pathTextBox);
            generalTabPage.Controls.Add(sizeLabel);
            generalTabPage.Controls.Add(pathLabel);
            generalTabPage.Controls.Add(typeLabel);
            generalTabPage.Controls.Add(nameTextBox);
            generalTabPage.Controls.Add(pictureBox);
            resources.ApplyResources(generalTabPage, "generalTabPage");
            generalTabPage.Name = "generalTabPage";
            generalTabPage.UseVisualStyleBackColor = true;
            // 
            // modifiedTextBox
            // 
            modifiedTextBox.BackColor = SystemColors.Window;
            modifiedTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(modifiedTextBox, "modifiedTextBox");
            modifiedTextBox.Name = "modifiedTextBox";
            modifiedTextBox.ReadOnly = true;
            // 
            // sharedTextBox
            // 
            sharedTextBox.BackColor = SystemColors.Window;
            sharedTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(sharedTextBox, "sharedTextBox");
            sharedTextBox.Name = "sharedTextBox";
            sharedTextBox.ReadOnly = true;
            // 
            // etagTextBox
            // 
            etagTextBox.BackColor = SystemColors.Window;
            etagTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(etagTextBox, "etagTextBox");
            etagTextBox.Name = "etagTextBox";
            etagTextBox.ReadOnly = true;
            // 
            // createdTextBox
            // 
            createdTextBox.BackColor = SystemColors.Window;
            createdTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(createdTextBox, "createdTextBox");
            createdTextBox.Name = "createdTextBox";
            createdTextBox.ReadOnly = true;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.BackColor = SystemColors.Window;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(pictureBox, "pictureBox");
            pictureBox.Name = "pictureBox";
            pictureBox.TabStop = false;
            // 
            // metaDataTabPage
            // 
            metaDataTabPage.Controls.Add(metaDataGridView);
            resources.ApplyResources(metaDataTabPage, "metaDataTabPage");
            metaDataTabPage.Name = "metaDataTabPage";
            metaDataTabPage.UseVisualStyleBackColor = true;
            // 
            // metaDataGridView
            // 
            resources.ApplyResources(metaDataGridView, "metaDataGridView");
            metaDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            metaDataGridView.BackgroundColor = SystemColors.Window;
            metaDataGridView.BorderStyle = BorderStyle.Fixed3D;
            metaDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            metaDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            metaDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            metaDataGridView.Columns.AddRange(new DataGridViewColumn[] { Property, Value });
            metaDataGridView.MultiSelect = false;
            metaDataGridView.Name = "metaDataGridView";
            metaDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            rowsCellStyle.WrapMode = DataGridViewTriState.True;
            metaDataGridView.RowsDefaultCellStyle = rowsCellStyle;
            metaDataGridView.RowTemplate.Height = 24;
            metaDataGridView.RowTemplate.Resizable = DataGridViewTriState.True;
            metaDataGridView.CellValueChanged += metaDataGridView_CellValueChanged;
            metaDataGridView.UserDeletedRow += metaDataGridView_UserDeletedRow;
            // 
            // Property
            // 
            resources.ApplyResources(Property, "Property");
            Property.Name = "Property";
            // 
            // Value
            // 
            resources.ApplyResources(Value, "Value");
            Value.Name = "Value";
            // 
            // applyButton
            // 
            resources.ApplyResources(applyButton, "applyButton");
            applyButton.Name = "applyButton";
            applyButton.UseVisualStyleBackColor = true;
            applyButton.Click += applyButton_Click;
            // 
            // FolderPropertiesForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(applyButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            Name = "FolderPropertiesForm";
            ShowIcon = false;
            Load += PropertiesForm_Load;
            KeyDown += PropertiesForm_KeyDown;
            tabControl.ResumeLayout(false);
            generalTabPage.ResumeLayout(false);
            generalTabPage.PerformLayout();
            ((ISupportInitialize)pictureBox).EndInit();
            metaDataTabPage.ResumeLayout(false);
            ((ISupportInitialize)metaDataGridView).EndInit();
            ResumeLayout(false);
        }
    }
}
