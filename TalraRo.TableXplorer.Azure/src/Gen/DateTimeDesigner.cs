using System;

namespace TalraRo.TableXplorer.Azure.Gen
{
    internal partial class DateTimeDesigner : BaseDesigner
    {
        public DateTimeDesigner(GeneratorParameters @params)
            : base(@params)
        {
            // Required designer support
            this.InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            DateTimeGeneratorParameters p = this.Parameters.As<DateTimeGeneratorParameters>();
            p.Low = minDateTimePicker.Value;
            p.High = maxDateTimePicker.Value;

            p.IsSequential = deltaRadioButton.Checked;
            if (p.IsSequential)
            {
                // The step control allows -65565 to 65565, so the decimal-to-long-to-int cast
                // never truncates. Increment is written only in sequential mode, so a random setup
                // keeps the last step.
                p.Increment = (int)(long)deltaNumericUpDown.Value;
            }
        }

        private void deltaRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The random button has no handler, but toggling either radio button changes this
            // one's Checked state, so both directions arrive here.
            deltaLabel.Enabled = deltaNumericUpDown.Enabled = deltaRadioButton.Checked;
            NotifyChanged();
        }

        private void minDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void maxDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void deltaNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        protected override void _Loading()
        {
            DateTimeGeneratorParameters p = this.Parameters.As<DateTimeGeneratorParameters>();
            minDateTimePicker.Value = p.Low;
            maxDateTimePicker.Value = p.High;
            deltaRadioButton.Checked = p.IsSequential;
            // NumericUpDown.Value throws ArgumentOutOfRangeException for an Increment outside
            // -65565 to 65565.
            deltaNumericUpDown.Value = p.Increment;
        }
    }
}
