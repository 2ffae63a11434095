/*
 * A settings panel that edits a TableGeneratorParameters object, which it reads and writes through
 * Parameters.As. _Loading copies the row count, delete flag and destination into the controls.
 * Each control's change event calls NotifyChanged, and _NotifyChanged copies the control values
 * back into the same object. The table list holds only the destination that is already set, so the
 * user cannot pick a different table here.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class TableDesigner : BaseDesigner
    {
        public TableDesigner(GeneratorParameters @params) : base(@params)
        {
            InitializeComponent();
        }

        #region Overrides

        /// <summary>
        /// Reads the controls back into the shared parameters. The cast to int cannot overflow
        /// because the spin box limits its value to 1 through 1,000,000.
        /// </summary>
        protected override void _NotifyChanged()
        {
            var p = Parameters.As<TableGeneratorParameters>();

            p.RowCount = (int)rowCountNumericUpDown.Value;
            p.DeleteExistingData = deleteExistingCheckBox.Checked;
            p.Destination = (string)tableComboBox.SelectedItem;
        }

        protected override void _Loading()
        {
            var p = Parameters.As<TableGeneratorParameters>();

            // p.RowCount must lie between 1 and 1,000,000, because NumericUpDown throws when Value
            // is set outside its Minimum and Maximum.
            rowCountNumericUpDown.Value = p.RowCount;
            deleteExistingCheckBox.Checked = p.DeleteExistingData;
            // The one-element array makes the current destination the only item that can be bound,
            // so SelectedItem in _NotifyChanged returns it.
            tableComboBox.DataSource = new[]
                {
                    p.Destination
                };
        }

        #endregion

        /// <summary>
        /// All three handlers call the base NotifyChanged, so any edit in the panel reaches the
        /// parameters object.
        /// </summary>
        private void rowCountNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void deleteExistingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.NumericUpDown rowCountNumericUpDown;
        private System.Windows.Forms.CheckBox deleteExistingCheckBox;
        private System.Windows.Forms.ComboBox tableComboBox;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.Windows.Forms.Label rowCountLabel;
            System.Windows.Forms.Label tableLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableDesigner));
            rowCountLabel = new System.Windows.Forms.Label();
            this.rowCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deleteExistingCheckBox = new System.Windows.Forms.CheckBox();
            tableLabel = new System.Windows.Forms.Label();
            this.tableComboBox = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.rowCountNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // rowCountLabel
            // 
            resources.ApplyResources(rowCountLabel, "rowCountLabel");
            rowCountLabel.Name = "rowCountLabel";
            // 
            // tableLabel
            // 
            resources.ApplyResources(tableLabel, "tableLabel");
            tableLabel.Name = "tableLabel";
            // 
            // rowCountNumericUpDown
            // 
            resources.ApplyResources(this.rowCountNumericUpDown, "rowCountNumericUpDown");
            this.rowCountNumericUpDown.Maximum = new decimal(new int[] {1000000,
            0,
            0,
            0});
            this.rowCountNumericUpDown.Minimum = new decimal(new int[] {1,
            0,
            0,
            0});
            this.rowCountNumericUpDown.Name = "rowCountNumericUpDown";
            this.rowCountNumericUpDown.Value = new decimal(new int[] {1,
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
            // tableComboBox
            // 
            this.tableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.tableComboBox, "tableComboBox");
            this.tableComboBox.Name = "tableComboBox";
            this.tableComboBox.SelectedIndexChanged += new System.EventHandler(this.tableComboBox_SelectedIndexChanged);
            // 
            // TableDesigner
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.tableComboBox);
            this.Controls.Add(tableLabel);
            this.Controls.Add(this.deleteExistingCheckBox);
            this.Controls.Add(this.rowCountNumericUpDown);
            this.Controls.Add(rowCountLabel);
            this.Name = "TableDesigner";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.rowCountNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
