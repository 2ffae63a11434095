/*
 * One editable name/value row. The value box can switch between single-line and multi-line mode,
 * either from a value containing line breaks or from key shortcuts. The remove button moves focus
 * to the next control in the parent and then disposes the row.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    partial class EntityPropertyTemplate: UserControl
    {
        public EntityPropertyTemplate()
        {
            InitializeComponent();
            this.Font = SystemFonts.DialogFont;
        }

        /// <summary>
        /// Enabling multiplies the value box height by 4 and the row height by 3, and disabling
        /// divides by the same factors, so a 20-pixel box grows to 80 and returns to 20. Calls must
        /// therefore alternate; the key handler checks the current mode first.
        /// </summary>
        void EnableMultiline(bool enable)
        {
            if (enable)
            {
                valueTextBox.Multiline = valueTextBox.AcceptsReturn =
                    true;
                valueTextBox.Height *= 4;
                this.Height *= 3;
                valueTextBox.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                valueTextBox.ScrollBars = ScrollBars.None;
                valueTextBox.Height /= 4;
                valueTextBox.Multiline = valueTextBox.AcceptsReturn =
                    false;
                this.Height /= 3;
            }
        }

        public void _Focus()
        {
            nameTextBox.Focus();
        }

        public void FocusValue()
        {
            valueTextBox.Focus();
        }

        public string PropName
        {
            set { nameTextBox.Text = value; }
            // Both getters trim, so leading and trailing whitespace is never returned.
            get { return nameTextBox.Text.Trim(); }
        }

        public string PropValue
        {
            set 
            {
                valueTextBox.Text = value; 
                
                // Check the value for multilines...
                if (value != null)
                {
                    // A value with CR or LF switches to multi-line so every line stays visible;
                    // this setter never switches back.
                    if (value.IndexOfAny(new[] { '\r', '\n' }) >= 0)
                    {
                        EnableMultiline(true);
                    }
                }
            }
            get { return valueTextBox.Text.Trim(); }
        }


        private void removeButton_Click(object sender, EventArgs e)
        {
            // Focus moves to the control after this row in the parent's collection before the
            // dispose removes the row.
            this.Parent.Controls[
                this.Parent.Controls.IndexOf(this)+1].Focus();
            this.Dispose();
        }

        private void PropertyTemplate_Load(object sender, EventArgs e)
        {
        }

        private void valueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+Space+Backspace expands to multi-line, and Alt+Up collapses; a key is marked
            // handled only when the mode actually changes.
            switch(e.KeyData)
            {
                case Keys.Alt | Keys.Space | Keys.Back:
                {
                    if (!valueTextBox.Multiline)
                    {
                        EnableMultiline(true);
                        e.Handled = true;
                    }
                    break;
                }
                case Keys.Alt | Keys.Up:
                {
                    if (valueTextBox.Multiline)
                    {
                        EnableMultiline(false);
                        e.Handled = true;
                    }
                    break;
                }
            }
        }
    }
}
