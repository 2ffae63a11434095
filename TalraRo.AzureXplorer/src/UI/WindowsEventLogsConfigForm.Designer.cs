using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI {
	partial class WindowsEventLogsConfigForm {

		private IContainer components;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WindowsEventLogsConfigForm));
			this.okButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button cancelButton;
			this.logsLogLevelComboBox = new System.Windows.Forms.ComboBox();
			System.Windows.Forms.Label logsLogLevelLabel;
			this.logsTransferPeriodNumericUpDown = new System.Windows.Forms.NumericUpDown();
			System.Windows.Forms.Label logsTransferPeriodLabel;
			this.logsBufferQuotaNumericUpDown = new System.Windows.Forms.NumericUpDown();
			System.Windows.Forms.Label logsBufferQuotaLabel;
			this.eventLogsDataSourcesListView = new System.Windows.Forms.ListView();
			System.Windows.Forms.ColumnHeader dataSourceColumn;
			this.addButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			logsLogLevelLabel = new System.Windows.Forms.Label();
			logsTransferPeriodLabel = new System.Windows.Forms.Label();
			logsBufferQuotaLabel = new System.Windows.Forms.Label();
			dataSourceColumn = new System.Windows.Forms.ColumnHeader();
			((System.ComponentModel.ISupportInitialize)(this.logsTransferPeriodNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.logsBufferQuotaNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// logsLogLevelComboBox
			// 
			this.logsLogLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.logsLogLevelComboBox.FormattingEnabled = true;
			this.logsLogLevelComboBox.Items.AddRange(new object[] {
            resources.GetString("logsLogLevelComboBox.Items"),
            resources.GetString("logsLogLevelComboBox.Items1"),
            resources.GetString("logsLogLevelComboBox.Items2"),
            resources.GetString("logsLogLevelComboBox.Items3"),
            resources.GetString("logsLogLevelComboBox.Items4"),
            resources.GetString("logsLogLevelComboBox.Items5")});
			resources.ApplyResources(this.logsLogLevelComboBox, "logsLogLevelComboBox");
			this.logsLogLevelComboBox.Name = "logsLogLevelComboBox";
			// 
			// logsLogLevelLabel
			// 
			resources.ApplyResources(logsLogLevelLabel, "logsLogLevelLabel");
			logsLogLevelLabel.Name = "logsLogLevelLabel";
			// 
			// logsTransferPeriodNumericUpDown
			// 
			resources.ApplyResources(this.logsTransferPeriodNumericUpDown, "logsTransferPeriodNumericUpDown");
			this.logsTransferPeriodNumericUpDown.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
			this.logsTransferPeriodNumericUpDown.Name = "logsTransferPeriodNumericUpDown";
			this.logsTransferPeriodNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
			// 
			// logsTransferPeriodLabel
			// 
			resources.ApplyResources(logsTransferPeriodLabel, "logsTransferPeriodLabel");
			logsTransferPeriodLabel.Name = "logsTransferPeriodLabel";
			// 
			// logsBufferQuotaNumericUpDown
			// 
			resources.ApplyResources(this.logsBufferQuotaNumericUpDown, "logsBufferQuotaNumericUpDown");
			this.logsBufferQuotaNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
			this.logsBufferQuotaNumericUpDown.Name = "logsBufferQuotaNumericUpDown";
			this.logsBufferQuotaNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// logsBufferQuotaLabel
			// 
			resources.ApplyResources(logsBufferQuotaLabel, "logsBufferQuotaLabel");
			logsBufferQuotaLabel.Name = "logsBufferQuotaLabel";
			// 
			// eventLogsDataSourcesListView
			// 
			this.eventLogsDataSourcesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            dataSourceColumn});
			this.eventLogsDataSourcesListView.FullRowSelect = true;
			resources.ApplyResources(this.eventLogsDataSourcesListView, "eventLogsDataSourcesListView");
			this.eventLogsDataSourcesListView.MultiSelect = false;
			this.eventLogsDataSourcesListView.Name = "eventLogsDataSourcesListView";
			this.eventLogsDataSourcesListView.ShowItemToolTips = true;
			this.eventLogsDataSourcesListView.UseCompatibleStateImageBehavior = false;
			this.eventLogsDataSourcesListView.View = System.Windows.Forms.View.Details;
			this.eventLogsDataSourcesListView.SelectedIndexChanged += new System.EventHandler(this.eventLogsDataSourcesListView_SelectedIndexChanged);
			// 
			// dataSourceColumn
			// 
			resources.ApplyResources(dataSourceColumn, "dataSourceColumn");
			// 
			// addButton
			// 
			resources.ApplyResources(this.addButton, "addButton");
			this.addButton.Name = "addButton";
			this.addButton.UseVisualStyleBackColor = true;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
			// 
			// removeButton
			// 
			resources.ApplyResources(this.removeButton, "removeButton");
			this.removeButton.Name = "removeButton";
			this.removeButton.UseVisualStyleBackColor = true;
			this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
			// 
			// WindowsEventLogsConfigForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.eventLogsDataSourcesListView);
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.logsLogLevelComboBox);
			this.Controls.Add(logsLogLevelLabel);
			this.Controls.Add(this.logsTransferPeriodNumericUpDown);
			this.Controls.Add(logsTransferPeriodLabel);
			this.Controls.Add(this.logsBufferQuotaNumericUpDown);
			this.Controls.Add(logsBufferQuotaLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WindowsEventLogsConfigForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.WindowsEventLogsConfigForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.logsTransferPeriodNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.logsBufferQuotaNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Button okButton;
		private ComboBox logsLogLevelComboBox;
		private NumericUpDown logsTransferPeriodNumericUpDown;
		private NumericUpDown logsBufferQuotaNumericUpDown;
		private ListView eventLogsDataSourcesListView;
		private Button addButton;
		private Button removeButton;

	}
}
