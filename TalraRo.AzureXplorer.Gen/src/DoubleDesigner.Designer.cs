namespace TalraRo.AzureXplorer.Gen {

    partial class DoubleDesigner {

        private global::System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            var resources = new global::System.ComponentModel.ComponentResourceManager(typeof(DoubleDesigner));
            this.deltaNumericUpDown = new global::System.Windows.Forms.NumericUpDown();
            this.deltaLabel = new global::System.Windows.Forms.Label();
            this.sequentialRadioButton = new global::System.Windows.Forms.RadioButton();
            this.randomRadioButton = new global::System.Windows.Forms.RadioButton();
            this.maxNumericUpDown = new global::System.Windows.Forms.NumericUpDown();
            this.minNumericUpDown = new global::System.Windows.Forms.NumericUpDown();
            var groupBox = new global::System.Windows.Forms.GroupBox();
            var minMaxGroupBox = new global::System.Windows.Forms.GroupBox();
            var maxLabel = new global::System.Windows.Forms.Label();
            var minLabel = new global::System.Windows.Forms.Label();
            groupBox.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).BeginInit();
            minMaxGroupBox.SuspendLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.minNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            groupBox.Controls.Add(this.deltaNumericUpDown);
            groupBox.Controls.Add(this.deltaLabel);
            groupBox.Controls.Add(this.sequentialRadioButton);
            groupBox.Controls.Add(this.randomRadioButton);
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            // 
            // deltaNumericUpDown
            // 
            resources.ApplyResources(this.deltaNumericUpDown, "deltaNumericUpDown");
            this.deltaNumericUpDown.Maximum = new decimal(new int[] {
            65565,
            0,
            0,
            0});
            this.deltaNumericUpDown.Minimum = new decimal(new int[] {
            65565,
            0,
            0,
            -2147483648});
            this.deltaNumericUpDown.Name = "deltaNumericUpDown";
            this.deltaNumericUpDown.ValueChanged += new global::System.EventHandler(this.deltaNumericUpDown_ValueChanged);
            // 
            // deltaLabel
            // 
            resources.ApplyResources(this.deltaLabel, "deltaLabel");
            this.deltaLabel.Name = "deltaLabel";
            // 
            // sequentialRadioButton
            // 
            resources.ApplyResources(this.sequentialRadioButton, "sequentialRadioButton");
            this.sequentialRadioButton.Name = "sequentialRadioButton";
            this.sequentialRadioButton.UseVisualStyleBackColor = true;
            this.sequentialRadioButton.CheckedChanged += new global::System.EventHandler(this.sequentialRadioButton_CheckedChanged);
            // 
            // randomRadioButton
            // 
            resources.ApplyResources(this.randomRadioButton, "randomRadioButton");
            this.randomRadioButton.Checked = true;
            this.randomRadioButton.Name = "randomRadioButton";
            this.randomRadioButton.TabStop = true;
            this.randomRadioButton.UseVisualStyleBackColor = true;
            // 
            // minMaxGroupBox
            // 
            minMaxGroupBox.Controls.Add(this.maxNumericUpDown);
            minMaxGroupBox.Controls.Add(this.minNumericUpDown);
            minMaxGroupBox.Controls.Add(maxLabel);
            minMaxGroupBox.Controls.Add(minLabel);
            resources.ApplyResources(minMaxGroupBox, "minMaxGroupBox");
            minMaxGroupBox.Name = "minMaxGroupBox";
            minMaxGroupBox.TabStop = false;
            // 
            // maxNumericUpDown
            // 
            resources.ApplyResources(this.maxNumericUpDown, "maxNumericUpDown");
            this.maxNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.maxNumericUpDown.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.maxNumericUpDown.Name = "maxNumericUpDown";
            this.maxNumericUpDown.ValueChanged += new global::System.EventHandler(this.maxNumericUpDown_ValueChanged);
            // 
            // minNumericUpDown
            // 
            resources.ApplyResources(this.minNumericUpDown, "minNumericUpDown");
            this.minNumericUpDown.Maximum = new decimal(new int[] {
            2147483647,
            0,
            0,
            0});
            this.minNumericUpDown.Minimum = new decimal(new int[] {
            -2147483648,
            0,
            0,
            -2147483648});
            this.minNumericUpDown.Name = "minNumericUpDown";
            this.minNumericUpDown.ValueChanged += new global::System.EventHandler(this.minNumericUpDown_ValueChanged);
            // 
            // maxLabel
            // 
            resources.ApplyResources(maxLabel, "maxLabel");
            maxLabel.Name = "maxLabel";
            // 
            // minLabel
            // 
            resources.ApplyResources(minLabel, "minLabel");
            minLabel.Name = "minLabel";
            // 
            // DoubleDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox);
            this.Controls.Add(minMaxGroupBox);
            this.Name = "DoubleDesigner";
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).EndInit();
            minMaxGroupBox.ResumeLayout(false);
            minMaxGroupBox.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.minNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        private global::System.Windows.Forms.NumericUpDown deltaNumericUpDown;
        private global::System.Windows.Forms.Label deltaLabel;
        private global::System.Windows.Forms.RadioButton sequentialRadioButton;
        private global::System.Windows.Forms.RadioButton randomRadioButton;
        private global::System.Windows.Forms.NumericUpDown maxNumericUpDown;
        private global::System.Windows.Forms.NumericUpDown minNumericUpDown;
    }
}
