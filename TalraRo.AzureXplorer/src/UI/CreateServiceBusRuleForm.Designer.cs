namespace TalraRo.AzureXplorer.UI
{
    sealed partial class CreateServiceBusRuleForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.Label filterLabel;
            System.Windows.Forms.Label actionLabel;
            System.Windows.Forms.Label filterDescLabel;
            System.Windows.Forms.Label label1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateServiceBusRuleForm));
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.filterTextBox = new System.Windows.Forms.TextBox();
            this.actionTextBox = new System.Windows.Forms.TextBox();
            cancelButton = new System.Windows.Forms.Button();
            nameLabel = new System.Windows.Forms.Label();
            filterLabel = new System.Windows.Forms.Label();
            actionLabel = new System.Windows.Forms.Label();
            filterDescLabel = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // filterLabel
            // 
            resources.ApplyResources(filterLabel, "filterLabel");
            filterLabel.Name = "filterLabel";
            // 
            // actionLabel
            // 
            resources.ApplyResources(actionLabel, "actionLabel");
            actionLabel.Name = "actionLabel";
            // 
            // filterDescLabel
            // 
            filterDescLabel.BackColor = System.Drawing.SystemColors.Control;
            filterDescLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(filterDescLabel, "filterDescLabel");
            filterDescLabel.Name = "filterDescLabel";
            // 
            // label1
            // 
            label1.BackColor = System.Drawing.SystemColors.Control;
            label1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // pathTextBox
            // 
            resources.ApplyResources(this.pathTextBox, "pathTextBox");
            this.pathTextBox.Name = "pathTextBox";
            this.pathTextBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // filterTextBox
            // 
            resources.ApplyResources(this.filterTextBox, "filterTextBox");
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // actionTextBox
            // 
            resources.ApplyResources(this.actionTextBox, "actionTextBox");
            this.actionTextBox.Name = "actionTextBox";
            this.actionTextBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // CreateServiceBusRuleForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(label1);
            this.Controls.Add(filterDescLabel);
            this.Controls.Add(this.actionTextBox);
            this.Controls.Add(this.filterTextBox);
            this.Controls.Add(actionLabel);
            this.Controls.Add(filterLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.pathTextBox);
            this.Controls.Add(nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateServiceBusRuleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateServiceBusRuleForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.TextBox filterTextBox;
        private System.Windows.Forms.TextBox actionTextBox;
    }
}
