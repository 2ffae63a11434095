namespace TalraRo.AzureXplorer.UI
{
    partial class EditEntityForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.Label partitionKeyLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditEntityForm));
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.addPropertyButton = new System.Windows.Forms.Button();
            this.partitionKeyTextBox = new System.Windows.Forms.TextBox();
            this.rowKeyTextBox = new System.Windows.Forms.TextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip();
            partitionKeyLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label rowKeyLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label label1 = new System.Windows.Forms.Label();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // partitionKeyLabel
            // 
            resources.ApplyResources(partitionKeyLabel, "partitionKeyLabel");
            partitionKeyLabel.Name = "partitionKeyLabel";
            // 
            // rowKeyLabel
            // 
            resources.ApplyResources(rowKeyLabel, "rowKeyLabel");
            rowKeyLabel.Name = "rowKeyLabel";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
            this.flowLayoutPanel.Controls.Add(this.addPropertyButton);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // addPropertyButton
            // 
            resources.ApplyResources(this.addPropertyButton, "addPropertyButton");
            this.addPropertyButton.Name = "addPropertyButton";
            this.toolTip.SetToolTip(this.addPropertyButton, resources.GetString("addPropertyButton.ToolTip"));
            this.addPropertyButton.UseVisualStyleBackColor = true;
            this.addPropertyButton.Click += new System.EventHandler(this.addPropertyButton_Click);
            // 
            // partitionKeyTextBox
            // 
            resources.ApplyResources(this.partitionKeyTextBox, "partitionKeyTextBox");
            this.partitionKeyTextBox.Name = "partitionKeyTextBox";
            this.partitionKeyTextBox.TextChanged += new System.EventHandler(this.partitionKeyTextBox_TextChanged);
            // 
            // rowKeyTextBox
            // 
            resources.ApplyResources(this.rowKeyTextBox, "rowKeyTextBox");
            this.rowKeyTextBox.Name = "rowKeyTextBox";
            this.rowKeyTextBox.TextChanged += new System.EventHandler(this.partitionKeyTextBox_TextChanged);
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // EditEntityForm
            // 
            this.AcceptButton = this.saveButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(label1);
            this.Controls.Add(this.flowLayoutPanel);
            this.Controls.Add(this.rowKeyTextBox);
            this.Controls.Add(rowKeyLabel);
            this.Controls.Add(this.partitionKeyTextBox);
            this.Controls.Add(partitionKeyLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditEntityForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.EditEntityForm_Load);
            this.flowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox partitionKeyTextBox;
        private System.Windows.Forms.TextBox rowKeyTextBox;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button addPropertyButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
        private System.Windows.Forms.ToolTip toolTip;
    }
}
