using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using ActiproSoftware.Wizard;
using TalraRo.TableXplorer.Import;
using TalraRo.TableXplorer.Common;

partial class ExportWizardForm
{
	private IContainer components = null;
	private Wizard wz;
	private WizardPage wpgLogon;
	private TextBox txtPassword;
	private ComboBox cboDatabase;
	private TextBox txtUsername;
	private Label lblUsername;
	private TextBox txtServername;
	private Label lblPassword;
	private RadioButton rdoSQLUser;
	private RadioButton rdoWindows;
	private WizardPage wpgQuery;
	private TextBox txtQuery;
	private RadioButton rdoQueryText;
	private ComboBox cboTable;
	private RadioButton rdoQueryTable;
	private WizardPage wpgColumns;
	private WizardPage wpgFinish;
	private CheckBox chkKeepMetadata;
	private Label lblComplete;
	private ComboBox cboPartitionKey;
	private ComboBox cboRowKey;
	private Button btnMarkNone;
	private Button btnMarkAll;
	private CheckedListBox chkColumns;
	private Button btnImport;
	private CheckBox chkCreateColumn;
	private Panel pnlParameters;
	IStorageAccount account;

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.Windows.Forms.Label label3;
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportWizardForm));
		System.Windows.Forms.Label label5;
		System.Windows.Forms.Label label4;
		System.Windows.Forms.Label label2;
		System.Windows.Forms.Label label6;
		System.Windows.Forms.Label label1;
		ActiproSoftware.Wizard.WindowsClassicWizardRenderer wezardRenderer8 = new ActiproSoftware.Wizard.WindowsClassicWizardRenderer();
		this.pnlParameters = new System.Windows.Forms.Panel();
		this.lblComplete = new System.Windows.Forms.Label();
		this.wz = new ActiproSoftware.Wizard.Wizard();
		this.wpgLogon = new ActiproSoftware.Wizard.WizardPage();
		this.txtPassword = new System.Windows.Forms.TextBox();
		this.lblPassword = new System.Windows.Forms.Label();
		this.txtUsername = new System.Windows.Forms.TextBox();
		this.lblUsername = new System.Windows.Forms.Label();
		this.rdoSQLUser = new System.Windows.Forms.RadioButton();
		this.rdoWindows = new System.Windows.Forms.RadioButton();
		this.cboDatabase = new System.Windows.Forms.ComboBox();
		this.txtServername = new System.Windows.Forms.TextBox();
		this.wpgQuery = new ActiproSoftware.Wizard.WizardPage();
		this.txtQuery = new System.Windows.Forms.TextBox();
		this.rdoQueryText = new System.Windows.Forms.RadioButton();
		this.cboTable = new System.Windows.Forms.ComboBox();
		this.rdoQueryTable = new System.Windows.Forms.RadioButton();
		this.wpgColumns = new ActiproSoftware.Wizard.WizardPage();
		this.btnMarkNone = new System.Windows.Forms.Button();
		this.btnMarkAll = new System.Windows.Forms.Button();
		this.chkColumns = new System.Windows.Forms.CheckedListBox();
		label6 = new System.Windows.Forms.Label();
		this.cboRowKey = new System.Windows.Forms.ComboBox();
		label1 = new System.Windows.Forms.Label();
		this.cboPartitionKey = new System.Windows.Forms.ComboBox();
		this.wpgFinish = new ActiproSoftware.Wizard.WizardPage();
		this.chkCreateColumn = new System.Windows.Forms.CheckBox();
		this.btnImport = new System.Windows.Forms.Button();
		this.chkKeepMetadata = new System.Windows.Forms.CheckBox();
		label3 = new System.Windows.Forms.Label();
		label5 = new System.Windows.Forms.Label();
		label4 = new System.Windows.Forms.Label();
		label2 = new System.Windows.Forms.Label();
		this.pnlParameters.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.wz)).BeginInit();
		this.wpgLogon.SuspendLayout();
		this.wpgQuery.SuspendLayout();
		this.wpgColumns.SuspendLayout();
		this.wpgFinish.SuspendLayout();
		this.SuspendLayout();
		// 
		// label3
		// 
		resources.ApplyResources(label3, "label3");
		label3.Name = "label3";
		// 
		// label5
		// 
		resources.ApplyResources(label5, "label5");
		label5.Name = "label5";
		// 
		// label4
		// 
		resources.ApplyResources(label4, "label4");
		label4.Name = "label4";
		// 
		// label2
		// 
		resources.ApplyResources(label2, "label2");
		label2.Name = "label2";
		// 
		// label6
		// 
		resources.ApplyResources(label6, "label6");
		label6.Name = "label6";
		// 
		// label1
		// 
		resources.ApplyResources(label1, "label1");
		label1.Name = "label1";
		// 
		// pnlParameters
		// 
		this.pnlParameters.Controls.Add(this.lblComplete);
		resources.ApplyResources(this.pnlParameters, "pnlParameters");
		this.pnlParameters.Name = "pnlParameters";
		// 
		// lblComplete
		// 
		resources.ApplyResources(this.lblComplete, "lblComplete");
		this.lblComplete.Name = "lblComplete";
		// 
		// wz
		// 
		resources.ApplyResources(this.wz, "wz");
		this.wz.FormAcceptButton = ActiproSoftware.Wizard.WizardAcceptButtonDefault.None;
		this.wz.FormCancelButton = ActiproSoftware.Wizard.WizardCancelButtonDefault.CancelButton;
		this.wz.HelpButtonAlignLeft = true;
		this.wz.HelpButtonTabIndex = 0;
		this.wz.Name = "wz";
		this.wz.Pages.AddRange(new ActiproSoftware.Wizard.WizardPage[] {
        this.wpgLogon,
        this.wpgQuery,
        this.wpgColumns,
        this.wpgFinish});
		wezardRenderer8.WizardInteriorPageHeaderDefaultImage = ((System.Drawing.Image)(resources.GetObject("wezardRenderer8.WizardInteriorPageHeaderDefaultImage")));
		this.wz.Renderer = wezardRenderer8;
		this.wz.SelectionChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			CheckButton();
			if (wz.SelectedPage == wpgFinish)
			{
				var settings = BuildImportSettings();
				lblComplete.Text = string.Format(
					ResourceStrings.GetSummaryFormat().Replace("\r", Environment.NewLine),
					settings.GetConnection().GetServerName(),
					settings.GetConnection().GetDatabaseName(),
					settings.GetTableOrQuery(),
					settings.GetPartitionKeyColumn(),
					settings.GetRowKeyColumn(),
					string.Join(", ", settings.GetColumns().ToArray())
				);
			}
		});
		this.wz.NextButtonClick += new WizardPageCancelEventHandler(delegate(object sender, WizardPageCancelEventArgs e)
		{
			if (e.Reason != WizardPageEventReason.TraverseForward)
				return;

			if (wz.SelectedPage == wpgQuery)
			{
				var settings = BuildImportSettings();
				if (String.IsNullOrEmpty(settings.GetTableOrQuery()))
					return;
				this.Cursor = Cursors.WaitCursor;
				try
				{
					using (var conn = new SqlConnection(GetConnectionProperties().ToString()))
					{
						conn.Open();
						using (var cmd = new SqlCommand())
						{
							cmd.Connection = conn;
							switch (settings.GetSourceKind())
							{
								case SourceKind.Text:
									cmd.CommandText = settings.GetTableOrQuery();
									break;
								case SourceKind.Table:
									cmd.CommandText = String.Format(Properties.Resources.DiscoveryColumnsText, settings.GetTableOrQuery());
									break;
							}
							var columns = new List<String>();
							using (var rdr = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
							{
								for (int i = 0; i < rdr.FieldCount; i++)
								{
									columns.Add(String.Format(Strings.ColumnInfo, rdr.GetName(i)));
								}
							}
							cboRowKey.Items.Clear();
							cboRowKey.Items.AddRange(columns.ToArray());
							cboPartitionKey.Items.Clear();
							cboPartitionKey.Items.AddRange(columns.ToArray());
							chkColumns.Items.Clear();
							chkColumns.Items.AddRange(columns.ToArray());
						}
					}
				}
				catch (SqlException ex)
				{
					MessageBox.Show(string.Format(ResourceStrings.GetColumnsFailedFormat(), ex.Message), ResourceStrings.GetImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
			}
		});
		// 
		// wpgLogon
		// 
		resources.ApplyResources(this.wpgLogon, "wpgLogon");
		this.wpgLogon.Controls.Add(this.txtPassword);
		this.wpgLogon.Controls.Add(this.lblPassword);
		this.wpgLogon.Controls.Add(this.txtUsername);
		this.wpgLogon.Controls.Add(this.lblUsername);
		this.wpgLogon.Controls.Add(this.rdoSQLUser);
		this.wpgLogon.Controls.Add(this.rdoWindows);
		this.wpgLogon.Controls.Add(this.cboDatabase);
		this.wpgLogon.Controls.Add(label5);
		this.wpgLogon.Controls.Add(this.txtServername);
		this.wpgLogon.Controls.Add(label3);
		this.wpgLogon.HelpButtonVisible = false;
		this.wpgLogon.Name = "wpgLogon";
		// 
		// txtPassword
		// 
		resources.ApplyResources(this.txtPassword, "txtPassword");
		this.txtPassword.Name = "txtPassword";
		this.txtPassword.UseSystemPasswordChar = true;
		this.txtPassword.TextChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			CheckButton();
		});
		// 
		// lblPassword
		// 
		resources.ApplyResources(this.lblPassword, "lblPassword");
		this.lblPassword.Name = "lblPassword";
		// 
		// txtUsername
		// 
		resources.ApplyResources(this.txtUsername, "txtUsername");
		this.txtUsername.Name = "txtUsername";
		this.txtUsername.TextChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			CheckButton();
		});
		// 
		// lblUsername
		// 
		resources.ApplyResources(this.lblUsername, "lblUsername");
		this.lblUsername.Name = "lblUsername";
		// 
		// rdoSQLUser
		// 
		resources.ApplyResources(this.rdoSQLUser, "rdoSQLUser");
		this.rdoSQLUser.Name = "rdoSQLUser";
		this.rdoSQLUser.UseVisualStyleBackColor = true;
		this.rdoSQLUser.CheckedChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			lblUsername.Enabled = txtUsername.Enabled
				= lblPassword.Enabled = txtPassword.Enabled
					= rdoSQLUser.Checked;
			if (rdoSQLUser.Checked)
			{
				txtUsername.Focus();
				txtUsername.SelectAll();
			}
			else
			{
				txtPassword.Text = string.Empty;
			}
			CheckButton();
		});
		// 
		// rdoWindows
		// 
		resources.ApplyResources(this.rdoWindows, "rdoWindows");
		this.rdoWindows.Checked = true;
		this.rdoWindows.Name = "rdoWindows";
		this.rdoWindows.TabStop = true;
		this.rdoWindows.UseVisualStyleBackColor = true;
		this.rdoWindows.CheckedChanged += new System.EventHandler(this.rdoWindows_CheckedChanged);
		// 
		// cboDatabase
		// 
		this.cboDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		resources.ApplyResources(this.cboDatabase, "cboDatabase");
		this.cboDatabase.Name = "cboDatabase";
		this.cboDatabase.SelectedIndexChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			cboTable.Items.Clear();
			cboTable.Tag = null;
			CheckButton();
		});
		this.cboDatabase.DropDown += new System.EventHandler(this.cboDatabase_DropDown);
		// 
		// txtServername
		// 
		resources.ApplyResources(this.txtServername, "txtServername");
		this.txtServername.Name = "txtServername";
		this.txtServername.TextChanged += new System.EventHandler(this.txtServername_TextChanged);
		// 
		// wpgQuery
		// 
		resources.ApplyResources(this.wpgQuery, "wpgQuery");
		this.wpgQuery.Controls.Add(this.txtQuery);
		this.wpgQuery.Controls.Add(this.rdoQueryText);
		this.wpgQuery.Controls.Add(this.cboTable);
		this.wpgQuery.Controls.Add(this.rdoQueryTable);
		this.wpgQuery.HelpButtonVisible = false;
		this.wpgQuery.Name = "wpgQuery";
		// 
		// txtQuery
		// 
		resources.ApplyResources(this.txtQuery, "txtQuery");
		this.txtQuery.Name = "txtQuery";
		this.txtQuery.TextChanged += new System.EventHandler(this.txtQuery_TextChanged);
		// 
		// rdoQueryText
		// 
		resources.ApplyResources(this.rdoQueryText, "rdoQueryText");
		this.rdoQueryText.Name = "rdoQueryText";
		this.rdoQueryText.TabStop = true;
		this.rdoQueryText.UseVisualStyleBackColor = true;
		this.rdoQueryText.CheckedChanged += new System.EventHandler(this.rdoQueryText_CheckedChanged);
		// 
		// cboTable
		// 
		this.cboTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cboTable.FormattingEnabled = true;
		resources.ApplyResources(this.cboTable, "cboTable");
		this.cboTable.Name = "cboTable";
		this.cboTable.SelectedIndexChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			cboRowKey.Items.Clear();
			cboPartitionKey.Items.Clear();
			chkColumns.Items.Clear();
			CheckButton();
		});
		this.cboTable.DropDown += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			if (cboTable.Tag != null)
				return;
			try
			{
				this.Cursor = Cursors.WaitCursor;
				try
				{
					using (var conn = new SqlConnection(GetConnectionProperties().ToString()))
					{
						conn.Open();
						var tables = new List<String>();
						using (var cmd = new SqlCommand())
						{
							cmd.Connection = conn;
							cmd.CommandText = Properties.Resources.TablesForDatabaseText;
							using (var rdr = cmd.ExecuteReader())
							{
								while (rdr.Read())
								{
									tables.Add(String.Format(Strings.FormatTableEntry, rdr[Constants.SchemaTableColumn], rdr[Constants.TableTableColumn]));
								}
							}
						}
						cboTable.Items.Clear();
						cboTable.Items.AddRange(tables.ToArray());
						cboTable.Tag = new Object();
					}
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
			}
			catch (SqlException x)
			{
				MessageBox.Show((x.InnerException ?? x).Message, ResourceStrings.GetImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		});
		// 
		// rdoQueryTable
		// 
		resources.ApplyResources(this.rdoQueryTable, "rdoQueryTable");
		this.rdoQueryTable.Checked = true;
		this.rdoQueryTable.Name = "rdoQueryTable";
		this.rdoQueryTable.TabStop = true;
		this.rdoQueryTable.UseVisualStyleBackColor = true;
		this.rdoQueryTable.CheckedChanged += new System.EventHandler(this.rdoQueryTable_CheckedChanged);
		// 
		// wpgColumns
		// 
		resources.ApplyResources(this.wpgColumns, "wpgColumns");
		this.wpgColumns.Controls.Add(this.btnMarkNone);
		this.wpgColumns.Controls.Add(this.btnMarkAll);
		this.wpgColumns.Controls.Add(this.chkColumns);
		this.wpgColumns.Controls.Add(label1);
		this.wpgColumns.Controls.Add(this.cboPartitionKey);
		this.wpgColumns.Controls.Add(label6);
		this.wpgColumns.Controls.Add(label2);
		this.wpgColumns.Controls.Add(this.cboRowKey);
		this.wpgColumns.HelpButtonVisible = false;
		this.wpgColumns.Name = "wpgColumns";
		// 
		// btnMarkNone
		// 
		resources.ApplyResources(this.btnMarkNone, "btnMarkNone");
		this.btnMarkNone.Name = "btnMarkNone";
		this.btnMarkNone.UseVisualStyleBackColor = true;
		this.btnMarkNone.Click += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			for (int i = 0; i < chkColumns.Items.Count; i++)
			{
				chkColumns.SetItemChecked(i, false);
			}
		});
		// 
		// btnMarkAll
		// 
		resources.ApplyResources(this.btnMarkAll, "btnMarkAll");
		this.btnMarkAll.Name = "btnMarkAll";
		this.btnMarkAll.UseVisualStyleBackColor = true;
		this.btnMarkAll.Click += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			for (int i = 0; i < chkColumns.Items.Count; i++)
			{
				chkColumns.SetItemChecked(i, true);
			}
		});
		// 
		// chkColumns
		// 
		this.chkColumns.CheckOnClick = true;
		resources.ApplyResources(this.chkColumns, "chkColumns");
		this.chkColumns.MultiColumn = true;
		this.chkColumns.Name = "chkColumns";
		// 
		// cboRowKey
		// 
		this.cboRowKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cboRowKey.FormattingEnabled = true;
		resources.ApplyResources(this.cboRowKey, "cboRowKey");
		this.cboRowKey.Name = "cboRowKey";
		this.cboRowKey.SelectedIndexChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			CheckButton();
		});
		// 
		// cboPartitionKey
		// 
		this.cboPartitionKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.cboPartitionKey.FormattingEnabled = true;
		resources.ApplyResources(this.cboPartitionKey, "cboPartitionKey");
		this.cboPartitionKey.Name = "cboPartitionKey";
		this.cboPartitionKey.SelectedIndexChanged += new System.EventHandler(delegate(object sender, EventArgs e)
		{
			CheckButton();
		});
		// 
		// wpgFinish
		// 
		resources.ApplyResources(this.wpgFinish, "wpgFinish");
		this.wpgFinish.Controls.Add(this.chkCreateColumn);
		this.wpgFinish.Controls.Add(this.btnImport);
		this.wpgFinish.Controls.Add(this.chkKeepMetadata);
		this.wpgFinish.Controls.Add(this.pnlParameters);
		this.wpgFinish.Controls.Add(label4);
		this.wpgFinish.HelpButtonVisible = false;
		this.wpgFinish.Name = "wpgFinish";
		// 
		// chkCreateColumn
		// 
		resources.ApplyResources(this.chkCreateColumn, "chkCreateColumn");
		this.chkCreateColumn.Checked = true;
		this.chkCreateColumn.CheckState = System.Windows.Forms.CheckState.Checked;
		this.chkCreateColumn.Name = "chkCreateColumn";
		this.chkCreateColumn.UseVisualStyleBackColor = true;
		// 
		// btnImport
		// 
		resources.ApplyResources(this.btnImport, "btnImport");
		this.btnImport.Name = "btnImport";
		this.btnImport.UseVisualStyleBackColor = true;
		this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
		// 
		// chkKeepMetadata
		// 
		resources.ApplyResources(this.chkKeepMetadata, "chkKeepMetadata");
		this.chkKeepMetadata.Name = "chkKeepMetadata";
		this.chkKeepMetadata.UseVisualStyleBackColor = true;
		// 
		// ExportWizardForm
		// 
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.wz);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "SqlServerImportForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.Load += new System.EventHandler(this.ImportForm_Load);
		this.Shown += new System.EventHandler(this.ImportForm_Shown);
		this.pnlParameters.ResumeLayout(false);
		this.pnlParameters.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.wz)).EndInit();
		this.wpgLogon.ResumeLayout(false);
		this.wpgLogon.PerformLayout();
		this.wpgQuery.ResumeLayout(false);
		this.wpgQuery.PerformLayout();
		this.wpgColumns.ResumeLayout(false);
		this.wpgColumns.PerformLayout();
		this.wpgFinish.ResumeLayout(false);
		this.wpgFinish.PerformLayout();
		this.ResumeLayout(false);

	}

	private void ImportForm_Load(object sender, EventArgs e)
	{
		Font = SystemFonts.DialogFont;
		var questionFont = new Font(Strings.ImportFontName, Font.Size * 1.25f);
		if (questionFont.Name == "Microsoft Sans Serif")
		{
			questionFont = new Font(Font.Name, Font.Size * 1.25f);
		}

		this.txtQuery.Font = questionFont;

		WizardFonts.ApplyWizardFont(wz, Font);
	}

	internal ConnectionProperties GetConnectionProperties()
	{
		return GetConnectionProperties(false);
	}

	private IStorageAccount DestinationStorageAccount
	{
		get { return account; }
	}

	internal void SetAccount(IStorageAccount storageAccount)
	{
		account = storageAccount;
	}

	internal ImportSettings BuildImportSettings()
	{
		var destination = new ImportSettings();

		destination.SetConnection(GetConnectionProperties());
		destination.SetDeleteExisting(chkKeepMetadata.Checked);
		destination.SetInsertInBatches(chkCreateColumn.Checked);
		destination.SetPartitionKeyColumn(cboPartitionKey.Text);
		destination.SetRowKeyColumn(cboRowKey.Text);

		var settings = destination;
		if (rdoQueryTable.Checked)
		{
			settings.SetSourceKind(SourceKind.Table);
			settings.SetTableOrQuery(cboTable.Text);
		}
		else
		{
			settings.SetSourceKind(SourceKind.Text);
			settings.SetTableOrQuery(txtQuery.Text.Trim());
		}

		for (int i = 0; i < chkColumns.Items.Count; i++)
		{
			if (chkColumns.GetItemChecked(i))
			{
				settings.GetColumns().Add(chkColumns.GetItemText(chkColumns.Items[i]));
			}
		}

		return settings;
	}

	private ConnectionProperties GetConnectionProperties(bool forMaster)
	{
		var properties = new ConnectionProperties();
		properties.SetDatabaseName(forMaster ? "master" : cboDatabase.Text);
		properties.SetServerName(txtServername.Text.Trim());
		if (rdoSQLUser.Checked)
		{
			properties.SetUserName(txtUsername.Text.Trim());
			if (string.IsNullOrEmpty(properties.GetUserName()))
			{
				properties.SetUserName(Strings.DefaultUsername);
			}

			properties.SetPassword(txtPassword.Text);
		}

		return properties;
	}

	private void CheckButton()
	{
		if (wz.SelectedPage == wpgLogon)
		{
			wz.NextButtonEnabled = ((txtServername.Text.Trim().Length > 0) && (rdoWindows.Checked || (rdoSQLUser.Checked && (txtUsername.Text.Trim().Length > 0)))) && (cboDatabase.SelectedIndex >= 0);
		}
		else if (wz.SelectedPage == wpgQuery)
		{
			wz.NextButtonEnabled = (rdoQueryTable.Checked && (cboTable.SelectedIndex >= 0)) || (rdoQueryText.Checked && (txtQuery.Text.Trim().Length > 0));
		}
		else if (wz.SelectedPage == wpgColumns)
		{
			wz.NextButtonEnabled = (cboRowKey.SelectedIndex >= 0) && (cboPartitionKey.SelectedIndex >= 0);
		}
	}

	private void rdoWindows_CheckedChanged(object sender, EventArgs e)
	{
		CheckButton();
	}

	private void rdoQueryText_CheckedChanged(object sender, EventArgs e)
	{
		txtQuery.Enabled = rdoQueryText.Checked;
		if (rdoQueryText.Checked)
		{
			txtQuery.Focus();
		}
		CheckButton();
	}

	private void cboDatabase_DropDown(object sender, EventArgs e)
	{
		if ((cboDatabase.Tag != null) || (txtServername.Text.Trim().Length == 0))
			return;

		var properties = GetConnectionProperties(true);
		try
		{
			this.Cursor = Cursors.WaitCursor;
			try
			{
				using (var conn = new SqlConnection(properties.ToString()))
				{
					conn.Open();
					var databases = new List<String>();
					using (var cmd = new SqlCommand(Properties.Resources.DatabasesForServerText, conn))
					{
						using (var rdr = cmd.ExecuteReader())
						{
							while (rdr.Read())
							{
								databases.Add(rdr[Constants.CatalogNameColumn].ToString());
							}
						}
					}
					cboDatabase.Items.Clear();
					cboDatabase.Items.AddRange(databases.ToArray());
					cboDatabase.Tag = new Object();
				}
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}
		catch (SqlException x)
		{
			MessageBox.Show((x.InnerException ?? x).Message, ResourceStrings.GetImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	private void txtServername_TextChanged(object sender, EventArgs e)
	{
		cboDatabase.Items.Clear();
		cboDatabase.Tag = null;
		CheckButton();
	}

	private void rdoQueryTable_CheckedChanged(object sender, EventArgs e)
	{
		cboTable.Enabled = rdoQueryTable.Checked;
		CheckButton();
	}

	private void txtQuery_TextChanged(object sender, EventArgs e)
	{
		cboRowKey.Items.Clear();
		cboPartitionKey.Items.Clear();
		chkColumns.Items.Clear();
		CheckButton();
	}

	private void ImportForm_Shown(object sender, EventArgs e)
	{
		txtServername.Focus();
	}

	private void btnImport_Click(object sender, EventArgs e)
	{
		var dlg = new ProgressDialog();
		dlg.Text = ResourceStrings.GetSampleTitle();
		using (dlg)
		{
			dlg.WorkHandler = (w, e2) => ReadSample(w, e2);
			switch (dlg.RunDialogWithArgument(this, BuildImportSettings()))
			{
				case DialogResult.Abort:
					MessageBox.Show(string.Format(ResourceStrings.GetSampleFailedFormat(), dlg.GetError().Message), ResourceStrings.GetImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
					break;
				case DialogResult.OK:
					var data = (List<ITableEntity>)dlg.GetResult();
					using (var form = new TableEntityDialog())
					{
						form.PopulateEntities(data);
						form.ShowDialog(this);
					}
					break;
			}
		}
	}

	private void ReadSample(System.ComponentModel.BackgroundWorker wker, System.ComponentModel.DoWorkEventArgs evt)
	{
		var settings = (ImportSettings)evt.Argument;

		wker.ReportProgress(0, ResourceStrings.GetConnectingText());
		using (var conn = new SqlConnection(settings.GetConnection().ToString()))
		{
			conn.Open();
			wker.ReportProgress(0, ResourceStrings.GetQueryingText());
			using (var cmd = new SqlCommand())
			{
				cmd.Connection = conn;
				cmd.CommandText = (settings.GetSourceKind() == SourceKind.Table)
					? String.Format(Properties.Resources.DiscoveryColumnsText, settings.GetTableOrQuery())
					: settings.GetTableOrQuery();
				var result = new List<ITableEntity>();
				using (var rdr = cmd.ExecuteReader())
				{
					var factory = IoC.Resolve<IStorageFactory>(this.DestinationStorageAccount.Type);
					while ((rdr.Read()) && (result.Count < 100))
					{
						var entity = factory.CreateTableEntity();
						entity.RowKey = rdr[ControlHelpers.TrimBrackets(settings.GetRowKeyColumn())].ToString();
						entity.PartitionKey = rdr[ControlHelpers.TrimBrackets(settings.GetPartitionKeyColumn())].ToString();

						foreach (var columnName in settings.GetColumns())
						{
							var legalColumnName = ControlHelpers.TrimBrackets(columnName);
							if (!rdr.IsDBNull(rdr.GetOrdinal(legalColumnName)))
							{
								var prop = factory.CreateTableEntityProperty();
								prop.Name = legalColumnName;
								prop.Value = rdr[legalColumnName].ToString();
								entity.Properties.Add(prop);
							}
						}

						result.Add(entity);
						if ((result.Count % 10) == 0)
						{
							if (wker.CancellationPending)
							{
								evt.Cancel = true;
								return;
							}
							wker.ReportProgress((result.Count * 100) / 100, String.Format(ResourceStrings.GetSampleCountFormat(), result.Count));
						}
					}
				}
				evt.Result = result;
			}
		}
	}
}
