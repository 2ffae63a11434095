namespace TalraRo.AzureXplorer.UI
{
    partial class SuspendedCommandPanel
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
            System.Windows.Forms.Button refreshButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SuspendedCommandPanel));
            System.Windows.Forms.Button resumeButton;
            System.Windows.Forms.Button deleteButton;
            System.Windows.Forms.Button configureButton;
            this.upgradeButton = new System.Windows.Forms.Button();
            this.rollbackButton = new System.Windows.Forms.Button();
            refreshButton = new System.Windows.Forms.Button();
            resumeButton = new System.Windows.Forms.Button();
            deleteButton = new System.Windows.Forms.Button();
            configureButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // refreshButton
            // 
            resources.ApplyResources(refreshButton, "refreshButton");
            refreshButton.Name = "refreshButton";
            refreshButton.UseVisualStyleBackColor = true;
            refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // resumeButton
            // 
            resources.ApplyResources(resumeButton, "resumeButton");
            resumeButton.Name = "resumeButton";
            resumeButton.UseVisualStyleBackColor = true;
            resumeButton.Click += new System.EventHandler(this.resumeButton_Click);
            // 
            // deleteButton
            // 
            resources.ApplyResources(deleteButton, "deleteButton");
            deleteButton.Name = "deleteButton";
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // upgradeButton
            // 
            resources.ApplyResources(this.upgradeButton, "upgradeButton");
            this.upgradeButton.Name = "upgradeButton";
            this.upgradeButton.UseVisualStyleBackColor = true;
            this.upgradeButton.Click += new System.EventHandler(this.upgradeButton_Click);
            // 
            // configureButton
            // 
            resources.ApplyResources(configureButton, "configureButton");
            configureButton.Name = "configureButton";
            configureButton.UseVisualStyleBackColor = true;
            configureButton.Click += new System.EventHandler(this.configureButton_Click);
            // 
            // rollbackButton
            // 
            resources.ApplyResources(this.rollbackButton, "rollbackButton");
            this.rollbackButton.Name = "rollbackButton";
            this.rollbackButton.UseVisualStyleBackColor = true;
            this.rollbackButton.Click += new System.EventHandler(this.rollbackButton_Click);
            // 
            // SuspendedCommandPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rollbackButton);
            this.Controls.Add(configureButton);
            this.Controls.Add(this.upgradeButton);
            this.Controls.Add(deleteButton);
            this.Controls.Add(resumeButton);
            this.Controls.Add(refreshButton);
            this.DoubleBuffered = true;
            this.Name = "SuspendedCommandPanel";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Button upgradeButton;
        private System.Windows.Forms.Button rollbackButton;
    }
}
