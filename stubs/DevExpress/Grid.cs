// Stand-in for DevExpress WinForms: the data grid as a DataGridView in virtual mode over the DataSource list, with bound and unbound columns, sorting and in-place editing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid
{
    public enum ColumnSortMode { Default, Value, DisplayText, Custom }

    public class GridSummaryItem
    {
        public SummaryItemType SummaryType { get; set; }
        public string FieldName { get; set; }
        public string DisplayFormat { get; set; }
    }

    /// <summary>A summary shown in group rows; the stand-in shows no group rows.</summary>
    public class GridGroupSummaryItem : GridSummaryItem
    {
        public GridGroupSummaryItem(SummaryItemType summaryType, string fieldName, GridColumn showInGroupColumnFooter, string displayFormat)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
            ShowInGroupColumnFooter = showInGroupColumnFooter;
            DisplayFormat = displayFormat;
        }

        public GridColumn ShowInGroupColumnFooter { get; set; }
    }

    public class ViewRepositoryCollection : List<BaseView>
    {
    }

    /// <summary>The grid control: hosts the DataGridView that its MainView fills from DataSource.</summary>
    public class GridControl : Control, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;

        private object m_dataSource;
        private BaseView m_mainView;

        public GridControl()
        {
            Table = new GridTable(this) { Dock = DockStyle.Fill };
            Controls.Add(Table);
            Table.MouseMove += (s, e) => ToolTipController?.OnMouseMove(this, e.Location);
        }

        internal GridTable Table { get; }

        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ToolTipController ToolTipController { get; set; }
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();

        public object DataSource
        {
            get => m_dataSource;
            set
            {
                m_dataSource = value;
                (m_mainView as GridView)?.OnDataSourceChanged();
            }
        }

        public BaseView MainView
        {
            get => m_mainView;
            set
            {
                m_mainView = value;
                if (value != null && value.GridControl != this) value.GridControl = this;
            }
        }

        /// <summary>Raised for each key the grid or its editor gets, before the grid handles it.</summary>
        public event KeyEventHandler ProcessGridKey;

        internal bool OnProcessGridKey(Keys keyData)
        {
            var e = new KeyEventArgs(keyData);
            ProcessGridKey?.Invoke(this, e);
            return e.Handled;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    internal class GridTable : DataGridView
    {
        private readonly GridControl m_grid;

        public GridTable(GridControl grid)
        {
            m_grid = grid;
            VirtualMode = true;
            DoubleBuffered = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            ShowCellToolTips = false;
            BackgroundColor = SystemColors.Window;
            BorderStyle = BorderStyle.None;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            bool editing = IsCurrentCellInEditMode;
            if (m_grid.OnProcessGridKey(keyData)) return true;
            // A handler that closed the editor (Tab, Up, Down) leaves the key to the grid: the
            // editor it was meant for is gone.
            if (editing && !IsCurrentCellInEditMode) return ProcessDataGridViewKey(new KeyEventArgs(keyData));
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class GridColumn : Component
    {
        private string m_caption;
        private string m_fieldName = "";
        private bool m_visible = true;
        private int m_visibleIndex = -1;

        internal GridView View;
        internal DataGridViewTextBoxColumn ViewColumn;

        public string Name { get; set; }
        public string Caption { get => m_caption; set { m_caption = value; Changed(); } }
        public string FieldName { get => m_fieldName; set { m_fieldName = value ?? ""; Changed(); } }
        public string GetCaption() => string.IsNullOrEmpty(Caption) ? FieldName : Caption;
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public ColumnSortMode SortMode { get; set; }
        public UnboundColumnType UnboundType { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public int Width { get; set; } = 75;

        /// <summary>The column's index in its view's Columns.</summary>
        public int AbsoluteIndex => View == null ? -1 : View.Columns.IndexOf(this);

        public bool Visible { get => m_visible; set { m_visible = value; Changed(); } }

        /// <summary>The display position; -1 hides the column.</summary>
        public int VisibleIndex
        {
            get => m_visible ? m_visibleIndex : -1;
            set
            {
                m_visibleIndex = value;
                m_visible = value >= 0;
                Changed();
            }
        }

        private void Changed() => View?.OnColumnsChanged();
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> m_columns = new List<GridColumn>();
        private readonly GridView m_view;

        internal GridColumnCollection(GridView view)
        {
            m_view = view;
        }

        public int Count => m_columns.Count;
        public GridColumn this[int index] => m_columns[index];
        public GridColumn this[string fieldName] => m_columns.FirstOrDefault(c => c.FieldName == fieldName);
        public int IndexOf(GridColumn column) => m_columns.IndexOf(column);

        public GridColumn Add(GridColumn column)
        {
            column.View = m_view;
            m_columns.Add(column);
            m_view.OnColumnsChanged();
            return column;
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var c in columns) Add(c);
        }

        public void RemoveAt(int index)
        {
            m_columns[index].View = null;
            m_columns.RemoveAt(index);
            m_view.OnColumnsChanged();
        }

        public void Clear()
        {
            foreach (var c in m_columns) c.View = null;
            m_columns.Clear();
            m_view.OnColumnsChanged();
        }

        public IEnumerator<GridColumn> GetEnumerator() => m_columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl m_gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get => m_gridControl;
            set
            {
                if (m_gridControl == value) return;
                m_gridControl = value;
                OnGridControlChanged();
                if (value != null && value.MainView == null) value.MainView = this;
            }
        }

        protected virtual void OnGridControlChanged() { }

        public virtual void BeginInit() { }
        public virtual void EndInit() { }
    }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object row, object value, bool isGetData)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Row = row;
            Value = value;
            IsGetData = isGetData;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Row { get; }
        public object Value { get; set; }
        public bool IsGetData { get; }
        public bool IsSetData => !IsGetData;
    }

    public class CustomColumnDisplayTextEventArgs : EventArgs
    {
        public CustomColumnDisplayTextEventArgs(GridColumn column, int listSourceRowIndex, object value, string displayText)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Value = value;
            DisplayText = displayText;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public class CustomColumnSortEventArgs : EventArgs
    {
        public CustomColumnSortEventArgs(GridColumn column, int listSourceRowIndex1, int listSourceRowIndex2, object rowObject1, object rowObject2, object value1, object value2, ColumnSortOrder sortOrder)
        {
            Column = column;
            ListSourceRowIndex1 = listSourceRowIndex1;
            ListSourceRowIndex2 = listSourceRowIndex2;
            RowObject1 = rowObject1;
            RowObject2 = rowObject2;
            Value1 = value1;
            Value2 = value2;
            SortOrder = sortOrder;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex1 { get; }
        public int ListSourceRowIndex2 { get; }
        public object RowObject1 { get; }
        public object RowObject2 { get; }
        public object Value1 { get; }
        public object Value2 { get; }
        public ColumnSortOrder SortOrder { get; }
        public int Result { get; set; }
        public bool Handled { get; set; }
    }

    public class CustomDrawEventArgs : EventArgs
    {
        public CustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance)
        {
            Cache = cache;
            Bounds = bounds;
            Appearance = appearance;
        }

        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public bool Handled { get; set; }
    }

    public class RowCellCustomDrawEventArgs : CustomDrawEventArgs
    {
        private readonly Action m_defaultDraw;

        internal RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, GridColumn column, object cellValue, string displayText, Action defaultDraw)
            : base(cache, bounds, appearance)
        {
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            DisplayText = displayText;
            m_defaultDraw = defaultDraw;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }

        /// <summary>Paints the cell as the grid would.</summary>
        public void DefaultDraw() => m_defaultDraw();
    }

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn)
        {
            PrevFocusedColumn = prevFocusedColumn;
            FocusedColumn = focusedColumn;
        }

        public GridColumn PrevFocusedColumn { get; }
        public GridColumn FocusedColumn { get; }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }

        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public class ValidateRowEventArgs : EventArgs
    {
        public ValidateRowEventArgs(int rowHandle, object row)
        {
            RowHandle = rowHandle;
            Row = row;
        }

        public int RowHandle { get; }
        public object Row { get; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }

    public class InvalidRowExceptionEventArgs : EventArgs
    {
        public InvalidRowExceptionEventArgs(int rowHandle, object row, string errorText)
        {
            RowHandle = rowHandle;
            Row = row;
            ErrorText = errorText;
        }

        public int RowHandle { get; }
        public object Row { get; }
        public string ErrorText { get; set; }
        public ExceptionMode ExceptionMode { get; set; } = ExceptionMode.DisplayError;
    }
}

