/*
 * Editor panel for double-generator parameters: _Loading copies Low, High, IsSequential and
 * Increment into the controls, and each control's change handler calls NotifyChanged, whose
 * override reads them back. The delta controls are enabled only in sequential mode.
 */
using System;
using win = System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen {
    partial class DoubleDesigner : BaseDesigner {
        
        public DoubleDesigner(GeneratorParameters @params)
            : base(@params) {
            InitializeComponent();
        }

        protected override void _NotifyChanged() {
            var p = Parameters.As<DoubleGeneratorParameters>();
            p.Low = (double)minNumericUpDown.Value;
            p.High = (double)maxNumericUpDown.Value;
            p.IsSequential = sequentialRadioButton.Checked;
            if (p.IsSequential) {
                // Increment is written only in sequential mode; in random mode the earlier value
                // is kept.
                p.Increment = (int)(long)deltaNumericUpDown.Value;
            }
        }

        protected override void _Loading() {
            var p = Parameters.As<DoubleGeneratorParameters>();
            minNumericUpDown.Value = (decimal)p.Low;
            maxNumericUpDown.Value = (decimal)p.High;
            sequentialRadioButton.Checked = p.IsSequential;
            deltaNumericUpDown.Value = p.Increment;
        }

        private void minNumericUpDown_ValueChanged(object sender, EventArgs e) {
            NotifyChanged();
        }

        private void maxNumericUpDown_ValueChanged(object sender, EventArgs e) {
            NotifyChanged();
        }

        /// <summary>
        /// The two radio buttons share a group, so this handler also fires when random is chosen
        /// and sequential becomes unchecked, disabling the delta controls again.
        /// </summary>
        private void sequentialRadioButton_CheckedChanged(object sender, EventArgs e) {
            deltaLabel.Enabled = deltaNumericUpDown.Enabled = sequentialRadioButton.Checked;
            NotifyChanged();
        }

        private void deltaNumericUpDown_ValueChanged(object sender, EventArgs e) {
            NotifyChanged();
        }
    }
}
