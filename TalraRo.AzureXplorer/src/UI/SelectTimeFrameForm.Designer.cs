namespace TalraRo.AzureXplorer.UI
{
    partial class SelectTimeFrameForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">
        ///   <c>true</c> if managed resources should be disposed; otherwise, <c>false</c>.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectTimeFrameForm));
            this.fromAbsoluteDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.fromRelativeDescLabel = new System.Windows.Forms.Label();
            this.fromRelativeComboBox = new System.Windows.Forms.ComboBox();
            this.fromRelativeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.fromAbsoluteRadioButton = new System.Windows.Forms.RadioButton();
            this.fromRelativeRadioButton = new System.Windows.Forms.RadioButton();
            this.fromNoChangeRadioButton = new System.Windows.Forms.RadioButton();
            this.toAbsoluteDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.toRelativeDescLabel = new System.Windows.Forms.Label();
            this.toRelativeComboBox = new System.Windows.Forms.ComboBox();
            this.toRelativeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.toAbsoluteRadioButton = new System.Windows.Forms.RadioButton();
            this.toRelativeRadioButton = new System.Windows.Forms.RadioButton();
            this.toNoChangeRadioButton = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.GroupBox fromGroupBox;
            System.Windows.Forms.GroupBox toGroupBox;
            cancelButton = new System.Windows.Forms.Button();
            fromGroupBox = new System.Windows.Forms.GroupBox();
            toGroupBox = new System.Windows.Forms.GroupBox();
            fromGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fromRelativeNumericUpDown)).BeginInit();
            toGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toRelativeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // fromGroupBox
            // 
            fromGroupBox.Controls.Add(this.fromAbsoluteDateTimePicker);
            fromGroupBox.Controls.Add(this.fromRelativeDescLabel);
            fromGroupBox.Controls.Add(this.fromRelativeComboBox);
            fromGroupBox.Controls.Add(this.fromRelativeNumericUpDown);
            fromGroupBox.Controls.Add(this.fromAbsoluteRadioButton);
            fromGroupBox.Controls.Add(this.fromRelativeRadioButton);
            fromGroupBox.Controls.Add(this.fromNoChangeRadioButton);
            resources.ApplyResources(fromGroupBox, "fromGroupBox");
            fromGroupBox.Name = "fromGroupBox";
            fromGroupBox.TabStop = false;
            // 
            // fromAbsoluteDateTimePicker
            // 
            resources.ApplyResources(this.fromAbsoluteDateTimePicker, "fromAbsoluteDateTimePicker");
            this.fromAbsoluteDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.fromAbsoluteDateTimePicker.Name = "fromAbsoluteDateTimePicker";
            // 
            // fromRelativeDescLabel
            // 
            resources.ApplyResources(this.fromRelativeDescLabel, "fromRelativeDescLabel");
            this.fromRelativeDescLabel.Name = "fromRelativeDescLabel";
            // 
            // fromRelativeComboBox
            // 
            this.fromRelativeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.fromRelativeComboBox, "fromRelativeComboBox");
            this.fromRelativeComboBox.Items.AddRange(new object[] {
            resources.GetString("fromRelativeComboBox.Items"),
            resources.GetString("fromRelativeComboBox.Items1")});
            this.fromRelativeComboBox.Name = "fromRelativeComboBox";
            // 
            // fromRelativeNumericUpDown
            // 
            resources.ApplyResources(this.fromRelativeNumericUpDown, "fromRelativeNumericUpDown");
            this.fromRelativeNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.fromRelativeNumericUpDown.Name = "fromRelativeNumericUpDown";
            this.fromRelativeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // fromAbsoluteRadioButton
            // 
            resources.ApplyResources(this.fromAbsoluteRadioButton, "fromAbsoluteRadioButton");
            this.fromAbsoluteRadioButton.Name = "fromAbsoluteRadioButton";
            this.fromAbsoluteRadioButton.UseVisualStyleBackColor = true;
            this.fromAbsoluteRadioButton.CheckedChanged += new System.EventHandler(this.fromAbsoluteRadioButton_CheckedChanged);
            // 
            // fromRelativeRadioButton
            // 
            resources.ApplyResources(this.fromRelativeRadioButton, "fromRelativeRadioButton");
            this.fromRelativeRadioButton.Name = "fromRelativeRadioButton";
            this.fromRelativeRadioButton.UseVisualStyleBackColor = true;
            this.fromRelativeRadioButton.CheckedChanged += new System.EventHandler(this.fromRelativeRadioButton_CheckedChanged);
            // 
            // fromNoChangeRadioButton
            // 
            resources.ApplyResources(this.fromNoChangeRadioButton, "fromNoChangeRadioButton");
            this.fromNoChangeRadioButton.Checked = true;
            this.fromNoChangeRadioButton.Name = "fromNoChangeRadioButton";
            this.fromNoChangeRadioButton.TabStop = true;
            this.fromNoChangeRadioButton.UseVisualStyleBackColor = true;
            this.fromNoChangeRadioButton.CheckedChanged += new System.EventHandler(this.fromNoChangeRadioButton_CheckedChanged);
            // 
            // toGroupBox
            // 
            toGroupBox.Controls.Add(this.toAbsoluteDateTimePicker);
            toGroupBox.Controls.Add(this.toRelativeDescLabel);
            toGroupBox.Controls.Add(this.toRelativeComboBox);
            toGroupBox.Controls.Add(this.toRelativeNumericUpDown);
            toGroupBox.Controls.Add(this.toAbsoluteRadioButton);
            toGroupBox.Controls.Add(this.toRelativeRadioButton);
            toGroupBox.Controls.Add(this.toNoChangeRadioButton);
            resources.ApplyResources(toGroupBox, "toGroupBox");
            toGroupBox.Name = "toGroupBox";
            toGroupBox.TabStop = false;
            // 
            // toAbsoluteDateTimePicker
            // 
            resources.ApplyResources(this.toAbsoluteDateTimePicker, "toAbsoluteDateTimePicker");
            this.toAbsoluteDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.toAbsoluteDateTimePicker.Name = "toAbsoluteDateTimePicker";
            // 
            // toRelativeDescLabel
            // 
            resources.ApplyResources(this.toRelativeDescLabel, "toRelativeDescLabel");
            this.toRelativeDescLabel.Name = "toRelativeDescLabel";
            // 
            // toRelativeComboBox
            // 
            this.toRelativeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.toRelativeComboBox, "toRelativeComboBox");
            this.toRelativeComboBox.Items.AddRange(new object[] {
            resources.GetString("toRelativeComboBox.Items"),
            resources.GetString("toRelativeComboBox.Items1")});
            this.toRelativeComboBox.Name = "toRelativeComboBox";
            // 
            // toRelativeNumericUpDown
            // 
            resources.ApplyResources(this.toRelativeNumericUpDown, "toRelativeNumericUpDown");
            this.toRelativeNumericUpDown.Maximum = new decimal(new int[] {
            9999,
            0,
            0,
            0});
            this.toRelativeNumericUpDown.Name = "toRelativeNumericUpDown";
            this.toRelativeNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // toAbsoluteRadioButton
            // 
            resources.ApplyResources(this.toAbsoluteRadioButton, "toAbsoluteRadioButton");
            this.toAbsoluteRadioButton.Name = "toAbsoluteRadioButton";
            this.toAbsoluteRadioButton.UseVisualStyleBackColor = true;
            this.toAbsoluteRadioButton.CheckedChanged += new System.EventHandler(this.toAbsoluteRadioButton_CheckedChanged);
            // 
            // toRelativeRadioButton
            // 
            resources.ApplyResources(this.toRelativeRadioButton, "toRelativeRadioButton");
            this.toRelativeRadioButton.Name = "toRelativeRadioButton";
            this.toRelativeRadioButton.UseVisualStyleBackColor = true;
            this.toRelativeRadioButton.CheckedChanged += new System.EventHandler(this.toRelativeRadioButton_CheckedChanged);
            // 
            // toNoChangeRadioButton
            // 
            resources.ApplyResources(this.toNoChangeRadioButton, "toNoChangeRadioButton");
            this.toNoChangeRadioButton.Checked = true;
            this.toNoChangeRadioButton.Name = "toNoChangeRadioButton";
            this.toNoChangeRadioButton.TabStop = true;
            this.toNoChangeRadioButton.UseVisualStyleBackColor = true;
            this.toNoChangeRadioButton.CheckedChanged += new System.EventHandler(this.toNoChangeRadioButton_CheckedChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // SelectTimeFrameForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(toGroupBox);
            this.Controls.Add(fromGroupBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectTimeFrameForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SelectTimeFrameForm_Load);
            fromGroupBox.ResumeLayout(false);
            fromGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fromRelativeNumericUpDown)).EndInit();
            toGroupBox.ResumeLayout(false);
            toGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toRelativeNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.NumericUpDown fromRelativeNumericUpDown;
        private System.Windows.Forms.RadioButton fromAbsoluteRadioButton;
        private System.Windows.Forms.RadioButton fromRelativeRadioButton;
        private System.Windows.Forms.RadioButton fromNoChangeRadioButton;
        private System.Windows.Forms.ComboBox fromRelativeComboBox;
        private System.Windows.Forms.DateTimePicker fromAbsoluteDateTimePicker;
        private System.Windows.Forms.Label fromRelativeDescLabel;
        private System.Windows.Forms.DateTimePicker toAbsoluteDateTimePicker;
        private System.Windows.Forms.Label toRelativeDescLabel;
        private System.Windows.Forms.ComboBox toRelativeComboBox;
        private System.Windows.Forms.NumericUpDown toRelativeNumericUpDown;
        private System.Windows.Forms.RadioButton toAbsoluteRadioButton;
        private System.Windows.Forms.RadioButton toRelativeRadioButton;
        private System.Windows.Forms.RadioButton toNoChangeRadioButton;
    }
}
