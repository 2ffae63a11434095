/*
 * Runs a four-page import wizard that copies rows from a SQL Server table, view or query into the
 * storage table passed to the constructor. The pages are connection, data source, item-name column
 * and properties, and overview. Every input change calls EnableNextButton, so Next is only enabled
 * once the current page is complete. Changing an earlier input clears the lists that depend on it.
 * The database and table lists are filled on first drop-down and marked with their Tag, and the
 * columns are reloaded each time Next leaves the data source page. Preview and Finish gather the
 * same inputs into locals and hand the work to a progress dialog built around the controller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Wizard;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
	internal partial class SqlImportWizardForm : DpiAwareForm
	{
		public SqlImportController Controller { get; private set; }

		public SqlImportWizardForm(IStorageAccount account, string table)
		{
			InitializeComponent();

			Controller = new SqlImportController(account, table);

			Font = SystemFonts.DialogFont;
			WizardHelper.SetWizardFont(wizard, Font);
		}

		private void ImportWizardForm_Load(object sender, EventArgs e)
		{
			// When the Segoe UI family is not installed, the font is substituted and reports the
			// Microsoft Sans Serif name, so the dialog font's family is used instead; either way
			// the size is 1.25 times the dialog size, e.g. 9pt becomes 11.25pt.
			Font headerFont = new Font("Segoe UI", Font.Size * 1.25f);
			if (headerFont.Name == "Microsoft Sans Serif")
			{
				headerFont = new Font(Font.Name, Font.Size * 1.25f);
			}
			queryTextBox.Font = headerFont;

			// The destination list holds a single entry, the target table given to the
			// constructor.
			destinationComboBox.DataSource = new string[] { Controller.Model.Table };

			// The SqlServer setting names the server the wizard starts with.
			serverTextBox.Text = System.Configuration.ConfigurationManager.AppSettings["SqlServer"] ?? serverTextBox.Text;
		}

		/// <summary>
		/// Passing true sends a null database, which lets the database list be fetched before any
		/// database is chosen. Server and user name are trimmed but the password is passed as
		/// typed.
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
		/// Returns the text of the checked items in list order, or an empty list when nothing is
		/// checked.
		/// </summary>
		private List<string> GetProperties()
		{
			var properties = new List<string>();
			for (int i = 0; i < propertiesListBox.Items.Count; i++)
			{
				if (propertiesListBox.GetItemChecked(i))
				{
					properties.Add(propertiesListBox.GetItemText(propertiesListBox.Items[i]));
				}
			}
			return properties;
		}

		/// <summary>
		/// Each page has its own rule, e.g. with SQL credentials and a user name of only spaces the
		/// trimmed length is 0, so Next stays disabled; an empty password is allowed. The overview
		/// page is not handled here, so its Next state is left as it was.
		/// </summary>
		private void EnableNextButton()
		{
			if (wizard.SelectedPage == connectionPropertiesWizardPage)
			{
				wizard.NextButtonEnabled =
					   serverTextBox.Text.Trim().Length > 0
					&& (winAuthRadioButton.Checked
						|| (   sqlCredRadioButton.Checked
							&& userNameTextBox.Text.Trim().Length > 0))
					&& databaseComboBox.SelectedIndex >= 0;
			}
			else if (wizard.SelectedPage == dataSourceWizardPage)
			{
				wizard.NextButtonEnabled =
						(   tableViewRadioButton.Checked
						 && tableViewComboBox.SelectedIndex >= 0)
					 || (   queryRadioButton.Checked
						 && queryTextBox.Text.Trim().Length > 0);
			}
			else if (wizard.SelectedPage == keysWizardPage)
			{
				wizard.NextButtonEnabled =
					destinationComboBox.SelectedIndex >= 0
					&& itemNameColumnComboBox.SelectedIndex >= 0;
			}
		}

		#region Event Handlers

		private void tableViewRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			tableViewComboBox.Enabled = tableViewRadioButton.Checked;
			EnableNextButton();
		}

		private void queryRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			queryTextBox.Enabled = queryRadioButton.Checked;
			if (queryRadioButton.Checked)
			{
				queryTextBox.Focus();
			}
			EnableNextButton();
		}

		private void sqlCredRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The chained assignment enables or disables the user name and password labels and
			// boxes together.
			userNameLabel.Enabled = userNameTextBox.Enabled
				  = passwordLabel.Enabled = passwordTextBox.Enabled
				  = sqlCredRadioButton.Checked;
			if (sqlCredRadioButton.Checked)
			{
				userNameTextBox.Focus();
				userNameTextBox.SelectAll();
			}
			else
			{
				// Going back to Windows authentication drops any typed password.
				passwordTextBox.Text = String.Empty;
			}
			EnableNextButton();
		}

		/// <summary>
		/// A non-null Tag means the list is already filled. serverTextBox_TextChanged resets it so
		/// the next drop-down queries again. If GetDatabases returns null, the Tag stays null and
		/// the query is retried on the next drop-down.
		/// </summary>
		private void databaseComboBox_DropDown(object sender, EventArgs e)
		{
			if (databaseComboBox.Tag != null)
			{
				// Already populated.
				return;
			}

			if (serverTextBox.Text.Trim().Length == 0)
			{
				// Can't do much if no server is provided.
				return;
			}

			SqlConnectionProperties connProperties = GetConnectionProperties(true);

			try
			{
				Cursor = Cursors.WaitCursor;
				try
				{
					databaseComboBox.Items.Clear();

					string[] databases = SqlImportController.GetDatabases(connProperties);
					if (databases != null)
					{
						databaseComboBox.Items.AddRange(databases);
						databaseComboBox.Tag = new object();	// flag it as populated
					}
				}
				finally
				{
					// The wait cursor is restored in the inner finally, so it is already back to
					// normal when the error box appears.
					Cursor = Cursors.Default;
				}
			}
			catch (SqlException ex)
			{
				// Shows the inner exception's message when there is one, otherwise the
				// SqlException's own message.
				TaskDialogMessageBox.Show(this,
					(ex.InnerException ?? ex).Message,
					Resources.TableXplorer,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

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
		/// A different database makes the loaded table list stale, so it is cleared and refetched
		/// on the next drop-down.
		/// </summary>
		private void databaseComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			tableViewComboBox.Items.Clear();
			tableViewComboBox.Tag = null;
			EnableNextButton();
		}

		/// <summary>
		/// Uses the same Tag-based fill-once pattern as the database list, but connects to the
		/// selected database instead of passing a null one.
		/// </summary>
		private void tableViewComboBox_DropDown(object sender, EventArgs e)
		{
			if (tableViewComboBox.Tag != null)
			{
				// Already populated.
				return;
			}

			SqlConnectionProperties connProperties = GetConnectionProperties(false);

			try
			{
				Cursor = Cursors.WaitCursor;
				try
				{
					tableViewComboBox.Items.Clear();

					string[] tables = SqlImportController.GetTables(connProperties);
					if (tables != null)
					{
						tableViewComboBox.Items.AddRange(tables);
						tableViewComboBox.Tag = new object();	// flag it as populated
					}
				}
				finally
				{
					Cursor = Cursors.Default;
				}
			}
			catch (SqlException ex)
			{
				TaskDialogMessageBox.Show(this,
					(ex.InnerException ?? ex).Message,
					Resources.TableXplorer,
					MessageBoxButtons.OK,
					MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// On the overview page the summary is rebuilt from the current controls. The template's
		/// literal backslash-r backslash-n sequences become real newlines. Its six placeholders
		/// receive the server, database, source, destination, item-name column and properties. With
		/// properties A and B, the last placeholder becomes "A," then a newline and "  B".
		/// </summary>
		private void wizard_SelectionChanged(object sender, EventArgs e)
		{
			EnableNextButton();

			if (wizard.SelectedPage == overviewWizardPage)
			{
				string query;
				if (tableViewRadioButton.Checked)
				{
					query = tableViewComboBox.Text;
				}
				else
				{
					query = queryTextBox.Text.Trim();
				}

				var model = Controller.Model;
				overviewLabel.Text = string.Format(
					Resources.SqlImportOverviewTemplate.Replace(@"\r\n", Environment.NewLine),
					serverTextBox.Text.Trim(),
					databaseComboBox.Text,
					query,
					destinationComboBox.SelectedItem,
					itemNameColumnComboBox.Text,
					string.Join(",\r\n  ", GetProperties()));
			}
		}

		/// <summary>
		/// Changing the source invalidates the loaded columns; they are loaded again when Next
		/// leaves the data source page.
		/// </summary>
		private void tableViewComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			itemNameColumnComboBox.Items.Clear();
			propertiesListBox.Items.Clear();
			EnableNextButton();
		}

		private void sprocComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			itemNameColumnComboBox.Items.Clear();
			propertiesListBox.Items.Clear();
			EnableNextButton();
		}

		private void queryTextBox_TextChanged(object sender, EventArgs e)
		{
			itemNameColumnComboBox.Items.Clear();
			propertiesListBox.Items.Clear();
			EnableNextButton();
		}

		private void destinationComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableNextButton();
		}

		private void itemNameColumnComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableNextButton();
		}

		/// <summary>
		/// Only acts when moving forward from the data source page. Both column lists are cleared
		/// and refilled every time, so any earlier checks in the properties list are lost. On a
		/// SqlException, setting Cancel keeps the wizard on the data source page.
		/// </summary>
		private void wizard_NextButtonClick(object sender, WizardPageCancelEventArgs e)
		{
			if (e.Reason == WizardPageEventReason.Next
				&& wizard.SelectedPage == dataSourceWizardPage)
			{
				// Get all columns from the source (table view or query).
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

				SqlConnectionProperties connProperties = GetConnectionProperties(false);

				if (!String.IsNullOrEmpty(query))
				{
					try
					{
						Cursor = Cursors.WaitCursor;
						try
						{
							// The same column set feeds both the item-name choice and the property
							// list, so the item-name column can also be checked as a property.
							var columns = SqlImportController.GetColumns(connProperties, query, queryType);
							itemNameColumnComboBox.Items.Clear();
							itemNameColumnComboBox.Items.AddRange(columns);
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
							String.Format(Error.FailedToRetrieveMetadata, ex.Message),
							Resources.TableXplorer,
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						e.Cancel = true;
						return;
					}
				}
			}
		}

		private void selectAllButton_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < propertiesListBox.Items.Count; i++)
			{
				propertiesListBox.SetItemChecked(i, true);
			}
		}

		private void unselectAllButton_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < propertiesListBox.Items.Count; i++)
			{
				propertiesListBox.SetItemChecked(i, false);
			}
		}

		private void ImportWizardForm_Shown(object sender, EventArgs e)
		{
			serverTextBox.Focus();
		}

		#endregion

		#region Preview

		/// <summary>
		/// All inputs are read into locals before the dialog starts, so the work callback uses
		/// these values rather than reading the controls.
		/// </summary>
		private void previewButton_Click(object sender, EventArgs e)
		{
			var account = Controller.Model.Account;
			var table = Controller.Model.Table;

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

			string itemName = itemNameColumnComboBox.Text;
			List<string> props = GetProperties();
			var connProperties = GetConnectionProperties(false);
			
			HourGlassForm hourGlassForm;
			Cursor = Cursors.WaitCursor;
			try
			{
				hourGlassForm = new HourGlassForm
				{
					Text = String.Format("{0}:{1}", account, table),
					WorkCallback = (token, callback) =>
					{
						// Reports progress 0 with a status message before the preview read starts.
						callback(0, Resources.GeneratingPreview);
						return Controller.ReadPreviewData(
							connProperties, query, queryType, itemName, props, token, callback);
					}
				};
				hourGlassForm.RunModal(this);
				hourGlassForm.Dispose();
			}
			finally
			{
				Cursor = Cursors.Default;
			}

			// Abort shows the error and OK shows the preview rows. Any other result, such as a
			// cancel, shows nothing.
			switch (hourGlassForm.DialogResult)
			{
				case DialogResult.Abort:
					TaskDialogMessageBox.Show(this,
						String.Format(Error.PreviewFailed, hourGlassForm.Error.Message),
						Resources.TableXplorer,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					break;

				case DialogResult.OK:
					var entities = (List<Infrastructure.TableEntity>)hourGlassForm.Result;

					Cursor = Cursors.WaitCursor;
					try
					{
						using (var previewForm = new PreviewForm(entities))
						{
							previewForm.ShowDialog(this);
						}
					}
					finally
					{
						Cursor = Cursors.Default;
					}
					break;
			}
		}

		#endregion

		#region Import

		/// <summary>
		/// Collects the same source, item-name and property choices as the preview, plus the
		/// multi-thread and delete-existing options, then runs the import in a progress dialog with
		/// a log.
		/// </summary>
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

			string itemName = itemNameColumnComboBox.Text;
			var connProperties = GetConnectionProperties(false);
			List<string> properties = GetProperties();
			bool useMultipleThreads = useMultipleThreadsCheckBox.Checked;
			bool clearExistingData = deleteExistingCheckBox.Checked;

			HourGlassWithLogForm hourGlassForm;
			Cursor = Cursors.WaitCursor;
			try
			{
				 hourGlassForm = new HourGlassWithLogForm
				{
					Text = String.Format("{0}:{1}", Controller.Model.Account, Controller.Model.Table),
					WorkCallback = (token, progressCallback, logCallback) =>
					{
						return  Controller.ReadAndImportData(account, tableName,
							connProperties, query, queryType, itemName,
							properties, clearExistingData,
							useMultipleThreads, token,
							progressCallback, logCallback);
					}
				};
				hourGlassForm.RunModal(this);
				hourGlassForm.Dispose();
			}
			finally
			{
				Cursor = Cursors.Default;
			}

			switch (hourGlassForm.DialogResult)
			{
				case DialogResult.Abort:
					TaskDialogMessageBox.Show(this,
						String.Format(
							Resources.ImportAborted,
							hourGlassForm.Error.Message),
						Resources.TableXplorer,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					break;

				case DialogResult.OK:
					// The dialog's Result is formatted into the success message.
					TaskDialogMessageBox.Show(this,
						String.Format(Resources.ImportSuccess,
							hourGlassForm.Result),
						Resources.TableXplorer,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					break;
			}

			// The wizard closes after the import whatever its outcome, including when it was
			// aborted.
			Close();
		}

		#endregion

		#region Common

		private void wizard_CancelButtonClick(object sender, EventArgs e)
		{
			Close();
		}

		#endregion
    }
}
