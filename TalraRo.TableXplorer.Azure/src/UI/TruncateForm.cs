/*
 * Dialog that deletes entities from one storage table, either all of them or only those matched by
 * a typed select query, and can preview what such a query returns. Its table list holds just the
 * table the controller was created with. Deleting and previewing both run as work callbacks inside
 * a modal HourGlassForm, which hands each callback a cancellation token and a progress callback
 * and reports Abort with Error or OK with Result. EnableButtons recomputes both button states
 * after every change to the table selection, the mode or the query text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.Query;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal partial class TruncateForm : DpiAwareForm
    {
        public TruncateController Controller { get; private set; }

        public TruncateForm(IStorageAccount account, string table)
        {
            InitializeComponent();
            this.Controller = new TruncateController(account, table);
            this.Font = SystemFonts.DialogFont;
        }

        private void EnableButtons()
        {
            // Delete needs a selected table and either delete-all mode or non-blank query text; a
            // query of "   " trims to length 0, so partial delete stays disabled.
            this.deleteButton.Enabled = tableComboBox.SelectedIndex >= 0 && (deleteAllRadioButton.Checked || queryTextBox.Text.Trim().Length > 0);
            // Preview also requires partial mode, because delete-all has no query to preview.
            this.previewButton.Enabled = tableComboBox.SelectedIndex >= 0 && deletePartialRadioButton.Checked && queryTextBox.Text.Trim().Length > 0;
        }

        private void TruncateForm_Load(object sender, EventArgs e)
        {
            // A one-item data source, so the only choice is the table the dialog was opened for.
            tableComboBox.DataSource = new string[]
            {
                Controller.Model.Table,
            };
            // Prefills a query that selects only the key columns.
            this.queryTextBox.Text = string.Format("select PartitionKey, RowKey from {0}", Controller.Model.Table);
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Nothing is deleted unless the user answers Yes.
            if (TaskDialogMessageBox.Show(this, Resources.ReallyDeleteData, Resources.TableXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                // we run this in another thread
                var query = queryTextBox.Text.Trim();
                // Control values are read into locals here, so the work callback uses captured
                // values and never touches the controls.
                bool truncateAllData = deleteAllRadioButton.Checked;
                string tableName = (string)tableComboBox.SelectedItem;
                var account = Controller.Model.Account;

                var hg = new HourGlassForm();
                hg.Text = string.Format("{0}:{1}", account, tableName);
                // In delete-all mode null is passed instead of the query text.
                hg.WorkCallback = (token, callback) => Controller.TruncateData(account, tableName, truncateAllData ? null : query, token, callback);
                var result = hg.RunModal(this);
                hg.Dispose();
                // Only Abort and OK show a message; any other result closes the hourglass without
                // one.
                switch (result)
                {
                    case DialogResult.Abort:
                        TaskDialogMessageBox.Show(this, string.Format(Resources.TruncateAborted, hg.Error.Message), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case DialogResult.OK:
                        TaskDialogMessageBox.Show(this, string.Format(Resources.TruncateSuccess, hg.Result), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        private void queryTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Select-all
            e.Handled = true;
            // Only Ctrl+A is consumed; every other key sets Handled back to false so the text box
            // processes it normally.
            switch (e.KeyData)
            {
                case Keys.Control | Keys.A:
                    this.queryTextBox.SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void deleteAllRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }

        private void deletePartialRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The query label and box are usable only in partial mode.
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
            var tableName = (string)tableComboBox.SelectedItem;
            var previewForm = new HourGlassForm();
            string query = queryTextBox.Text.Trim();
            previewForm.WorkCallback = (token, callback) =>
            {
                // Reports progress 0 with the preview message before the first request.
                callback(0, Resources.GeneratingPreview);
                string nextPartitionKey = null;
                string nextRowKey = null;
                var q = SelectQuery.Parse(query);
                List<TableEntity> entities;
                // Pages through the table with continuation keys passed by ref: an empty page that
                // still has a next partition key triggers another request, so the result is the
                // first non-empty page, or an empty list once no continuation remains.
                do
                {
                    // Checked before each page request, so a cancel stops the paging loop.
                    token.ThrowIfCancellationRequested();
                    entities = new TableContext(account)
                        .GetEntities(
                            entitySetName: tableName,
                            filter: q.Where,
                            select: q.Columns == null ? null : q.Columns.ToArray(),
                            topRows: q.TopRows,
                            nextPartitionKey: ref nextPartitionKey, nextRowKey: ref nextRowKey)
                            .ToList();
                } while (entities.Count <= 0 && nextPartitionKey != null);

                return entities;
            };

            previewForm.RunModal(this);
            previewForm.Dispose();
            // Reads the form's DialogResult property rather than the value RunModal returned.
            switch (previewForm.DialogResult)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this, string.Format(Error.PreviewFailed, previewForm.Error.Message), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case DialogResult.OK:
                    // Result holds the list returned by the work callback above.
                    var entities = (List<TableEntity>)previewForm.Result;

                    // there may be a lot, so FREEZE the cursor
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        // The preview form is disposed by the using block once its modal dialog
                        // closes.
                        using (var form = new PreviewForm(entities))
                            form.ShowDialog(this);
                    }
                    finally
                    {
                        this.Cursor = Cursors.Default;
                    }

                    break;
            }
        }

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableButtons();
        }
    }
}
