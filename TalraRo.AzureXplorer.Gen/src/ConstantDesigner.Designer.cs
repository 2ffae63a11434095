namespace TalraRo.AzureXplorer.Gen {

    partial class ConstantDesigner {

        private global::System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            var resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ConstantDesigner));
            this.valueTextBox = new global::System.Windows.Forms.TextBox();
            var valueLabel = new global::System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // valueLabel
            // 
            resources.ApplyResources(valueLabel, "valueLabel");
            valueLabel.Name = "valueLabel";
            // 
            // valueTextBox
            // 
            resources.ApplyResources(this.valueTextBox, "valueTextBox");
            this.valueTextBox.Name = "valueTextBox";
            this.valueTextBox.Leave += new global::System.EventHandler(this.valueTextBox_Leave);
            // 
            // ConstantDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.valueTextBox);
            this.Controls.Add(valueLabel);
            this.Name = "ConstantDesigner";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private global::System.Windows.Forms.TextBox valueTextBox;
    }
}