namespace DevExpress.XtraGrid.Views.Grid.ViewInfo
{
    public enum GridHitTest { None, Row, RowCell, RowIndicator, EmptyRow, Column, ColumnEdge, GroupPanel }

    public class GridHitInfo
    {
        internal GridHitInfo(GridHitTest hitTest, int rowHandle, GridColumn column)
        {
            HitTest = hitTest;
            RowHandle = rowHandle;
            Column = column;
        }

        public GridHitTest HitTest { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public bool InRow => HitTest == GridHitTest.Row || HitTest == GridHitTest.RowCell || HitTest == GridHitTest.RowIndicator;
        public bool InRowCell => HitTest == GridHitTest.RowCell;
    }

    /// <summary>A group row's drawing information; the stand-in draws no group rows.</summary>
    public class GridGroupRowInfo
    {
        public GridColumn Column { get; set; }
        public int RowHandle { get; set; }
        public string GroupText { get; set; }
        public string GroupValueText { get; set; }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum GridMultiSelectMode { RowSelect, CellSelect, CheckBoxRowSelect }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        public CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem, object cellValue)
        {
            RowHandle = rowHandle;
            Column = column;
            RepositoryItem = repositoryItem;
            CellValue = cellValue;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public class RowObjectCustomDrawEventArgs : CustomDrawEventArgs
    {
        public RowObjectCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle, object info)
            : base(cache, bounds, appearance)
        {
            RowHandle = rowHandle;
            Info = info;
        }

        public int RowHandle { get; }
        public object Info { get; }
    }

