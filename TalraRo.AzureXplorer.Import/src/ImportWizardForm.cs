/*
 * Collects, across four wizard pages, a SQL Server connection, a source table, view or query, the
 * partition and row key columns, the properties to import and the import options, and copies them
 * into the controller's model. Each change to an earlier input clears the lists that depend on it,
 * and those lists are refilled from the controller only when needed: databases and tables when
 * their drop-downs open, columns when leaving the data-source page. The Tag of each combo box
 * marks that its list is already loaded. PushDataToModel runs before every controller call, so the
 * controller always works from the current control state. EnableNextButton recomputes the Next
 * button after each input change.
 */
using ActiproSoftware.Wizard;
using TalraRo.AzureXplorer.Import.Properties;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Import {
  /// <summary>
  /// This form takes input from the user.
  /// </summary>
  internal partial class ImportWizardForm : Form {
    /// <summary>
    /// Holds the model that receives the form's state, and supplies the database, table and column
    /// lists and the preview.
    /// </summary>
    private ImportController _Controller;

    /// <summary>
    /// Creates a new instance of the class.
    /// </summary>
    /// <param name="controller">A reference to the calling class.</param>
    public ImportWizardForm(ImportController controller) {
      // Must run first, because it creates the wizard that the font is then applied to.
      InitializeComponent();
      _Controller = controller;
      this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
      WizardHelper.SetWizardFont(wizard, this.Font);
    }

    private void ImportWizardForm_Load(object sender, EventArgs e) {
      // Query text uses a font 1.25 times the form's size, e.g. 9pt becomes 11.25pt; if Segoe UI
      // is unavailable and the name resolves to Microsoft Sans Serif, the form's own font family
      // is used at that size instead.
      Font labelFont = new Font("Segoe UI", this.Font.Size * 1.25f);
      if (labelFont.Name == "Microsoft Sans Serif") {
        labelFont = new Font(this.Font.Name, this.Font.Size * 1.25f);
      }
      queryTextBox.Font = labelFont;
      // The SqlServer setting names the server the wizard starts with.
      serverTextBox.Text = System.Configuration.ConfigurationManager.AppSettings["SqlServer"] ?? serverTextBox.Text;
    }

    /// <summary>
    /// Copies every control's value into the model. With Windows authentication, the user name and
    /// password in the model are left unchanged. Query holds the table or view name when that
    /// option is chosen. Properties are the display texts of the checked items, in list order, and
    /// form an empty list when none is checked.
    /// </summary>
    private void PushDataToModel() {
      ImportModel model = _Controller.Model;

      model.ServerName = this.serverTextBox.Text.Trim();
      model.UseWindowsAuthentication = this.winAuthRadioButton.Checked;
      if (!model.UseWindowsAuthentication) {
        model.UserName = this.userNameTextBox.Text.Trim();
        model.Password = this.passwordTextBox.Text;
      }

      model.DatabaseName = this.databaseComboBox.Text;

      if (this.tableViewRadioButton.Checked) {
        model.Type = ImportSourceType.TableView;
        model.Query = this.tableViewComboBox.Text;
      }
      else {
        model.Type = ImportSourceType.Query;
        model.Query = this.queryTextBox.Text.Trim();
      }

      model.PartitionKey = this.partitionKeyColumnComboBox.Text;
      model.RowKey = this.rowKeyColumnComboBox.Text;

      model.IgnoreErrors = this.ignoreErrorsCheckBox.Checked;
      model.DeleteExistingData = this.deleteExistingCheckBox.Checked;
      model.UseBatching = this.batchingCheckBox.Checked;

      List<string> properties = new List<string>();
      for (int i = 0; i < this.propertiesListBox.Items.Count; i++) {
        if (this.propertiesListBox.GetItemChecked(i)) {
          properties.Add(this.propertiesListBox.GetItemText(this.propertiesListBox.Items[i]));
        }
      }
      model.SetProperties(properties);
    }

    /// <summary>
    /// Only the first three pages are checked; the overview page leaves the button as it is. A
    /// password may be empty, but a SQL user name may not. The Keys page requires both columns to
    /// be chosen.
    /// </summary>
    private void EnableNextButton() {
      if (this.wizard.SelectedPage == this.connectionPropertiesWizardPage) {
        this.wizard.NextButtonEnabled =
          this.serverTextBox.Text.Trim().Length > 0 &&
          (this.winAuthRadioButton.Checked || (this.sqlCredRadioButton.Checked && this.userNameTextBox.Text.Trim().Length > 0)) &&
          !(this.databaseComboBox.SelectedIndex < 0);
      }
      else if (this.wizard.SelectedPage == this.dataSourceWizardPage) {
        this.wizard.NextButtonEnabled =
          (this.tableViewRadioButton.Checked && this.tableViewComboBox.SelectedIndex >= 0) ||
          (this.queryRadioButton.Checked && this.queryTextBox.Text.Trim().Length > 0);
      }
      else if (this.wizard.SelectedPage == this.keysWizardPage) {
        this.wizard.NextButtonEnabled =
          this.partitionKeyColumnComboBox.SelectedIndex >= 0 &&
          !(this.rowKeyColumnComboBox.SelectedIndex < 0);
      }
    }

    private void tableViewRadioButton_CheckedChanged(object sender, EventArgs e) {
      this.tableViewComboBox.Enabled = this.tableViewRadioButton.Checked;
      EnableNextButton();
    }

    private void queryRadioButton_CheckedChanged(object sender, EventArgs e) {
      this.queryTextBox.Enabled = this.queryRadioButton.Checked;
      // Focus only moves when the query option becomes checked, not when it is cleared.
      if (this.queryRadioButton.Checked) { this.queryTextBox.Focus(); }
      EnableNextButton();
    }

    private void sqlCredRadioButton_CheckedChanged(object sender, EventArgs e) {
      this.userNameLabel.Enabled = this.userNameTextBox.Enabled = this.passwordLabel.Enabled = this.passwordTextBox.Enabled = this.sqlCredRadioButton.Checked;
      if (this.sqlCredRadioButton.Checked) {
        this.userNameTextBox.Focus();
        this.userNameTextBox.SelectAll();
      }
      else {
        // Switching back to Windows authentication discards the typed password.
        this.passwordTextBox.Text = string.Empty;
      }
      EnableNextButton();
    }

    private void databaseComboBox_DropDown(object sender, EventArgs e) {
      // A non-null Tag means the list was already loaded for the current server;
      // serverTextBox_TextChanged resets it. A blank server skips the fetch entirely.
      if (this.databaseComboBox.Tag != null || this.serverTextBox.Text.Trim().Length == 0) { return; }

      // The controller reads the server and credentials from the model, so they are pushed first.
      PushDataToModel();

      try {
        this.Cursor = Cursors.WaitCursor;
        try {
          // Clearing before the fetch means a failure leaves an empty list. A null result keeps
          // Tag null, so the next drop-down retries.
          this.databaseComboBox.Items.Clear();
          string[] databasesNames = _Controller.GetDatabases();
          if (databasesNames != null) {
            this.databaseComboBox.Items.AddRange(databasesNames);
            this.databaseComboBox.Tag = new object();
          }
        }
        finally { this.Cursor = Cursors.Default; }
      }
      catch (SqlException ex) {
        // Shows the inner exception's message when there is one.
        VsMessageBox.Show((ex.InnerException ?? ex).Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void serverTextBox_TextChanged(object sender, EventArgs e) {
      // A new server makes the loaded database list stale, so it is emptied and marked unloaded.
      this.databaseComboBox.Items.Clear();
      this.databaseComboBox.Tag = null;
      EnableNextButton();
    }

    private void winAuthRadioButton_CheckedChanged(object sender, EventArgs e) {
      EnableNextButton();
    }

    private void userNameTextBox_TextChanged(object sender, EventArgs e) {
      EnableNextButton();
    }

    private void passwordTextBox_TextChanged(object sender, EventArgs e) {
      EnableNextButton();
    }

    private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      // A different database invalidates the table list, which reloads on the next drop-down.
      this.tableViewComboBox.Items.Clear();
      this.tableViewComboBox.Tag = null;
      EnableNextButton();
    }

    private void tableViewComboBox_DropDown(object sender, EventArgs e) {
      // Same lazy-load pattern as the database list, keyed on tableViewComboBox.Tag, which
      // databaseComboBox_SelectedIndexChanged resets.
      if (this.tableViewComboBox.Tag != null) { return; }

      PushDataToModel();

      try {
        this.Cursor = Cursors.WaitCursor;
        try {
          this.tableViewComboBox.Items.Clear();
          string[] tableNames = _Controller.GetTables();
          if (tableNames != null) {
            this.tableViewComboBox.Items.AddRange(tableNames);
            this.tableViewComboBox.Tag = new object();
          }
        }
        finally { this.Cursor = Cursors.Default; }
      }
      catch (SqlException ex) {
        VsMessageBox.Show((ex.InnerException ?? ex).Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void wizard_SelectionChanged(object sender, EventArgs e) {
      EnableNextButton();
      // On reaching the overview page, the model is refreshed and summarised. Literal
      // backslash-r-backslash-n text in OverviewTemplate becomes real line breaks. The six values
      // fill placeholders 0 to 5 in this order. Properties are joined with a comma, a line break
      // and two spaces.
      if (this.wizard.SelectedPage == this.overviewWizardPage) {
        PushDataToModel();

        ImportModel model = _Controller.Model;

        this.overviewLabel.Text = string.Format(Resources.OverviewTemplate.Replace("\\r\\n", Environment.NewLine),
            model.ServerName,
            model.DatabaseName,
            model.Query,
            model.PartitionKey,
            model.RowKey,
            string.Join(",\r\n  ", model.Properties.ToArray()));
      }
    }

    private void tableViewComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      // A new source changes the available columns. Clearing the lists also clears their
      // selections, so the Keys page cannot advance on old columns.
      this.partitionKeyColumnComboBox.Items.Clear();
      this.rowKeyColumnComboBox.Items.Clear();
      this.propertiesListBox.Items.Clear();
      EnableNextButton();
    }

      private void sprocComboBox_SelectedIndexChanged(object sender, EventArgs e) {
        this.partitionKeyColumnComboBox.Items.Clear();
        this.rowKeyColumnComboBox.Items.Clear();
        this.propertiesListBox.Items.Clear();
        EnableNextButton();
      }

      private void queryTextBox_TextChanged(object sender, EventArgs e) {
      this.partitionKeyColumnComboBox.Items.Clear();
      this.rowKeyColumnComboBox.Items.Clear();
      this.propertiesListBox.Items.Clear();
      EnableNextButton();
    }

    private void rowKeyColumnComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      EnableNextButton();
    }

    private void partitionKeyColumnComboBox_SelectedIndexChanged(object sender, EventArgs e) {
      EnableNextButton();
    }

    private void wizard_NextButtonClick(object sender, WizardPageCancelEventArgs e) {
      // Back and other moves also raise this event; only a forward move loads columns.
      if (e.Reason != WizardPageEventReason.Next) { return; }

      if (this.wizard.SelectedPage == this.dataSourceWizardPage) {

        PushDataToModel();

        // With no table or query there is nothing to read, and the page change goes ahead without
        // fetching columns.
        if (string.IsNullOrEmpty(_Controller.Model.Query)) { return; }

        try {
          this.Cursor = Cursors.WaitCursor;
          try {
            // The same column names fill both key lists and the properties list. Refilling on
            // every forward move drops earlier key choices and checks.
            string[] columnNames = _Controller.GetColumns();
            this.partitionKeyColumnComboBox.Items.Clear();
            this.partitionKeyColumnComboBox.Items.AddRange(columnNames);
            this.rowKeyColumnComboBox.Items.Clear();
            this.rowKeyColumnComboBox.Items.AddRange(columnNames);
            this.propertiesListBox.Items.Clear();
            this.propertiesListBox.Items.AddRange(columnNames);
          }
          finally { this.Cursor = Cursors.Default; }
        }
        catch (SqlException ex) {
          VsMessageBox.Show(string.Format(Resources.FailedToRetrieveMetadata, ex.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
          // Keeps the wizard on the data-source page when the column metadata cannot be read.
          e.Cancel = true;
        }
      }
    }

    private void selectAllButton_Click(object sender, EventArgs e) {
      for (int i = 0; i < this.propertiesListBox.Items.Count; i++) {
        this.propertiesListBox.SetItemChecked(i, true);
      }
    }

    private void unselectAllButton_Click(object sender, EventArgs e) {
      for (int i = 0; i < this.propertiesListBox.Items.Count; i++) {
        this.propertiesListBox.SetItemChecked(i, false);
      }
    }

    private void ImportWizardForm_Shown(object sender, EventArgs e) {
      this.serverTextBox.Focus();
    }

    private void previewButton_Click(object sender, EventArgs e) {
      // The preview is built from the current, possibly unfinished, choices.
      this.PushDataToModel();
      this._Controller.PerformPreview();
    }

    private void wizard_FinishButtonClick(object sender, EventArgs e) {
      // Makes the model hold the final control state when Finish is pressed.
      PushDataToModel();
    }

  }

}
