using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal partial class IdentityDesigner : BaseDesigner
    {
        public IdentityDesigner(GeneratorParameters @params)
            : base(@params)
        {
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            var @params = Parameters.As<IdentityGeneratorParameters>();
            @params.UseGuid = guidRadioButton.Checked;
            @params.Low = (long)minNumericUpDown.Value;
            @params.High = (long)maxNumericUpDown.Value;
            // Value is decimal; the delta box is bounded to the short range, matching the
            // generator's cast to short.
            @params.Increment = (int)(long)deltaNumericUpDown.Value;
            @params.Format = formatTextBox.Text.Trim();
        }

        protected override void _Loading()
        {
            var @params = Parameters.As<IdentityGeneratorParameters>();
            // Radio buttons in one container uncheck each other, so this also sets the GUID
            // button.
            autoIncRadioButton.Checked = !@params.UseGuid;
            minNumericUpDown.Value = (Decimal)@params.Low;
            maxNumericUpDown.Value = (Decimal)@params.High;
            deltaNumericUpDown.Value = (Decimal)@params.Increment;
            formatTextBox.Text = @params.Format;
            
        }

        private void autoIncRadioButton_CheckedChanged(object sender, System.EventArgs e)
        {
            // Range, step and format fields are usable only in counter mode; CheckedChanged also
            // fires on uncheck.
            minLabel.Enabled = minNumericUpDown.Enabled =
                maxLabel.Enabled = maxNumericUpDown.Enabled =
                deltaLabel.Enabled = deltaNumericUpDown.Enabled =
                formatLabel.Enabled = formatTextBox.Enabled =
                autoIncRadioButton.Checked;
            NotifyChanged();
        }

        /// <summary>
        /// Number boxes write back on every change; the format box only on Leave.
        /// </summary>
        private void minNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            NotifyChanged();
        }

        private void maxNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            NotifyChanged();
        }

        private void deltaNumericUpDown_ValueChanged(object sender, System.EventArgs e)
        {
            NotifyChanged();
        }

        private void formatTextBox_Leave(object sender, System.EventArgs e)
        {
            NotifyChanged();
        }
    }
}
