/*
 * Editor panel for text-lines parameters, a file name and a sequential flag: _Loading fills the
 * controls, and the checkbox, leaving the text box or picking a file calls NotifyChanged, whose
 * override writes the trimmed name and the flag back.
 */
using System;
using win = System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen {
    partial class TextLinesDesigner : BaseDesigner {

        public TextLinesDesigner(GeneratorParameters @params) : base(@params) {
            InitializeComponent();
        }

        protected override void _NotifyChanged() {
            var p = Parameters.As<TextLinesGeneratorParameters>();
            p.IsSequential = seqCheckBox.Checked;
            p.FileName = textBox.Text.Trim();
        }

        protected override void _Loading() {
            var p = Parameters.As<TextLinesGeneratorParameters>();
            seqCheckBox.Checked = p.IsSequential;
            textBox.Text = p.FileName;
        }

        private void browseButton_Click(object sender, EventArgs e) {
            if (openFileDialog.ShowDialog(this) == win.DialogResult.OK) {
                // Setting Text does not raise Leave, so the chosen file is committed here
                // directly.
                textBox.Text = openFileDialog.FileName;
                NotifyChanged();
            }
        }

        private void seqCheckBox_CheckedChanged(object sender, EventArgs e) {
            NotifyChanged();
        }

        private void textBox_Leave(object sender, EventArgs e) {
            NotifyChanged();
        }
    }
}
