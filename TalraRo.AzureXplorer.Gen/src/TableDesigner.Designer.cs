using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen
{
    internal class TableDesigner : BaseDesigner
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private NumericUpDown rowCountNumericUpDown;
        private CheckBox deleteExistingCheckBox;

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
            System.Windows.Forms.Label rowCountLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableDesigner));
            this.rowCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deleteExistingCheckBox = new System.Windows.Forms.CheckBox();
            rowCountLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.rowCountNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // rowCountLabel
            // 
            resources.ApplyResources(rowCountLabel, "rowCountLabel");
            rowCountLabel.Name = "rowCountLabel";
            // 
            // rowCountNumericUpDown
            // 
            resources.ApplyResources(this.rowCountNumericUpDown, "rowCountNumericUpDown");
            this.rowCountNumericUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.rowCountNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.rowCountNumericUpDown.Name = "rowCountNumericUpDown";
            this.rowCountNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.rowCountNumericUpDown.ValueChanged += new System.EventHandler(this.rowCountNumericUpDown_ValueChanged);
            // 
            // deleteExistingCheckBox
            // 
            resources.ApplyResources(this.deleteExistingCheckBox, "deleteExistingCheckBox");
            this.deleteExistingCheckBox.Name = "deleteExistingCheckBox";
            this.deleteExistingCheckBox.UseVisualStyleBackColor = true;
            this.deleteExistingCheckBox.CheckedChanged += new System.EventHandler(this.deleteExistingCheckBox_CheckedChanged);
            // 
            // TableDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.deleteExistingCheckBox);
            this.Controls.Add(this.rowCountNumericUpDown);
            this.Controls.Add(rowCountLabel);
            this.Name = "TableDesigner";
            ((System.ComponentModel.ISupportInitialize)(this.rowCountNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        public TableDesigner(GeneratorParameters @params)
            : base(@params)
        {
            // required by winforms designer
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            var @params = Parameters.As<TableGeneratorParameters>();
            @params.RowCount = (int)((long)rowCountNumericUpDown.Value);
            @params.DeleteExistingData = deleteExistingCheckBox.Checked;
        }

        protected override void _Loading()
        {
            var @params = Parameters.As<TableGeneratorParameters>();
            rowCountNumericUpDown.Value = @params.RowCount;
            deleteExistingCheckBox.Checked = @params.DeleteExistingData;
        }

        private void rowCountNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void deleteExistingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }
    }
}
