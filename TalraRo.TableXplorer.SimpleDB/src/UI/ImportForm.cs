/*
 * A dialog that gathers import settings (source file, XML or delimited format, separator, whether
 * to clear existing data, whether to use multiple threads) and hands them to an ImportController
 * built in the constructor. Changes to the table, source path, format or separator re-run
 * EnableImportButton, which enables Import and Preview together. Each of those buttons runs the
 * controller's work inside a modal hourglass form and then reports failure or success. Import
 * always closes the dialog afterwards. Preview stays open and shows the returned rows in a
 * PreviewForm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal partial class ImportForm : DpiAwareForm
    {
        /// <summary>
        /// Created once per dialog; its Model supplies the account and table used by both Import
        /// and Preview.
        /// </summary>
        public ImportController Controller { get; private set; }

        public ImportForm(IStorageAccount account, string table)
        {
            InitializeComponent();

            this.Controller = new ImportController(account, table);

            // Set after InitializeComponent, so it replaces any font the designer resources
            // applied.
            this.Font = System.Drawing.SystemFonts.DialogFont;
        }

        /// <summary>
        /// Gets the currently selected separator.
        /// </summary>
        public string Separator
        {
            get
            {
                // Index 0 and no selection (-1) both fall to the default comma; indexes 1 to 5
                // give semicolon, pipe, tab, dollar and space.
                switch(this.separatorComboBox.SelectedIndex)
                {
                    case 1:
                        return ";";

                    case 2:
                        return "|";

                    case 3:
                        return "\t";

                    case 4:
                        return "$";

                    case 5:
                        return " ";

                    default:
                        return ",";
                }
            }
        }

        private void EnableImportButton()
        {
            // Both buttons are enabled only when a table is selected, the path is not blank after
            // trimming, and either XML is chosen or a separator is selected. For example, CSV with
            // no separator selected (index -1) disables both.
            this.importButton.Enabled = this.previewButton.Enabled = (this.tableComboBox.SelectedIndex >= 0)
                && (this.sourceTextBox.Text.Trim().Length > 0)
                && (this.xmlRadioButton.Checked || (this.separatorComboBox.SelectedIndex >= 0));
        }

        private void ImportForm_Load(object sender, EventArgs e)
        {
            // A single-item array, so the combo box can only ever offer the controller's own
            // table.
            this.tableComboBox.DataSource = new[] { this.Controller.Model.Table };

            // If binding left nothing selected, the first item is picked, which raises
            // SelectedIndexChanged and re-evaluates the buttons.
            if(this.tableComboBox.SelectedIndex < 0)
            {
                this.tableComboBox.SelectedIndex = 0;
            }
        }

        private void csvRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The separator controls are only usable for CSV input.
            this.separatorLabel.Enabled = this.separatorComboBox.Enabled = this.csvRadioButton.Checked;
            EnableImportButton();
        }

        private void sourceTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void xmlRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void separatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if(this.openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Setting Text raises TextChanged, so the buttons are re-evaluated for the chosen
                // file.
                this.sourceTextBox.Text = this.openFileDialog.FileName;
            }
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            // Every setting is read into locals before the work starts, so the callback uses these
            // values rather than reading the controls.
            var account = this.Controller.Model.Account;
            var tableName = this.Controller.Model.Table;

            var asXml = this.xmlRadioButton.Checked;
            var separator = this.Separator;
            var path = this.sourceTextBox.Text.Trim();
            var clearExistingData = this.deleteExistingCheckBox.Checked;
            var useMultipleThreads = this.useMultipleThreadsCheckBox.Checked;

            using(var hourGlassForm = new HourGlassWithLogForm { Text = string.Format("{0}:{1}", account, tableName) })
            {
                // Passes the hourglass form's cancellation token, progress callback and log
                // callback straight through to the controller.
                hourGlassForm.WorkCallback = (token, progressCallback, logCallback) => this.Controller.ReadAndImportData(account, tableName, path, asXml, separator, clearExistingData, useMultipleThreads, token, progressCallback, logCallback);
                // Abort shows the captured error's message and OK shows the Result in the success
                // text. Any other result shows nothing.
                switch(hourGlassForm.RunModal(this))
                {
                    case DialogResult.Abort:
                        TaskDialogMessageBox.Show(this,
                                                  string.Format(Properties.Resources.ImportAborted, hourGlassForm.Error.Message),
                                                  Properties.Resources.TableXplorer,
                                                  MessageBoxButtons.OK,
                                                  MessageBoxIcon.Error);
                        break;

                    case DialogResult.OK:
                        TaskDialogMessageBox.Show(this,
                                                  string.Format(Properties.Resources.ImportSuccess, hourGlassForm.Result),
                                                  Properties.Resources.TableXplorer,
                                                  MessageBoxButtons.OK,
                                                  MessageBoxIcon.Information);
                        break;
                }
                // Runs whatever the outcome, so the dialog closes after the message, or at once if
                // the run ended another way.
                this.Close();
            }
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            var account = this.Controller.Model.Account;
            var tableName = this.Controller.Model.Table;

            var asXml = this.xmlRadioButton.Checked;
            var separator = this.Separator;
            var path = this.sourceTextBox.Text.Trim();

            using(var hourGlassForm = new HourGlassForm { Text = string.Format("{0}:{1}", account, tableName) })
            {
                hourGlassForm.WorkCallback = (token, callback) =>
                {
                    // Reports zero progress with the preview message before any data is read.
                    callback(0, Properties.Resources.GeneratingPreview);

                    return this.Controller.ReadPreviewData(path, asXml, separator, token, callback);
                };
                switch(hourGlassForm.RunModal(this))
                {
                    case DialogResult.Abort:
                        TaskDialogMessageBox.Show(this,
                                                  string.Format(Properties.Error.PreviewFailed, hourGlassForm.Error.Message),
                                                  Properties.Resources.TableXplorer,
                                                  MessageBoxButtons.OK,
                                                  MessageBoxIcon.Error);
                        break;

                    case DialogResult.OK:
                        // The Result is whatever ReadPreviewData returned, treated here as the
                        // list of preview rows.
                        var previewData = (List<TableEntity>)hourGlassForm.Result;

                        // The wait cursor covers creating and showing the preview form, and
                        // finally restores it even if that throws.
                        this.Cursor = Cursors.WaitCursor;
                        try
                        {
                            using(var form = new PreviewForm(previewData))
                            {
                                form.ShowDialog(this);
                            }
                        }
                        finally
                        {
                            this.Cursor = Cursors.Default;
                        }
                        break;
                }
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes the dialog without importing anything.
            this.Close();
        }
    }
}
