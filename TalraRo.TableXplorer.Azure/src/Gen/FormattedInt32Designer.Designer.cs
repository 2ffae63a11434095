using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen
{
    internal class FormattedInt32Designer : BaseDesigner
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private NumericUpDown deltaNumericUpDown;
        private Label deltaLabel;
        private RadioButton sequentialRadioButton;
        private RadioButton randomRadioButton;
        private NumericUpDown maxNumericUpDown;
        private NumericUpDown minNumericUpDown;
        private TextBox formatTextBox;

        public FormattedInt32Designer(GeneratorParameters @params)
            : base(@params)
        {
            // required by winforms designer
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            var @params = Parameters.As<FormattedInt32GeneratorParameters>();
            @params.Low = (int)((long)minNumericUpDown.Value);
            @params.High = (int)((long)maxNumericUpDown.Value);
            @params.Format = formatTextBox.Text.Trim();
            @params.IsSequential = sequentialRadioButton.Checked;

            if (@params.IsSequential)
            {
                @params.Increment = (int)((long)deltaNumericUpDown.Value);
            }
        }

        protected override void _Loading()
        {
            var @params = Parameters.As<FormattedInt32GeneratorParameters>();
            minNumericUpDown.Value = @params.Low;
            maxNumericUpDown.Value = @params.High;
            formatTextBox.Text = @params.Format;
            sequentialRadioButton.Checked = @params.IsSequential;
            deltaNumericUpDown.Value = @params.Increment;
        }

        private void minNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void maxNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void sequentialRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            deltaLabel.Enabled = deltaNumericUpDown.Enabled = sequentialRadioButton.Checked;
            NotifyChanged();
        }

        private void deltaNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void formatTextBox_Leave(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.GroupBox groupBox;
            System.Windows.Forms.GroupBox minMaxGroupBox;
            System.Windows.Forms.Label formatLabel;
            System.Windows.Forms.Label maxLabel;
            System.Windows.Forms.Label minLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormattedInt32Designer));
            this.deltaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deltaLabel = new System.Windows.Forms.Label();
            this.sequentialRadioButton = new System.Windows.Forms.RadioButton();
            this.randomRadioButton = new System.Windows.Forms.RadioButton();
            this.formatTextBox = new System.Windows.Forms.TextBox();
            this.maxNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.minNumericUpDown = new System.Windows.Forms.NumericUpDown();
            groupBox = new System.Windows.Forms.GroupBox();
            minMaxGroupBox = new System.Windows.Forms.GroupBox();
            formatLabel = new System.Windows.Forms.Label();
            maxLabel = new System.Windows.Forms.Label();
            minLabel = new System.Windows.Forms.Label();
            groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).BeginInit();
            minMaxGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minNumericUpDown)).BeginInit();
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
            32767,
            0,
            0,
            0});
            this.deltaNumericUpDown.Minimum = new decimal(new int[] {
            32768,
            0,
            0,
            -2147483648});
            this.deltaNumericUpDown.Name = "deltaNumericUpDown";
            this.deltaNumericUpDown.ValueChanged += new System.EventHandler(this.deltaNumericUpDown_ValueChanged);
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
            this.sequentialRadioButton.CheckedChanged += new System.EventHandler(this.sequentialRadioButton_CheckedChanged);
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
            minMaxGroupBox.Controls.Add(this.formatTextBox);
            minMaxGroupBox.Controls.Add(formatLabel);
            minMaxGroupBox.Controls.Add(this.maxNumericUpDown);
            minMaxGroupBox.Controls.Add(this.minNumericUpDown);
            minMaxGroupBox.Controls.Add(maxLabel);
            minMaxGroupBox.Controls.Add(minLabel);
            resources.ApplyResources(minMaxGroupBox, "minMaxGroupBox");
            minMaxGroupBox.Name = "minMaxGroupBox";
            minMaxGroupBox.TabStop = false;
            // 
            // formatTextBox
            // 
            resources.ApplyResources(this.formatTextBox, "formatTextBox");
            this.formatTextBox.Name = "formatTextBox";
            this.formatTextBox.Leave += new System.EventHandler(this.formatTextBox_Leave);
            // 
            // formatLabel
            // 
            resources.ApplyResources(formatLabel, "formatLabel");
            formatLabel.Name = "formatLabel";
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
            this.maxNumericUpDown.ValueChanged += new System.EventHandler(this.maxNumericUpDown_ValueChanged);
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
            this.minNumericUpDown.ValueChanged += new System.EventHandler(this.minNumericUpDown_ValueChanged);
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
            // FormattedInt32Designer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox);
            this.Controls.Add(minMaxGroupBox);
            this.Name = "FormattedInt32Designer";
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).EndInit();
            minMaxGroupBox.ResumeLayout(false);
            minMaxGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
