using System;
using win = System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen {
    partial class ConstantDesigner : BaseDesigner {

        public ConstantDesigner(GeneratorParameters @params)
            : base(@params) {
            InitializeComponent();
        }

        protected override void _NotifyChanged() {
            var p = Parameters.As<ConstantGeneratorParameters>();
            // Leading and trailing spaces never reach the parameters.
            p.Value = valueTextBox.Text.Trim();
        }

        /// <summary>
        /// Reported on Leave, not per keystroke, so the parameters change only when focus leaves
        /// the box.
        /// </summary>
        private void valueTextBox_Leave(object sender, EventArgs e) {
            NotifyChanged();
        }

        protected override void _Loading() {
            var p = Parameters.As<ConstantGeneratorParameters>();
            valueTextBox.Text = p.Value;
        }
    }
}
