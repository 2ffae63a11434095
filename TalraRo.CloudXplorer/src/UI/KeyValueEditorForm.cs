using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// The layout the cache-control and content-type dialogs share: a grid of key and value rows
    /// with add and remove buttons. OK is refused while two rows have the same key.
    /// </summary>
    internal class KeyValueEditorForm : Form
    {
        private readonly string duplicateMessage;

        protected KeyValueEditorForm(string title, string keyHeader, string valueHeader, string duplicateMessage)
        {
            this.duplicateMessage = duplicateMessage;

            this.Text = title;
            this.ClientSize = new Size(520, 360);
            this.MinimumSize = new Size(400, 260);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.MinimizeBox = false;
            this.MaximizeBox = false;

            this.Grid = new DataGridView
            {
                Location = new Point(12, 12),
                Size = new Size(400, 336),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            this.Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = keyHeader, DataPropertyName = "Key" });
            this.Grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = valueHeader, DataPropertyName = "Value" });

            var addButton = new Button { Text = "&Add", Location = new Point(420, 12), Size = new Size(88, 26), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            addButton.Click += (sender, e) => this.AddRow();
            var removeButton = new Button { Text = "&Remove", Location = new Point(420, 44), Size = new Size(88, 26), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            removeButton.Click += (sender, e) => this.RemoveRows(this.Grid.SelectedRows.Cast<DataGridViewRow>().Select(x => x.Index).ToArray());
            var okButton = new Button { Text = "OK", Location = new Point(420, 290), Size = new Size(88, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            okButton.Click += this.OkButtonClick;
            var cancelButton = new Button { Text = "Cancel", Location = new Point(420, 322), Size = new Size(88, 26), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };

            this.Controls.AddRange(new Control[] { this.Grid, addButton, removeButton, okButton, cancelButton });
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
        }

        protected DataGridView Grid { get; private set; }

        protected virtual void AddRow()
        {
        }

        protected virtual void RemoveRows(int[] indices)
        {
        }

        protected virtual IEnumerable<string> GetKeys()
        {
            return Enumerable.Empty<string>();
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            this.Grid.EndEdit();
            var duplicate = this.GetKeys().GroupBy(x => x ?? string.Empty, StringComparer.OrdinalIgnoreCase).FirstOrDefault(x => x.Count() > 1);
            if (duplicate != null)
            {
                TaskDialogMessageBox.Show(this, string.Format(this.duplicateMessage, duplicate.Key), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.DialogResult = DialogResult.OK;
        }
    }
}
