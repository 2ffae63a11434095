using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Shows entities read for a preview (import, truncate) in a read-only grid: the keys, then one
    /// column per property name.
    /// </summary>
    internal class PreviewForm : DpiAwareForm
    {
        private const int MaxColumns = 1024;
        private const int DefaultColumnWidth = 100;

        private readonly DataGridView mainDataGridView;

        public PreviewForm(List<TableEntity> entities)
        {
            Controller = new PreviewController(entities);

            Text = "Preview";
            Font = SystemFonts.DialogFont;
            MaximizeBox = MinimizeBox = false;
            ShowIcon = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 400);

            mainDataGridView = new DataGridView
            {
                Location = new Point(12, 12),
                Size = new Size(616, 340),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                VirtualMode = true,
                BackgroundColor = SystemColors.Window
            };
            mainDataGridView.Columns.Add("PartitionKey", "PartitionKey");
            mainDataGridView.Columns.Add("RowKey", "RowKey");
            mainDataGridView.CellValueNeeded += mainDataGridView_CellValueNeeded;

            var closeButton = new Button
            {
                Text = "Close",
                Location = new Point(553, 363),
                Size = new Size(75, 25),
                Anchor = AnchorStyles.Bottom | AnchorStyles.Right,
                DialogResult = DialogResult.Cancel
            };
            Controls.Add(mainDataGridView);
            Controls.Add(closeButton);
            AcceptButton = CancelButton = closeButton;
            Load += PreviewForm_Load;
        }

        public PreviewController Controller { get; private set; }

        private void PreviewForm_Load(object sender, EventArgs e)
        {
            if (Controller.Model.Entities == null)
            {
                return;
            }

            var names = new HashSet<string>(StringComparer.CurrentCulture);
            foreach (TableEntity entity in Controller.Model.Entities)
            {
                foreach (TableEntityProperty property in entity.GetProperties())
                {
                    if (mainDataGridView.ColumnCount < MaxColumns && names.Add(property.Name))
                    {
                        mainDataGridView.Columns.Add(new DataGridViewTextBoxColumn
                        {
                            Name = property.Name,
                            HeaderText = property.Name,
                            DataPropertyName = property.Name,
                            Width = DefaultColumnWidth,
                            SortMode = DataGridViewColumnSortMode.NotSortable
                        });
                    }
                }
            }
            mainDataGridView.RowCount = Controller.Model.Entities.Count;
        }

        private void mainDataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            TableEntity entity = Controller.Model.Entities[e.RowIndex];
            switch (e.ColumnIndex)
            {
                case 0:
                    e.Value = entity.PartitionKey;
                    break;
                case 1:
                    e.Value = entity.RowKey;
                    break;
                default:
                    var property = entity.GetProperty(mainDataGridView.Columns[e.ColumnIndex].DataPropertyName);
                    e.Value = property == null || property.Value == null ? string.Empty : property.Value;
                    break;
            }
        }
    }
}
