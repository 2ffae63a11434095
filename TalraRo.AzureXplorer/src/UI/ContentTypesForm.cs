using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Edits the content types given to uploaded blobs by file extension.
    /// </summary>
    internal class ContentTypesForm : Form
    {
        private readonly ListView listView = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, Dock = DockStyle.Fill };
        private readonly Button addButton = new Button { Text = "&Add...", Width = 90 };
        private readonly Button editButton = new Button { Text = "&Edit...", Width = 90, Enabled = false };
        private readonly Button removeButton = new Button { Text = "&Remove", Width = 90, Enabled = false };
        private readonly Button okButton = new Button { Text = "OK", Width = 90, DialogResult = DialogResult.OK };
        private readonly Button cancelButton = new Button { Text = "Cancel", Width = 90, DialogResult = DialogResult.Cancel };

        public ContentTypesController Controller { get; private set; }

        public ContentTypesForm(Dictionary<string, string> contentTypes)
        {
            Text = "Content Types";
            Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
            Width = 480;
            Height = 360;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            listView.Columns.Add("Extension", 120);
            listView.Columns.Add("Content type", 220);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 100 };
            buttons.Controls.AddRange(new Control[] { addButton, editButton, removeButton, okButton, cancelButton });
            Controls.Add(listView);
            Controls.Add(buttons);

            Controller = new ContentTypesController(contentTypes);
            Controller.Model.ContentTypes.ListChanged += (sender, e) => Bind();
            Load += (sender, e) => Bind();
            listView.SelectedIndexChanged += (sender, e) =>
                editButton.Enabled = removeButton.Enabled = listView.SelectedIndices.Count > 0;
            listView.DoubleClick += (sender, e) => { if (listView.SelectedIndices.Count > 0) Controller.Edit(listView.SelectedIndices[0]); };
            addButton.Click += (sender, e) => Controller.AddNew();
            editButton.Click += (sender, e) => Controller.Edit(listView.SelectedIndices[0]);
            removeButton.Click += (sender, e) => Controller.Remove(listView.SelectedIndices.Cast<int>().ToList());
        }

        private void Bind()
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();
                foreach (var pair in Controller.Model.ContentTypes)
                {
                    listView.Items.Add(new ListViewItem(new[] { pair.Item1, pair.Item2 }));
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }
    }
}
