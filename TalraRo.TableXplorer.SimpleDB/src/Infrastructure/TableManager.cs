/*
 * Binds a list of table entities to a DevExpress grid and handles querying, display, in-place
 * editing and saving of edits. QueryData starts a FetchThread, and entity batches arrive through
 * AppendEntities or SetEntities. ApplyCriteria copies them into the bound Entities list, whose
 * ListChanged handler adds or removes property columns through AdjustColumns. Every property
 * column is an unbound string column: values come from GetCellValue, and pending edits in
 * m_editCache, keyed by data-source row index, are laid over them. When focus leaves an edited
 * row, CommitRowIfChanged writes the row to storage on a background task and merges the result
 * back on the UI thread. Initialize must run before any member that touches Grid or GridView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Commands;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;
using DevExpress.Accessibility;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraGrid.Views.Layout;

namespace TalraRo.TableXplorer.SimpleDB.Infrastructure
{
    /// <summary>
    /// GetInstance supplies the query and status bar managers, and Context is handed to keyboard
    /// commands.
    /// </summary>
    internal class TableManager : ContextInstance
    {
        #region Fields

        /// <summary>
        /// Number of leading columns that hold the item name instead of a property. Columns whose
        /// AbsoluteIndex is below this are never edited, marked or given property text, and column
        /// index ReservedColumns - 1 (that is, 0) maps to ItemName in GetCellDisplayText.
        /// </summary>
        public const int ReservedColumns = 1;

        /// <summary>
        /// True only while CopyToClipboard runs in the Ctrl-C handler, so CustomColumnDisplayText
        /// passes mayTrim false and copied text is not cut at 100 characters.
        /// </summary>
        private bool m_clipCopy;

        private bool m_isLoading;

        /// <summary>
        /// The running fetch. It is cleared by its completion callback or by Abort, so a non-null
        /// value marks a fetch in progress.
        /// </summary>
        private FetchThread m_fetchThread;

        /// <summary>
        /// Every entity fetched for the current result, in arrival order. It is null until the
        /// first non-empty batch arrives and again after Clear, and QueryData uses that null to
        /// choose where an error is shown.
        /// </summary>
        private List<TableEntity> m_allEntities;

        /// <summary>
        /// Pending cell edits, keyed by data-source row index and then by column field name,
        /// holding the new text. Keys must be shifted whenever a row leaves Entities (see
        /// RemoveCached), or edits would land on the wrong row.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> m_editCache;

        #endregion

        #region Public Members

        public GridControl Grid { get; private set; }

        public GridView GridView { get; private set; }

        public bool LastRequestAborted { get; private set; }

        public BindingList<TableEntity> Entities { get; private set; }

        /// <summary>
        /// The setter acts only on a real change. It casts the grid's form to IStatusBarHost, so a
        /// host form without that interface makes the cast throw.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return m_isLoading;
            }
            set
            {
                if (m_isLoading != value)
                {
                    m_isLoading = value;
                    ((IStatusBarHost)Grid.FindForm()).IsBusy = value;
                    IsLoadingChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; the same holds
        /// for the other events.
        /// </summary>
        public event EventHandler IsLoadingChanged = (e, i) => { };

        public bool IsEditing
        {
            get { return GridView.ActiveEditor != null; }
        }

        public bool IsReadOnly
        {
            get { return !GridView.OptionsBehavior.Editable; }
            set { GridView.OptionsBehavior.Editable = !value; }
        }

        /// <summary>
        /// This is the column's position in the Columns collection, not its visible order. It is -1
        /// when no column has focus.
        /// </summary>
        public int ColumnIndex
        {
            get
            {
                if (GridView.FocusedColumn != null)
                {
                    return GridView.FocusedColumn.AbsoluteIndex;
                }
                else 
                {
                    return -1; 
                }
            }
        }

        /// <summary>
        /// The result can fall outside 0..Entities.Count-1 for handles that are not data rows, so
        /// callers such as FocusedEntity check the bounds.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return GridView.ViewRowHandleToDataSourceIndex(GridView.FocusedRowHandle);
            }
        }

        public TableEntity FocusedEntity
        {
            get
            {
                int index = RowIndex;
                return (index >= 0 && index < Entities.Count) ? Entities[index] : null;
            }
        }

        /// <summary>
        /// Maps each selected row handle to a data-source index and drops any index outside
        /// Entities. An empty array is returned when the view reports no selection.
        /// </summary>
        public int[] SelectedRows
        {
            get
            {
                int[] rows = GridView.GetSelectedRows();
                return rows != null ? 
                    rows.Select(x =>
                        {
                            int i = GridView.ViewRowHandleToDataSourceIndex(x);
                            return (i >= 0 && i < Entities.Count) ? i : -1;
                        })
                        .Where(x => x >= 0)
                        .ToArray() 
                    : new int[0];
            }
        }

        public TableEntity[] SelectedEntities
        {
            get
            {
                // Indexing is safe here only because SelectedRows has already filtered
                // out-of-range indexes.
                return SelectedRows
                    .Select(x => Entities[x])
                    .ToArray();
            }
        }

        public event EventHandler SelectedCellChanged = (e, i) => { };

        public event EventHandler BeforeExecuteQuery = (e, i) => { };

        public TableManager()
        {
            m_editCache = new Dictionary<int, Dictionary<string, string>>();
            Entities = new BindingList<TableEntity>();
            // Keeps the grid's columns in step with the data in the list.
            Entities.ListChanged += (sender, e) =>
                {
                    switch (e.ListChangedType)
                    {
                        // Reset is raised by ResetBindings in ApplyCriteria. Only the last 100
                        // entities are scanned, and columns not found in them are removed. Skip
                        // with a negative count skips nothing, so with 30 entities Skip(-70) scans
                        // all 30.
                        case ListChangedType.Reset:
                            if (Entities.Count > 0)
                            {
                                AdjustColumns(Entities.Skip(Entities.Count - 100), false);
                            }
                            break;
                        case ListChangedType.ItemAdded:
                        case ListChangedType.ItemChanged:
                            // ItemAdded is taken to mean an append, so the new item is the last
                            // one. ItemChanged uses NewIndex. This path only adds columns and
                            // never removes them.
                            int i = (e.ListChangedType == ListChangedType.ItemAdded) ? Entities.Count - 1 : e.NewIndex;
                            if (i >= 0 && i < Entities.Count)
                            {
                                AdjustColumns(new[] { Entities[i] }, true);
                            }
                            break;
                    }
                };
        }

        public long NumberOfRows
        {
            get;
            set;
        }

        public string ErrorMessage
        {
            get;
            set;
        }

        public string NextToken
        {
            get;
            set;
        }

        public long ExecutionTime
        {
            get; set;
        }

        /// <summary>
        /// Binds Entities as the data source. Because all property columns are unbound, their
        /// values come through CustomUnboundColumnData rather than reflection.
        /// </summary>
        public void Initialize(GridControl grid, GridView gridView)
        {
            Grid = grid;
            Grid.DataSource = Entities;
            GridView = gridView;
            GridView.CustomColumnDisplayText += GridView_CustomColumnDisplayText;
            GridView.CustomDrawEmptyForeground += GridView_CustomDrawEmptyForeground;
            GridView.FocusedColumnChanged += GridView_FocusedColumnChanged;
            GridView.FocusedRowChanged += GridView_FocusedRowChanged;
            GridView.ShowingEditor += GridView_ShowingEditor;
            GridView.ShownEditor += GridView_ShownEditor;
            GridView.CustomDrawCell += GridView_CustomDrawCell;
            GridView.CellValueChanged += GridView_CellValueChanged;
            GridView.CustomUnboundColumnData += GridView_CustomUnboundColumnData;
            GridView.KeyDown += GridView_KeyDown;
            GridView.DoubleClick += GridView_DoubleClick;
            GridView.CustomRowCellEdit += GridView_CustomRowCellEdit;
            GridView.ValidateRow += GridView_ValidateRow;
            Grid.ProcessGridKey += Grid_ProcessGridKey;

            // Any change of query text drops the continuation token, so a token from an earlier
            // query is not reused.
            GetInstance<TableQueryManager>().QueryChanged += TableQueryManager_QueryChanged;
        }

        public void RefreshStatusBar()
        {
            GetInstance<TableStatusBarManager>().Refresh();
        }

        public void ClearSelection()
        {
            // Queued to the grid's UI thread with BeginInvoke, so it runs after the current event
            // handling finishes and can be called from another thread.
            Grid.BeginInvoke((MethodInvoker)(() =>
            {
                GridView.ClearSelection();
            }));
        }

        /// <summary>
        /// Call this after removing the row at index from Entities. It drops that row's edits and
        /// moves each higher key down by one, in ascending order, so the target slot is always
        /// already free. Example: keys {3,4} with index 2 give 3→2 and then 4→3; in descending
        /// order, 4→3 would overwrite 3 before it moved.
        /// </summary>
        public void RemoveCached(int index)
        {
            m_editCache.Remove(index);
            foreach (int key in m_editCache.Keys.Where(k => k > index).OrderBy(k => k).ToList())
            {
                m_editCache[key - 1] = m_editCache[key];
                m_editCache.Remove(key);
            }
        }

        public void InvalidateRow(int rowHandle = -1)
        {
            // Marshals to the UI thread with a blocking Invoke, so background callers wait for the
            // repaint. A negative handle, the default, means the focused row.
            if (Grid.InvokeRequired)
            {
                Grid.Invoke((MethodInvoker)(() =>
                {
                    InvalidateRow(rowHandle);
                }));
                return;
            }
            if (rowHandle < 0)
            {
                rowHandle = GridView.FocusedRowHandle;
            }
            GridView.RefreshRow(rowHandle);
        }

        public void BestFit()
        {
            GridView.BestFitColumns();
        }

        /// <summary>
        /// Attempts to perform a commit on a modified row.
        /// If commit was successful, remove the row from the cache.
        /// </summary>
        private void CommitRowIfChanged(int rowHandle)
        {
            // The cache is keyed by data-source index, so the view handle is converted first. A
            // handle with no pending edits leaves the method without doing anything.
            int rowIndex = GridView.ViewRowHandleToDataSourceIndex(rowHandle);
            Dictionary<string, string> changedCells;
            if (m_editCache.TryGetValue(rowIndex, out changedCells))
            {
                TableEntity oldEntity = Entities[rowIndex];
                // The edit is built on a new entity so that oldEntity stays the bound row until
                // storage accepts the update.
                TableEntity newEntity = new TableEntity() { ItemName = oldEntity.ItemName };
                newEntity.Properties.AddRange(oldEntity.Properties);

                // A missing name yields an empty group, so FirstOrDefault returns null and the Add
                // branch runs. For a name with several values only the first is changed, which is
                // why ShowingEditor blocks editing such cells.
                ILookup<string, TableEntityProperty> lookup = newEntity.GetLookup();
                foreach (var changedCell in changedCells.Keys)
                {
                    string value = changedCells[changedCell];
                    TableEntityProperty newProp = lookup[changedCell].FirstOrDefault();
                    if (newProp == null)
                    {
                        // Add
                        newEntity.Properties.Add(new TableEntityProperty()
                        {
                            Name = changedCell,
                            Value = value
                        });
                    }
                    else if (value == null)
                    {
                        // Remove
                        newEntity.Properties.Remove(newProp);
                        newEntity.RemovedProperties.Add(newProp);
                    }
                    else
                    {
                        // Change
                        newProp.Value = value;
                    }
                }
                // The edit cache entry is removed before the background update; a failure in
                // UpdateEntity restores the pending edits and shows the error.
                m_editCache.Remove(rowIndex);

                // Form, account and table name are read here on the UI thread. The task body uses
                // only these locals and the TableContext it creates.
                ITableForm form = (ITableForm)Grid.FindForm();
                IStorageAccount account = form.Account;
                string tableName = form.TableName;
                // UpdateEntity runs off the UI thread. Both outcomes are posted back through
                // form.BeginInvoke, because Entities, m_editCache and the grid are used on the UI
                // thread.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        var context = new TableContext(account);
                        try
                        {
                            context.UpdateEntity(tableName, newEntity);
                        }
                        catch (Exception exc)
                        {
                            form.BeginInvoke(new Action(() =>
                                {
                                    if (Grid.IsDisposed) { return; }
                                    // The failed edits are restored only if the row was not edited
                                    // again in the meantime. If it was, the newer cache entry wins
                                    // and the failed edits are dropped.
                                    if (!m_editCache.ContainsKey(rowIndex))
                                    {
                                        m_editCache[rowIndex] = changedCells;
                                    }
                                    InvalidateRow(rowHandle);
                                    TaskDialogMessageBox.Show(Grid.FindForm().GetOwner(), ExceptionHelper.GetExceptionMessage(exc), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }));
                            return;
                        }
                        form.BeginInvoke(new Action(() =>
                            {
                                // Remove the entire row if no attributes remains (except for ItemName)
                                if (newEntity.Properties.Count > 0)
                                {
                                    oldEntity.Assign(newEntity);
                                    InvalidateRow(rowHandle);
                                }
                                else
                                {
                                    Entities.RemoveAt(rowIndex);
                                    RemoveCached(rowIndex);
                                }
                            }));
                    });
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Tab, Up and Down close an open editor, which posts its value to the cell before the grid
        /// moves. Escape discards the editor's value while editing. Otherwise, Escape drops every
        /// pending edit of the focused row and repaints it so the cached values and markers
        /// disappear.
        /// </summary>
        private void Grid_ProcessGridKey(object sender, KeyEventArgs e)
        {
            switch (e.KeyData)
            {
                case Keys.Tab:
                case Keys.Up:
                case Keys.Down:
                    if (IsEditing)
                    {
                        GridView.CloseEditor();
                    }
                    break;
                case Keys.Escape:
                    if (IsEditing)
                    {
                        GridView.HideEditor();
                    }
                    else
                    {
                        int focusedRow = GridView.FocusedRowHandle;
                        if (GridView.IsValidRowHandle(focusedRow))
                        {
                            int index = GridView.ViewRowHandleToDataSourceIndex(focusedRow);
                            if (m_editCache.Remove(index))
                            {
                                InvalidateRow(focusedRow);
                            }
                        }
                    }
                    // Escape is always consumed so the grid takes no further action on it.
                    e.SuppressKeyPress = true;
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// A left double-click on the row indicator or the item-name column is turned into an
        /// Alt+Enter keyboard command. The command state carries the focused entity and this
        /// manager's Context.
        /// </summary>
        private void GridView_DoubleClick(object sender, EventArgs e)
        {
            DXMouseEventArgs args = (DXMouseEventArgs)e;
            if (args.Button == MouseButtons.Left)
            {
                GridHitInfo info = GridView.CalcHitInfo(args.Location);
                if (info.HitTest == GridHitTest.RowIndicator || (info.Column != null && info.Column.AbsoluteIndex < ReservedColumns))
                {
                    int index = GridView.ViewRowHandleToDataSourceIndex(info.RowHandle);
                    if (index >= 0 && index < Entities.Count)
                    {
                        TableEntity res = Entities[index];
                        int keys = (int)Keys.Enter | (int)Keys.Alt;
                        var state = new TableStorageCommandState(new[] { FocusedEntity }) { Context = Context };
                        TableStorageKeyboardCommandManager.Process((Keys)keys, state);
                    }
                }
            }
        }

        private void GridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl-C sets m_clipCopy around the copy so the display-text handler returns untrimmed
            // values.
            if (e.KeyData == (Keys.C | Keys.Control))
            {
                // Ctrl-C: Perform clipboard copy
                m_clipCopy = true;
                try
                {
                    GridView.CopyToClipboard();
                }
                catch (Exception) { /* Empty table causes an exception */ }
                finally
                {
                    m_clipCopy = false;
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
            }
            else
            {
                BaseEdit activeEditor = GridView.ActiveEditor;
                // With no editor open, only Ctrl+Shift+A is consumed (it best-fits the columns);
                // every other key goes on to the grid.
                if (activeEditor == null)
                {
                    e.Handled = true;
                    switch (e.KeyData)
                    {
                        case Keys.A | Keys.Control | Keys.Shift:
                            GridView.BestFitColumns();
                            break;
                        default:
                            e.Handled = false;
                            break;
                    }
                }
                else
                {
                    // While editing, Page Up and Page Down are swallowed. Enter closes and commits
                    // every editor except MemoEdit, where Enter is left to the editor.
                    switch (e.KeyData)
                    {
                        case Keys.Prior:
                        case Keys.Next:
                            e.Handled = true;
                            break;
                        case Keys.Enter:
                            if (!(activeEditor is MemoEdit))
                            {
                                GridView.CloseEditor();
                                e.Handled = true;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the editor per cell: the first memo item for text containing a line break,
        /// otherwise the first text item. The reserved column keeps its default editor.
        /// </summary>
        private void GridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            if (e.Column != null && e.Column.AbsoluteIndex >= ReservedColumns)
            {
                if (e.CellValue is string && ((string)e.CellValue).Contains('\n'))
                {
                    // Use multi-line editor
                    e.RepositoryItem = Grid.RepositoryItems.OfType<RepositoryItemMemoEdit>().FirstOrDefault();
                }
                else
                {
                    e.RepositoryItem = Grid.RepositoryItems.OfType<RepositoryItemTextEdit>().FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Only get requests are served, so set requests are ignored and edits reach the data only
        /// through the cache and CommitRowIfChanged. A pending cached value for the cell wins over
        /// the stored value.
        /// </summary>
        private void GridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.IsGetData)
            {
                string newCellValue;
                Dictionary<string, string> changedCells;
                if (e.Column.AbsoluteIndex >= ReservedColumns
                    && m_editCache.TryGetValue(e.ListSourceRowIndex, out changedCells)
                    && changedCells.TryGetValue(e.Column.FieldName, out newCellValue))
                {
                    e.Value = newCellValue;
                }
                else
                {
                    e.Value = GetCellValue(e.ListSourceRowIndex, e.Column.FieldName);
                }
            }
        }

        private void GridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Changes are recorded only while an editor is open. The editor's EditValue is stored,
            // with null turned into an empty string, and field names are compared with the current
            // culture.
            if (IsEditing)
            {
                int rowIndex = GridView.ViewRowHandleToDataSourceIndex(e.RowHandle);
                Dictionary<string, string> changedCells;
                if (!m_editCache.TryGetValue(rowIndex, out changedCells))
                {
                    changedCells = new Dictionary<string, string>(StringComparer.CurrentCulture);
                    m_editCache[rowIndex] = changedCells;
                }
                object value = GridView.ActiveEditor.EditValue;
                changedCells[e.Column.FieldName] = (string)value ?? string.Empty;
            }
        }

        /// <summary>
        /// Commits only when the list holds exactly one entity. With more rows, commits come from
        /// GridView_FocusedRowChanged when focus leaves a row.
        /// </summary>
        private void GridView_ValidateRow(object sender, ValidateRowEventArgs e)
        {
            if (Entities.Count == 1)
            {
                CommitRowIfChanged(e.RowHandle);
            }
        }

        /// <summary>
        /// For a cell with a pending edit, the default content is drawn first. A filled triangle is
        /// then drawn in the top-right corner, running from Right-7 to Right-2 along the top and
        /// down to Top+5. It uses the highlight colour in high-contrast mode and red otherwise, and
        /// Handled stops the grid from drawing over it.
        /// </summary>
        private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            int columnIndex = e.Column.AbsoluteIndex;
            if (columnIndex >= ReservedColumns)
            {
                int rowIndex = GridView.ViewRowHandleToDataSourceIndex(e.RowHandle);
                Dictionary<string, string> changedCells;
                if (m_editCache.TryGetValue(rowIndex, out changedCells)
                    && changedCells.ContainsKey(e.Column.FieldName))
                {
                    var pts = new Point[]
                        {
                            new Point(e.Bounds.Right - 7, e.Bounds.Top),
                            new Point(e.Bounds.Right - 2, e.Bounds.Top),
                            new Point(e.Bounds.Right - 2, e.Bounds.Top + 5),
                        };
                    e.DefaultDraw();
                    e.Graphics.DrawPolygon(SystemInformation.HighContrast ? SystemPens.Highlight : Pens.Red, pts);
                    using (var brush = new SolidBrush(SystemInformation.HighContrast ? 
                        SystemColors.Highlight : 
                        Color.Red))
                    {
                        e.Graphics.FillPolygon(brush, pts);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Cancels editing of a property that has more than one value. GetCellValue shows such a
        /// value joined with "|", and CommitRowIfChanged could only write to the first of the
        /// values.
        /// </summary>
        void GridView_ShowingEditor(object sender, CancelEventArgs e)
        {
            var entity = GridView.GetRow(GridView.FocusedRowHandle) as TableEntity;
            if (entity != null)
            {
                GridColumn col = GridView.FocusedColumn;
                if (col != null && col.AbsoluteIndex >= ReservedColumns)
                {
                    string name = col.FieldName;
                    e.Cancel = entity.HasMultipleValues(name);
                }
            }
        }

        /// <summary>
        /// Memo editors have their margins reset, and every text editor has its whole text
        /// selected; EM_SETSEL with 0 and -1 selects all.
        /// </summary>
        private void GridView_ShownEditor(object sender, EventArgs e)
        {
            var edit = GridView.ActiveEditor as TextEdit;
            if (edit != null)
            {
                if (edit.MaskBox != null)
                {
                    // Reset left and right margins (EM_SETMARGINS, EC_LEFTMARGIN | EC_RIGHTMARGIN)
                    if (edit is MemoEdit)
                    {
                        NativeMethods.SendMessage(edit.MaskBox.Handle, 0xD3,
                            3, IntPtr.Zero);
                    }

                    // Select all text in the cell when shown.
                    NativeMethods.SendMessage(edit.MaskBox.Handle, NativeMethods.EM_SETSEL, 0, new IntPtr(-1));
                }
                // The handler is removed before it is added so that an editor shown again is not
                // subscribed twice.
                edit.QueryProcessKey -= ActiveEditor_QueryProcessKey;
                edit.QueryProcessKey += ActiveEditor_QueryProcessKey;


                /*surface platform places silly blue background colors in the boxes -- DevExpress bug! */
                Skin currentSkin = CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default);
                edit.BackColor = currentSkin != null ? currentSkin.TranslateColor(SystemColors.Window) : SystemColors.Window;
            }

        }

        /// <summary>
        /// Marking Left and Right as needed keeps them inside the editor to move the caret, instead
        /// of letting the grid move focus to another cell.
        /// </summary>
        private void ActiveEditor_QueryProcessKey(object sender, QueryProcessKeyEventArgs e)
        {            
            switch (e.KeyData)
            {
                case Keys.Left:
                case Keys.Right:
                    e.IsNeededKey = true;
                    break;
            }
        }

        private void GridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e)
        {
            SelectedCellChanged(this, EventArgs.Empty);
        }

        private void GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            // Pending edits of the row being left are committed before listeners hear about the
            // new cell.
            CommitRowIfChanged(e.PrevFocusedRowHandle);
            SelectedCellChanged(this, EventArgs.Empty);
        }

        private void GridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e)
        {
            // The reserved column keeps its default text. Property cells are trimmed to 100
            // characters except while copying to the clipboard.
            if (e.Column.AbsoluteIndex >= ReservedColumns)
            {
                e.DisplayText = GetCellDisplayText(e.ListSourceRowIndex, e.Column.FieldName, needTooltip: false,  mayTrim: !m_clipCopy);
            }
        }

        private void TableQueryManager_QueryChanged(object sender, EventArgs e)
        {
            NextToken = null;
        }

        private void GridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
        {
            // Order of messages: ErrorMessage first, then Loading while a fetch runs, then NoData.
            // The last argument flags an error message.
            string message = ErrorMessage ?? (IsLoading ? Properties.Resources.Loading : Properties.Resources.NoData);
            if (!string.IsNullOrEmpty(message))
            {
                GridHelper.PaintMessage(new HandleRef(this, Grid.Handle), e.Graphics, e.Appearance, e.Cache, e.Bounds, message, !string.IsNullOrEmpty(ErrorMessage));
            }
        }

        /// <summary>
        /// Returns null for an out-of-range row. A null or empty property means the item-name
        /// column. A missing property gives null, a single value is returned as it is, and several
        /// values are joined with "|"; values "a" and "b" give "a|b".
        /// </summary>
        public string GetCellValue(int rowIndex, string property)
        {
            if (rowIndex < 0 || rowIndex >= Entities.Count) { return null; }
            TableEntity entity = Entities[rowIndex];
            if (string.IsNullOrEmpty(property))
            {
                return entity.ItemName;
            }

            var values = entity.GetProperties(property).ToArray();
            if (values.Length == 0) { return null; }
            if (values.Length == 1) { return values[0].Value; }
            return string.Join("|", values.Select(x => x.Value));
        }

        public string GetCellDisplayText(int rowIndex, int columnIndex, bool needTooltip, bool mayTrim = true)
        {
            // A negative index gives null, and index 0 (ReservedColumns - 1) means the item name.
            // Other indexes read the field name from the Columns collection, which matches the
            // AbsoluteIndex used by ColumnIndex.
            if (columnIndex < 0) { return null; }

            string prop = (columnIndex == ReservedColumns - 1) ? null : GridView.Columns[columnIndex].FieldName;
            return GetCellDisplayText(rowIndex, prop, needTooltip, mayTrim);
        }

        public string GetCellDisplayText(int rowIndex, string property, bool needTooltip, bool mayTrim = true)
        {
            string value;
            Dictionary<string, string> changedCells;
            // A pending edit wins over the stored value, except for the item name, which is never
            // cached.
            if (string.IsNullOrEmpty(property) || !m_editCache.TryGetValue(rowIndex, out changedCells) ||
                !changedCells.TryGetValue(property, out value))
            {
                value = GetCellValue(rowIndex, property);
            }

            if (value != null)
            {
                string s = value.ToString();
                // With mayTrim false the full text is returned. Tooltips are cut to 1024
                // characters plus an ellipsis. Cell text over 100 characters keeps its first 100
                // plus an ellipsis, so a 150-character value shows as 101 characters.
                if (mayTrim)
                {
                    if (needTooltip)
                    {
                        if (s.Length > 1024)
                        {
                            s = s.Substring(0, 1024);
                            if (needTooltip)
                            {
                                s += "…"; // Ellipsis
                            }
                        }
                    }
                    else
                    {
                        if (s.Length > 100)
                        {
                            s = s.Substring(0, 100) + "…"; // Ellipsis
                        }
                    }
                }

                return s;
            }

            return null;
        }

        private void ExecuteQuery(FetchActionType action, string query, int? rows, Action<Exception> callback)
        {
            // LastRequestAborted is reset for the new fetch. Account and table name come from the
            // grid's form, which must implement ITableForm.
            LastRequestAborted = false;
            m_fetchThread = new FetchThread(this)
            {
                Rows = rows,
                Account = ((ITableForm)Grid.FindForm()).Account,
                TableName = ((ITableForm)Grid.FindForm()).TableName,
                Query = query
            };
            m_fetchThread.Start(action, exc =>
                {
                    // The field is cleared before the caller's callback runs, so the fetch no
                    // longer counts as running when that callback executes.
                    m_fetchThread = null;
                    callback(exc);
                });
        }

        /// <summary>
        /// Resets the entities, pending edits and paging token together, so no cache key refers to
        /// a row that no longer exists.
        /// </summary>
        private void Clear()
        {
            m_allEntities = null;
            m_editCache.Clear();
            Entities.Clear();
            NextToken = null;
        }

        public void QueryData(FetchActionType action, int? rows = null, bool clear = false)
        {
            string query = GetInstance<TableQueryManager>().Query;
            // An empty query does nothing; no loading state or cursor change occurs.
            if (!string.IsNullOrEmpty(query))
            {
                IsLoading = true;
                ErrorMessage = null;
                // NumberOfRows holds the count already shown while the fetch runs and is set back
                // to 0 when it ends.
                NumberOfRows = Entities.Count;
                ApplicationHelper.SetAppWaitCursor(Grid.FindForm(), true);
                if (action == FetchActionType.FetchFirst)
                {
                    BeforeExecuteQuery(this, EventArgs.Empty);
                }

                // Taken before Clear, so columns from an earlier result count. Best fit runs after
                // a successful fetch only when the grid had nothing but the item-name column.
                bool skipBestFit = GridView.Columns.Count > 1;    // Columns besides the reserved column exist
                if (clear)
                {
                    Clear();
                }
                GridView.Invalidate();

                ExecuteQuery(action, query, rows, (exc) =>
                {
                    // The form may have been closed during the fetch; in that case the callback
                    // does nothing.
                    if (Grid.IsDisposed) { return; }

                    if (exc != null)
                    {
                        // If nothing has arrived yet, the error is painted in the empty grid. Once
                        // rows are shown, it appears in a message box so those rows stay visible.
                        if (m_allEntities == null)
                        {
                            ErrorMessage = ExceptionHelper.GetExceptionMessage(exc);
                        }
                        else
                        {
                            TaskDialogMessageBox.Show(Grid.FindForm().GetOwner(), ExceptionHelper.GetExceptionMessage(exc), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        if (!skipBestFit)
                        {
                            GridView.BestFitColumns();
                        }
                    }

                    NumberOfRows = 0;
                    IsLoading = false;
                    GridView.Invalidate();
                    ApplicationHelper.SetAppWaitCursor(Grid.FindForm(), false);
                });
            }
        }

        /// <summary>
        /// Scans the given entities and adds a right-aligned, unbound string column at the end for
        /// each property name not yet present. A name is recorded in old even when the 1024-column
        /// cap (1 &lt;&lt; 10) stops the add, so it is checked only once.
        /// </summary>
        public void AdjustColumns(IEnumerable<TableEntity> entities, bool noRemove = false)
        {
            Dictionary<string, GridColumn> old = GridView.Columns.Cast<GridColumn>()
                .ToDictionary(x => x.FieldName, StringComparer.CurrentCulture);

            Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.CurrentCulture);

            GridView.BeginUpdate();
            try
            {
                foreach (TableEntity item in entities)
                {
                    foreach (TableEntityProperty prop in item.Properties)
                    {
                        items[prop.Name] = null;

                        if (!old.ContainsKey(prop.Name))
                        {
                            old[prop.Name] = null;
                            if (GridView.Columns.Count < (1 << 10)) // Work around devexpress gridview bug (no horizontal scrolling)
                            {
                                var col = new GridColumn() { Caption = prop.Name, Visible = true };
                                GridView.Columns.Add(col);
                                col.FieldName = prop.Name;
                                col.UnboundType = DevExpress.Data.UnboundColumnType.String;
                                col.AppearanceCell.TextOptions.HAlignment = 
                                col.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Far;
                                col.AppearanceCell.Options.UseTextOptions =
                                col.AppearanceHeader.Options.UseTextOptions = true;
                                col.VisibleIndex = GridView.Columns.Count - 1;
                            }
                        }
                    }
                }

                // Unless noRemove is set, this removes every non-reserved column whose field name
                // no scanned entity has. It walks backwards so RemoveAt does not shift columns not
                // yet visited.
                if (!noRemove)
                {
                    for (int i = GridView.Columns.Count - 1; i >= ReservedColumns; i--)
                    {
                        GridColumn col = GridView.Columns[i];
                        if (!items.ContainsKey(col.FieldName))
                        {
                            GridView.Columns.RemoveAt(i);
                        }
                    }
                }
            }
            finally
            {
                // EndUpdate runs in finally so the view is not left locked if adding or removing a
                // column throws.
                GridView.EndUpdate();
            }
        }

        public void Abort()
        {
            // The field is read once into a local so the null check and Abort act on the same
            // object, even if the completion callback clears the field in between.
            FetchThread thread = m_fetchThread;
            if (thread != null)
            {
                m_fetchThread = null;
                thread.Abort();
                LastRequestAborted = true;
            }
        }
        
        /// <summary>
        /// An empty or null batch is ignored. The first batch list itself becomes m_allEntities,
        /// and later batches are appended to it. Offset is the previous count, so only the new rows
        /// are added: with 50 held and 20 arriving, ApplyCriteria(50) adds 20.
        /// </summary>
        public void AppendEntities(List<TableEntity> entities)
        {
            if (entities == null || entities.Count == 0) { return; }
            int offset = 0;
            if (m_allEntities == null) 
            { 
                m_allEntities = entities; 
            }
            else
            {
                offset = m_allEntities.Count;
                m_allEntities.AddRange(entities);
            }
            ApplyCriteria(offset);
        }

        public void SetEntities(List<TableEntity> entities)
        {
            // Replacing the rows discards all pending edits, because their row indexes no longer
            // apply.
            m_editCache.Clear();
            m_allEntities = entities;
            ApplyCriteria(0);
        }

        /// <summary>
        /// Rebuilds Entities from m_allEntities, starting at startIndex; 0 clears the list first.
        /// Clearing an empty list raises Reset with a count of 0, which the handler ignores.
        /// </summary>
        private void ApplyCriteria(int startIndex)
        {
            if (startIndex == 0)
            {
                Entities.Clear();
            }

            // Rows are added with notifications off, so no per-row ItemAdded runs AdjustColumns.
            // ResetBindings then raises one Reset, which scans the last 100 entities and removes
            // columns not found there.
            Entities.RaiseListChangedEvents = false;
            try
            {
                foreach (TableEntity entity in m_allEntities.Skip(startIndex))
                {
                    Entities.Add(entity);
                }
            }
            finally
            {
                Entities.RaiseListChangedEvents = true;
                Entities.ResetBindings();
            }
        }

        #endregion
    }
}
