namespace TalraRo.TableXplorer.Azure.UI {
    partial class PolicyEditForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
      System.Windows.Forms.Label idLabel;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyEditForm));
      System.Windows.Forms.Button generateButton;
      System.Windows.Forms.Label permissionsLabel;
      System.Windows.Forms.Button cancelButton;
      System.Windows.Forms.Label startLabel;
      System.Windows.Forms.Label expiryLabel;
      this.idTextBox = new System.Windows.Forms.TextBox();
      this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
      this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
      this.okButton = new System.Windows.Forms.Button();
      this.tablePermissionsPanel = new System.Windows.Forms.Panel();
      this.updateTableCheckBox = new System.Windows.Forms.CheckBox();
      this.deleteTableCheckBox = new System.Windows.Forms.CheckBox();
      this.addTableCheckBox = new System.Windows.Forms.CheckBox();
      this.queryTableCheckBox = new System.Windows.Forms.CheckBox();
      idLabel = new System.Windows.Forms.Label();
      generateButton = new System.Windows.Forms.Button();
      permissionsLabel = new System.Windows.Forms.Label();
      cancelButton = new System.Windows.Forms.Button();
      startLabel = new System.Windows.Forms.Label();
      expiryLabel = new System.Windows.Forms.Label();
      this.tablePermissionsPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // idLabel
      // 
      resources.ApplyResources(idLabel, "idLabel");
      idLabel.Name = "idLabel";
      // 
      // generateButton
      // 
      resources.ApplyResources(generateButton, "generateButton");
      generateButton.Name = "generateButton";
      generateButton.UseVisualStyleBackColor = true;
      generateButton.Click += new System.EventHandler(this.generateButton_Click);
      // 
      // permissionsLabel
      // 
      resources.ApplyResources(permissionsLabel, "permissionsLabel");
      permissionsLabel.Name = "permissionsLabel";
      // 
      // cancelButton
      // 
      resources.ApplyResources(cancelButton, "cancelButton");
      cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      cancelButton.Name = "cancelButton";
      cancelButton.UseVisualStyleBackColor = true;
      // 
      // startLabel
      // 
      resources.ApplyResources(startLabel, "startLabel");
      startLabel.Name = "startLabel";
      // 
      // expiryLabel
      // 
      resources.ApplyResources(expiryLabel, "expiryLabel");
      expiryLabel.Name = "expiryLabel";
      // 
      // idTextBox
      // 
      resources.ApplyResources(this.idTextBox, "idTextBox");
      this.idTextBox.Name = "idTextBox";
      this.idTextBox.TextChanged += new System.EventHandler(this.idTextBox_TextChanged);
      // 
      // startDateTimePicker
      // 
      this.startDateTimePicker.Checked = false;
      resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
      this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.startDateTimePicker.Name = "startDateTimePicker";
      this.startDateTimePicker.ShowCheckBox = true;
      // 
      // expiryDateTimePicker
      // 
      this.expiryDateTimePicker.Checked = false;
      resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
      this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.expiryDateTimePicker.Name = "expiryDateTimePicker";
      this.expiryDateTimePicker.ShowCheckBox = true;
      // 
      // okButton
      // 
      resources.ApplyResources(this.okButton, "okButton");
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.Name = "okButton";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // tablePermissionsPanel
      // 
      this.tablePermissionsPanel.Controls.Add(this.updateTableCheckBox);
      this.tablePermissionsPanel.Controls.Add(this.deleteTableCheckBox);
      this.tablePermissionsPanel.Controls.Add(this.addTableCheckBox);
      this.tablePermissionsPanel.Controls.Add(this.queryTableCheckBox);
      resources.ApplyResources(this.tablePermissionsPanel, "tablePermissionsPanel");
      this.tablePermissionsPanel.Name = "tablePermissionsPanel";
      // 
      // updateTableCheckBox
      // 
      resources.ApplyResources(this.updateTableCheckBox, "updateTableCheckBox");
      this.updateTableCheckBox.Name = "updateTableCheckBox";
      this.updateTableCheckBox.UseVisualStyleBackColor = true;
      // 
      // deleteTableCheckBox
      // 
      resources.ApplyResources(this.deleteTableCheckBox, "deleteTableCheckBox");
      this.deleteTableCheckBox.Name = "deleteTableCheckBox";
      this.deleteTableCheckBox.UseVisualStyleBackColor = true;
      // 
      // addTableCheckBox
      // 
      resources.ApplyResources(this.addTableCheckBox, "addTableCheckBox");
      this.addTableCheckBox.Name = "addTableCheckBox";
      this.addTableCheckBox.UseVisualStyleBackColor = true;
      // 
      // queryTableCheckBox
      // 
      resources.ApplyResources(this.queryTableCheckBox, "queryTableCheckBox");
      this.queryTableCheckBox.Name = "queryTableCheckBox";
      this.queryTableCheckBox.UseVisualStyleBackColor = true;
      // 
      // PolicyEditForm
      // 
      this.AcceptButton = this.okButton;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = cancelButton;
      this.Controls.Add(this.tablePermissionsPanel);
      this.Controls.Add(expiryLabel);
      this.Controls.Add(startLabel);
      this.Controls.Add(cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(permissionsLabel);
      this.Controls.Add(this.expiryDateTimePicker);
      this.Controls.Add(this.startDateTimePicker);
      this.Controls.Add(generateButton);
      this.Controls.Add(this.idTextBox);
      this.Controls.Add(idLabel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PolicyEditForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.PolicyEditForm_Load);
      this.tablePermissionsPanel.ResumeLayout(false);
      this.tablePermissionsPanel.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.TextBox idTextBox;
    private System.Windows.Forms.DateTimePicker startDateTimePicker;
    private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Panel tablePermissionsPanel;
    private System.Windows.Forms.CheckBox updateTableCheckBox;
    private System.Windows.Forms.CheckBox deleteTableCheckBox;
    private System.Windows.Forms.CheckBox addTableCheckBox;
    private System.Windows.Forms.CheckBox queryTableCheckBox;
  }
}
