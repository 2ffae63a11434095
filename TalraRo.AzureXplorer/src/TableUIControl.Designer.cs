namespace TalraRo.AzureXplorer
{
    partial class TableUIControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.Windows.Forms.Panel commandPanel;
            System.Windows.Forms.Label descLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableUIControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.filterTextBox = new System.Windows.Forms.TextBox();
            this.splitBottomContainer = new System.Windows.Forms.SplitContainer();
            this.mainDataGridView = new System.Windows.Forms.DataGridView();
            this.PartitionKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.RowKeyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TimestampColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.previewTextBox = new System.Windows.Forms.TextBox();
            commandPanel = new System.Windows.Forms.Panel();
            descLabel = new System.Windows.Forms.Label();
            commandPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitBottomContainer)).BeginInit();
            this.splitBottomContainer.Panel1.SuspendLayout();
            this.splitBottomContainer.Panel2.SuspendLayout();
            this.splitBottomContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mainDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // commandPanel
            // 
            commandPanel.Controls.Add(descLabel);
            resources.ApplyResources(commandPanel, "commandPanel");
            commandPanel.Name = "commandPanel";
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            descLabel.Name = "descLabel";
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.filterTextBox);
            this.splitContainer.Panel1.Controls.Add(commandPanel);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.splitBottomContainer);
            // 
            // filterTextBox
            // 
            this.filterTextBox.AcceptsReturn = true;
            this.filterTextBox.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.filterTextBox, "filterTextBox");
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterTextBox_KeyDown);
            // 
            // splitBottomContainer
            // 
            resources.ApplyResources(this.splitBottomContainer, "splitBottomContainer");
            this.splitBottomContainer.Name = "splitBottomContainer";
            // 
            // splitBottomContainer.Panel1
            // 
            this.splitBottomContainer.Panel1.Controls.Add(this.mainDataGridView);
            // 
            // splitBottomContainer.Panel2
            // 
            this.splitBottomContainer.Panel2.Controls.Add(this.previewTextBox);
            this.splitBottomContainer.Panel2Collapsed = true;
            // 
            // mainDataGridView
            // 
            this.mainDataGridView.AllowUserToAddRows = false;
            this.mainDataGridView.AllowUserToDeleteRows = false;
            this.mainDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.mainDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mainDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.mainDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.mainDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.mainDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PartitionKeyColumn,
            this.RowKeyColumn,
            this.TimestampColumn});
            resources.ApplyResources(this.mainDataGridView, "mainDataGridView");
            this.mainDataGridView.GridColor = System.Drawing.SystemColors.Control;
            this.mainDataGridView.Name = "mainDataGridView";
            this.mainDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.mainDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.mainDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.mainDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.mainDataGridView.RowTemplate.Height = 24;
            this.mainDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.mainDataGridView.VirtualMode = true;
            this.mainDataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.mainDataGridView_CellPainting);
            this.mainDataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.mainDataGridView_CellToolTipTextNeeded);
            this.mainDataGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.mainDataGridView_CellValidating);
            this.mainDataGridView.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.mainDataGridView_CellValueNeeded);
            this.mainDataGridView.CellValuePushed += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.mainDataGridView_CellValuePushed);
            this.mainDataGridView.CurrentCellChanged += new System.EventHandler(this.mainDataGridView_CurrentCellChanged);
            this.mainDataGridView.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.mainDataGridView_EditingControlShowing);
            this.mainDataGridView.RowValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.mainDataGridView_RowValidated);
            this.mainDataGridView.DoubleClick += new System.EventHandler(this.mainDataGridView_DoubleClick);
            this.mainDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mainDataGridView_KeyDown);
            // 
            // PartitionKeyColumn
            // 
            this.PartitionKeyColumn.DataPropertyName = "PartitionKey";
            resources.ApplyResources(this.PartitionKeyColumn, "PartitionKeyColumn");
            this.PartitionKeyColumn.Name = "PartitionKeyColumn";
            this.PartitionKeyColumn.ReadOnly = true;
            // 
            // RowKeyColumn
            // 
            this.RowKeyColumn.DataPropertyName = "RowKey";
            resources.ApplyResources(this.RowKeyColumn, "RowKeyColumn");
            this.RowKeyColumn.Name = "RowKeyColumn";
            this.RowKeyColumn.ReadOnly = true;
            // 
            // TimestampColumn
            // 
            this.TimestampColumn.DataPropertyName = "Timestamp";
            resources.ApplyResources(this.TimestampColumn, "TimestampColumn");
            this.TimestampColumn.Name = "TimestampColumn";
            this.TimestampColumn.ReadOnly = true;
            // 
            // previewTextBox
            // 
            this.previewTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.previewTextBox, "previewTextBox");
            this.previewTextBox.Name = "previewTextBox";
            this.previewTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.previewTextBox_KeyDown);
            // 
            // TableUIControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer);
            this.Name = "TableUIControl";
            commandPanel.ResumeLayout(false);
            commandPanel.PerformLayout();
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.splitBottomContainer.Panel1.ResumeLayout(false);
            this.splitBottomContainer.Panel2.ResumeLayout(false);
            this.splitBottomContainer.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitBottomContainer)).EndInit();
            this.splitBottomContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mainDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.TextBox filterTextBox;
        private System.Windows.Forms.SplitContainer splitBottomContainer;
        private System.Windows.Forms.DataGridView mainDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn PartitionKeyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn RowKeyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn TimestampColumn;
        private System.Windows.Forms.TextBox previewTextBox;
    }
}
