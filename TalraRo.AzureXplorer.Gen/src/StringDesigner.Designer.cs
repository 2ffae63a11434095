namespace TalraRo.AzureXplorer.Gen {

    partial class StringDesigner  {

        private global::System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            var resources = new global::System.ComponentModel.ComponentResourceManager(typeof(StringDesigner));
            this.numericUpDown = new global::System.Windows.Forms.NumericUpDown();
            var maxLengthLabel = new global::System.Windows.Forms.Label();
            ((global::System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // maxLengthLabel
            // 
            resources.ApplyResources(maxLengthLabel, "maxLengthLabel");
            maxLengthLabel.Name = "maxLengthLabel";
            // 
            // numericUpDown
            // 
            resources.ApplyResources(this.numericUpDown, "numericUpDown");
            this.numericUpDown.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.ValueChanged += new global::System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // StringDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDown);
            this.Controls.Add(maxLengthLabel);
            this.Name = "StringDesigner";
            ((global::System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private global::System.Windows.Forms.NumericUpDown numericUpDown;
    }
}
