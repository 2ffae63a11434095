/*
 * Runs a four-page wizard that imports rows from a SQL Server table, view or query into a single
 * storage table. The handlers on each page fill the next page's lists on demand: databases when
 * the database list drops down, tables and views when that list drops down, and columns when the
 * user leaves the data-source page. Each input change calls EnableNextButton, so Next is enabled
 * only while the current page has what it needs. Preview and Finish read the selections into
 * locals and hand them to the SqlImportController owned by the form, which runs the work inside an
 * hourglass dialog.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.Wizard;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal partial class SqlImportWizardForm : DpiAwareForm
    {
        /// <summary>
        /// Created in the constructor from the account and table the form was opened with; its
        /// Model supplies the destination table name and account.
        /// </summary>
        public SqlImportController Controller { get; private set; }

        public SqlImportWizardForm(IStorageAccount account, string table)
        {
            InitializeComponent();

            // The controller is built after InitializeComponent, but nothing in the constructor
            // reads it; the Load handler depends on it when it fills the destination list.
            Controller = new SqlImportController(account, table);

            // The font is set after InitializeComponent so it replaces the designer font, and
            // WizardHelper then copies it onto the wizard control.
            Font = SystemFonts.DialogFont;
            WizardHelper.SetWizardFont(wizard, Font);
        }

        private void ImportWizardForm_Load(object sender, EventArgs e)
        {
            // The query box gets a font 1.25 times the dialog font size, so a 9 pt dialog font
            // gives 11.25 pt. GDI+ substitutes Microsoft Sans Serif when Segoe UI is not
            // installed, and the check below then keeps the dialog's own font family at the larger
            // size.
            var f = new Font("Segoe UI", Font.Size*1.25f);
            if (f.Name == "Microsoft Sans Serif")
                f = new Font(Font.Name, Font.Size*1.25f);

            queryTextBox.Font = f;

            // The destination list is bound to a one-element array, so the controller's table is
            // its only choice and binding selects it. That lets the keys-page check on
            // destinationComboBox pass.
            destinationComboBox.DataSource = new[] {Controller.Model.Table};

            // The SqlServer setting names the server the wizard starts with.
            serverTextBox.Text = System.Configuration.ConfigurationManager.AppSettings["SqlServer"] ?? serverTextBox.Text;
        }

        /// <summary>
        /// Builds connection settings from the first page, trimming the server and user name but
        /// not the password. When useMaster is true the database is passed as null, which the
        /// database-list lookup uses because no database has been chosen yet.
        /// </summary>
        private SqlConnectionProperties GetConnectionProperties(bool useMaster)
        {
            return SqlImportModel.GetConnectionProperties(
                serverTextBox.Text.Trim(),
                useMaster ? null : databaseComboBox.Text,
                userNameTextBox.Text.Trim(),
                passwordTextBox.Text,
                winAuthRadioButton.Checked);
        }

        /// <summary>
        /// Returns the text of the checked column names in list order. It returns an empty list if
        /// none are checked or the list has not been filled.
        /// </summary>
        private List<string> GetProperties()
        {
            var props = new List<string>();
            for (int i = 0; i < propertiesListBox.Items.Count; i++)
            {
                if (propertiesListBox.GetItemChecked(i))
                    props.Add(propertiesListBox.GetItemText(propertiesListBox.Items[i]));
            }
            return props;
        }

        /// <summary>
        /// The Next button is enabled per page. The overview page has no branch, so the button
        /// keeps whatever state it had there.
        /// </summary>
        private void EnableNextButton()
        {
            if (wizard.SelectedPage == connectionPropertiesWizardPage)
            {
                // The connection page needs a server, either Windows authentication or SQL
                // credentials with a user name, and a chosen database. An empty password is
                // accepted.
                wizard.NextButtonEnabled =
                    serverTextBox.Text.Trim().Length > 0
                    && (winAuthRadioButton.Checked
                        || (sqlCredRadioButton.Checked && userNameTextBox.Text.Trim().Length > 0))
                    && databaseComboBox.SelectedIndex >= 0;
            }
            else if (wizard.SelectedPage == dataSourceWizardPage)
            {
                // Because && binds tighter than ||, this reads as (table/view chosen) OR (query
                // mode with non-blank text).
                wizard.NextButtonEnabled =
                    tableViewRadioButton.Checked && tableViewComboBox.SelectedIndex >= 0
                    || (queryRadioButton.Checked && queryTextBox.Text.Trim().Length > 0);
            }
            else if (wizard.SelectedPage == keysWizardPage)
            {
                wizard.NextButtonEnabled =
                    destinationComboBox.SelectedIndex >= 0
                    && partitionKeyColumnComboBox.SelectedIndex >= 0
                    && rowKeyColumnComboBox.SelectedIndex >= 0;
            }
        }

        private void tableViewRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            tableViewComboBox.Enabled = tableViewRadioButton.Checked;
            EnableNextButton();
        }

        private void queryRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            queryTextBox.Enabled = queryRadioButton.Checked;
            if (queryRadioButton.Checked) queryTextBox.Focus();
            EnableNextButton();
        }

        private void sqlCredRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment enables or disables both credential labels and boxes
            // together, following the SQL credentials radio button.
            userNameLabel.Enabled = userNameTextBox.Enabled =
            passwordLabel.Enabled = passwordTextBox.Enabled = sqlCredRadioButton.Checked;

            if (sqlCredRadioButton.Checked)
            {
                userNameTextBox.Focus();
                userNameTextBox.SelectAll();
            }
            else
            {
                // Switching back to Windows authentication clears the password so a stale one is
                // not sent with a later SQL-credential connection.
                passwordTextBox.Text = string.Empty;
            }
            EnableNextButton();
        }

        private void databaseComboBox_DropDown(object sender, EventArgs e)
        {
            // A non-null Tag marks the list as already loaded for the current server, so later
            // drop-downs reuse it. With no server text there is nothing to query.
            if (databaseComboBox.Tag != null || serverTextBox.Text.Trim().Length == 0)
                return;

            var connProperties = GetConnectionProperties(true);
            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    databaseComboBox.Items.Clear();

                    // If the lookup returns null the Tag stays null, so the next drop-down tries
                    // again.
                    var items = SqlImportController.GetDatabases(connProperties);
                    if (items != null)
                    {
                        databaseComboBox.Items.AddRange(items);
                        databaseComboBox.Tag = new object();
                    }
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught. The inner exception's message is shown when there
                // is one, otherwise the exception's own message.
                TaskDialogMessageBox.Show(this, (ex.InnerException ?? ex).Message,
                                          Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Changing the server makes the loaded databases invalid. The list is emptied and its Tag
        /// reset so the next drop-down queries the new server.
        /// </summary>
        private void serverTextBox_TextChanged(object sender, EventArgs e)
        {
            databaseComboBox.Items.Clear();
            databaseComboBox.Tag = null;
            EnableNextButton();
        }

        private void winAuthRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableNextButton();
        }

        private void userNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableNextButton();
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableNextButton();
        }

        /// <summary>
        /// Choosing another database makes the loaded tables and views invalid. The same Tag reset
        /// forces a reload on the next drop-down.
        /// </summary>
        private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            tableViewComboBox.Items.Clear();
            tableViewComboBox.Tag = null;
            EnableNextButton();
        }

        /// <summary>
        /// Unlike the database list, this does not check for a blank server; it relies on the
        /// database having been chosen on the previous page.
        /// </summary>
        private void tableViewComboBox_DropDown(object sender, EventArgs e)
        {
            if (tableViewComboBox.Tag != null)
                return;

            var connProperties = GetConnectionProperties(false);
            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    tableViewComboBox.Items.Clear();

                    var items = SqlImportController.GetTables(connProperties);
                    if (items != null)
                    {
                        tableViewComboBox.Items.AddRange(items);
                        tableViewComboBox.Tag = new object();
                    }
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            }
            catch (SqlException ex)
            {
                TaskDialogMessageBox.Show(this, (ex.InnerException ?? ex).Message,
                                          Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void wizard_SelectionChanged(object sender, EventArgs e)
        {
            EnableNextButton();

            // The summary is rebuilt each time the overview page is shown, so it reflects any
            // changes made after going back.
            if (wizard.SelectedPage == overviewWizardPage)
            {
                string query;
                if (tableViewRadioButton.Checked)
                    query = tableViewComboBox.Text;
                else
                    query = queryTextBox.Text.Trim();
                // The resource template holds literal backslash-r-backslash-n pairs, which are
                // turned into real newlines first. Placeholders 0 to 6 receive server, database,
                // source, destination, partition key, row key and the checked columns. Columns are
                // joined with a comma, newline and two spaces, so Id and Name become "Id," then "
                // Name" on the next line.
                overviewLabel.Text =
                    string.Format(Resources.SqlImportOverviewTemplate.Replace(@"\r\n", Environment.NewLine),
                                  serverTextBox.Text.Trim(),
                                  databaseComboBox.Text,
                                  query,
                                  destinationComboBox.SelectedItem,
                                  partitionKeyColumnComboBox.Text,
                                  rowKeyColumnComboBox.Text,
                                  string.Join(",\r\n  ", GetProperties()));
            }
        }

        /// <summary>
        /// A different source makes the column lists stale. They are emptied here and refilled when
        /// Next is pressed on the data-source page.
        /// </summary>
        private void tableViewComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            partitionKeyColumnComboBox.Items.Clear();
            rowKeyColumnComboBox.Items.Clear();
            propertiesListBox.Items.Clear();
            EnableNextButton();
        }

        private void sprocComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            partitionKeyColumnComboBox.Items.Clear();
            rowKeyColumnComboBox.Items.Clear();
            propertiesListBox.Items.Clear();
            EnableNextButton();
        }

        /// <summary>
        /// Editing the query empties the column lists in the same way as choosing another table or
        /// view.
        /// </summary>
        private void queryTextBox_TextChanged(object sender, EventArgs e)
        {
            partitionKeyColumnComboBox.Items.Clear();
            rowKeyColumnComboBox.Items.Clear();
            propertiesListBox.Items.Clear();
            EnableNextButton();
        }

        private void destinationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableNextButton();
        }

        private void rowKeyColumnComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableNextButton();
        }

        private void partitionKeyColumnComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableNextButton();
        }

        private void wizard_NextButtonClick(object sender, WizardPageCancelEventArgs e)
        {
            // Columns are fetched only when leaving the data-source page through Next. The other
            // pages advance without a lookup.
            if (e.Reason == WizardPageEventReason.NextButton && wizard.SelectedPage == dataSourceWizardPage)
            {
                string query;
                SqlImportSourceType queryType;
                if (tableViewRadioButton.Checked)
                {
                    query = tableViewComboBox.Text;
                    queryType = SqlImportSourceType.TableView;
                }
                else
                {
                    query = queryTextBox.Text.Trim();
                    queryType = SqlImportSourceType.Query;
                }

                var connProperties = GetConnectionProperties(false);
                if (!string.IsNullOrEmpty(query))
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;
                        try
                        {
                            // The same column set fills the partition key, row key and property
                            // lists. Refilling them clears any earlier key choices and checks.
                            var columns = SqlImportController.GetColumns(connProperties, query, queryType);
                            partitionKeyColumnComboBox.Items.Clear();
                            partitionKeyColumnComboBox.Items.AddRange(columns);
                            rowKeyColumnComboBox.Items.Clear();
                            rowKeyColumnComboBox.Items.AddRange(columns);
                            propertiesListBox.Items.Clear();
                            propertiesListBox.Items.AddRange(columns);
                        }
                        finally
                        {
                            Cursor = Cursors.Default;
                        }
                    }
                    catch (SqlException ex)
                    {
                        TaskDialogMessageBox.Show(this,
                                                  string.Format(Error.FailedToRetrieveMetadata, ex.Message),
                                                  Resources.TableXplorer, MessageBoxButtons.OK,
                                                  MessageBoxIcon.Error);
                        // Cancelling keeps the wizard on the data-source page when the metadata
                        // query fails.
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Checks every listed column. Unselect All below does the reverse; both change only the
        /// check state, not the items.
        /// </summary>
        private void selectAllButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < propertiesListBox.Items.Count; i++)
                propertiesListBox.SetItemChecked(i, true);
        }

        private void unselectAllButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < propertiesListBox.Items.Count; i++)
                propertiesListBox.SetItemChecked(i, false);
        }

        /// <summary>
        /// Focus is set in Shown rather than Load because a control can take focus only once the
        /// form is visible.
        /// </summary>
        private void ImportWizardForm_Shown(object sender, EventArgs e)
        {
            serverTextBox.Focus();
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            // The selections are copied into locals so the callback below works from plain values
            // captured at click time rather than reading controls.
            var account = Controller.Model.Account;
            var tableName = Controller.Model.Table;
            string query;
            SqlImportSourceType queryType;
            if (tableViewRadioButton.Checked)
            {
                queryType = SqlImportSourceType.TableView;
                query = tableViewComboBox.Text;
            }
            else
            {
                queryType = SqlImportSourceType.Query;
                query = queryTextBox.Text.Trim();
            }
            var partitionKey = partitionKeyColumnComboBox.Text;
            var rowKey = rowKeyColumnComboBox.Text;
            var properties = GetProperties();
            var connProperties = GetConnectionProperties(false);
            HourGlassForm form;
            Cursor = Cursors.WaitCursor;
            try
            {
                form = new HourGlassForm
                               {
                                   Text = string.Format("{0}:{1}", account, tableName),
                                   WorkCallback =
                                       (token, callback) =>
                                           {
                                               // Progress is reported as 0 with the preview message
                                               // before the controller starts reading rows.
                                               callback(0, Resources.GeneratingPreview);
                                               return Controller.ReadPreviewData(connProperties, query, queryType,
                                                                                 partitionKey, rowKey, properties, token,
                                                                                 callback);
                                           }
                               };
                form.RunModal(this);
                form.Dispose();
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            // Abort carries the failure in form.Error. OK carries the rows in form.Result as a
            // List<TableEntity>. Any other result, such as a cancel, shows nothing.
            switch (form.DialogResult)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this, string.Format(Error.PreviewFailed, form.Error.Message),
                                              Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                case DialogResult.OK:
                    var entities = (List<TableEntity>) form.Result;
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The preview window is modal and disposed by the using block when it
                        // closes.
                        using (var result = new PreviewForm(entities))
                            result.ShowDialog(this);
                    }
                    finally
                    {
                        Cursor = Cursors.Default;
                    }
                    break;
            }
        }

        private void wizard_FinishButtonClick(object sender, EventArgs e)
        {
            var account = Controller.Model.Account;
            var tableName = Controller.Model.Table;
            string query;
            SqlImportSourceType queryType;
            if (tableViewRadioButton.Checked)
            {
                queryType = SqlImportSourceType.TableView;
                query = tableViewComboBox.Text;
            }
            else
            {
                queryType = SqlImportSourceType.Query;
                query = queryTextBox.Text.Trim();
            }
            var partitionKey = partitionKeyColumnComboBox.Text;
            var rowKey = rowKeyColumnComboBox.Text;
            var connProperties = GetConnectionProperties(false);
            var properties = GetProperties();
            // The checkbox states are read here, as with the other settings, so the import
            // callback gets fixed values. Clearing existing data and threading are decided inside
            // ReadAndImportData.
            bool useMultipleThreads = useMultipleThreadsCheckBox.Checked;
            bool clearExistingData = deleteExistingCheckBox.Checked;
            HourGlassWithLogForm form;
            Cursor = Cursors.WaitCursor;
            try
            {
                form = new HourGlassWithLogForm
                               {
                                   Text = string.Format("{0}:{1}", Controller.Model.Account, Controller.Model.Table),
                                   WorkCallback =
                                       (token, progressCallback, logCallback) =>
                                       Controller.ReadAndImportData(account, tableName, connProperties, query, queryType,
                                                                    partitionKey, rowKey, properties,
                                                                    clearExistingData, useMultipleThreads,
                                                                    token, logCallback, progressCallback)
                               };
                form.RunModal(this);
                form.Dispose();
            }
            finally
            {
                Cursor = Cursors.Default;
            }

            // A failed import reports form.Error's message. A successful one formats form.Result
            // into the success message. Either way, and also for any other result, the wizard
            // closes afterwards.
            switch (form.DialogResult)
            {
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this, string.Format(Resources.ImportAborted, form.Error.Message),
                                              Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                case DialogResult.OK:
                    TaskDialogMessageBox.Show(this, string.Format(Resources.ImportSuccess, form.Result),
                                              Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
            }
            Close();
        }

        /// <summary>
        /// Cancel closes the form directly and does not ask the user to confirm.
        /// </summary>
        private void wizard_CancelButtonClick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
