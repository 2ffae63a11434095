/*
 * Edits one text parameter: loading copies the stored text into the text box, and when focus
 * leaves the box the text is written back through NotifyChanged.
 */
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen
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
            var @params = Parameters.As<TextShuffleGeneratorParameters>();
            // Leading and trailing whitespace is dropped before the text is stored.
            @params.Text = textBox.Text.Trim();
        }

        private void textBox_Leave(object sender, System.EventArgs e)
        {
            NotifyChanged();
        }

        protected override void _Loading()
        {
            var @params = Parameters.As<TextShuffleGeneratorParameters>();
            textBox.Text = @params.Text;
        }
    }
}
