/*
 * Backs up one domain or all domains of a storage account into a folder, as XML or as delimited
 * text. The table list starts with only the all-domains entry, and the controller's asynchronous
 * domain list replaces it when it arrives. Every input change re-checks whether backup may start.
 * A backup click checks the path, creates the folder and runs the controller's PerformBackup
 * inside a modal hourglass form, then reports either the error or the entity and property counts.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Properties;

using TResultType = System.Tuple<long /* # entities */, long /* #props */>;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    partial class BackupForm: DpiAwareForm
    {
        public BackupController Controller { get; private set; }

        public BackupForm(IStorageAccount account)
        {
            InitializeComponent();
            this.Font = SystemFonts.DialogFont;

            Controller = new BackupController(account);
        }

        /// <summary>
        /// The index order matches the six separator items in the combo box; index 0 or no
        /// selection (-1) yields a comma, and index 3 yields a tab.
        /// </summary>
        private string Separator
        {
            get
            {
                switch(separatorComboBox.SelectedIndex)
                {
                    case 1: return ";";
                    case 2: return "|";
                    case 3: return "\t";
                    case 4: return "$";
                    case 5: return " ";
                    default: return ",";
                }
            }
        }

        private void EnableBackupButton()
        {
            // Backup needs a selected table entry, a destination that is not blank after trimming,
            // and either XML or an explicitly chosen separator, even though Separator itself falls
            // back to a comma.
            backupButton.Enabled = (tableComboBox.SelectedIndex >= 0 &&
                destTextBox.Text.Trim().Length > 0
                && 
                    (xmlRadioButton.Checked || 
                        separatorComboBox.SelectedIndex >= 0));
        }

        private void csvRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The separator controls apply only to CSV output, so they follow the CSV radio
            // button.
            separatorLabel.Enabled = separatorComboBox.Enabled = 
                csvRadioButton.Checked;
            EnableBackupButton();
        }

        private void BackupForm_Load(object sender, EventArgs e)
        {
            // A one-entry placeholder keeps the form usable before domains load; index 0 always
            // means all domains.
            tableComboBox.DataSource = 
                new[] { Properties.Resources.AllDomains };
            tableComboBox.SelectedIndex = 0;  // all domains

            this.Cursor = Cursors.Default;
            Controller.LoadDomains((exc, result) =>
            {
                // The callback can run after the form has closed, so it returns without touching
                // disposed controls.
                if (this.IsDisposed) return;

                this.Cursor = Cursors.Default;
                if (exc == null)
                {
                    // On failure the placeholder list stays. A null result counts as empty and
                    // leaves only the all-domains entry. A new DataSource replaces the items, so
                    // index 0 is selected again.
                    tableComboBox.DataSource = 
                        ((new[] { Properties.Resources.AllDomains }).Concat(
                                result ?? Enumerable.Empty<string>())).ToList();
                    tableComboBox.SelectedIndex = 0;  // all domains
                }
            });
        }


        private void xmlRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableBackupButton();
        }

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableBackupButton();
        }

        private void destTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableBackupButton();
        }

        private void separatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableBackupButton();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
            {
                destTextBox.Text = folderBrowserDialog.SelectedPath;
            }
        }


        private void backupButton_Click(object sender, EventArgs e)
        {
            this.Cursor = Cursors.WaitCursor;
            try
            {
                string exportPath = destTextBox.Text.Trim();
                // The destination must be a folder, so an existing file with that name is refused
                // before any work starts.
                if (File.Exists(exportPath))
                {
                    TaskDialogMessageBox.Show(this,
                        Error.InvalidBackupPath,
                        Properties.Resources.TableXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                    return;
                }

                IStorageAccount account = Controller.Model.Account;
                // Index 0, the all-domains entry, is passed as a null table name; any other index
                // passes the domain name itself.
                string tableName = 
                    ((tableComboBox.SelectedIndex == 0) ? null :
                        (string)tableComboBox.SelectedItem);

                string outputPath = destTextBox.Text.Trim();
                bool asXml = xmlRadioButton.Checked;
                string sep = Separator;
                try
                {
                    // CreateDirectory also creates missing parent folders and does nothing if the
                    // folder already exists. A failure, such as a bad path or denied access, is
                    // shown with its message and the backup is not started.
                    Directory.CreateDirectory(outputPath);
                }
                catch (Exception exc)
                {
                    TaskDialogMessageBox.Show(this, 
                        string.Format(Error.CannotAccessBackupPath, exc.Message),
                        Properties.Resources.TableXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Hand);
                    return;
                }

                HourGlassForm form = new HourGlassForm { Text = account.ToString() };
                // The hourglass form supplies the cancellation token and the progress callback.
                // The other arguments are values read from the controls before the form opens.
                form.WorkCallback = (token, callback) => 
                    Controller.PerformBackup(
                        this, 
                        account,
                        tableName, 
                        exportPath, 
                        asXml, 
                        sep, 
                        token,
                        callback);

                var result = form.RunModal(this);
                form.Dispose();

                // Abort shows the captured error. OK with a result casts it to the entity and
                // property counts. Any other result, or OK with a null result, shows nothing.
                switch (result)
                {
                    case DialogResult.Abort:
                        TaskDialogMessageBox.Show(this,
                            string.Format(
                                Properties.Resources.BackupAborted,
                                    form.Error.GetExceptionMessage()),
                            Properties.Resources.TableXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Hand);
                        break;

                    case DialogResult.OK:
                        if (form.Result != null)
                        {
                            var r = (TResultType)form.Result;
                            TaskDialogMessageBox.Show(this,
                                string.Format(
                                    Properties.Resources.BackupSuccess,
                                            r.Item1,  // #entites
                                            r.Item2), // #props
                                Properties.Resources.TableXplorer,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                        }
                        break;
                }
            }
            finally
            {
                // Restores the cursor on every exit, including the early returns above.
                this.Cursor = Cursors.Default;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
