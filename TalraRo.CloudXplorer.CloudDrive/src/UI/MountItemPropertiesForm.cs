// The properties dialog of items inside a mounted archive, in a plain layout.
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class MountItemPropertiesForm : Form
    {
        public MountItemPropertiesController Controller { get; private set; }

        public MountItemPropertiesForm(ICloudItem[] items)
        {
            Controller = new MountItemPropertiesController(items);
            var model = Controller.Model;

            Text = "Properties - " + model.Name;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(380, 230);

            int y = 12;
            Func<string, string, TextBox> row = (label, value) =>
            {
                Controls.Add(new Label { Text = label, Left = 12, Top = y + 3, Width = 90 });
                var textBox = new TextBox { Text = value, Left = 110, Top = y, Width = 258, ReadOnly = true };
                Controls.Add(textBox);
                y += 28;
                return textBox;
            };
            row("Name:", model.Name);
            row("Type:", model.TypeName);
            row("Location:", model.Url);
            var sizeTextBox = row("Size:", model.Length);
            var storedTextBox = row("Packed size:", model.StoredLength);
            row("Modified:", model.LastModified);

            var closeButton = new Button { Text = "Close", Left = 293, Top = y + 8, DialogResult = DialogResult.Cancel };
            closeButton.Click += (s, e) => Close();
            Controls.Add(closeButton);
            CancelButton = closeButton;
            FormHelper.Init(this);

            Load += async (s, e) =>
            {
                await Controller.CalcLength(
                    () =>
                    {
                        if (!IsDisposed)
                        {
                            sizeTextBox.Text = model.Length;
                            storedTextBox.Text = model.StoredLength;
                        }
                    },
                    () => IsDisposed);
            };
        }
    }
}
