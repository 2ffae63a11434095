namespace TalraRo.AzureXplorer.UI
{
    partial class PerfCounterConfigForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.Windows.Forms.Label sampleRateLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerfCounterConfigForm));
            this.sampleRateNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.sampleRateComboBox = new System.Windows.Forms.ComboBox();
            this.counterCategoryComboBox = new System.Windows.Forms.ComboBox();
            this.counterNameComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            sampleRateLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label counterCategoryLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label counterNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.sampleRateNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // sampleRateLabel
            // 
            resources.ApplyResources(sampleRateLabel, "sampleRateLabel");
            sampleRateLabel.Name = "sampleRateLabel";
            // 
            // counterCategoryLabel
            // 
            resources.ApplyResources(counterCategoryLabel, "counterCategoryLabel");
            counterCategoryLabel.Name = "counterCategoryLabel";
            // 
            // counterNameLabel
            // 
            resources.ApplyResources(counterNameLabel, "counterNameLabel");
            counterNameLabel.Name = "counterNameLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // sampleRateNumericUpDown
            // 
            resources.ApplyResources(this.sampleRateNumericUpDown, "sampleRateNumericUpDown");
            this.sampleRateNumericUpDown.Maximum = new decimal(new int[] {
            1440,
            0,
            0,
            0});
            this.sampleRateNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.sampleRateNumericUpDown.Name = "sampleRateNumericUpDown";
            this.sampleRateNumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // sampleRateComboBox
            // 
            this.sampleRateComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sampleRateComboBox.Items.AddRange(new object[] {
            resources.GetString("sampleRateComboBox.Items"),
            resources.GetString("sampleRateComboBox.Items1"),
            resources.GetString("sampleRateComboBox.Items2")});
            resources.ApplyResources(this.sampleRateComboBox, "sampleRateComboBox");
            this.sampleRateComboBox.Name = "sampleRateComboBox";
            // 
            // counterCategoryComboBox
            // 
            this.counterCategoryComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.counterCategoryComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.counterCategoryComboBox.DisplayMember = "Item1";
            this.counterCategoryComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.counterCategoryComboBox, "counterCategoryComboBox");
            this.counterCategoryComboBox.Name = "counterCategoryComboBox";
            this.counterCategoryComboBox.ValueMember = "Item2";
            this.counterCategoryComboBox.SelectedIndexChanged += new System.EventHandler(this.counterCategoryComboBox_SelectedIndexChanged);
            this.counterCategoryComboBox.TextChanged += new System.EventHandler(this.counterCategoryComboBox_TextChanged);
            // 
            // counterNameComboBox
            // 
            this.counterNameComboBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.counterNameComboBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.counterNameComboBox.DisplayMember = "Item1";
            this.counterNameComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.counterNameComboBox, "counterNameComboBox");
            this.counterNameComboBox.Name = "counterNameComboBox";
            this.counterNameComboBox.ValueMember = "Item2";
            this.counterNameComboBox.SelectedIndexChanged += new System.EventHandler(this.counterNameComboBox_SelectedIndexChanged);
            this.counterNameComboBox.TextChanged += new System.EventHandler(this.counterNameComboBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // PerfCounterConfigForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.counterNameComboBox);
            this.Controls.Add(counterNameLabel);
            this.Controls.Add(this.counterCategoryComboBox);
            this.Controls.Add(counterCategoryLabel);
            this.Controls.Add(this.sampleRateComboBox);
            this.Controls.Add(this.sampleRateNumericUpDown);
            this.Controls.Add(sampleRateLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PerfCounterConfigForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PerfCounterForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.sampleRateNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.NumericUpDown sampleRateNumericUpDown;
        private System.Windows.Forms.ComboBox sampleRateComboBox;
        private System.Windows.Forms.ComboBox counterCategoryComboBox;
        private System.Windows.Forms.ComboBox counterNameComboBox;
        private System.Windows.Forms.Button okButton;
    }
}
