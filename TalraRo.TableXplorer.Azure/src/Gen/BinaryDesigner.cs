using System;

namespace TalraRo.TableXplorer.Azure.Gen
{
    partial class BinaryDesigner : BaseDesigner
    {
        public BinaryDesigner(GeneratorParameters @params)
            : base(@params)
        {
            // Required designer support.
            this.InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            BinaryGeneratorParameters p = this.Parameters.As<BinaryGeneratorParameters>();
            // The control allows 0 to 32767, so the cast to int never truncates.
            p.MaxLength = (int)(long)numericUpDown.Value;
        }

        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        protected override void _Loading()
        {
            BinaryGeneratorParameters p = this.Parameters.As<BinaryGeneratorParameters>();
            // Setting Value throws ArgumentOutOfRangeException when MaxLength is outside 0 to
            // 32767.
            numericUpDown.Value = p.MaxLength;
        }
    }
}
