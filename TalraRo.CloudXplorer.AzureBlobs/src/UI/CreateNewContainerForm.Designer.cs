using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    partial class CreateNewContainerForm
    {
        private System.ComponentModel.IContainer components = null;

        private TextBox textBox;
        private Button okButton;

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
        	this.textBox = new System.Windows.Forms.TextBox();
        	this.okButton = new System.Windows.Forms.Button();
        	System.Windows.Forms.Label label;
        	System.Windows.Forms.Label descLabel;
        	System.Windows.Forms.Button cancelButton;
        	System.Windows.Forms.PictureBox pictureBox;
        	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewContainerForm));
        	label = new System.Windows.Forms.Label();
        	descLabel = new System.Windows.Forms.Label();
        	cancelButton = new System.Windows.Forms.Button();
        	pictureBox = new System.Windows.Forms.PictureBox();
        	((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
        	this.SuspendLayout();
        	//
        	// label
        	//
        	resources.ApplyResources(label, "label");
        	label.Name = "label";
        	//
        	// descLabel
        	//
        	resources.ApplyResources(descLabel, "descLabel");
        	descLabel.Name = "descLabel";
        	//
        	// cancelButton
        	//
        	resources.ApplyResources(cancelButton, "cancelButton");
        	cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        	cancelButton.Name = "cancelButton";
        	cancelButton.UseVisualStyleBackColor = true;
        	cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
        	//
        	// pictureBox
        	//
        	resources.ApplyResources(pictureBox, "pictureBox");
        	pictureBox.Name = "pictureBox";
        	pictureBox.TabStop = false;
        	//
        	// textBox
        	//
        	resources.ApplyResources(this.textBox, "textBox");
        	this.textBox.Name = "textBox";
        	this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
        	//
        	// okButton
        	//
        	resources.ApplyResources(this.okButton, "okButton");
        	this.okButton.Name = "okButton";
        	this.okButton.UseVisualStyleBackColor = true;
        	this.okButton.Click += new System.EventHandler(this.okButton_Click);
        	//
        	// CreateNewContainerForm
        	//
        	this.AcceptButton = this.okButton;
        	resources.ApplyResources(this, "$this");
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        	this.CancelButton = cancelButton;
        	this.Controls.Add(pictureBox);
        	this.Controls.Add(cancelButton);
        	this.Controls.Add(this.okButton);
        	this.Controls.Add(descLabel);
        	this.Controls.Add(this.textBox);
        	this.Controls.Add(label);
        	this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        	this.MaximizeBox = false;
        	this.MinimizeBox = false;
        	this.Name = "CreateNewContainerForm";
        	this.ShowIcon = false;
        	this.ShowInTaskbar = false;
        	this.Load += new System.EventHandler(this.CreateNewForm_Load);
        	((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
        	this.ResumeLayout(false);
        	this.PerformLayout();
        }

        #endregion
    }
}
