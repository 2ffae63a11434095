/*
 * Shows a list of table entities in a read-only grid that runs in virtual mode. The grid has a
 * fixed item-name column. On load, the form adds one column for each distinct property name found
 * across all entities and sets the row count. The grid then pulls each cell through
 * CellValueNeeded, which reads from the controller's model. The close button serves as both the
 * accept and the cancel button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;

namespace TalraRo.TableXplorer.SimpleDB.UI {
    internal class PreviewForm : DpiAwareForm {
        /// <summary>
        /// This caps the total number of grid columns, including the item-name column, so at most
        /// 1023 property columns are added.
        /// </summary>
        private const Int32 MaxColumns = 1024;
        private const Int32 DefaultColumnWidth = 100;

        private IContainer components;
        private DataGridView mainDataGridView;
        private DataGridViewTextBoxColumn ItemNameColumn;

        public PreviewController Controller { get; private set; }

        public PreviewForm(List<TableEntity> entities) {
            this.InitializeComponent();
            // The Load handler reads Controller, and Load only fires when the form is shown, so
            // the controller exists by then.
            this.Controller = new PreviewController(entities);
            this.Font = SystemFonts.DialogFont;
        }

        protected override void Dispose(Boolean disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            Button closeButton;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PreviewForm));
            DataGridViewCellStyle columnHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowHeadersStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle rowsStyle = new DataGridViewCellStyle();
            this.mainDataGridView = new DataGridView();
            this.ItemNameColumn = new DataGridViewTextBoxColumn();
            closeButton = new Button();
            ((ISupportInitialize)this.mainDataGridView).BeginInit();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // mainDataGridView
            // 
            this.mainDataGridView.AllowUserToAddRows = false;
            this.mainDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.mainDataGridView, "mainDataGridView");
            this.mainDataGridView.BackgroundColor = SystemColors.Window;
            this.mainDataGridView.BorderStyle = BorderStyle.Fixed3D;
            this.mainDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            this.mainDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.mainDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            columnHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            columnHeadersStyle.BackColor = SystemColors.Control;
            columnHeadersStyle.ForeColor = SystemColors.WindowText;
            columnHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            columnHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            columnHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.mainDataGridView.ColumnHeadersDefaultCellStyle = columnHeadersStyle;
            this.mainDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.mainDataGridView.Columns.AddRange(new DataGridViewColumn[] { this.ItemNameColumn });
            this.mainDataGridView.Name = "mainDataGridView";
            this.mainDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            rowHeadersStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            rowHeadersStyle.BackColor = SystemColors.Control;
            rowHeadersStyle.ForeColor = SystemColors.WindowText;
            rowHeadersStyle.SelectionBackColor = SystemColors.Highlight;
            rowHeadersStyle.SelectionForeColor = SystemColors.HighlightText;
            rowHeadersStyle.WrapMode = DataGridViewTriState.True;
            this.mainDataGridView.RowHeadersDefaultCellStyle = rowHeadersStyle;
            this.mainDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsStyle.WrapMode = DataGridViewTriState.True;
            this.mainDataGridView.RowsDefaultCellStyle = rowsStyle;
            this.mainDataGridView.RowTemplate.Height = 24;
            this.mainDataGridView.RowTemplate.ReadOnly = true;
            this.mainDataGridView.RowTemplate.Resizable = DataGridViewTriState.True;
            this.mainDataGridView.VirtualMode = true;
            this.mainDataGridView.CellValueNeeded += new DataGridViewCellValueEventHandler(this.mainDataGridView_CellValueNeeded);
            // 
            // ItemNameColumn
            // 
            this.ItemNameColumn.DataPropertyName = "ItemName";
            resources.ApplyResources(this.ItemNameColumn, "ItemNameColumn");
            this.ItemNameColumn.Name = "ItemNameColumn";
            this.ItemNameColumn.ReadOnly = true;
            // 
            // PreviewForm
            // 
            this.AcceptButton = closeButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(this.mainDataGridView);
            this.Controls.Add(closeButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreviewForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(this.ImportPreviewForm_Load);
            ((ISupportInitialize)this.mainDataGridView).EndInit();
            this.ResumeLayout(false);
        }

        private void ImportPreviewForm_Load(Object sender, EventArgs e) {
            if (this.Controller.Model.Entities != null) {
                // The dictionary serves only as a set of names already added; its values are
                // always null.
                Dictionary<String, Object> names = new Dictionary<String, Object>(StringComparer.CurrentCulture);
                foreach (TableEntity entity in this.Controller.Model.Entities) {
                    foreach (TableEntityProperty property in entity.Properties) {
                        if (!names.ContainsKey(property.Name) && this.mainDataGridView.ColumnCount < MaxColumns) {
                            DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn {
                                Name = property.Name,
                                HeaderText = property.Name,
                                DataPropertyName = property.Name,
                                ReadOnly = true,
                                Width = DefaultColumnWidth,
                                SortMode = DataGridViewColumnSortMode.NotSortable,
                            };
                            column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                            column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                            this.mainDataGridView.Columns.Add(column);
                            names[property.Name] = null;
                        }
                    }
                    // Setting RowCount makes the virtual grid request cell values. With no
                    // entities the loop never runs and the grid stays empty.
                    this.mainDataGridView.RowCount = this.Controller.Model.Entities.Count;
                }
            }
        }

        private void mainDataGridView_CellValueNeeded(Object sender, DataGridViewCellValueEventArgs e) {
            TableEntity entity = this.Controller.Model.Entities[e.RowIndex];
            switch (e.ColumnIndex) {
            // Column 0 is ItemNameColumn, which InitializeComponent adds before any property
            // columns.
            case 0:
                e.Value = entity.ItemName;
                break;
            default:
                String columnName = this.mainDataGridView.Columns[e.ColumnIndex].DataPropertyName;
                // Only the first property with a matching name is shown. A missing or null value
                // shows as an empty string.
                TableEntityProperty property = entity.GetProperties(columnName).FirstOrDefault();
                e.Value = (property == null || property.Value == null) ? String.Empty : property.Value;
                break;
            }
        }

    }

}
