// The folder properties dialog: name, type, path and the summed size, in a plain layout.
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class FolderPropertiesForm : Form
    {
        private readonly TextBox sizeTextBox;

        public FolderPropertiesController Controller { get; private set; }

        public FolderPropertiesForm(ICloudItem[] items)
        {
            Controller = new FolderPropertiesController(items);
            var model = Controller.Model;

            Text = "Properties - " + model.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            KeyPreview = true;
            ClientSize = new System.Drawing.Size(380, 170);

            int y = 12;
            Func<string, string, TextBox> row = (label, value) =>
            {
                Controls.Add(new Label { Text = label, Left = 12, Top = y + 3, Width = 80 });
                var textBox = new TextBox { Text = value, Left = 100, Top = y, Width = 268, ReadOnly = true };
                Controls.Add(textBox);
                y += 28;
                return textBox;
            };
            row("Name:", model.Name);
            row("Type:", model.TypeName);
            row("Path:", model.Path);
            sizeTextBox = row("Size:", model.Length);

            var closeButton = new Button { Text = "Close", Left = 293, Top = y + 8, DialogResult = DialogResult.Cancel };
            closeButton.Click += (s, e) => Close();
            Controls.Add(closeButton);
            CancelButton = closeButton;
            FormHelper.Init(this);

            Load += async (s, e) =>
            {
                await Controller.CalcLength(
                    ApplicationHelper.HandleRef,
                    () =>
                    {
                        if (!IsDisposed)
                            sizeTextBox.Text = model.Length;
                    },
                    () => IsDisposed);
            };
        }
    }
}
