/*
 * Dialog that collects backup options for one storage account (one table or all tables, a
 * destination folder, XML or CSV with a separator) and runs the backup through a BackupController.
 * Every input change goes through EnableBackupButton, so the backup button always matches the
 * current inputs. On load the table list is fetched asynchronously, and the backup itself runs
 * inside a modal HourGlassForm whose outcome decides which message is shown.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.UI {
	internal partial class BackupForm : DpiAwareForm {

		/// <summary>
		/// The controller must exist before Load fires, because BackupForm_Load calls it to fetch
		/// the table names.
		/// </summary>
		public BackupForm(IStorageAccount account) {
			InitializeComponent();
			this.Font = System.Drawing.SystemFonts.DialogFont;
			this.Controller = new BackupController(account);
		}

		public BackupController Controller { get; private set; }

		#region Private Properties

		/// <summary>
		/// Maps the separator list position to the CSV delimiter; index 0 and no selection (-1)
		/// both fall back to a comma, while index 3, for example, yields a tab.
		/// </summary>
		private string Separator {
			get {
				switch (this.separatorComboBox.SelectedIndex) {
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

		#endregion

		
		#region Helper Methods

		/// <summary>
		/// Enabled only with a table entry selected, a non-blank destination, and either XML output
		/// or a chosen separator; trimming makes a path of only spaces count as empty.
		/// </summary>
		private void EnableBackupButton() {
			this.backupButton.Enabled = this.tableComboBox.SelectedIndex >= 0 &&
										this.destTextBox.Text.Trim().Length > 0 &&
										(this.xmlRadioButton.Checked || this.separatorComboBox.SelectedIndex >= 0);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// The separator controls are usable only for CSV output; both radio buttons sit in one
		/// group box, so switching format raises this handler and the XML one.
		/// </summary>
		private void csvRadioButton_CheckedChanged(object sender, EventArgs e) {
			this.separatorLabel.Enabled = this.separatorComboBox.Enabled = this.csvRadioButton.Checked;
			EnableBackupButton();
		}

		private void BackupForm_Load(object sender, EventArgs e) {
			// Index 0 is the all-tables entry, shown before the real list arrives so the dialog
			// can be used at once.
			this.tableComboBox.DataSource = new string[] { Resources.AllTables };
			this.tableComboBox.SelectedIndex = 0;

			this.Cursor = Cursors.Default;
			// The callback may arrive after the user closed the dialog, hence the IsDisposed check
			// before any control is touched.
			this.Controller.LoadTables((exc, result) => {
				if (this.IsDisposed) {
					// Form is closed
					return;
				}
				this.Cursor = Cursors.Default;
				// On failure the list keeps only the all-tables entry, so a backup of everything
				// is still possible.
				if (exc != null) {
					// OK to ignore... advance backup option, just continue
				} else {
					// A null result counts as no tables; the all-tables entry stays first so the
					// index-0 rule in backupButton_Click still holds.
					this.tableComboBox.DataSource = 
						new string[] { Resources.AllTables }
						.Concat(result ?? Enumerable.Empty<string>())
						.ToList();
					this.tableComboBox.SelectedIndex = 0;
				}
			});
		}

		private void xmlRadioButton_CheckedChanged(object sender, EventArgs e) {
			EnableBackupButton();
		}

		private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			EnableBackupButton();
		}

		private void destTextBox_TextChanged(object sender, EventArgs e) {
			EnableBackupButton();
		}

		private void separatorComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			EnableBackupButton();
		}

		private void browseButton_Click(object sender, EventArgs e) {
			if (this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK) {
				this.destTextBox.Text = this.folderBrowserDialog.SelectedPath;
			}
		}

		private void backupButton_Click(object sender, EventArgs e) {
			//check export path
			this.Cursor = Cursors.WaitCursor;
			// The finally block restores the cursor on every exit, including the early returns
			// after an error message.
			try {
				var exportPath = this.destTextBox.Text.Trim();
				// A destination that names an existing file is refused, since it is about to be
				// used as a folder.
				if (System.IO.File.Exists(exportPath)) {
					TaskDialogMessageBox.Show(
						this,
						Error.InvalidBackupPath,
						Resources.TableXplorer,
						MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk);
					return;
				}

				// read options
				var account = this.Controller.Model.Account;
				var baseUri = this.Controller.Model.ServiceBaseUri;
				// Index 0 is the all-tables entry and is passed on as a null table name.
				var tableName = this.tableComboBox.SelectedIndex == 0 ? null : (string)this.tableComboBox.SelectedItem;
				exportPath = this.destTextBox.Text.Trim();
				var asXml = this.xmlRadioButton.Checked;
				var sep = this.Separator;

				//create path
				try {
					// Creates any missing folders along the path; an existing folder is not an
					// error, while failures are shown with the exception message and no backup
					// starts.
					System.IO.Directory.CreateDirectory(exportPath);
				} catch (Exception ex) {
					TaskDialogMessageBox.Show(
						this,
						string.Format(Error.CannotAccessBackupPath, ex.Message),
						Resources.TableXplorer,
						MessageBoxButtons.OK,
						MessageBoxIcon.Hand);
					return;
				}

				// The work callback hands the token and callback it receives straight to
				// PerformBackup, and its return value becomes the form's Result.
				var hourGlassForm = new HourGlassForm() {
                    Text = account.ToString(),
					WorkCallback = (token, callback) => {
						var count = this.Controller.PerformBackup(this, account, baseUri, tableName, exportPath, asXml, sep, token, callback);
						return count;
					}
				};
				var dialogResult = hourGlassForm.RunModal(this);
				hourGlassForm.Dispose();
				// Abort shows the stored error; OK with a result shows the two counts from the
				// Tuple<long, long>; any other result, or OK without a result, shows nothing.
				switch (dialogResult) {
					case DialogResult.Abort:
						TaskDialogMessageBox.Show(
							this,
							string.Format(Resources.BackupAborted, hourGlassForm.Error.GetExceptionMessage()),
							Resources.TableXplorer,
							MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
						break;
					case DialogResult.OK:
						if (hourGlassForm.Result != null) {
							// All is OK and backup finished
							var result = (Tuple<long, long>)hourGlassForm.Result;
							TaskDialogMessageBox.Show(
								this,
								string.Format(Resources.BackupSuccess, result.Item1, result.Item2),
								Resources.TableXplorer,
								MessageBoxButtons.OK,
								MessageBoxIcon.Asterisk);
						}
						break;
				}
			} finally {
				this.Cursor = Cursors.Default;
			}
		}

		private void cancelButton_Click(object sender, EventArgs e) {
			this.Close();
		}

		#endregion 
	}
}
