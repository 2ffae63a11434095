/*
 * Binds a table generator's settings to three controls: _Loading copies row count, delete flag and
 * destination into them, each control's change event calls NotifyChanged, and _NotifyChanged
 * writes their values back into the same parameters object.
 */
using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure.Gen {
	/// <summary>
	/// The UI for a TableGenerator.
	/// </summary>
	partial class TableDesigner : BaseDesigner {
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="params">The parameters to bind to. Non-null.</param>
		public TableDesigner(GeneratorParameters @params)
			: base(@params) {
			InitializeComponent();
		}

		// --------------------------------
		// BaseDesigner overrides
		// --------------------------------

		protected override void _NotifyChanged() {
			TableGeneratorParameters lParams = Parameters.As<TableGeneratorParameters>();
			// The designer limits this control to 1 through 1,000,000, so the value fits an int.
			lParams.RowCount = (int) rowCountNumericUpDown.Value;
			lParams.DeleteExistingData = deleteExistingCheckBox.Checked;
			lParams.Destination = (string) tableComboBox.SelectedItem;
		}

		protected override void _Loading() {
			TableGeneratorParameters lParams = Parameters.As<TableGeneratorParameters>();
			// A stored RowCount outside 1 through 1,000,000 makes this assignment throw.
			rowCountNumericUpDown.Value = lParams.RowCount;
			deleteExistingCheckBox.Checked = lParams.DeleteExistingData;

			// With a one-item source the list offers only the loaded destination, so that same
			// string is written back.
			tableComboBox.DataSource = new string[] {
				lParams.Destination
			};
		}

		// Event handlers
		private void rowCountNumericUpDown_ValueChanged(object sender, EventArgs e) { NotifyChanged(); }
		private void deleteExistingCheckBox_CheckedChanged(object sender, EventArgs e) { NotifyChanged(); }
		private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e) { NotifyChanged(); }
	}
}
