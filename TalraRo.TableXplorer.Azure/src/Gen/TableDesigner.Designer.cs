using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen {
	partial class TableDesigner {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableDesigner));
			this.tableComboBox = new System.Windows.Forms.ComboBox();
			this.deleteExistingCheckBox = new System.Windows.Forms.CheckBox();
			this.rowCountNumericUpDown = new System.Windows.Forms.NumericUpDown();
			System.Windows.Forms.Label tableLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label rowCountLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.rowCountNumericUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLabel
			// 
			resources.ApplyResources(tableLabel, "tableLabel");
			tableLabel.Name = "tableLabel";
			// 
			// rowCountLabel
			// 
			resources.ApplyResources(rowCountLabel, "rowCountLabel");
			rowCountLabel.Name = "rowCountLabel";
			// 
			// tableComboBox
			// 
			this.tableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.tableComboBox, "tableComboBox");
			this.tableComboBox.Name = "tableComboBox";
			this.tableComboBox.SelectedIndexChanged += new System.EventHandler(this.tableComboBox_SelectedIndexChanged);
			// 
			// deleteExistingCheckBox
			// 
			resources.ApplyResources(this.deleteExistingCheckBox, "deleteExistingCheckBox");
			this.deleteExistingCheckBox.Name = "deleteExistingCheckBox";
			this.deleteExistingCheckBox.UseVisualStyleBackColor = true;
			this.deleteExistingCheckBox.CheckedChanged += new System.EventHandler(this.deleteExistingCheckBox_CheckedChanged);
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

		private System.Windows.Forms.ComboBox tableComboBox;
		private System.Windows.Forms.CheckBox deleteExistingCheckBox;
		private System.Windows.Forms.NumericUpDown rowCountNumericUpDown;
	}
}