    public class GridOptionsBehavior
    {
        internal Action Changed;
        private bool m_editable = true;

        public DefaultBoolean AllowAddRows { get; set; }
        public DefaultBoolean AllowDeleteRows { get; set; }
        public bool AllowIncrementalSearch { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool CopyToClipboardWithColumnHeaders { get; set; } = true;
        public EditorShowMode EditorShowMode { get; set; }
        public bool Editable { get => m_editable; set { m_editable = value; Changed?.Invoke(); } }
    }

    public class GridOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; }
    }

    public class GridOptionsMenu
    {
        public bool EnableFooterMenu { get; set; }
    }

    public class GridOptionsSelection
    {
        internal Action Changed;
        private bool m_multiSelect;
        private GridMultiSelectMode m_mode;

        public bool MultiSelect { get => m_multiSelect; set { m_multiSelect = value; Changed?.Invoke(); } }
        public GridMultiSelectMode MultiSelectMode { get => m_mode; set { m_mode = value; Changed?.Invoke(); } }
    }

    public class GridOptionsView
    {
        internal Action Changed;
        private bool m_columnAutoWidth = true;

        public int BestFitMaxRowCount { get; set; } = -1;
        public bool ColumnAutoWidth { get => m_columnAutoWidth; set { m_columnAutoWidth = value; Changed?.Invoke(); } }
    }

    /// <summary>
    /// Shows the rows of the grid's DataSource (a list, binding list or DataTable) in the grid's
    /// DataGridView: one row per list item, one grid column per visible GridColumn. Cells of bound
    /// columns read the item's property named FieldName; unbound columns ask
    /// CustomUnboundColumnData. Row handles are row positions, mapped to list indices through the
    /// current sort.
    /// </summary>
    public class GridView : BaseView
    {
        private IList m_list;
        private IBindingList m_bindingList;
        private int[] m_order = new int[0];
        private GridColumn m_sortColumn;
        private ColumnSortOrder m_sortOrder;
        private int m_updateCount;
        private int m_prevRow = GridControl.InvalidRowHandle;
        private GridColumn m_prevColumn;
        private TextEdit m_editor;
        private TextEdit m_textEditor;
        private MemoEdit m_memoEditor;

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            OptionsBehavior.Changed = ApplyOptions;
            OptionsSelection.Changed = ApplyOptions;
            OptionsView.Changed = ApplyOptions;
        }

        public GridColumnCollection Columns { get; }
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public List<GridSummaryItem> GroupSummary { get; } = new List<GridSummaryItem>();

