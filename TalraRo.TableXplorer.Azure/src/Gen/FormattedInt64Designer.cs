/*
 * Edits the parameters of a formatted 64-bit integer generator. _Loading copies Low, High, Format,
 * IsSequential and Increment from the parameter object into the controls, and _NotifyChanged
 * copies the control values back. Every control event calls base.NotifyChanged, except the format
 * box, which reports only when it loses focus. The random and sequential buttons share one group
 * box, so checking one unchecks the other.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen {
	internal partial class FormattedInt64Designer : BaseDesigner {
		public FormattedInt64Designer( GeneratorParameters @params ) : base( @params ) {
			this.InitializeComponent();
		}

		protected override void _NotifyChanged() {
			var pm = Parameters.As<FormattedInt64GeneratorParameters>();
			pm.Low = (long) this.minNumericUpDown.Value;
			pm.High = (long) this.maxNumericUpDown.Value;
			// Surrounding whitespace typed in the box is dropped before it is stored as the
			// format.
			pm.Format = this.formatTextBox.Text.Trim();
			pm.IsSequential = this.sequentialRadioButton.Checked;
			if ( pm.IsSequential ) {
				// Increment is written only in sequential mode, so in random mode the last stored
				// increment is kept. The designer limits the delta box to a range that fits in an
				// int.
				pm.Increment = (int) (long) this.deltaNumericUpDown.Value;
			}
		}

		protected override void _Loading() {
			var pm = Parameters.As<FormattedInt64GeneratorParameters>();
			this.minNumericUpDown.Value = (decimal) pm.Low;
			this.maxNumericUpDown.Value = (decimal) pm.High;
			this.formatTextBox.Text = pm.Format;
			this.sequentialRadioButton.Checked = pm.IsSequential;
			this.deltaNumericUpDown.Value = (decimal) pm.Increment;
		}

		private void minNumericUpDown_ValueChanged(object sender,EventArgs e) {
			base.NotifyChanged();
		}

		private void maxNumericUpDown_ValueChanged(object sender,EventArgs e) {
			base.NotifyChanged();
		}

		private void sequentialRadioButton_CheckedChanged(object sender,EventArgs e) {
			// The delta label and box are usable only while sequential is checked. Because the
			// buttons are grouped, this also runs when random becomes checked.
			this.deltaLabel.Enabled = this.deltaNumericUpDown.Enabled = this.sequentialRadioButton.Checked;
			base.NotifyChanged();
		}

		private void deltaNumericUpDown_ValueChanged(object sender,EventArgs e) {
			base.NotifyChanged();
		}

		private void formatTextBox_Leave(object sender,EventArgs e) {
			base.NotifyChanged();
		}
	}
}
