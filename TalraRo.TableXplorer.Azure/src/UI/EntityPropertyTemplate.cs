/*
 * One editable row for an entity property: a name, a type picked from a combo, and a value with an
 * error icon and a remove button. PropType casts the combo's SelectedIndex straight to
 * EntityPropertyType, so the combo items must stay in the enum's order. Editing the value or
 * changing the type sets IsDirty and clears the error; nothing here resets IsDirty. A String value
 * can grow to several lines through line breaks passed to PropValue or Alt+Down. It shrinks again
 * with Alt+Up or by switching to a non-string type.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal partial class EntityPropertyTemplate : UserControl
    {
        public EntityPropertyTemplate()
        {
            InitializeComponent();
            Font = SystemFonts.DialogFont;
        }

        /// <summary>
        /// Enabling multiplies the text box height by 4 and the control height by 3, and disabling
        /// divides by the same factors. Enables and disables must alternate to restore the sizes: a
        /// 21-pixel box becomes 84 and then 21 again, and a 30-pixel row becomes 90 and then 30.
        /// </summary>
        private void EnableMultiline(bool enable)
        {
            if (enable)
            {
                valueTextBox.Multiline = valueTextBox.AcceptsReturn = true;

                valueTextBox.Height *= 4;
                this.Height *= 3;
                valueTextBox.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                valueTextBox.ScrollBars = ScrollBars.None;
                valueTextBox.Height /= 4;
                valueTextBox.Multiline = valueTextBox.AcceptsReturn = false;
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

        public bool IsDirty { get; set; }

        public string PropName
        {
            get { return nameTextBox.Text.Trim(); }
            set { nameTextBox.Text = value; }
        }

        public EntityPropertyType PropType
        {
            // With no selection this yields (EntityPropertyType)(-1); the Load handler replaces an
            // empty selection with index 0.
            get { return (EntityPropertyType)typeComboBox.SelectedIndex; }
            set { typeComboBox.SelectedIndex = (int)value; }
        }

        public string PropValue
        {
            get { return valueTextBox.Text.Trim(); }
            set 
            {
                valueTextBox.Text = value;
                // The line-break check reads PropType, so callers should set PropType before
                // PropValue; otherwise a multiline string is shown in a single-line box.
                if ((PropType == EntityPropertyType.String) && (value != null))
                {
                    const string lineBreakCharacters = "\r\n";
                    if (value.IndexOfAny(lineBreakCharacters.ToCharArray()) >= 0)
                    {   // text contains line breaks; make multiline
                        EnableMultiline(true);
                    }
                }
            }
        }

        public void SetError(string message)
        {
            errorProvider.SetError(valueTextBox, message);
        }

        private void removeButton_Click(object sender, EventArgs e)
        {
            // Focus moves to the control that follows this one in the parent before this control
            // disposes itself.
            Parent.Controls[Parent.Controls.IndexOf(this) + 1].Focus();
            this.Dispose();
        }

        private void PropertyTemplate_Load(object sender, EventArgs e)
        {
            // Defaults to the first type, so PropType has a valid value before the user picks one.
            if (typeComboBox.SelectedIndex < 0) typeComboBox.SelectedIndex = 0;
        }

        private void valueTextBox_TextChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            errorProvider.SetError(valueTextBox, null);
        }

        private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            IsDirty = true;
            errorProvider.SetError(valueTextBox, null);
            // Only strings may span lines, so the box collapses as soon as another type is chosen.
            if (valueTextBox.Multiline && PropType != EntityPropertyType.String)
            {
                EnableMultiline(false);
            }
        }

        private void valueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // e.Handled is set only when the layout actually toggles, so the key is otherwise
            // processed normally.
            if (e.KeyData == (Keys.Alt | Keys.Down))
            {   // enable/disable multiple lines with Alt+Down / Alt+Up
                if (!valueTextBox.Multiline && PropType == EntityPropertyType.String)
                {
                    EnableMultiline(true);
                    e.Handled = true;
                }
            }
            else if (e.KeyData == (Keys.Alt | Keys.Up))
            {
                if (valueTextBox.Multiline && PropType == EntityPropertyType.String)
                {
                    EnableMultiline(false);
                    e.Handled = true;
                }
                
            }
        }
    }
}
