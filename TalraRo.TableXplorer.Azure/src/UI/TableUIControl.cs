/*
 * A DevExpress user control that shows a query editor above a grid of table entities, with a
 * read-only preview pane under the grid that starts collapsed. Init creates four managers (query,
 * table, preview, status bar), gives each the owner form, then binds them to the editors and the
 * grid. Manager events and grid or splitter events flow back to the hosting form, which is cast to
 * TableUIForm to refresh its title or UI. The manager properties stay null until Init runs.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Events;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Query;

namespace TalraRo.TableXplorer.Azure.UI
{
    #region TableUIControl

    internal class TableUIControl : XtraUserControl
    {
        #region Fields

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.MemoEdit queryMemoEdit;
        private DevExpress.XtraEditors.MemoEdit previewMemoEdit;
        private DevExpress.XtraGrid.GridControl grid;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraEditors.SplitContainerControl bottomSplitContainer;

        #endregion

        #region Constructor

        public TableUIControl()
        {
            InitializeComponent();

            this.Font = SystemFonts.IconTitleFont;
            // The query editor uses a font 10% larger than the system icon-title font; a 9 pt base
            // font gives 9.9 pt.
            this.queryMemoEdit.Font = new Font(this.Font.Name, this.Font.Size * 1.1f, this.Font.Unit);
        }

        #endregion

        #region Overrides

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // MaskBox is the inner native edit box; the margin message needs its handle, so it is
            // sent only after the base handle creation and only when the box exists.
            if (this.queryMemoEdit.MaskBox != null)
            {
                NativeMethods.SendMessage(this.queryMemoEdit.MaskBox.Handle, (int)NativeMethods.EditControlMessage.EM_SETMARGINS, 3, IntPtr.Zero);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every manager is constructed and given the owner form through SetContext before any
        /// Initialize call binds it to its controls. The event subscriptions come last, once all
        /// managers exist.
        /// </summary>
        public void Init(Form owner, IStorageAccount account, string tableName, bool readOnly)
        {
            this.Account = account;
            this.TableName = tableName;

            this.QueryManager = new TableQueryManager();
            this.QueryManager.SetContext(owner);

            this.TableManager = new TableManager();
            this.TableManager.SetContext(owner);

            this.PreviewManager = new TablePreviewManager();
            this.PreviewManager.SetContext(owner);

            this.StatusBarManager = new TableStatusBarManager();
            this.StatusBarManager.SetContext(owner);

            this.QueryManager.Initialize(this.queryMemoEdit);
            this.TableManager.Initialize(this.grid, this.gridView);
            this.PreviewManager.Initialize(this.previewMemoEdit);
            this.StatusBarManager.Initialize(this.grid);

            // The grid is read-only when the caller asks for it, or when an Azure or dev-storage
            // account has UseSecondaryEndpoint set. AccountInfo is cast to the type that matches
            // account.Type, and any other account type depends on readOnly alone. For example, a
            // WindowsAzure account with UseSecondaryEndpoint true and readOnly false still gives a
            // read-only grid.
            this.TableManager.IsReadOnly = readOnly
                || (account.Type == StorageAccountType.WindowsAzure && ((StorageAccountInfo)account.AccountInfo).UseSecondaryEndpoint)
                || (account.Type == StorageAccountType.WindowsAzureDevStorage && ((DevStorageAccountInfo)account.AccountInfo).UseSecondaryEndpoint);

            this.TableManager.BeforeExecuteQuery += new EventHandler<GenericEventArgs<QueryBase>>(this.TableManager_BeforeExecuteQuery);
            this.QueryManager.QueryChanged += new EventHandler(this.QueryManager_QueryChanged);
        }

        #endregion

        #region Properties

        public IStorageAccount Account
        {
            get;
            private set;
        }

        public string TableName
        {
            get;
            private set;
        }

        public TableManager TableManager
        {
            get;
            private set;
        }

        public TableQueryManager QueryManager
        {
            get;
            private set;
        }

        public TablePreviewManager PreviewManager
        {
            get;
            private set;
        }

        public TableStatusBarManager StatusBarManager
        {
            get;
            private set;
        }

        public bool IsPreviewVisible
        {
            // The preview counts as visible when the bottom split's second panel is expanded, so
            // this is false right after construction.
            get { return !this.bottomSplitContainer.Collapsed; }
        }

        #endregion

        #region Events

        /// <summary>
        /// The empty default delegate lets gridView_MouseUp raise the event without a null check.
        /// </summary>
        public event EventHandler RequestPopupMenu = delegate { };

        #endregion

        #region Methods

        public void TogglePreview()
        {
            this.bottomSplitContainer.Collapsed = !this.bottomSplitContainer.Collapsed;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Only a select query that names a table changes TableName and refreshes the form title;
        /// other query types and an empty table name leave TableName as it is.
        /// </summary>
        private void TableManager_BeforeExecuteQuery(object sender, GenericEventArgs<QueryBase> e)
        {
            SelectQuery query = e.Argument as SelectQuery;

            if (query != null && !string.IsNullOrEmpty(query.Table))
            {
                this.TableName = query.Table;

                Form form = this.FindForm();

                // FindForm is null while the control has no parent form; otherwise the form is
                // assumed to be a TableUIForm.
                if (form != null)
                {
                    ((TableUIForm)form).UpdateTitle();
                }
            }
        }

        private void QueryManager_QueryChanged(object sender, EventArgs e)
        {
            Form form = this.FindForm();

            if (form != null)
            {
                ((TableUIForm)form).UpdateUI();
            }
        }

        private void toolTipController_GetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            if (e.SelectedControl == this.grid)
            {
                // Tooltips show only over a data cell that has a column; headers, indicators and
                // empty space get none.
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo gridHitInfo = this.gridView.CalcHitInfo(e.ControlMousePosition);

                if (gridHitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowCell && gridHitInfo.Column != null)
                {
                    // Sorting and grouping reorder the view, so the row handle is mapped to the
                    // data-source index before the cell text is looked up.
                    int rowIndex = this.gridView.ViewRowHandleToDataSourceIndex(gridHitInfo.RowHandle);

                    // The text comes from the TableManager that IoC resolves for the owning form,
                    // not from this control's TableManager property.
                    e.Info = new DevExpress.Utils.ToolTipControlInfo(gridHitInfo.RowHandle, IoC.GetInstance<TableManager>(this.FindForm()).GetCellDisplayText(rowIndex, gridHitInfo.Column.AbsoluteIndex, true, true));
                }
            }
        }

        private void bottomSplitContainer_SplitGroupPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
        {
            Form form = this.FindForm();

            if (form != null)
            {
                // The preview manager's flag follows the splitter panel, but it is set only while
                // a form hosts the control.
                this.PreviewManager.IsPreviewVisible = !e.Collapsed;
                ((TableUIForm)form).UpdateUI();
            }
        }

        private void gridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = this.gridView.CalcHitInfo(new Point(e.X, e.Y));

                // The popup menu is requested for right-clicks on rows, cells, the empty area
                // below the rows and the row indicator, but not on column headers.
                if (hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.Row
                    || hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowCell
                    || hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.EmptyRow
                    || hitInfo.HitTest == DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitTest.RowIndicator)
                {
                    this.RequestPopupMenu(this, EventArgs.Empty);
                }
            }
        }

        private void TableUIControl_Load(object sender, EventArgs e)
        {
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The grid starts with the three key columns PartitionKey, RowKey and Timestamp. Automatic
        /// column population is turned off, and adding rows, deleting rows and filtering are
        /// disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.SplitContainerControl splitContainer;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TableUIControl));
            this.queryMemoEdit = new DevExpress.XtraEditors.MemoEdit();
            this.bottomSplitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            this.grid = new DevExpress.XtraGrid.GridControl();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.previewMemoEdit = new DevExpress.XtraEditors.MemoEdit();
            splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
            DevExpress.XtraEditors.LabelControl descLabel = new DevExpress.XtraEditors.LabelControl();
            DevExpress.XtraGrid.Columns.GridColumn partitionKeyGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            DevExpress.XtraGrid.Columns.GridColumn rowKeyGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            DevExpress.XtraGrid.Columns.GridColumn timestampGridColumn = new DevExpress.XtraGrid.Columns.GridColumn();
            DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            DevExpress.XtraEditors.Repository.RepositoryItemDateEdit repositoryItemDateEdit = new DevExpress.XtraEditors.Repository.RepositoryItemDateEdit();
            DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit repositoryItemMemoEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
            DevExpress.Utils.ToolTipController toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).BeginInit();
            splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.queryMemoEdit.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomSplitContainer)).BeginInit();
            this.bottomSplitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemMemoEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.previewMemoEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(splitContainer, "splitContainer");
            splitContainer.Horizontal = false;
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(this.queryMemoEdit);
            splitContainer.Panel1.Controls.Add(descLabel);
            resources.ApplyResources(splitContainer.Panel1, "splitContainer.Panel1");
            splitContainer.Panel2.Controls.Add(this.bottomSplitContainer);
            resources.ApplyResources(splitContainer.Panel2, "splitContainer.Panel2");
            splitContainer.SplitterPosition = 154;
            // 
            // queryMemoEdit
            // 
            resources.ApplyResources(this.queryMemoEdit, "queryMemoEdit");
            this.queryMemoEdit.Name = "queryMemoEdit";
            // 
            // descLabel
            // 
            descLabel.AutoEllipsis = true;
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";
            // 
            // bottomSplitContainer
            // 
            this.bottomSplitContainer.Collapsed = true;
            this.bottomSplitContainer.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
            resources.ApplyResources(this.bottomSplitContainer, "bottomSplitContainer");
            this.bottomSplitContainer.Horizontal = false;
            this.bottomSplitContainer.Name = "bottomSplitContainer";
            this.bottomSplitContainer.Panel1.Controls.Add(this.grid);
            this.bottomSplitContainer.Panel2.Controls.Add(this.previewMemoEdit);
            this.bottomSplitContainer.SplitterPosition = 305;
            this.bottomSplitContainer.SplitGroupPanelCollapsed += new DevExpress.XtraEditors.SplitGroupPanelCollapsedEventHandler(this.bottomSplitContainer_SplitGroupPanelCollapsed);
            // 
            // grid
            // 
            resources.ApplyResources(this.grid, "grid");
            this.grid.MainView = this.gridView;
            this.grid.Name = "grid";
            this.grid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            repositoryItemTextEdit,
            repositoryItemDateEdit,
            repositoryItemMemoEdit});
            this.grid.ToolTipController = toolTipController;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            partitionKeyGridColumn,
            rowKeyGridColumn,
            timestampGridColumn});
            this.gridView.GridControl = this.grid;
            this.gridView.GroupSummary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridGroupSummaryItem(((DevExpress.Data.SummaryItemType)(resources.GetObject("gridView.GroupSummary"))), resources.GetString("gridView.GroupSummary1"), ((DevExpress.XtraGrid.Columns.GridColumn)(resources.GetObject("gridView.GroupSummary2"))), resources.GetString("gridView.GroupSummary3"))});
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AllowAddRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.AllowDeleteRows = DevExpress.Utils.DefaultBoolean.False;
            this.gridView.OptionsBehavior.AllowIncrementalSearch = true;
            this.gridView.OptionsBehavior.AutoPopulateColumns = false;
            this.gridView.OptionsBehavior.CopyToClipboardWithColumnHeaders = false;
            this.gridView.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            this.gridView.OptionsCustomization.AllowFilter = false;
            this.gridView.OptionsDetail.EnableMasterViewMode = false;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            this.gridView.OptionsView.BestFitMaxRowCount = 1000;
            this.gridView.OptionsView.ColumnAutoWidth = false;
            this.gridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseUp);
            // 
            // partitionKeyGridColumn
            // 
            partitionKeyGridColumn.AppearanceCell.Options.UseTextOptions = true;
            partitionKeyGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            partitionKeyGridColumn.AppearanceHeader.Options.UseTextOptions = true;
            partitionKeyGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(partitionKeyGridColumn, "partitionKeyGridColumn");
            partitionKeyGridColumn.FieldName = "PartitionKey";
            partitionKeyGridColumn.Name = "partitionKeyGridColumn";
            partitionKeyGridColumn.OptionsColumn.AllowEdit = false;
            partitionKeyGridColumn.OptionsColumn.ReadOnly = true;
            partitionKeyGridColumn.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // rowKeyGridColumn
            // 
            rowKeyGridColumn.AppearanceCell.Options.UseTextOptions = true;
            rowKeyGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            rowKeyGridColumn.AppearanceHeader.Options.UseTextOptions = true;
            rowKeyGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(rowKeyGridColumn, "rowKeyGridColumn");
            rowKeyGridColumn.FieldName = "RowKey";
            rowKeyGridColumn.Name = "rowKeyGridColumn";
            rowKeyGridColumn.OptionsColumn.AllowEdit = false;
            rowKeyGridColumn.OptionsColumn.ReadOnly = true;
            rowKeyGridColumn.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // timestampGridColumn
            // 
            timestampGridColumn.AppearanceCell.Options.UseTextOptions = true;
            timestampGridColumn.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            timestampGridColumn.AppearanceHeader.Options.UseTextOptions = true;
            timestampGridColumn.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            resources.ApplyResources(timestampGridColumn, "timestampGridColumn");
            timestampGridColumn.DisplayFormat.FormatString = "G";
            timestampGridColumn.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            timestampGridColumn.FieldName = "Timestamp";
            timestampGridColumn.Name = "timestampGridColumn";
            timestampGridColumn.OptionsColumn.AllowEdit = false;
            timestampGridColumn.OptionsColumn.ReadOnly = true;
            timestampGridColumn.UnboundType = DevExpress.Data.UnboundColumnType.DateTime;
            // 
            // repositoryItemTextEdit
            // 
            repositoryItemTextEdit.AllowMouseWheel = false;
            resources.ApplyResources(repositoryItemTextEdit, "repositoryItemTextEdit");
            repositoryItemTextEdit.Name = "repositoryItemTextEdit";
            // 
            // repositoryItemDateEdit
            // 
            repositoryItemDateEdit.AllowMouseWheel = false;
            resources.ApplyResources(repositoryItemDateEdit, "repositoryItemDateEdit");
            repositoryItemDateEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("repositoryItemDateEdit.Buttons"))))});
            repositoryItemDateEdit.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            repositoryItemDateEdit.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            repositoryItemDateEdit.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            repositoryItemDateEdit.DisplayFormat.FormatString = "G";
            repositoryItemDateEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            repositoryItemDateEdit.EditFormat.FormatString = "G";
            repositoryItemDateEdit.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            repositoryItemDateEdit.Mask.EditMask = resources.GetString("repositoryItemDateEdit.Mask.EditMask");
            repositoryItemDateEdit.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("repositoryItemDateEdit.Mask.UseMaskAsDisplayFormat")));
            repositoryItemDateEdit.Name = "repositoryItemDateEdit";
            repositoryItemDateEdit.VistaCalendarViewStyle = ((DevExpress.XtraEditors.VistaCalendarViewStyle)((((DevExpress.XtraEditors.VistaCalendarViewStyle.MonthView | DevExpress.XtraEditors.VistaCalendarViewStyle.YearView)
            | DevExpress.XtraEditors.VistaCalendarViewStyle.QuarterView)
            | DevExpress.XtraEditors.VistaCalendarViewStyle.YearsGroupView)
            | DevExpress.XtraEditors.VistaCalendarViewStyle.CenturyView));
            repositoryItemDateEdit.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            // 
            // repositoryItemMemoEdit
            // 
            repositoryItemMemoEdit.AllowMouseWheel = false;
            repositoryItemMemoEdit.LinesCount = 4;
            repositoryItemMemoEdit.Name = "repositoryItemMemoEdit";
            repositoryItemMemoEdit.ScrollBars = System.Windows.Forms.ScrollBars.None;
            // 
            // toolTipController
            // 
            toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.toolTipController_GetActiveObjectInfo);
            // 
            // previewMemoEdit
            // 
            resources.ApplyResources(this.previewMemoEdit, "previewMemoEdit");
            this.previewMemoEdit.Name = "previewMemoEdit";
            this.previewMemoEdit.Properties.ReadOnly = true;
            // 
            // TableUIControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(splitContainer);
            this.Name = "TableUIControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.TableUIControl_Load);
            ((System.ComponentModel.ISupportInitialize)(splitContainer)).EndInit();
            splitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.queryMemoEdit.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bottomSplitContainer)).EndInit();
            this.bottomSplitContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemTextEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemDateEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemMemoEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.previewMemoEdit.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }

    #endregion
}
