/*
 * A dialog that collects an import source file, a format (XML, or CSV with a separator), the
 * target table and options, then passes them to an ImportController. EnableImportButton
 * re-evaluates the Import and Preview buttons after every relevant change. Import runs
 * ReadAndImportData inside a modal HourGlassWithLogForm and closes this dialog on success. Preview
 * runs ReadPreviewData inside a modal HourGlassForm and shows the returned entities in a
 * PreviewForm. Both handlers read the control values into locals first, and the work callbacks use
 * those locals.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.UI;
using System.Globalization;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal partial class ImportForm : DpiAwareForm
    {
        public ImportController Controller { get; private set; }

        public ImportForm(IStorageAccount account, string table)
        {
            InitializeComponent();
            Controller = new ImportController(account, table);
            Font = SystemFonts.DialogFont;
        }

        /// <summary>
        /// Index 0 and an empty selection both give a comma; for example, index 3 gives a tab and
        /// index 5 gives a space.
        /// </summary>
        public string Separator
        {
            get
            {
                switch (separatorComboBox.SelectedIndex)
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
            // Both buttons require three things: a selected table, a non-blank path, and either
            // XML or a chosen separator.
            importButton.Enabled = previewButton.Enabled =
                tableComboBox.SelectedIndex >= 0 &&
                sourceTextBox.Text.Trim().Length > 0 &&
                (xmlRadioButton.Checked || (separatorComboBox.SelectedIndex >= 0));
        }

        private void ImportForm_Load(object sender, EventArgs e)
        {
            // The table list holds only the controller's model table, so the target cannot be
            // changed here; index 0 is forced if binding leaves nothing selected.
            tableComboBox.DataSource = new[] { Controller.Model.Table };
            if (tableComboBox.SelectedIndex < 0) tableComboBox.SelectedIndex = 0;
        }

        private void csvRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Separator controls are usable only for CSV. This handler also fires when choosing
            // XML unchecks the CSV button.
            separatorLabel.Enabled = separatorComboBox.Enabled = csvRadioButton.Checked;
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
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) sourceTextBox.Text = openFileDialog.FileName;
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            // These values are captured now so the work callback runs with exactly the settings
            // shown when Import was pressed.
            var account = Controller.Model.Account;
            var tableName = Controller.Model.Table;
            var sep = Separator;
            var asXml = xmlRadioButton.Checked;
            var path = sourceTextBox.Text.Trim();
            var clearExistingData = deleteExistingCheckBox.Checked;
            var useMultipleThreads = useMultipleThreadsCheckBox.Checked;

            HourGlassWithLogForm hourGlassWithLogForm = new HourGlassWithLogForm
            {
                Text = string.Format("{0}:{1}", account, tableName),
                WorkCallback = (token, progressCallback, logCallback) => Controller.ReadAndImportData(account, tableName, path, asXml, sep, 
                        clearExistingData, useMultipleThreads, token, progressCallback, logCallback),
            };
            // Error and Result are read from the form after it is disposed.
            var result = hourGlassWithLogForm.RunModal(this);
            hourGlassWithLogForm.Dispose();
            // Abort reports the error, and OK reports the result and closes the dialog. Any other
            // result, such as a cancel, leaves this dialog open so the settings can be adjusted.
            switch (result)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this, string.Format(Resources.ImportAborted, hourGlassWithLogForm.Error.Message), Resources.TableXplorer, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case DialogResult.OK:
                    TaskDialogMessageBox.Show(this, string.Format(Resources.ImportSuccess, hourGlassWithLogForm.Result), Resources.TableXplorer,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    base.Close();
                    break;
            }
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            var account = Controller.Model.Account;
            var tableName = Controller.Model.Table;
            var asXml = xmlRadioButton.Checked;
            var separator = Separator;
            var path = sourceTextBox.Text.Trim();

            HourGlassForm hourGlassForm = new HourGlassForm
            {
                Text = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Controller.Model.Account, Controller.Model.Table),
                WorkCallback = (token, callback) =>
                    {
                        // Progress is reported as 0 with a message before reading, because the
                        // preview gives no finer progress.
                        callback(0, Resources.GeneratingPreview);
                        return Controller.ReadPreviewData(path, asXml, separator);
                    },
            };
            hourGlassForm.RunModal(this);
            hourGlassForm.Dispose();
            // The form's DialogResult property is used here instead of the RunModal return value
            // that the import handler uses.
            switch (hourGlassForm.DialogResult)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this, string.Format(Error.PreviewFailed, hourGlassForm.Error.Message), Resources.TableXplorer, 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case DialogResult.OK:
                    // The work callback's result is cast back to the list type returned by
                    // ReadPreviewData.
                    var entities = (List<Infrastructure.TableEntity>)hourGlassForm.Result;
                    // The wait cursor covers building and showing the preview form, and finally
                    // restores it even if that throws.
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        using (var form = new PreviewForm(entities))
                        {
                            form.ShowDialog(this);
                        }
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                    break;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Closes the dialog without importing.
            base.Close();
        }
    }
}
