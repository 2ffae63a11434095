using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.GoogleStorage.UI {
	partial class LifecycleRuleForm {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private NumericUpDown daysNumericUpDown;
		private RadioButton daysRadioButton;
		private Button okButton;
		private RadioButton versionsRadioButton;
		private NumericUpDown versionsNumericUpDown;
		private ComboBox objComboBox;
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Windows.Forms.Label label3;
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(LifecycleRuleForm));
			this.daysRadioButton = new System.Windows.Forms.RadioButton();
			this.daysNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.okButton = new System.Windows.Forms.Button();
			this.versionsRadioButton = new System.Windows.Forms.RadioButton();
			this.versionsNumericUpDown = new System.Windows.Forms.NumericUpDown();
			this.objComboBox = new System.Windows.Forms.ComboBox();
			System.Windows.Forms.Label daysDescLabel;
			System.Windows.Forms.Button cancelButton;
			System.Windows.Forms.Label versionsDescLabel;
			daysDescLabel = new System.Windows.Forms.Label();
			cancelButton = new System.Windows.Forms.Button();
			versionsDescLabel = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.daysNumericUpDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.versionsNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// daysDescLabel
			// 
			resources.ApplyResources(daysDescLabel, "daysDescLabel");
			daysDescLabel.Name = "daysDescLabel";
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// versionsDescLabel
			// 
			resources.ApplyResources(versionsDescLabel, "versionsDescLabel");
			versionsDescLabel.Name = "versionsDescLabel";
			// 
			// label3
			// 
			resources.ApplyResources(label3, "objDescLabel");
			label3.Name = "objDescLabel";
			// 
			// daysRadioButton
			// 
			resources.ApplyResources(this.daysRadioButton, "daysRadioButton");
			this.daysRadioButton.Checked = true;
			this.daysRadioButton.Name = "daysRadioButton";
			this.daysRadioButton.TabStop = true;
			this.daysRadioButton.UseVisualStyleBackColor = true;
			this.daysRadioButton.CheckedChanged += new System.EventHandler(this.transitionDateRadioButton_CheckedChanged);
			// 
			// daysNumericUpDown
			// 
			resources.ApplyResources(this.daysNumericUpDown, "daysNumericUpDown");
			this.daysNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
			this.daysNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.daysNumericUpDown.Name = "daysNumericUpDown";
			this.daysNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// versionsRadioButton
			// 
			resources.ApplyResources(this.versionsRadioButton, "versionsRadioButton");
			this.versionsRadioButton.Name = "versionsRadioButton";
			this.versionsRadioButton.UseVisualStyleBackColor = true;
			this.versionsRadioButton.CheckedChanged += new System.EventHandler(this.versionsRadioButton_CheckedChanged);
			// 
			// versionsNumericUpDown
			// 
			resources.ApplyResources(this.versionsNumericUpDown, "versionsNumericUpDown");
			this.versionsNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
			this.versionsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.versionsNumericUpDown.Name = "versionsNumericUpDown";
			this.versionsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// objComboBox
			// 
			this.objComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.objComboBox.Items.AddRange(new object[] {
            resources.GetString("objComboBox.Items"),
            resources.GetString("objComboBox.Items1")});
			resources.ApplyResources(this.objComboBox, "objComboBox");
			this.objComboBox.Name = "objComboBox";
			// 
			// LifecycleRuleForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.objComboBox);
			this.Controls.Add(label3);
			this.Controls.Add(this.versionsNumericUpDown);
			this.Controls.Add(versionsDescLabel);
			this.Controls.Add(this.versionsRadioButton);
			this.Controls.Add(this.daysRadioButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.daysNumericUpDown);
			this.Controls.Add(cancelButton);
			this.Controls.Add(daysDescLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LifecycleRuleForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.LifecycleRuleForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.daysNumericUpDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.versionsNumericUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
