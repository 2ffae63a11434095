using System.Windows.Forms;
namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal partial class DateTimeDesigner
    {
        #region Code

        /// <summary><see cref="System.ComponentModel.IContainer"/></summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary><see cref="DateTimePicker"/></summary>
        private DateTimePicker maxDateTimePicker;
        private DateTimePicker minDateTimePicker;
        private NumericUpDown deltaNumericUpDown;
        private RadioButton deltaRadioButton;
        private RadioButton randomRadioButton;
        private Label deltaLabel;

        #endregion Code

        #region Dispose

        /// <summary><see cref="System.ComponentModel.Component.Dispose(bool)"/></summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.GroupBox minMaxGroupBox;
            System.Windows.Forms.GroupBox groupBox;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DateTimeDesigner));
            this.maxDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.minDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.deltaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deltaLabel = new System.Windows.Forms.Label();
            this.deltaRadioButton = new System.Windows.Forms.RadioButton();
            this.randomRadioButton = new System.Windows.Forms.RadioButton();
            minMaxGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Label maxLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label minLabel = new System.Windows.Forms.Label();
            groupBox = new System.Windows.Forms.GroupBox();
            minMaxGroupBox.SuspendLayout();
            groupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // minMaxGroupBox
            // 
            minMaxGroupBox.Controls.Add(this.maxDateTimePicker);
            minMaxGroupBox.Controls.Add(this.minDateTimePicker);
            minMaxGroupBox.Controls.Add(maxLabel);
            minMaxGroupBox.Controls.Add(minLabel);
            resources.ApplyResources(minMaxGroupBox, "minMaxGroupBox");
            minMaxGroupBox.Name = "minMaxGroupBox";
            minMaxGroupBox.TabStop = false;
            // 
            // maxDateTimePicker
            // 
            this.maxDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.maxDateTimePicker, "maxDateTimePicker");
            this.maxDateTimePicker.Name = "maxDateTimePicker";
            this.maxDateTimePicker.ValueChanged += new System.EventHandler(this.maxDateTimePicker_ValueChanged);
            // 
            // minDateTimePicker
            // 
            this.minDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            resources.ApplyResources(this.minDateTimePicker, "minDateTimePicker");
            this.minDateTimePicker.Name = "minDateTimePicker";
            this.minDateTimePicker.ValueChanged += new System.EventHandler(this.minDateTimePicker_ValueChanged);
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
            // groupBox
            // 
            groupBox.Controls.Add(this.deltaNumericUpDown);
            groupBox.Controls.Add(this.deltaLabel);
            groupBox.Controls.Add(this.deltaRadioButton);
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
            this.deltaNumericUpDown.ValueChanged += new System.EventHandler(this.deltaNumericUpDown_ValueChanged);
            // 
            // deltaLabel
            // 
            resources.ApplyResources(this.deltaLabel, "deltaLabel");
            this.deltaLabel.Name = "deltaLabel";
            // 
            // deltaRadioButton
            // 
            resources.ApplyResources(this.deltaRadioButton, "deltaRadioButton");
            this.deltaRadioButton.Name = "deltaRadioButton";
            this.deltaRadioButton.UseVisualStyleBackColor = true;
            this.deltaRadioButton.CheckedChanged += new System.EventHandler(this.deltaRadioButton_CheckedChanged);
            // 
            // randomRadioButton
            // 
            resources.ApplyResources(this.randomRadioButton, "randomRadioButton");
            this.randomRadioButton.Checked = true;
            this.randomRadioButton.Name = "randomRadioButton";
            this.randomRadioButton.TabStop = true;
            this.randomRadioButton.UseVisualStyleBackColor = true;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(groupBox);
            this.Controls.Add(minMaxGroupBox);
            this.Name = "DateTimeDesigner";
            minMaxGroupBox.ResumeLayout(false);
            minMaxGroupBox.PerformLayout();
            groupBox.ResumeLayout(false);
            groupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion InitializeComponent
    }
}
