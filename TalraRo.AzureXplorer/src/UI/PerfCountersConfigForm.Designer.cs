using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI {
	partial class PerfCountersConfigForm {

		private IContainer components;

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerfCountersConfigForm));
			this.logsTransferPeriodNumericUpDown = new System.Windows.Forms.NumericUpDown();
			System.Windows.Forms.Label logsTransferPeriodLabel;
			this.logsBufferQuotaNumericUpDown = new System.Windows.Forms.NumericUpDown();
			System.Windows.Forms.Label logsBufferQuotaLabel;
			this.perfCounterRemoveButton = new System.Windows.Forms.Button();
			this.perfCounterEditButton = new System.Windows.Forms.Button();
			this.perfCounterAddButton = new System.Windows.Forms.Button();
			this.perfCounterListView = new System.Windows.Forms.ListView();
			System.Windows.Forms.ColumnHeader specifierColumn;
			System.Windows.Forms.ColumnHeader sampleRateColumn;
			this.okButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button cancelButton;
			logsTransferPeriodLabel = new System.Windows.Forms.Label();
			logsBufferQuotaLabel = new System.Windows.Forms.Label();
			specifierColumn = new System.Windows.Forms.ColumnHeader();
			sampleRateColumn = new System.Windows.Forms.ColumnHeader();
			cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.logsTransferPeriodNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.logsBufferQuotaNumericUpDown)).BeginInit();
			this.SuspendLayout();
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
			// perfCounterRemoveButton
			// 
			resources.ApplyResources(this.perfCounterRemoveButton, "perfCounterRemoveButton");
			this.perfCounterRemoveButton.Name = "perfCounterRemoveButton";
			this.perfCounterRemoveButton.UseVisualStyleBackColor = true;
			this.perfCounterRemoveButton.Click += new System.EventHandler(this.perfCounterRemoveButton_Click);
			// 
			// perfCounterEditButton
			// 
			resources.ApplyResources(this.perfCounterEditButton, "perfCounterEditButton");
			this.perfCounterEditButton.Name = "perfCounterEditButton";
			this.perfCounterEditButton.UseVisualStyleBackColor = true;
			this.perfCounterEditButton.Click += new System.EventHandler(this.perfCounterEditButton_Click);
			// 
			// perfCounterAddButton
			// 
			resources.ApplyResources(this.perfCounterAddButton, "perfCounterAddButton");
			this.perfCounterAddButton.Name = "perfCounterAddButton";
			this.perfCounterAddButton.UseVisualStyleBackColor = true;
			this.perfCounterAddButton.Click += new System.EventHandler(this.perfCounterAddButton_Click);
			// 
			// perfCounterListView
			// 
			this.perfCounterListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            specifierColumn,
            sampleRateColumn});
			this.perfCounterListView.FullRowSelect = true;
			resources.ApplyResources(this.perfCounterListView, "perfCounterListView");
			this.perfCounterListView.Name = "perfCounterListView";
			this.perfCounterListView.ShowItemToolTips = true;
			this.perfCounterListView.UseCompatibleStateImageBehavior = false;
			this.perfCounterListView.View = System.Windows.Forms.View.Details;
			this.perfCounterListView.SelectedIndexChanged += new System.EventHandler(this.perfCounterListView_SelectedIndexChanged);
			// 
			// specifierColumn
			// 
			resources.ApplyResources(specifierColumn, "specifierColumn");
			// 
			// sampleRateColumn
			// 
			resources.ApplyResources(sampleRateColumn, "sampleRateColumn");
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
			// PerfCountersConfigForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = cancelButton;
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.perfCounterRemoveButton);
			this.Controls.Add(this.perfCounterEditButton);
			this.Controls.Add(this.perfCounterAddButton);
			this.Controls.Add(this.perfCounterListView);
			this.Controls.Add(this.logsTransferPeriodNumericUpDown);
			this.Controls.Add(logsTransferPeriodLabel);
			this.Controls.Add(this.logsBufferQuotaNumericUpDown);
			this.Controls.Add(logsBufferQuotaLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PerfCountersConfigForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.PerfCountersConfigForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.logsTransferPeriodNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.logsBufferQuotaNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private NumericUpDown logsTransferPeriodNumericUpDown;
		private NumericUpDown logsBufferQuotaNumericUpDown;
		private Button perfCounterRemoveButton;
		private Button perfCounterEditButton;
		private Button perfCounterAddButton;
		private ListView perfCounterListView;
		private Button okButton;
	}
}
