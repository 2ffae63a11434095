/*
 * Editor panel for the string generator's MaxLength: _Loading fills the numeric control, and each
 * value change calls NotifyChanged, whose override writes it back.
 */
using System;
using win = System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen {
    partial class StringDesigner : BaseDesigner {

        public StringDesigner(GeneratorParameters @params)
            : base(@params) {
            InitializeComponent();
        }
        
        protected override void _Loading() {
            var p = Parameters.As<StringGeneratorParameters>();
            // A MaxLength outside the control's 0 to 32767 range makes this assignment throw.
            numericUpDown.Value = p.MaxLength;
        }

        protected override void _NotifyChanged() {
            var p = Parameters.As<StringGeneratorParameters>();
            p.MaxLength = (int)(long)numericUpDown.Value;
        }
        
        private void numericUpDown_ValueChanged(object sender, EventArgs e) {
            NotifyChanged();
        }
    }
}
