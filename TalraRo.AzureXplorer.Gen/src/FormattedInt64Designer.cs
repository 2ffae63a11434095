/*
 * Binds a formatted Int64 generator's range, format string and random or sequential mode to
 * WinForms controls. _Loading copies Low, High, Format, IsSequential and Increment into the
 * controls. Each control change calls NotifyChanged, and the _NotifyChanged override rewrites
 * every field from the controls, so the parameters object always mirrors the whole form, not just
 * the control that changed.
 */
using System;

namespace TalraRo.AzureXplorer.Gen
{
    internal partial class FormattedInt64Designer : BaseDesigner
    {
        public FormattedInt64Designer(GeneratorParameters @params)
            : base(@params)
        {
            // Required designer support
            this.InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            FormattedInt64GeneratorParameters p = this.Parameters.As<FormattedInt64GeneratorParameters>();
            p.Low = (long)minNumericUpDown.Value;
            p.High = (long)maxNumericUpDown.Value;
            // The trimmed format text is picked up when its box loses focus, or whenever another
            // control's change rewrites all fields.
            p.Format = formatTextBox.Text.Trim();

            p.IsSequential = sequentialRadioButton.Checked;
            if (p.IsSequential)
            {
                // The step box allows -32768 to 32767, so the cast to int fits; in random mode the
                // stored Increment is left as it was.
                p.Increment = (int)(long)deltaNumericUpDown.Value;
            }
        }

        protected override void _Loading()
        {
            FormattedInt64GeneratorParameters p = this.Parameters.As<FormattedInt64GeneratorParameters>();
            minNumericUpDown.Value = p.Low;
            maxNumericUpDown.Value = p.High;
            formatTextBox.Text = p.Format;

            sequentialRadioButton.Checked = p.IsSequential;
            deltaNumericUpDown.Value = p.Increment;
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
            // Choosing random unchecks this button and raises the event as well, which disables
            // the step controls and refreshes the parameters.
            deltaLabel.Enabled = deltaNumericUpDown.Enabled = sequentialRadioButton.Checked;
            NotifyChanged();
        }

        private void deltaNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        /// <summary>
        /// Format edits are pushed on focus loss rather than on each keystroke.
        /// </summary>
        private void formatTextBox_Leave(object sender, EventArgs e)
        {
            NotifyChanged();
        }
    }
}
