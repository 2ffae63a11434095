using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.UI
{
    partial class TruncateForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Button cancelButton;

            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(TruncateForm));
            this.queryLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.deleteButton = new System.Windows.Forms.Button();
            this.queryTextBox = new System.Windows.Forms.TextBox();
            this.deleteAllRadioButton = new System.Windows.Forms.RadioButton();
            this.deletePartialRadioButton = new System.Windows.Forms.RadioButton();
            this.previewButton = new System.Windows.Forms.Button();
            this.tableComboBox = new System.Windows.Forms.ComboBox();
            cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label tableLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(label1, "descLabel");
            label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            label1.Name = "descLabel";
            // 
            // tableLabel
            // 
            resources.ApplyResources(tableLabel, "tableLabel");
            tableLabel.Name = "tableLabel";
            // 
            // queryLabel
            // 
            resources.ApplyResources(this.queryLabel, "queryLabel");
            this.queryLabel.Name = "queryLabel";
            // 
            // deleteButton
            // 
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // queryTextBox
            // 
            this.queryTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.queryTextBox, "queryTextBox");
            this.queryTextBox.Name = "queryTextBox";
            this.queryTextBox.TextChanged += new System.EventHandler(this.queryTextBox_TextChanged);
            this.queryTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.queryTextBox_KeyDown);
            // 
            // deleteAllRadioButton
            // 
            resources.ApplyResources(this.deleteAllRadioButton, "deleteAllRadioButton");
            this.deleteAllRadioButton.Checked = true;
            this.deleteAllRadioButton.Name = "deleteAllRadioButton";
            this.deleteAllRadioButton.TabStop = true;
            this.deleteAllRadioButton.UseVisualStyleBackColor = true;
            this.deleteAllRadioButton.CheckedChanged += new System.EventHandler(this.deleteAllRadioButton_CheckedChanged);
            // 
            // deletePartialRadioButton
            // 
            resources.ApplyResources(this.deletePartialRadioButton, "deletePartialRadioButton");
            this.deletePartialRadioButton.Name = "deletePartialRadioButton";
            this.deletePartialRadioButton.UseVisualStyleBackColor = true;
            this.deletePartialRadioButton.CheckedChanged += new System.EventHandler(this.deletePartialRadioButton_CheckedChanged);
            // 
            // previewButton
            // 
            resources.ApplyResources(this.previewButton, "previewButton");
            this.previewButton.Name = "previewButton";
            this.previewButton.UseVisualStyleBackColor = true;
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // tableComboBox
            // 
            this.tableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.tableComboBox, "tableComboBox");
            this.tableComboBox.Name = "tableComboBox";
            this.tableComboBox.SelectedIndexChanged += new System.EventHandler(this.tableComboBox_SelectedIndexChanged);
            // 
            // TruncateForm
            // 
            this.AcceptButton = this.deleteButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.tableComboBox);
            this.Controls.Add(tableLabel);
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.deletePartialRadioButton);
            this.Controls.Add(this.deleteAllRadioButton);
            this.Controls.Add(label1);
            this.Controls.Add(this.queryTextBox);
            this.Controls.Add(this.queryLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.deleteButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TruncateForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.TruncateForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Label queryLabel;
        private Button deleteButton;
        private TextBox queryTextBox;
        private RadioButton deleteAllRadioButton;
        private RadioButton deletePartialRadioButton;
        private Button previewButton;
        private ComboBox tableComboBox;
    }
}
