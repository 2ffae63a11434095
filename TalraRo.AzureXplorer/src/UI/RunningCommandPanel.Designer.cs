using Microsoft.VisualStudio.Shell;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    partial class RunningCommandPanel : ICommandContainer
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button upgradeButton;
        private System.Windows.Forms.Button rollbackButton;

        DeploymentTemplateUI UI;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RunningCommandPanel));
            System.Windows.Forms.Button configureButton;
            this.upgradeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button suspendButton;
            System.Windows.Forms.Button refreshButton;
            System.Windows.Forms.Button deleteButton;
            System.Windows.Forms.Button rebootButton;
            System.Windows.Forms.Button reimageButton;
            System.Windows.Forms.Button rdpButton;
            System.Windows.Forms.Button diagnosticsButton;
            System.Windows.Forms.Button logViewerButton;
            System.Windows.Forms.ToolTip sToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.rollbackButton = new System.Windows.Forms.Button();

            configureButton = new System.Windows.Forms.Button();
            suspendButton = new System.Windows.Forms.Button();
            refreshButton = new System.Windows.Forms.Button();
            deleteButton = new System.Windows.Forms.Button();
            rebootButton = new System.Windows.Forms.Button();
            reimageButton = new System.Windows.Forms.Button();
            rdpButton = new System.Windows.Forms.Button();
            diagnosticsButton = new System.Windows.Forms.Button();
            logViewerButton = new System.Windows.Forms.Button();

            this.SuspendLayout();
            // 
            // configureButton
            // 
            resources.ApplyResources(configureButton, "configureButton");
            configureButton.Name = "configureButton";
            configureButton.UseVisualStyleBackColor = true;
            configureButton.Click += new System.EventHandler(this.configureButton_Click);
            // 
            // upgradeButton
            // 
            resources.ApplyResources(this.upgradeButton, "upgradeButton");
            this.upgradeButton.Name = "upgradeButton";
            this.upgradeButton.UseVisualStyleBackColor = true;
            this.upgradeButton.Click += new System.EventHandler(this.upgradeButton_Click);
            // 
            // suspendButton
            // 
            resources.ApplyResources(suspendButton, "suspendButton");
            suspendButton.Name = "suspendButton";
            suspendButton.UseVisualStyleBackColor = true;
            suspendButton.Click += new System.EventHandler(this.suspendButton_Click);
            // 
            // refreshButton
            // 
            resources.ApplyResources(refreshButton, "refreshButton");
            refreshButton.Name = "refreshButton";
            sToolTip.SetToolTip(refreshButton, resources.GetString("refreshButton.ToolTip"));
            refreshButton.UseVisualStyleBackColor = true;
            refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // deleteButton
            // 
            resources.ApplyResources(deleteButton, "deleteButton");
            deleteButton.Name = "deleteButton";
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // rebootButton
            // 
            resources.ApplyResources(rebootButton, "rebootButton");
            rebootButton.Name = "rebootButton";
            rebootButton.UseVisualStyleBackColor = true;
            rebootButton.Click += new System.EventHandler(this.rebootButton_Click);
            // 
            // reimageButton
            // 
            resources.ApplyResources(reimageButton, "reimageButton");
            reimageButton.Name = "reimageButton";
            reimageButton.UseVisualStyleBackColor = true;
            reimageButton.Click += new System.EventHandler(this.reimageButton_Click);
            // 
            // rdpButton
            // 
            resources.ApplyResources(rdpButton, "rdpButton");
            rdpButton.Name = "rdpButton";
            sToolTip.SetToolTip(rdpButton, resources.GetString("rdpButton.ToolTip"));
            rdpButton.UseVisualStyleBackColor = true;
            rdpButton.Click += new System.EventHandler(this.rdpButton_Click);
            // 
            // diagnosticsButton
            // 
            resources.ApplyResources(diagnosticsButton, "diagnosticsButton");
            diagnosticsButton.Name = "diagnosticsButton";
            sToolTip.SetToolTip(diagnosticsButton, resources.GetString("diagnosticsButton.ToolTip"));
            diagnosticsButton.UseVisualStyleBackColor = true;
            diagnosticsButton.Click += new System.EventHandler(this.diagnosticsButton_Click);
            // 
            // logViewerButton
            // 
            resources.ApplyResources(logViewerButton, "logViewerButton");
            logViewerButton.Name = "logViewerButton";
            sToolTip.SetToolTip(logViewerButton, resources.GetString("logViewerButton.ToolTip"));
            logViewerButton.UseVisualStyleBackColor = true;
            logViewerButton.Click += new System.EventHandler(this.logViewerButton_Click);
            // 
            // rollbackButton
            // 
            resources.ApplyResources(this.rollbackButton, "rollbackButton");
            this.rollbackButton.Name = "rollbackButton";
            this.rollbackButton.UseVisualStyleBackColor = true;
            this.rollbackButton.Click += new System.EventHandler(this.rollbackButton_Click);
            // 
            // RunningCommandPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rollbackButton);
            this.Controls.Add(logViewerButton);
            this.Controls.Add(diagnosticsButton);
            this.Controls.Add(rdpButton);
            this.Controls.Add(reimageButton);
            this.Controls.Add(rebootButton);
            this.Controls.Add(deleteButton);
            this.Controls.Add(configureButton);
            this.Controls.Add(this.upgradeButton);
            this.Controls.Add(suspendButton);
            this.Controls.Add(refreshButton);
            this.DoubleBuffered = true;
            this.Name = "RunningCommandPanel";
            this.ResumeLayout(false);
        }

        #endregion

    }
}