        /// <summary>The in-place editor while a cell is being edited, else null.</summary>
        public BaseEdit ActiveEditor => m_editor;

        public int RowCount => m_order.Length;

        public event EventHandler<CellValueChangedEventArgs> CellValueChanged;
        public event EventHandler<CustomColumnDisplayTextEventArgs> CustomColumnDisplayText;
        public event EventHandler<CustomColumnSortEventArgs> CustomColumnGroup;
        public event EventHandler<CustomColumnSortEventArgs> CustomColumnSort;
        public event EventHandler<RowCellCustomDrawEventArgs> CustomDrawCell;
        public event EventHandler<CustomDrawEventArgs> CustomDrawEmptyForeground;
        public event EventHandler<RowObjectCustomDrawEventArgs> CustomDrawGroupRow;
        public event EventHandler<CustomRowCellEditEventArgs> CustomRowCellEdit;
        public event EventHandler<CustomColumnDataEventArgs> CustomUnboundColumnData;
        public event EventHandler DoubleClick;
        public event EventHandler<FocusedColumnChangedEventArgs> FocusedColumnChanged;
        public event EventHandler<FocusedRowChangedEventArgs> FocusedRowChanged;
        public event EventHandler<InvalidRowExceptionEventArgs> InvalidRowException;
        public event KeyEventHandler KeyDown;
        public event MouseEventHandler MouseUp;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler ShownEditor;
        public event EventHandler<ValidateRowEventArgs> ValidateRow;
        public event EventHandler<BaseContainerValidateEditorEventArgs> ValidatingEditor;

        private DataGridView Table => GridControl?.Table;

