using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen
{
    internal partial class Int64Designer : BaseDesigner
    {
        public Int64Designer(GeneratorParameters @params)
            : base(@params)
        {
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            var parameters = Parameters.As<Int64GeneratorParameters>();
            // The designer limits min and max to the Int64 range and delta to -32768..32767, so
            // these casts cannot overflow.
            parameters.Low = (long)minNumericUpDown.Value;
            parameters.High = (long)maxNumericUpDown.Value;
            parameters.IsSequential = sequentialRadioButton.Checked;
            // Increment is written only in sequential mode, so random mode keeps the previous
            // value.
            if (parameters.IsSequential)
                parameters.Increment = (int)deltaNumericUpDown.Value;
        }

        protected override void _Loading()
        {
            var parameters = Parameters.As<Int64GeneratorParameters>();
            minNumericUpDown.Value = parameters.Low;
            maxNumericUpDown.Value = parameters.High;
            sequentialRadioButton.Checked = parameters.IsSequential;
            // An Increment outside the delta control's range makes this assignment throw
            // ArgumentOutOfRangeException.
            deltaNumericUpDown.Value = parameters.Increment;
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
            // Radio buttons in one group box clear each other, so this fires on both switches. The
            // delta input is enabled only in sequential mode.
            deltaLabel.Enabled = deltaNumericUpDown.Enabled = sequentialRadioButton.Checked;
            NotifyChanged();
        }

        private void deltaNumericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }
    }
}
