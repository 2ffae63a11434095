/*
 * Shows a properties dialog for one or more cloud items, filled from the model held by a
 * FilePropertiesController. Load copies the model's display values into read-only boxes and starts
 * the size calculation after the form appears. For a single item, the metadata tab is fetched the
 * first time it is selected. Edits to the grid mark it as changed through its Tag. Apply and OK
 * turn the grid rows into private properties and save them through the controller behind a
 * progress dialog, with a flag that blocks overlapping saves and closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.GoogleDrive.Properties;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;


namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal partial class FilePropertiesForm : Form
    {
        #region fields

        /// <summary>
        /// Set while a save is running; cancel, Apply and OK all return early while it is true, so
        /// only one save runs at a time and the form cannot be closed mid-save.
        /// </summary>
        private bool m_savingInProgress;

        #endregion

        #region properties

        /// <summary>
        /// Built in the constructor; Load and every handler read Controller.Model, so it must exist
        /// before the form is shown.
        /// </summary>
        public FilePropertiesController Controller
        {
            get;
            private set;
        }

        #endregion

        #region construction and destruction

        public FilePropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();

            FormHelper.Init(this);

            // Created after InitializeComponent, but before Load runs, which is the first place
            // the model is read.
            Controller = new FilePropertiesController(items);
        }

        #endregion

        #region events

        /// <summary>
        /// Returns null when the grid's Tag is null, which means no cell was edited and no row
        /// deleted; callers treat null as nothing to save. Otherwise, it keeps only rows whose key
        /// and value are both non-empty, so the empty new-row line and half-filled rows are
        /// skipped. Spaces in keys become underscores, e.g. "my key" becomes "my_key".
        /// </summary>
        private List<Property> CommitData()
        {
            if (metaDataGridView.Tag != null)
            {
                List<Property> properties = new List<Property>();

                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    string key = (string)row.Cells[0].Value;
                    string value = (string)row.Cells[1].Value;

                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        Property property = new Property(key.Replace(' ', '_')) { Value = value, Visibility = "private" };

                        properties.Add(property);
                    }
                }

                return properties;
            }

            return null;
        }

        #endregion

        #region methods

        /// <summary>
        /// Only the grid is toggled; the buttons stay enabled and rely on m_savingInProgress
        /// instead.
        /// </summary>
        private void EnableControls(bool enable)
        {
            metaDataGridView.Enabled = enable;
        }        

        #endregion

        #region event handlers

        private void PropertiesForm_Load(object sender, System.EventArgs e)
        {
            var model = Controller.Model;

            // Metadata is edited per file, so the tab is removed when several items are shown
            // together.
            if (model.Items.Length > 1)
            {
                tabControl.TabPages.Remove(metaDataTabPage);
            }

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            pathTextBox.Text = model.Path;
            modifiedTextBox.Text = model.LastModified;
            modifiedByTextBox.Text = model.LastModifiedBy;
            etagTextBox.Text = model.ETag;
            ownerTextBox.Text = model.Owner;

            System.Drawing.Icon icon = model.Icon;

            if (icon != null)
            {
                pictureBox.Image = icon.ToBitmap();
            }

            // Appends the item name to the caption from resources, e.g. "Properties" becomes
            // "Properties - report.txt".
            this.Text = string.Join(" - ", this.Text, model.Name);

            // BeginInvoke defers the size calculation until Load has finished and the form is
            // shown. The first callback writes model.Length into the size box; the second lets the
            // controller ask whether the form has been disposed.
            BeginInvoke(new MethodInvoker(async () =>
                {                                       
                    await Controller.CalcLength(() => sizeTextBox.Text = model.Length, () => IsDisposed);
                }));
        }

        private void cancelButton_Click(object sender, System.EventArgs e)
        {
            if (!m_savingInProgress)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// KeyPreview is set on the form, so Escape reaches here from any control and goes through
        /// the same in-progress check as the cancel button.
        /// </summary>
        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// The bitmap was created from the model icon in Load and belongs to this form, so it is
        /// disposed here.
        /// </summary>
        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            FilePropertiesModel model = Controller.Model;

            // A non-null Tag on the tab page means its load has already started or finished;
            // multi-item views never load metadata.
            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }

            File file = model.Items[0];

            if (e.TabPage == metaDataTabPage)
            {
                // Marked before the await, so selecting the tab again while loading does not start
                // a second request.
                e.TabPage.Tag = new object();
                // Kept disabled until the data arrives, so the user cannot edit an incomplete list
                // and CellValueChanged ignores changes made meanwhile.
                metaDataGridView.Enabled = false;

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

                        // The form may have been closed during the await; touching controls after
                        // that would fail.
                        if (IsDisposed)
                        {
                            return;
                        }

                        metaDataGridView.Enabled = true;

                        var properties = Controller.Model.Metadata;

                        if (properties != null)
                        {
                            foreach (var item in properties)
                            {
                                metaDataGridView.Rows.Add(new object[] { item.Key, item.Value });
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

                    // Clearing the mark lets the next selection of the tab retry the load.
                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrieveMetadata, ExceptionHelper.GetExceptionMessage(ex)),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex -1 is the header row. Changes made while the grid is disabled, during
            // loading or saving, are not counted as edits.
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                // The Tag marker is what CommitData checks to decide whether there is anything to
                // save.
                metaDataGridView.Tag = new object(); //signal that data has changed
                applyButton.Enabled = true;
            }
        }

        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object(); //signal that data has changed
                applyButton.Enabled = true;
            }
        }

        /// <summary>
        /// Wired to the path box: Ctrl+A selects all of its text and is marked handled; any other
        /// key is passed on unhandled.
        /// </summary>
        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.Control | Keys.A:
                    ((TextBox)sender).SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private async void applyButton_Click(object sender, EventArgs e)
        {
            // A second click while a save is running is ignored.
            if (m_savingInProgress)
            {
                return;
            }

            var properties = CommitData();

            // Null means nothing was edited, so no save or progress dialog is needed.
            if (properties == null)
            {
                return;
            }

            m_savingInProgress = true;
            EnableControls(false);

            // Both the progress path and the save use the model's Parent item.
            ICloudItem item = Controller.Model.Parent;

            // SourcePath joins the account info and the item's absolute path with a colon, e.g.
            // "account:/folder/file".
            using (var dialog = new OperationsProgressDialog
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode = OperationMode.Preflight,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format(
                        "{0}:{1}",
                        item.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(StorageAccountType.GoogleDrive).GetAbsolutePath(item))
                })
            {
                dialog.ResetTimer();
                dialog.ShowDialog(this);

                try
                {
                    Cursor = Cursors.WaitCursor;

                    try
                    {
                        bool success = await Controller.SaveMetadataAsync(dialog, item, properties);

                        if (!success && !IsDisposed)
                        {
                            applyButton.Enabled = false;
                            metaDataGridView.Tag = null;
                        }
                    }
                    finally
                    {
                        // Restoring state is skipped if the form was closed during the save, since
                        // its controls are gone.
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
                    // A cancelled operation is not shown as an error; other failures are reported
                    // over the progress dialog, which is still open until the outer finally closes
                    // it.
                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        TaskDialogMessageBox.Show(
                            dialog.Handle,
                            string.Format(Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    dialog.CloseDialog();
                }
            }
        }

        /// <summary>
        /// Saves like Apply. When nothing was edited, it goes straight to the Cancel and Close at
        /// the end.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            if (m_savingInProgress)
            {
                return;
            }

            var properties = CommitData();

            if (properties != null)
            {
                m_savingInProgress = true;
                EnableControls(false);

                ICloudItem item = Controller.Model.Parent;

                using (var dialog = new OperationsProgressDialog
                    {
                        Action = OperationAction.ApplyingAttributes,
                        Mode = OperationMode.Preflight,
                        ShowsTimeRemaining = false,
                        DisplaysTargetPath = false,
                        SourcePath = string.Format(
                            "{0}:{1}",
                            item.StorageAccount.AccountInfo,
                            IoC.Resolve<IStorageManager>(StorageAccountType.GoogleDrive).GetAbsolutePath(item))
                    })
                {
                    dialog.ResetTimer();
                    dialog.ShowDialog(this);

                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        try
                        {
                            bool success = await Controller.SaveMetadataAsync(dialog, item, properties);

                            // Returns right away, skipping the close at the end, when the save
                            // reports success or the form is already gone.
                            if (success || IsDisposed)
                            {
                                return;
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
                            TaskDialogMessageBox.Show(
                                dialog.Handle,
                                string.Format(Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                                Resources.CloudXplorer,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                        // After an exception the form stays open so the user can retry or cancel;
                        // only a save that reports failure falls through to the close below.
                        return;
                    }
                    finally
                    {
                        dialog.CloseDialog();
                    }
                }
            }

            // Reached when there was nothing to save, or after a save that reported failure.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
