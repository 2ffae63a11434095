/*
 * Dialog that collects a query, a destination file and an output format (XML, or CSV with a chosen
 * separator), then runs the export through ExportController inside a modal HourGlassForm. Every
 * input-change handler goes through EnableExportButton, so the Export button reflects the current
 * inputs. On click, the query is parsed first, then an existing file must be confirmed for
 * overwrite, and only then does the work run; its outcome is reported in a message box.
 */
using System;
using System.IO;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.Query;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
	internal partial class ExportForm : DpiAwareForm
	{
		public ExportForm(IStorageAccount account, string table)
		{
			InitializeComponent();

			Controller = new ExportController(account, table);
            Font = System.Drawing.SystemFonts.DialogFont;
		}

        /// <summary>
        /// Gets the export controller
        /// </summary>
        public ExportController Controller { get; private set; }
        
		/// <summary>
		/// Maps the combo index to a separator, e.g. index 3 gives a tab; index 0 and no selection
		/// (-1) both fall to the default comma.
		/// </summary>
		private string Separator
		{
			get
			{
				switch (this.separatorComboBox.SelectedIndex)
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



		private void EnableExportButton()
		{
			// Export is allowed only when both query and destination are non-blank after trimming,
			// and either XML is chosen or CSV has a separator selected.
			this.exportButton.Enabled = this.queryTextBox.Text.Trim().Length > 0 && this.destTextBox.Text.Trim().Length > 0 &&
				(this.xmlRadioButton.Checked || this.separatorComboBox.SelectedIndex >= 0);
		}

		private void csvRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The separator label and combo are usable only in CSV mode; the button state is then
			// rechecked because the format changed.
			this.separatorLabel.Enabled = this.separatorComboBox.Enabled = this.csvRadioButton.Checked;
			this.EnableExportButton();
		}

		private void ExportForm_Load(object sender, EventArgs e)
		{
			// Seeds the query with one that selects every column of the controller's table.
			this.queryTextBox.Text = String.Format("select * from {0}", this.Controller.Model.Table);
		}

		private void queryTextBox_TextChanged(object sender, EventArgs e)
		{
			this.EnableExportButton();
		}

		private void xmlRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			this.EnableExportButton();
		}

		private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.EnableExportButton();
		}

		private void destTextBox_TextChanged(object sender, EventArgs e)
		{
			this.EnableExportButton();
		}

		private void separatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.EnableExportButton();
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			if (this.saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				this.destTextBox.Text = this.saveFileDialog.FileName;
			}
		}

        private void exportButton_Click(object sender, EventArgs e)
        {
            // The wait cursor is put back in the finally block, so the early returns below also
            // restore it.
            this.Cursor = Cursors.WaitCursor;

            try
            {
                var account = this.Controller.Model.Account;
                var baseUri = this.Controller.Model.ServiceBaseUri;
                var queryString = this.queryTextBox.Text.Trim();
                var exportPath = this.destTextBox.Text.Trim();
                var asXml = this.xmlRadioButton.Checked;
                var sep = this.Separator;

                SelectQuery select;
                try
                {
                    // Any parse failure shows an error and returns before the file system is
                    // touched.
                    select = SelectQuery.Parse(queryString);
                }
                catch (Exception)
                {
                    TaskDialogMessageBox.Show(this, Error.InvalidQueryExpression,
                        Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // The save dialog has its own overwrite prompt turned off, so this is where
                // overwriting is confirmed; any answer other than Yes cancels the export.
                if (File.Exists(exportPath) &&
                    TaskDialogMessageBox.Show(this, String.Format(Resources.ReallyOverwriteFile, exportPath),
                    Resources.TableXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    return;
                }

                using (var dlg = new HourGlassForm() { Text = account + ":" + select.Table })
                {
                    // The inputs were copied into locals above, so the work receives fixed values
                    // plus the dialog's cancellation token and progress callback.
                    dlg.WorkCallback = (token, callback) =>
                        this.Controller.PerformExport(account, baseUri, select, exportPath, asXml, sep, token, callback);

                    DialogResult result = dlg.RunModal(this);
                    
                    // Abort reports dlg.Error and OK reports dlg.Result; any other result, such as
                    // a cancel, shows nothing.
                    switch (result)
                    {
                        case DialogResult.Abort:
                            TaskDialogMessageBox.Show(this, String.Format(Resources.ExportAborted, ExceptionHelper.GetExceptionMessage(dlg.Error)),
                                Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;

                        case DialogResult.OK:
                            TaskDialogMessageBox.Show(this, String.Format(Resources.ExportSuccess, dlg.Result),
                                Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            break;
                    }
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

		private void queryTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Only Ctrl+A is handled, selecting the whole query; every other key is passed on
			// unchanged.
			e.Handled = true;
			switch (e.KeyData)
			{
				case Keys.A | Keys.Control:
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
    }
}
