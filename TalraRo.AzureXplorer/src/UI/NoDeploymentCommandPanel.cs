/*
 * A Windows Forms panel with refresh and create buttons whose clicks are forwarded to the
 * DeploymentTemplateUI passed to its constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    class NoDeploymentCommandPanel : UserControl
    {
        /// <summary>
        /// Target of both button handlers.
        /// </summary>
        DeploymentTemplateUI UI;

        private System.ComponentModel.IContainer components = null;

        public NoDeploymentCommandPanel(DeploymentTemplateUI ui)
        {
            InitializeComponent();
            this.UI = ui;

            // This runs after InitializeComponent so that the shell font, or the icon title font
            // when the shell returns null, replaces any font applied from resources.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        void refreshButton_Click(object sender, EventArgs e)
        {
            UI.RefreshDeployment();
        }

        void createButton_Click(object sender, EventArgs e)
        {
            UI.CreateDeployment();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Button refreshButton;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NoDeploymentCommandPanel));
            refreshButton = new Button();
            Button createButton = new Button();
            this.SuspendLayout();
            // 
            // refreshButton
            // 
            resources.ApplyResources(refreshButton, "refreshButton");
            refreshButton.Name = "refreshButton";
            refreshButton.UseVisualStyleBackColor = true;
            refreshButton.Click += new EventHandler(this.refreshButton_Click);
            // 
            // createButton
            // 
            resources.ApplyResources(createButton, "createButton");
            createButton.Name = "createButton";
            createButton.UseVisualStyleBackColor = true;
            createButton.Click += new EventHandler(this.createButton_Click);
            // 
            // NoDeploymentCommandPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(createButton);
            this.Controls.Add(refreshButton);
            this.DoubleBuffered = true;
            this.Name = "NoDeploymentCommandPanel";
            this.ResumeLayout(false);
        }

    }
}
