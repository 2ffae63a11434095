/*
 * Edits the Text of a TextShuffleGeneratorParameters through one text box. _Loading copies the
 * stored text into the box. Leaving the box calls the base NotifyChanged, and the _NotifyChanged
 * override writes the trimmed text back to the parameters.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen
{
    internal partial class TextShuffleDesigner : BaseDesigner
    {
        public TextShuffleDesigner(GeneratorParameters @params)
            : base(@params)
        {
            InitializeComponent();
        }

        protected override void _NotifyChanged()
        {
            var p = Parameters.As<TextShuffleGeneratorParameters>();
            // Trimming means leading or trailing spaces typed in the box are never stored.
            p.Text = textBox.Text.Trim();
        }

        private void textBox_Leave(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        protected override void _Loading()
        {
            var p = Parameters.As<TextShuffleGeneratorParameters>();
            textBox.Text = p.Text;
        }
    }
}
