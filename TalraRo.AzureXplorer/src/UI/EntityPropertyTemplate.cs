namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Services.TableService;
    using VSXtra.Shell;

    /// <summary>
    /// UserControl representing a single <see cref="EntityProperty"/>.
    /// </summary>
    internal partial class EntityPropertyTemplate : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntityPropertyTemplate"/> class.
        /// </summary>
        public EntityPropertyTemplate()
        {
            this.InitializeComponent();

            // Use the Visual Studio font with fall back on IconTitleFont
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// De-/Enables the "multiline mode" of the <see cref="UserControl"/>.
        /// </summary>
        /// <param name="enable">Enables/disables the multiline mode.</param>
        /// <remarks>When multiline is enabled the <see cref="UserControl"/> will be high enough to display
        /// 3 lines instead of just one.</remarks>
        private void EnableMultiline(bool enable)
        {
            // Enabling multiplies the heights and disabling divides by the same factors, so calls
            // must alternate to restore the original size. For example the text box goes 20 to 80
            // to 20, and the control 30 to 90 to 30. Callers check Multiline before toggling.
            if (enable)
            {
                this.valueTextBox.Multiline = this.valueTextBox.AcceptsReturn = true;
                this.valueTextBox.Height *= 4;
                this.Height *= 3;
                this.valueTextBox.ScrollBars = ScrollBars.Vertical;
            }
            else
            {
                // Scroll bars are removed before the text box shrinks back to one line.
                this.valueTextBox.ScrollBars = ScrollBars.None;
                this.valueTextBox.Height /= 4;
                this.valueTextBox.Multiline = this.valueTextBox.AcceptsReturn = false;
                this.Height /= 3;
            }
        }

        /// <summary>
        /// Sets focus to the nameTextBox.
        /// </summary>
        /// <remarks>Ideally this should be a private method but since Control already contains a Focus() method
        /// we must call it something else to avoid this method being inadvertantly overriden.</remarks>
        public void _Focus()
            => this.nameTextBox.Focus();

        /// <summary>
        /// Sets the focus to the valueTextBox.
        /// </summary>
        public void FocusValue()
            => this.valueTextBox.Focus();

        /// <summary>
        /// Gets or sets the name of the property.
        /// </summary>
        public string PropName
        {
            // Surrounding whitespace in the name is dropped on read.
            get => this.nameTextBox.Text.Trim();
            set => this.nameTextBox.Text = value;
        }

        /// <summary>
        /// Gets or sets the type of the property.
        /// </summary>
        public EntityPropertyType PropType
        {
            // The combo index is cast straight to the enum, so the item order must match
            // EntityPropertyType values. With no selection this yields -1.
            get => (EntityPropertyType)this.typeComboBox.SelectedIndex;
            set => this.typeComboBox.SelectedIndex = (int)value;
        }

        /// <summary>
        /// Gets or sets the value of the property.
        /// </summary>
        public string PropValue
        {
            // Leading and trailing whitespace of the value is not kept.
            get => this.valueTextBox.Text.Trim();
            set
            {
                this.valueTextBox.Text = value;
                // Multiline opens only for String values that contain CR or LF, so the type must
                // be set before the value.
                if (this.PropType == EntityPropertyType.String && value != null && value.IndexOfAny(new[] { '\r', '\n' }) >= 0)
                {
                    this.EnableMultiline(true);
                }
            }
        }

        /// <summary>
        /// Sets the error text on the <see cref="ErrorProvider"/> control.
        /// </summary>
        /// <param name="message">The error message to set.</param>
        public void SetError(string message)
            => this.errorProvider.SetError(this.valueTextBox, message);

        /// <summary>
        /// Handles the Click event of the removeButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void removeButton_Click(object sender, EventArgs e)
        {
            // Focus moves to the next sibling before this control disposes itself and leaves its
            // parent.
            this.Parent.Controls[this.Parent.Controls.IndexOf(this) + 1].Focus();
            this.Dispose();
        }

        /// <summary>
        /// Handles the Load event of the PropertyTemplate control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void PropertyTemplate_Load(object sender, EventArgs e)
        {
            // Defaults to the first type when none is selected, so PropType maps to a listed item.
            if (this.typeComboBox.SelectedIndex < 0)
            {
                this.typeComboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Handles the TextChanged event of the valueTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void valueTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit clears the validation error.
            this.errorProvider.SetError(this.valueTextBox, null);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the typeComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void typeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A type change clears the error, and multiline mode stays only for String.
            this.errorProvider.SetError(this.valueTextBox, null);

            // Disable the 'multiline mode' if User changes the type
            if (this.valueTextBox.Multiline && this.PropType != EntityPropertyType.String)
            {
                this.EnableMultiline(false);
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the valueTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
        private void valueTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+Down opens and Alt+Up closes multiline, only for String. The key is marked
            // handled only when the mode actually changes.
            if (e.KeyData == (Keys.Alt | Keys.Down))
            {
                // Enable multiline
                if (!this.valueTextBox.Multiline && this.PropType == EntityPropertyType.String)
                {
                    this.EnableMultiline(true);
                    e.Handled = true;
                }
            }
            else if (e.KeyData == (Keys.Alt | Keys.Up) && this.valueTextBox.Multiline && this.PropType == EntityPropertyType.String)
            {
                // Disable multiline
                this.EnableMultiline(false);
                e.Handled = true;
            }
        }
    }
}
