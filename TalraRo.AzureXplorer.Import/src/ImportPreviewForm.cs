/*
 * Shows the table entities that an import would produce in a read-only grid. ImportPreviewModel
 * holds the list, and the form reads it through its controller. On load the form adds one column
 * per distinct property name. The grid runs in virtual mode, so CellValueNeeded turns each
 * entity's values into text only as cells are drawn.
 */
using System.Windows.Forms;
using System.Collections.Generic;
using TalraRo.AzureXplorer.Services.TableService;
using System.Linq;

namespace TalraRo.AzureXplorer.Import
{
    internal class ImportPreviewModel
    {
        public List<TableEntity> Entities { get; private set; }

        public ImportPreviewModel(List<TableEntity> entities)
        {
            Entities = entities;
        }
    }

    internal partial class ImportPreviewForm : Form
    {
        /// <summary>
        /// Upper limit on the grid's total column count, which includes the two key columns the
        /// designer adds.
        /// </summary>
        private const int MaxColumns = 1024;
        private const int DefaultColumnWidth = 100;

        private ImportPreviewController _Controller;

        public ImportPreviewForm(ImportPreviewController controller)
        {
            InitializeComponent();
            _Controller = controller;
            // Uses the Visual Studio shell font when one is returned and the system icon-title
            // font otherwise.
            this.Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        private void ImportPreviewForm_Load(object sender, System.EventArgs e)
        {
            if (_Controller.Model.Entities != null)
            {
                // Used only as a set of names already given a column; the values are always null.
                Dictionary<string, object> columns = new Dictionary<string, object>();

                foreach (var entity in _Controller.Model.Entities)
                {
                    foreach (var property in entity.Properties)
                    {
                        // Names are added in the order first seen across entities; once the grid
                        // holds 1024 columns, further names are skipped.
                        if (!columns.ContainsKey(property.Name) &&
                            mainDataGridView.ColumnCount < MaxColumns)
                        {
                            mainDataGridView.Columns.Add(new DataGridViewTextBoxColumn()
                            {
                                Name = property.Name,
                                HeaderText = property.Name,
                                DataPropertyName = property.Name,
                                ReadOnly = true,
                                Width = DefaultColumnWidth,
                            });

                            columns[property.Name] = null;
                        }
                    }

                    // Setting the row count makes the virtual grid ask CellValueNeeded for each
                    // visible cell of every entity.
                    mainDataGridView.RowCount = _Controller.Model.Entities.Count;
                }
            }
        }

        private void mainDataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            TableEntity entity = _Controller.Model.Entities[e.RowIndex];

            switch (e.ColumnIndex)
            {
                // Columns 0 and 1 are the designer's PartitionKey and RowKey columns, added before
                // any property column.
                case 0:
                    e.Value = entity.PartitionKey;
                    break;
                case 1:
                    e.Value = entity.RowKey;
                    break;
                default:
                    // Finds the entity property whose name matches the column's DataPropertyName;
                    // an entity without that property leaves the cell empty.
                    var lookup = entity.Properties.ToLookup(t => t.Name, t => t);
                    var column = lookup[mainDataGridView.Columns[e.ColumnIndex].DataPropertyName].FirstOrDefault();

                    // Byte arrays become hex text, e.g. {0x0A, 0xFF} shows as "0x0aff"; other
                    // values use ToString, and null stays blank.
                    e.Value =
                        column?.Value == null
                            ? null
                            : column.Value is byte[]
                                  ? Utils.ByteBufferToString((byte[])column.Value)
                                  : column.Value.ToString();

                    break;
            }
        }
    }
}
