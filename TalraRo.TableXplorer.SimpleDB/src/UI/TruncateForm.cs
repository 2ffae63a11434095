/*
 * Deletes data from one table, either all of it or the items matched by a query the user types,
 * after a yes/no confirmation. The table list and the query are filled on load from the
 * controller's model, and every change to the radio buttons, query or selection re-runs
 * EnableButtons. Deletion and preview both run their work inside a modal HourGlassForm and then
 * branch on its dialog result: Abort shows the form's error, OK shows the result, and any other
 * result shows nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal partial class TruncateForm : DpiAwareForm
    {
        public TruncateController Controller { get; private set; }

        #region Constructors

        public TruncateForm(IStorageAccount account, string table)
        {
            InitializeComponent();

            this.Controller = new TruncateController(account, table);
            this.Font = System.Drawing.SystemFonts.DialogFont;
        }

        #endregion
        #region Methods

        private void EnableButtons()
        {
            // Delete needs a selected table and either delete-all mode or a non-blank query;
            // preview needs partial mode and a non-blank query. For example, partial mode with a
            // query of "  " disables both buttons.
            deleteButton.Enabled = 
                (tableComboBox.SelectedIndex >= 0) && 
                (deleteAllRadioButton.Checked || (queryTextBox.Text.Trim().Length > 0));
            previewButton.Enabled =
                (tableComboBox.SelectedIndex >= 0) &&
                (deletePartialRadioButton.Checked && (queryTextBox.Text.Trim().Length > 0));
        }

        #endregion
        #region Control Events

        private void TruncateForm_Load(object sender, EventArgs e)
        {
            // The list holds only the model's table, so it offers no other choice.
            tableComboBox.DataSource = new string[] { this.Controller.Model.Table };
            // Pre-fills a query over the item names of that table as a starting point for partial
            // deletion.
            queryTextBox.Text = string.Format("select itemName() from {0}", Controller.Model.Table);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Any answer but Yes leaves the data untouched.
            if (TaskDialogMessageBox.Show(this, Resources.ReallyDeleteData, Resources.TableXplorer,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // The control values are read once here, so the work callback uses these locals
                // and never touches the controls.
                string query = queryTextBox.Text.Trim();
                bool truncateAllData = deleteAllRadioButton.Checked;
                string tableName = (string)tableComboBox.SelectedItem;
                IStorageAccount account = Controller.Model.Account;

                var form = new HourGlassForm
                {
                    Text = string.Format("{0}:{1}", account, tableName),
                    WorkCallback = (token, callback) =>
                        Controller.TruncateData(account, tableName,
                            truncateAllData ? null : query, token, callback)
                };
                DialogResult result = form.RunModal(this);
                form.Dispose();
                switch (result)
                {
                    case DialogResult.Abort:
                        TaskDialogMessageBox.Show(this, string.Format(Resources.TruncateAborted, form.Error.Message),
                            Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case DialogResult.OK:
                        // On success, the form's Result is put into the success message.
                        TaskDialogMessageBox.Show(this, string.Format(Resources.TruncateSuccess, form.Result),
                            Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void queryTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl+A is marked handled; every other key is passed on to the text box.
            e.Handled = true;
            switch (e.KeyData)
            {
                case (Keys.Control | Keys.A):
                    queryTextBox.SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void deleteAllRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void deletePartialRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The query box is editable only in partial mode. Switching options raises
            // CheckedChanged on both radio buttons, and only this one updates these controls.
            queryLabel.Enabled = queryTextBox.Enabled = deletePartialRadioButton.Checked;
            EnableButtons();
        }

        private void queryTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            var account = Controller.Model.Account;
            var tableName = (string) tableComboBox.SelectedItem;
            var form = new HourGlassForm();
            var query = queryTextBox.Text.Trim();
            
            form.WorkCallback = (token, callback) =>
            {
                // Reports the preview status message with a value of 0 before any fetch.
                callback.Invoke(0, Resources.GeneratingPreview);

                string continuationToken = null;
                List<TableEntity> entities;
                // Pages are fetched until one has at least one entity or no continuation token is
                // left. If the first page is empty but has a token, another page is read; if it
                // holds 3 entities, only those 3 are previewed. Cancellation is checked before
                // each fetch.
                do
                {
                    token.ThrowIfCancellationRequested();
                    entities = new TableContext(account).GetEntities(tableName, query, null, null, ref continuationToken).ToList();
                } while (entities.Count <= 0 && continuationToken != null);
                return entities;
            };

            form.RunModal(this);
            form.Dispose();
            // The result is read from the form's DialogResult, not from RunModal's return value.
            switch (form.DialogResult)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this, string.Format(Properties.Error.PreviewFailed, form.Error.Message),
                        Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case DialogResult.OK:
                    var entities = (List<TableEntity>) form.Result;
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        using (var dialog = new PreviewForm(entities))
                            dialog.ShowDialog(this);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }
                    break;
            }
        }

        #endregion
        #region tableComboBox Events

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        #endregion
    }
}
