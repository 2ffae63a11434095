using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Plain layout of the dialogs written without a designer: labelled rows in a two-column
    /// table, and OK and Cancel buttons at the bottom.
    /// </summary>
    internal static class DialogLayout
    {
        public static TableLayoutPanel Begin(Form form, string caption, Button okButton, Button cancelButton)
        {
            form.Text = caption;
            form.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.AcceptButton = okButton;
            form.CancelButton = cancelButton;
            okButton.Text = "OK";
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom, Padding = new Padding(8) };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            form.Controls.Add(table);
            form.Controls.Add(buttons);
            form.Load += (sender, e) => form.ClientSize = new Size(
                System.Math.Max(table.PreferredSize.Width, buttons.PreferredSize.Width),
                table.PreferredSize.Height + buttons.PreferredSize.Height);
            return table;
        }

        public static T Row<T>(TableLayoutPanel table, string label, T control) where T : Control
        {
            control.Width = 300;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
            return control;
        }
    }
}
