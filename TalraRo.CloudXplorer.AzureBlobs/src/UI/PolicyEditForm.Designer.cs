using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    partial class PolicyEditForm
    {
        private System.ComponentModel.IContainer components = null;
        private TextBox idTextBox;
        private DateTimePicker startDateTimePicker;
        private DateTimePicker expiryDateTimePicker;
        private CheckBox readCheckBox;
        private CheckBox writeCheckBox;
        private CheckBox deleteCheckBox;
        private CheckBox listCheckBox;
        private Button okButton;
        private CheckBox createCheckBox;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
        	this.idTextBox = new System.Windows.Forms.TextBox();
        	this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
        	this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
        	this.readCheckBox = new System.Windows.Forms.CheckBox();
        	this.writeCheckBox = new System.Windows.Forms.CheckBox();
        	this.deleteCheckBox = new System.Windows.Forms.CheckBox();
        	this.listCheckBox = new System.Windows.Forms.CheckBox();
        	this.okButton = new System.Windows.Forms.Button();
        	this.createCheckBox = new System.Windows.Forms.CheckBox();
        	System.Windows.Forms.Label label;
        	System.Windows.Forms.Button generateButton;
        	System.Windows.Forms.Label label1;
        	System.Windows.Forms.Button cancelButton;
        	System.Windows.Forms.Label label2;
        	System.Windows.Forms.Label label3;
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyEditForm));
        	label = new System.Windows.Forms.Label();
        	generateButton = new System.Windows.Forms.Button();
        	label1 = new System.Windows.Forms.Label();
        	cancelButton = new System.Windows.Forms.Button();
        	label2 = new System.Windows.Forms.Label();
        	label3 = new System.Windows.Forms.Label();
        	this.SuspendLayout();
        	//
        	// label
        	//
        	resources.ApplyResources(label, "idLabel");
        	label.Name = "idLabel";
        	//
        	// generateButton
        	//
        	resources.ApplyResources(generateButton, "generateButton");
        	generateButton.Name = "generateButton";
        	generateButton.UseVisualStyleBackColor = true;
        	generateButton.Click += new System.EventHandler(this.generateButton_Click);
        	//
        	// label1
        	//
        	resources.ApplyResources(label1, "permissionsLabel");
        	label1.Name = "permissionsLabel";
        	//
        	// cancelButton
        	//
        	resources.ApplyResources(cancelButton, "cancelButton");
        	cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        	cancelButton.Name = "cancelButton";
        	cancelButton.UseVisualStyleBackColor = true;
        	//
        	// label2
        	//
        	resources.ApplyResources(label2, "startLabel");
        	label2.Name = "startLabel";
        	//
        	// label3
        	//
        	resources.ApplyResources(label3, "expiryLabel");
        	label3.Name = "expiryLabel";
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
        	// readCheckBox
        	//
        	resources.ApplyResources(this.readCheckBox, "readCheckBox");
        	this.readCheckBox.Name = "readCheckBox";
        	this.readCheckBox.UseVisualStyleBackColor = true;
        	//
        	// writeCheckBox
        	//
        	resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
        	this.writeCheckBox.Name = "writeCheckBox";
        	this.writeCheckBox.UseVisualStyleBackColor = true;
        	//
        	// deleteCheckBox
        	//
        	resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
        	this.deleteCheckBox.Name = "deleteCheckBox";
        	this.deleteCheckBox.UseVisualStyleBackColor = true;
        	//
        	// listCheckBox
        	//
        	resources.ApplyResources(this.listCheckBox, "listCheckBox");
        	this.listCheckBox.Name = "listCheckBox";
        	this.listCheckBox.UseVisualStyleBackColor = true;
        	//
        	// okButton
        	//
        	resources.ApplyResources(this.okButton, "okButton");
        	this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        	this.okButton.Name = "okButton";
        	this.okButton.UseVisualStyleBackColor = true;
        	this.okButton.Click += new System.EventHandler(this.okButton_Click);
        	//
        	// createCheckBox
        	//
        	resources.ApplyResources(this.createCheckBox, "createCheckBox");
        	this.createCheckBox.Name = "createCheckBox";
        	this.createCheckBox.UseVisualStyleBackColor = true;
        	//
        	// PolicyEditForm
        	//
        	this.AcceptButton = this.okButton;
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.CancelButton = cancelButton;
        	this.Controls.Add(this.createCheckBox);
        	this.Controls.Add(label3);
        	this.Controls.Add(label2);
        	this.Controls.Add(cancelButton);
        	this.Controls.Add(this.okButton);
        	this.Controls.Add(this.listCheckBox);
        	this.Controls.Add(this.deleteCheckBox);
        	this.Controls.Add(this.writeCheckBox);
        	this.Controls.Add(this.readCheckBox);
        	this.Controls.Add(label1);
        	this.Controls.Add(this.expiryDateTimePicker);
        	this.Controls.Add(this.startDateTimePicker);
        	this.Controls.Add(generateButton);
        	this.Controls.Add(this.idTextBox);
        	this.Controls.Add(label);
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "PolicyEditForm";
        	this.ShowIcon = false;
        	this.ShowInTaskbar = false;
        	this.Load += new System.EventHandler(this.PolicyEditForm_Load);
        	this.ResumeLayout(false);
        	this.PerformLayout();
        }

        #endregion
    }
}