        protected override void OnGridControlChanged()
        {
            var t = Table;
            if (t == null) return;
            t.CellValueNeeded += Table_CellValueNeeded;
            t.CellValuePushed += Table_CellValuePushed;
            t.CellBeginEdit += Table_CellBeginEdit;
            t.EditingControlShowing += Table_EditingControlShowing;
            t.CellValidating += Table_CellValidating;
            t.CellEndEdit += (s, e) => m_editor = null;
            t.RowValidating += Table_RowValidating;
            t.CurrentCellChanged += Table_CurrentCellChanged;
            t.CellPainting += Table_CellPainting;
            t.Paint += Table_Paint;
            t.ColumnHeaderMouseClick += Table_ColumnHeaderMouseClick;
            t.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
            t.MouseUp += (s, e) => MouseUp?.Invoke(this, e);
            t.MouseDoubleClick += (s, e) => DoubleClick?.Invoke(this, new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta));
            ApplyOptions();
            SyncColumns();
            OnDataSourceChanged();
        }

        internal void OnDataSourceChanged()
        {
            if (m_bindingList != null) m_bindingList.ListChanged -= List_ListChanged;
            object source = GridControl?.DataSource;
            m_list = source is IListSource ls ? ls.GetList() : source as IList;
            m_bindingList = m_list as IBindingList;
            if (m_bindingList != null) m_bindingList.ListChanged += List_ListChanged;
            if (m_list != null && OptionsBehavior.AutoPopulateColumns && Columns.Count == 0)
            {
                foreach (PropertyDescriptor p in GetProperties()) Columns.Add(new GridColumn { FieldName = p.Name, Caption = p.DisplayName });
            }
            SyncRows();
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && m_sortColumn == null)
            {
                Table?.InvalidateRow(e.NewIndex);
                return;
            }
            SyncRows();
        }

        private PropertyDescriptorCollection GetProperties()
        {
            if (m_list is ITypedList typed) return typed.GetItemProperties(null);
            if (m_list != null && m_list.Count > 0 && m_list[0] != null) return TypeDescriptor.GetProperties(m_list[0]);
            Type itemType = m_list?.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>))?.GetGenericArguments()[0];
            return itemType != null ? TypeDescriptor.GetProperties(itemType) : new PropertyDescriptorCollection(null);
        }

        public void BeginUpdate() => m_updateCount++;

        public void EndUpdate()
        {
            if (m_updateCount > 0) m_updateCount--;
            if (m_updateCount == 0)
            {
                SyncColumns();
                SyncRows();
            }
        }

        public override void BeginInit() => BeginUpdate();
        public override void EndInit() => EndUpdate();

        internal void OnColumnsChanged()
        {
            if (m_updateCount == 0) SyncColumns();
        }

        private void ApplyOptions()
        {
            var t = Table;
            if (t == null) return;
            t.ReadOnly = !OptionsBehavior.Editable;
            t.MultiSelect = OptionsSelection.MultiSelect;
            t.SelectionMode = OptionsSelection.MultiSelectMode == GridMultiSelectMode.CellSelect ? DataGridViewSelectionMode.CellSelect : DataGridViewSelectionMode.FullRowSelect;
            t.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
        }

        /// <summary>Makes the DataGridView's columns the visible GridColumns, in display order.</summary>
        private void SyncColumns()
        {
            var t = Table;
            if (t == null) return;
            var visible = Columns.Where(c => c.Visible)
                .OrderBy(c => c.VisibleIndex >= 0 ? c.VisibleIndex : c.AbsoluteIndex).ThenBy(c => c.AbsoluteIndex).ToList();
            if (t.IsCurrentCellInEditMode) t.CancelEdit();
            // Columns are kept or appended in place where the order allows, so the rows and the
            // focused cell stay; otherwise the columns are laid out again.
            var current = t.Columns.Cast<DataGridViewColumn>().Select(vc => vc.Tag as GridColumn).ToList();
            if (!current.SequenceEqual(visible.Take(current.Count)))
            {
                foreach (DataGridViewColumn vc in t.Columns.Cast<DataGridViewColumn>().ToList())
                {
                    if (!visible.Contains(vc.Tag as GridColumn)) t.Columns.Remove(vc);
                }
                current = t.Columns.Cast<DataGridViewColumn>().Select(vc => vc.Tag as GridColumn).ToList();
                if (!current.SequenceEqual(visible.Take(current.Count))) t.Columns.Clear();
            }
            foreach (GridColumn c in visible)
            {
                if (c.ViewColumn == null) c.ViewColumn = new DataGridViewTextBoxColumn { Width = c.Width, SortMode = DataGridViewColumnSortMode.Programmatic };
                var vc = c.ViewColumn;
                vc.Tag = c;
                vc.HeaderText = c.GetCaption();
                vc.Name = c.FieldName;
                vc.ReadOnly = !c.OptionsColumn.AllowEdit || c.OptionsColumn.ReadOnly;
                vc.DefaultCellStyle.Alignment = Align(c.AppearanceCell);
                vc.HeaderCell.Style.Alignment = Align(c.AppearanceHeader);
                if (vc.DataGridView != t) t.Columns.Add(vc);
            }
            SyncRows();
        }

        private static DataGridViewContentAlignment Align(AppearanceObject a)
        {
            if (!a.Options.UseTextOptions) return DataGridViewContentAlignment.MiddleLeft;
            switch (a.TextOptions.HAlignment)
            {
                case HorzAlignment.Far: return DataGridViewContentAlignment.MiddleRight;
                case HorzAlignment.Center: return DataGridViewContentAlignment.MiddleCenter;
                default: return DataGridViewContentAlignment.MiddleLeft;
            }
        }

        /// <summary>Sets the row count to the list's and recomputes the sort order.</summary>
        private void SyncRows()
        {
            var t = Table;
            if (t == null || m_updateCount > 0) return;
            int count = m_list?.Count ?? 0;
            m_order = Enumerable.Range(0, count).ToArray();
            if (m_sortColumn != null && m_sortColumn.View == this) Array.Sort(m_order, CompareRows);
            int rows = t.Columns.Count > 0 ? count : 0;
            if (t.RowCount != rows)
            {
                if (t.IsCurrentCellInEditMode && rows < t.RowCount) t.CancelEdit();
                t.RowCount = rows;
            }
            t.Invalidate();
        }

        private int CompareRows(int a, int b)
        {
            int result;
            if (m_sortColumn.SortMode == ColumnSortMode.Custom && CustomColumnSort != null)
            {
                var e = new CustomColumnSortEventArgs(m_sortColumn, a, b, m_list[a], m_list[b], GetListCellValue(a, m_sortColumn), GetListCellValue(b, m_sortColumn), m_sortOrder);
                CustomColumnSort(this, e);
                if (e.Handled) return e.Result == 0 ? a.CompareTo(b) : e.Result;
            }
            object v1 = GetListCellValue(a, m_sortColumn);
            object v2 = GetListCellValue(b, m_sortColumn);
            if (v1 == null || v2 == null) result = v1 == null ? (v2 == null ? 0 : -1) : 1;
            else if (v1 is IComparable c && v1.GetType() == v2.GetType()) result = c.CompareTo(v2);
            else result = string.Compare(Convert.ToString(v1), Convert.ToString(v2), StringComparison.CurrentCultureIgnoreCase);
            if (m_sortOrder == ColumnSortOrder.Descending) result = -result;
            return result == 0 ? a.CompareTo(b) : result;
        }

        private void Table_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !OptionsCustomization.AllowSort) return;
            var column = Table.Columns[e.ColumnIndex].Tag as GridColumn;
            if (column == null) return;
            m_sortOrder = m_sortColumn == column && m_sortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            m_sortColumn = column;
            foreach (DataGridViewColumn c in Table.Columns) c.HeaderCell.SortGlyphDirection = SortOrder.None;
            Table.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = m_sortOrder == ColumnSortOrder.Ascending ? SortOrder.Ascending : SortOrder.Descending;
            SyncRows();
        }

        public int ViewRowHandleToDataSourceIndex(int rowHandle) => IsValidRowHandle(rowHandle) ? m_order[rowHandle] : -1;

        public bool IsValidRowHandle(int rowHandle) => rowHandle >= 0 && rowHandle < m_order.Length;

        public object GetRow(int rowHandle)
        {
            int i = ViewRowHandleToDataSourceIndex(rowHandle);
            return i >= 0 && m_list != null && i < m_list.Count ? m_list[i] : null;
        }

        /// <summary>A cell's value: the item's property for bound columns, CustomUnboundColumnData's for unbound ones.</summary>
        private object GetListCellValue(int listIndex, GridColumn column)
        {
            if (m_list == null || listIndex < 0 || listIndex >= m_list.Count) return null;
            object row = m_list[listIndex];
            if (column.UnboundType != UnboundColumnType.Bound)
            {
                var e = new CustomColumnDataEventArgs(column, listIndex, row, null, true);
                CustomUnboundColumnData?.Invoke(this, e);
                return e.Value;
            }
            PropertyDescriptor p = GetProperties().Find(column.FieldName, false);
            return p == null || row == null ? null : p.GetValue(row);
        }

        public object GetRowCellValue(int rowHandle, GridColumn column) => GetListCellValue(ViewRowHandleToDataSourceIndex(rowHandle), column);

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            int listIndex = ViewRowHandleToDataSourceIndex(rowHandle);
            object value = GetListCellValue(listIndex, column);
            var e = new CustomColumnDisplayTextEventArgs(column, listIndex, value, column.DisplayFormat.GetDisplayText(value));
            CustomColumnDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }

        private void Table_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (Table.Columns[e.ColumnIndex].Tag is GridColumn column) e.Value = GetRowCellDisplayText(e.RowIndex, column);
        }

        private void Table_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            var column = Table.Columns[e.ColumnIndex].Tag as GridColumn;
            int listIndex = ViewRowHandleToDataSourceIndex(e.RowIndex);
            if (column == null || listIndex < 0) return;
            object row = m_list[listIndex];
            if (column.UnboundType != UnboundColumnType.Bound)
            {
                CustomUnboundColumnData?.Invoke(this, new CustomColumnDataEventArgs(column, listIndex, row, e.Value, false));
            }
            else
            {
                PropertyDescriptor p = GetProperties().Find(column.FieldName, false);
                if (p != null && !p.IsReadOnly) p.SetValue(row, e.Value == null || p.PropertyType == typeof(string) ? e.Value : Convert.ChangeType(e.Value, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType));
            }
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(e.RowIndex, column, e.Value));
        }

        private RepositoryItem m_editItem;

        private void Table_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            if (args.Cancel)
            {
                e.Cancel = true;
                return;
            }
            var column = (GridColumn)Table.Columns[e.ColumnIndex].Tag;
            var edit = new CustomRowCellEditEventArgs(e.RowIndex, column, column.ColumnEdit, GetRowCellValue(e.RowIndex, column));
            CustomRowCellEdit?.Invoke(this, edit);
            m_editItem = edit.RepositoryItem;
            Table.Rows[e.RowIndex].Cells[e.ColumnIndex].Style.WrapMode = m_editItem is RepositoryItemMemoEdit ? DataGridViewTriState.True : DataGridViewTriState.NotSet;
        }

        private void Table_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var box = e.Control as TextBox;
            if (box == null) return;
            // One wrapper per kind around the grid's (reused) editing text box.
            if (m_editItem is RepositoryItemMemoEdit)
            {
                if (m_memoEditor == null || m_memoEditor.MaskBox != box) m_memoEditor = CreateEditor(new MemoEdit(box));
                m_editor = m_memoEditor;
            }
            else
            {
                if (m_textEditor == null || m_textEditor.MaskBox != box) m_textEditor = CreateEditor(new TextEdit(box));
                m_editor = m_textEditor;
            }
            // The editor starts from the cell's value, not its (possibly shortened) display text.
            var cell = Table.CurrentCell;
            m_editor.EditValue = Convert.ToString(GetRowCellValue(cell.RowIndex, (GridColumn)cell.OwningColumn.Tag));
            ShownEditor?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Keys pressed in the editor reach the view's KeyDown too.</summary>
        private T CreateEditor<T>(T editor) where T : TextEdit
        {
            editor.KeyDown += (s, e) => KeyDown?.Invoke(this, e);
            return editor;
        }

        private void Table_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (!Table.IsCurrentCellInEditMode || ValidatingEditor == null) return;
            var args = new BaseContainerValidateEditorEventArgs(e.FormattedValue);
            ValidatingEditor(this, args);
            Table.Rows[e.RowIndex].ErrorText = args.Valid ? "" : args.ErrorText;
            if (!args.Valid) e.Cancel = true;
        }

        private void Table_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (ValidateRow == null || !IsValidRowHandle(e.RowIndex)) return;
            var args = new ValidateRowEventArgs(e.RowIndex, GetRow(e.RowIndex));
            ValidateRow(this, args);
            if (!args.Valid)
            {
                var ex = new InvalidRowExceptionEventArgs(e.RowIndex, args.Row, args.ErrorText);
                InvalidRowException?.Invoke(this, ex);
                if (ex.ExceptionMode == ExceptionMode.DisplayError) MessageBox.Show(GridControl.FindForm(), ex.ErrorText);
                if (ex.ExceptionMode != ExceptionMode.Ignore) e.Cancel = true;
            }
        }

        private void Table_CurrentCellChanged(object sender, EventArgs e)
        {
            // Closing the form (hidden, then taken off the MDI area) moves the current cell too:
            // that is not a focus change.
            if (GridControl.IsDisposed || (GridControl.IsHandleCreated && !GridControl.Visible)) return;
            int row = FocusedRowHandle;
            GridColumn column = FocusedColumn;
            if (row != m_prevRow)
            {
                int prev = m_prevRow;
                m_prevRow = row;
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, row));
            }
            if (column != m_prevColumn)
            {
                var prev = m_prevColumn;
                m_prevColumn = column;
                FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, column));
            }
        }

        private void Table_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (CustomDrawCell == null || e.RowIndex < 0 || e.ColumnIndex < 0) return;
            var column = (GridColumn)Table.Columns[e.ColumnIndex].Tag;
            var appearance = new AppearanceObject { Font = e.CellStyle.Font, ForeColor = e.CellStyle.ForeColor, BackColor = e.CellStyle.BackColor };
            var args = new RowCellCustomDrawEventArgs(new GraphicsCache(e.Graphics), e.CellBounds, appearance, e.RowIndex, column, null, Convert.ToString(e.FormattedValue),
                () => e.Paint(e.ClipBounds, DataGridViewPaintParts.All));
            CustomDrawCell(this, args);
            if (args.Handled) e.Handled = true;
        }

        private void Table_Paint(object sender, PaintEventArgs e)
        {
            if (Table.RowCount > 0 || CustomDrawEmptyForeground == null) return;
            int top = Table.ColumnHeadersVisible && Table.ColumnCount > 0 ? Table.ColumnHeadersHeight : 0;
            var bounds = new Rectangle(0, top, Table.ClientSize.Width, Math.Max(0, Table.ClientSize.Height - top));
            var appearance = new AppearanceObject { Font = Table.Font, ForeColor = SystemColors.GrayText, BackColor = Table.BackgroundColor };
            CustomDrawEmptyForeground(this, new CustomDrawEventArgs(new GraphicsCache(e.Graphics), bounds, appearance));
        }

        public int FocusedRowHandle
        {
            get => Table?.CurrentCell?.RowIndex ?? GridControl.InvalidRowHandle;
            set
            {
                var t = Table;
                if (t == null || value < 0 || value >= t.RowCount || t.ColumnCount == 0) return;
                t.CurrentCell = t[t.CurrentCell?.ColumnIndex ?? 0, value];
            }
        }

        public GridColumn FocusedColumn
        {
            get => Table?.CurrentCell?.OwningColumn?.Tag as GridColumn;
            set
            {
                var t = Table;
                if (t == null || value?.ViewColumn == null || value.ViewColumn.DataGridView != t || t.RowCount == 0) return;
                t.CurrentCell = t[value.ViewColumn.Index, Math.Max(0, t.CurrentCell?.RowIndex ?? 0)];
            }
        }

        /// <summary>The handles of the rows with a selected cell, in order.</summary>
        public int[] GetSelectedRows()
        {
            var t = Table;
            if (t == null) return new int[0];
            var rows = t.SelectedCells.Cast<DataGridViewCell>().Select(c => c.RowIndex).Concat(t.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index));
            return rows.Where(r => r >= 0).Distinct().OrderBy(r => r).ToArray();
        }

        public void ClearSelection() => Table?.ClearSelection();

        public GridHitInfo CalcHitInfo(Point point)
        {
            var t = Table;
            if (t == null) return new GridHitInfo(GridHitTest.None, GridControl.InvalidRowHandle, null);
            DataGridView.HitTestInfo hit = t.HitTest(point.X, point.Y);
            GridColumn column = hit.ColumnIndex >= 0 ? t.Columns[hit.ColumnIndex].Tag as GridColumn : null;
            switch (hit.Type)
            {
                case DataGridViewHitTestType.Cell: return new GridHitInfo(GridHitTest.RowCell, hit.RowIndex, column);
                case DataGridViewHitTestType.RowHeader: return new GridHitInfo(GridHitTest.RowIndicator, hit.RowIndex, null);
                case DataGridViewHitTestType.ColumnHeader: return new GridHitInfo(GridHitTest.Column, GridControl.InvalidRowHandle, column);
                case DataGridViewHitTestType.None:
                    return new GridHitInfo(t.ClientRectangle.Contains(point) ? GridHitTest.EmptyRow : GridHitTest.None, GridControl.InvalidRowHandle, null);
                default: return new GridHitInfo(GridHitTest.None, GridControl.InvalidRowHandle, column);
            }
        }

        /// <summary>Posts the editor's value to the cell and closes it.</summary>
        public void CloseEditor()
        {
            if (Table != null && Table.IsCurrentCellInEditMode) Table.EndEdit();
        }

        /// <summary>Closes the editor and drops its value.</summary>
        public void HideEditor()
        {
            if (Table != null && Table.IsCurrentCellInEditMode) Table.CancelEdit();
            Table?.EndEdit();
        }

        public void CopyToClipboard()
        {
            var t = Table;
            if (t == null) return;
            t.ClipboardCopyMode = OptionsBehavior.CopyToClipboardWithColumnHeaders ? DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText : DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            DataObject data = t.GetClipboardContent();
            if (data != null) Clipboard.SetDataObject(data, true);
        }

        /// <summary>Sizes the columns to their contents.</summary>
        public void BestFitColumns()
        {
            var t = Table;
            if (t == null || t.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill) return;
            t.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
        }

        /// <summary>The stand-in shows no group rows, so there is no group summary.</summary>
        public string GetGroupSummaryText(int rowHandle) => "";

        public void Invalidate() => Table?.Invalidate();

        public void InvalidateRow(int rowHandle)
        {
            if (Table != null && rowHandle >= 0 && rowHandle < Table.RowCount) Table.InvalidateRow(rowHandle);
        }

        public void RefreshRow(int rowHandle) => InvalidateRow(rowHandle);
    }
}
