namespace TalraRo.AzureXplorer.Gen
{
    partial class IdentityDesigner
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IdentityDesigner));
            this.guidRadioButton = new System.Windows.Forms.RadioButton();
            this.autoIncRadioButton = new System.Windows.Forms.RadioButton();
            this.maxNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.minNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxLabel = new System.Windows.Forms.Label();
            this.minLabel = new System.Windows.Forms.Label();
            this.deltaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deltaLabel = new System.Windows.Forms.Label();
            this.formatLabel = new System.Windows.Forms.Label();
            this.formatTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // guidRadioButton
            // 
            resources.ApplyResources(this.guidRadioButton, "guidRadioButton");
            this.guidRadioButton.Checked = true;
            this.guidRadioButton.Name = "guidRadioButton";
            this.guidRadioButton.TabStop = true;
            this.guidRadioButton.UseVisualStyleBackColor = true;
            // 
            // autoIncRadioButton
            // 
            resources.ApplyResources(this.autoIncRadioButton, "autoIncRadioButton");
            this.autoIncRadioButton.Name = "autoIncRadioButton";
            this.autoIncRadioButton.UseVisualStyleBackColor = true;
            this.autoIncRadioButton.CheckedChanged += new System.EventHandler(this.autoIncRadioButton_CheckedChanged);
            // 
            // maxNumericUpDown
            // 
            resources.ApplyResources(this.maxNumericUpDown, "maxNumericUpDown");
            this.maxNumericUpDown.Maximum = new decimal(new int[] {int.MaxValue,0,0,0});
            this.maxNumericUpDown.Minimum = new decimal(new int[] {int.MinValue, 0, 0, int.MinValue});
            this.maxNumericUpDown.Name = "maxNumericUpDown";
            this.maxNumericUpDown.ValueChanged += new System.EventHandler(this.maxNumericUpDown_ValueChanged);
            // 
            // minNumericUpDown
            // 
            resources.ApplyResources(this.minNumericUpDown, "minNumericUpDown");
            this.minNumericUpDown.Maximum = new decimal(new int[] {int.MaxValue,0,0,0});
            this.minNumericUpDown.Minimum = new decimal(new int[] {int.MinValue, 0, 0, int.MinValue});
            this.minNumericUpDown.Name = "minNumericUpDown";
            this.minNumericUpDown.ValueChanged += new System.EventHandler(this.minNumericUpDown_ValueChanged);
            // 
            // maxLabel
            // 
            resources.ApplyResources(this.maxLabel, "maxLabel");
            this.maxLabel.Name = "maxLabel";
            // 
            // minLabel
            // 
            resources.ApplyResources(this.minLabel, "minLabel");
            this.minLabel.Name = "minLabel";
            // 
            // deltaNumericUpDown
            // 
            resources.ApplyResources(this.deltaNumericUpDown, "deltaNumericUpDown");
            this.deltaNumericUpDown.Maximum = new decimal(new int[] {short.MaxValue,0,0,0});
            this.deltaNumericUpDown.Minimum = new decimal(new int[] {32768,0,0,int.MinValue});
            this.deltaNumericUpDown.Name = "deltaNumericUpDown";
            this.deltaNumericUpDown.ValueChanged += new System.EventHandler(this.deltaNumericUpDown_ValueChanged);
            // 
            // deltaLabel
            // 
            resources.ApplyResources(this.deltaLabel, "deltaLabel");
            this.deltaLabel.Name = "deltaLabel";
            // 
            // formatLabel
            // 
            resources.ApplyResources(this.formatLabel, "formatLabel");
            this.formatLabel.Name = "formatLabel";
            // 
            // formatTextBox
            // 
            resources.ApplyResources(this.formatTextBox, "formatTextBox");
            this.formatTextBox.Name = "formatTextBox";
            this.formatTextBox.Leave += new System.EventHandler(this.formatTextBox_Leave);
            // 
            // IdentityDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formatTextBox);
            this.Controls.Add(this.formatLabel);
            this.Controls.Add(this.deltaNumericUpDown);
            this.Controls.Add(this.deltaLabel);
            this.Controls.Add(this.maxNumericUpDown);
            this.Controls.Add(this.minNumericUpDown);
            this.Controls.Add(this.maxLabel);
            this.Controls.Add(this.minLabel);
            this.Controls.Add(this.autoIncRadioButton);
            this.Controls.Add(this.guidRadioButton);
            this.Name = "IdentityDesigner";
            ((System.ComponentModel.ISupportInitialize)(this.maxNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deltaNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.RadioButton guidRadioButton;
        private System.Windows.Forms.RadioButton autoIncRadioButton;
        private System.Windows.Forms.NumericUpDown maxNumericUpDown;
        private System.Windows.Forms.NumericUpDown minNumericUpDown;
        private System.Windows.Forms.Label maxLabel;
        private System.Windows.Forms.Label minLabel;
        private System.Windows.Forms.NumericUpDown deltaNumericUpDown;
        private System.Windows.Forms.Label deltaLabel;
        private System.Windows.Forms.Label formatLabel;
        private System.Windows.Forms.TextBox formatTextBox;
    }
}
