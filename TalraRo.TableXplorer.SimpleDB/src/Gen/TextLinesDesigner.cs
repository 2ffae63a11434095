/*
 * Edits the file name and the sequential flag of a text-lines generator's parameters. _Loading
 * copies the parameter values into the check box and text box, and each user edit calls
 * NotifyChanged, whose override _NotifyChanged writes both controls back into the same parameters
 * object.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    partial class TextLinesDesigner: BaseDesigner
    {
        public TextLinesDesigner(GeneratorParameters @params): base(@params)
        {
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            TextLinesGeneratorParameters gp = 
                Parameters.As<TextLinesGeneratorParameters>();

            gp.IsSequential = 
                seqCheckBox.Checked;
            // The name is trimmed here, so a path typed with surrounding spaces is stored without
            // them.
            gp.FileName =
                textBox.Text.Trim();
        }

        protected override void _Loading()
        {
            TextLinesGeneratorParameters gp = 
                Parameters.As<TextLinesGeneratorParameters>();

            seqCheckBox.Checked =
                gp.IsSequential;
            textBox.Text =
                gp.FileName;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Only an OK result updates the path; text set from code does not raise Leave, so
                // the change is pushed explicitly here.
                textBox.Text = openFileDialog.FileName;
                NotifyChanged();
            }
        }

        private void seqCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        /// <summary>
        /// Typed names are pushed once focus leaves the box, not on every keystroke.
        /// </summary>
        private void textBox_Leave(object sender, EventArgs e)
        {
            NotifyChanged();
        }
    }
}
