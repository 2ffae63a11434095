using System;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen
{
    partial class RegexpDesigner : BaseDesigner
    {
        public RegexpDesigner(GeneratorParameters @params)
            : base(@params)
        {
            // Required designer support.
            this.InitializeComponent();
        }

        protected override void _Loading()
        {
            RegexpGeneratorParameters p = Parameters.As<RegexpGeneratorParameters>();
            expressionTextBox.Text = p.Expression;
        }

        protected override void _NotifyChanged()
        {
            RegexpGeneratorParameters p = Parameters.As<RegexpGeneratorParameters>();
            p.Expression = expressionTextBox.Text.Trim();
        }

        private void expressionTextBox_Leave(object sender, EventArgs e)
        {
            NotifyChanged();
        }

        private void expressionTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A is handled here so the whole expression is selected.
            if (e.KeyData == (Keys.Control | Keys.A))
            {
                expressionTextBox.SelectAll();
                e.Handled = true;
            }
        }

        private void presetsButton_KeyDown(object sender, KeyEventArgs e)
        {
            // Space opens the presets menu from the keyboard.
            if (e.KeyData == Keys.Space)
            {
                presetsButton_Click(sender, EventArgs.Empty);
                e.Handled = true;
            }
        }

        private void presetsButton_Click(object sender, EventArgs e)
        {
            // Opens the menu just below the button's lower-left corner.
            contextMenu.Show(presetsButton, new System.Drawing.Point(0, presetsButton.Height));
        }

        private void contextMenu_Click(object sender, EventArgs e)
        {
            // Every preset item stores its pattern as a string in Tag. The text box keeps focus,
            // so the change is pushed explicitly instead of waiting for Leave.
            expressionTextBox.Text = (string)((MenuItem)sender).Tag;
            this.expressionTextBox_Leave(sender, e);
        }
    }
}
