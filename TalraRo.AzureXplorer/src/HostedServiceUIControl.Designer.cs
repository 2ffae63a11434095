namespace TalraRo.AzureXplorer {
	partial class HostedServiceUIControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HostedServiceUIControl));
            this.stagingDeployment = new TalraRo.AzureXplorer.UI.DeploymentTemplateUI();
            this.productionDeployment = new TalraRo.AzureXplorer.UI.DeploymentTemplateUI();
            this.swapButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
            tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
            tableLayoutPanel.Controls.Add(this.stagingDeployment, 2, 0);
            tableLayoutPanel.Controls.Add(this.productionDeployment, 0, 0);
            tableLayoutPanel.Controls.Add(this.swapButton, 1, 0);
            tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // stagingDeployment
            // 
            resources.ApplyResources(this.stagingDeployment, "stagingDeployment");
            this.stagingDeployment.Name = "stagingDeployment";
            this.stagingDeployment.Slot = TalraRo.AzureXplorer.Services.ManagementService.DeploymentSlot.Staging;
            // 
            // productionDeployment
            // 
            resources.ApplyResources(this.productionDeployment, "productionDeployment");
            this.productionDeployment.Name = "productionDeployment";
            this.productionDeployment.Slot = TalraRo.AzureXplorer.Services.ManagementService.DeploymentSlot.Production;
            // 
            // swapButton
            // 
            resources.ApplyResources(this.swapButton, "swapButton");
            this.swapButton.Name = "swapButton";
            this.toolTip.SetToolTip(this.swapButton, resources.GetString("swapButton.ToolTip"));
            this.swapButton.UseVisualStyleBackColor = true;
            this.swapButton.Click += new System.EventHandler(this.swapButton_Click);
            // 
            // HostedServiceUIControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayoutPanel);
            this.DoubleBuffered = true;
            this.Name = "HostedServiceUIControl";
            tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

        private TalraRo.AzureXplorer.UI.DeploymentTemplateUI productionDeployment;
        private TalraRo.AzureXplorer.UI.DeploymentTemplateUI stagingDeployment;
        private System.Windows.Forms.Button swapButton;
        private System.Windows.Forms.ToolTip toolTip;
	}
}
