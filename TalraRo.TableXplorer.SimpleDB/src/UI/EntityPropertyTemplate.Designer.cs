using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    partial class EntityPropertyTemplate
    {
        private System.ComponentModel.IContainer components;
        private TextBox nameTextBox;
        private Panel valuePanel;
        private TextBox valueTextBox;
        private Button removeButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        void InitializeComponent()
        {
            Label valueLabel;

            var resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityPropertyTemplate));
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.valuePanel = new System.Windows.Forms.Panel();
            this.valueTextBox = new System.Windows.Forms.TextBox();
            this.removeButton = new System.Windows.Forms.Button();
            valueLabel = new System.Windows.Forms.Label();
            this.valuePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // valueLabel
            // 
            resources.ApplyResources(valueLabel, "valueLabel");
            valueLabel.Name = "valueLabel";
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // valuePanel
            // 
            this.valuePanel.Controls.Add(this.valueTextBox);
            resources.ApplyResources(this.valuePanel, "valuePanel");
            this.valuePanel.Name = "valuePanel";
            // 
            // valueTextBox
            // 
            resources.ApplyResources(this.valueTextBox, "valueTextBox");
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.valueTextBox_KeyDown);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // EntityPropertyTemplate
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.Controls.Add(valueLabel);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.valuePanel);
            this.Controls.Add(this.nameTextBox);
            this.Name = "EntityPropertyTemplate";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.PropertyTemplate_Load);
            this.valuePanel.ResumeLayout(false);
            this.valuePanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
