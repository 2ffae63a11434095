/*
 * Connects a table-storage entity list to a DevExpress grid and lets the user browse, sort, group
 * and edit entities in it. Fetched entities go into a full list; a bound list feeds the grid, and
 * changes to that bound list add or drop dynamic columns after the three fixed key columns. Cell
 * edits are held as text per row until focus leaves the row; the row is then committed by a
 * background task, which asks the user what to do on missing-entity or concurrency conflicts and
 * then applies the result on the UI thread. Initialize must run before anything that touches the
 * grid.
 */
namespace TalraRo.TableXplorer.Azure.Infrastructure {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.TableXplorer.Azure.Commands;
    using TalraRo.TableXplorer.Azure.Helpers;
    using TalraRo.TableXplorer.Azure.Properties;
    using TalraRo.TableXplorer.Azure.Query;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Events;
    using TalraRo.TableXplorer.Common.Infrastructure;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.Common.UI;
    using DevExpress.Data;
    using DevExpress.LookAndFeel;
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
    using Microsoft.WindowsAzure.Storage;

    /// <summary>
    /// Works as the data and editing controller for one table form. It takes its sibling managers
    /// from the shared context through GetInstance, and it expects the form that hosts the grid to
    /// implement both ITableForm and IStatusBarHost.
    /// </summary>
    internal class TableManager : ContextInstance {
        /// <summary>
        /// The number of fixed leading grid columns: partition key, row key and timestamp. Columns
        /// at or after this index are dynamic entity properties, and only those take part in
        /// editing, edit caching and custom display text.
        /// </summary>
        public const int ReservedColumns = 3;

        /// <summary>
        /// Set only while Ctrl+C copies to the clipboard, so that the display-text handler turns
        /// off trimming and the full values are copied.
        /// </summary>
        private bool m_clipCopy;
        private bool m_isLoading;
        /// <summary>
        /// Holds the running fetch, or null when no fetch is running. The fetch's completion
        /// callback and Abort both set it back to null.
        /// </summary>
        private FetchThread m_fetchThread;
        /// <summary>
        /// Every entity fetched for the current query. Later pages are appended to this list, and
        /// its contents are copied into Entities.
        /// </summary>
        private List<TableEntity> m_allEntities;
        /// <summary>
        /// Pending cell edits that have not been committed yet. The outer key is the data-source
        /// row index and the inner map goes from field name to edited text. The indexes must stay
        /// aligned with Entities, which is why row removals go through RemoveCached and a full
        /// reload clears the map.
        /// </summary>
        private Dictionary<int, Dictionary<string, string>> m_editCache = new Dictionary<int, Dictionary<string, string>>();

        public GridControl Grid { get; private set; }
        public GridView GridView { get; private set; }
        public bool LastRequestAborted { get; private set; }

        public BindingList<TableEntity> Entities { get; private set; }

        /// <summary>
        /// Changing this value updates the busy state of the hosting form and raises
        /// IsLoadingChanged. Setting the value it already has does nothing.
        /// </summary>
        public bool IsLoading {
            get { return this.m_isLoading; }
            set {
                if (this.m_isLoading != value) {
                    this.m_isLoading = value;
                    ((IStatusBarHost)this.Grid.FindForm()).IsBusy = value;
                    IsLoadingChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsLoadingChanged = delegate { };

        public bool IsEditing {
            get { return this.GridView.ActiveEditor != null; }
        }

        public bool IsReadOnly {
            get { return !this.GridView.OptionsBehavior.Editable; }
            set { this.GridView.OptionsBehavior.Editable = !value; }
        }

        /// <summary>
        /// Gives the absolute column index of the focused cell, including the reserved columns, or
        /// -1 when no column has focus.
        /// </summary>
        public int ColumnIndex {
            get {
                return this.GridView.FocusedColumn == null ? -1 : this.GridView.FocusedColumn.AbsoluteIndex;
            }
        }

        /// <summary>
        /// Converts the focused view row handle to an index in Entities. The result is negative
        /// when no data row has focus, for example when a group row is focused.
        /// </summary>
        public int RowIndex {
            get {
                return this.GridView.ViewRowHandleToDataSourceIndex(this.GridView.FocusedRowHandle);
            }
        }

        public TableEntity FocusedEntity {
            get {
                int rowIndex = this.RowIndex;
                if (rowIndex >= 0 && rowIndex < this.Entities.Count) {
                    return this.Entities[rowIndex];
                }
                return null;
            }
        }

        /// <summary>
        /// Converts the grid's selected row handles to indexes in Entities. Handles that do not map
        /// to an entity, such as group rows, are dropped, and no selection gives an empty array.
        /// </summary>
        public int[] SelectedRows {
            get {
                int[] selection = this.GridView.GetSelectedRows();
                if (selection != null) {
                    return selection.Select(x => {
                        int index = this.GridView.ViewRowHandleToDataSourceIndex(x);
                        if (index >= 0 && index < this.Entities.Count) {
                            return index;
                        }
                        return -1;
                    }).Where(x => x >= 0).ToArray();
                }
                return new int[0];
            }
        }

        public TableEntity[] SelectedEntities {
            get { return this.SelectedRows.Select(x => this.Entities[x]).ToArray(); }
        }

        public event EventHandler SelectedCellChanged = delegate { };

        public long NumberOfRows { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Holds continuation keys for paging through the query. They are reset to null when the
        /// query text changes and when the data is cleared.
        /// </summary>
        public string NextRowKey { get; set; }
        public string NextPartitionKey { get; set; }

        public long ExecutionTime { get; set; }

        public event EventHandler<GenericEventArgs<QueryBase>> BeforeExecuteQuery = delegate { };

        /// <summary>
        /// Keeps the grid columns in step with the bound list. A single added or changed row only
        /// adds columns (noRemove is true). A full reset rebuilds the column set from at most the
        /// last 1000 entities and removes columns none of them use.
        /// </summary>
        public TableManager() {
            this.Entities = new BindingList<TableEntity>();
            this.Entities.ListChanged += (sender, e) => {
                switch (e.ListChangedType) {
                    case ListChangedType.ItemAdded:
                    case ListChangedType.ItemChanged:
                        // For ItemAdded, the last item is taken as the new row instead of
                        // e.NewIndex, on the basis that rows are appended at the end.
                        int index = e.ListChangedType == ListChangedType.ItemAdded ? this.Entities.Count - 1 : e.NewIndex;
                        if (index < 0 || index >= this.Entities.Count) {
                            break;
                        }
                        this.AdjustColumns(new TableEntity[] { this.Entities[index] }, true);
                        break;

                    case ListChangedType.Reset:
                        // A reset with an empty list, as Clear raises, leaves the existing columns
                        // in place.
                        if (this.Entities.Count > 0) {
                            // Skip with a negative count skips nothing. With 300 entities,
                            // Skip(-700) yields all 300; with 2500 entities, Skip(1500) yields the
                            // last 1000.
                            this.AdjustColumns(this.Entities.Skip(this.Entities.Count - 1000), false);
                        }
                        break;
                }
            };
        }

        /// <summary>
        /// Binds the entity list and subscribes every grid handler. Grid, GridView and the
        /// query-change subscription exist only after this call, so all other members depend on it
        /// having run first.
        /// </summary>
        public void Initialize(GridControl grid, GridView gridView) {
            this.Grid = grid;
            this.Grid.DataSource = this.Entities;
            this.GridView = gridView;
            this.GridView.CustomColumnDisplayText += this.GridView_CustomColumnDisplayText;
            this.GridView.CustomDrawEmptyForeground += this.GridView_CustomDrawEmptyForeground;
            this.GridView.FocusedColumnChanged += this.GridView_FocusedColumnChanged;
            this.GridView.FocusedRowChanged += this.GridView_FocusedRowChanged;
            this.GridView.ShownEditor += this.GridView_ShownEditor;
            this.GridView.CustomDrawCell += this.GridView_CustomDrawCell;
            this.GridView.InvalidRowException += this.GridView_InvalidRowException;
            this.GridView.ValidatingEditor += this.GridView_ValidatingEditor;
            this.GridView.CellValueChanged += this.GridView_CellValueChanged;
            this.GridView.CustomUnboundColumnData += this.GridView_CustomUnboundColumnData;
            this.GridView.KeyDown += this.GridView_KeyDown;
            this.GridView.DoubleClick += this.GridView_DoubleClick;
            this.GridView.CustomRowCellEdit += this.GridView_CustomRowCellEdit;
            this.GridView.CustomColumnSort += this.GridView_CustomColumnSort;
            this.GridView.CustomColumnGroup += this.GridView_CustomColumnGroup;
            this.GridView.CustomDrawGroupRow += this.GridView_CustomDrawGroupRow;
            this.GridView.ValidateRow += this.GridView_ValidateRow;
            this.Grid.ProcessGridKey += this.Grid_ProcessGridKey;
            this.GetInstance<TableQueryManager>().QueryChanged += this.TableQueryManager_QueryChanged;
        }

        public void RefreshStatusBar() {
            this.GetInstance<TableStatusBarManager>().Refresh();
        }

        /// <summary>
        /// The selection is cleared through BeginInvoke, so it happens after the current message
        /// has been handled instead of in the middle of a grid event.
        /// </summary>
        public void ClearSelection() {
            this.Grid.BeginInvoke(
                new MethodInvoker(() =>
                    this.GridView.ClearSelection()));
        }

        /// <summary>
        /// Shifts every pending-edit key above the removed row down by one, so the cache stays
        /// aligned once the row is gone from Entities. Example: keys {2, 5, 7} with index 5 removed
        /// become {2, 6}.
        /// </summary>
        public void RemoveCached(int index) {
            this.m_editCache.Remove(index);
            // The keys are walked in ascending order so that each move lands on a slot that was
            // just freed, either the removed index or the key moved before it. The list is
            // materialised first because the dictionary changes inside the loop.
            foreach (int key in this.m_editCache.Keys.Where(k => k > index).OrderBy(k => k).ToList()) {
                this.m_editCache[key - 1] = this.m_editCache[key];
                this.m_editCache.Remove(key);
            }
        }

        /// <summary>
        /// Redraws one row. A rowHandle of -1 or lower means the focused row. Calls from other
        /// threads are sent to the UI thread synchronously, which lets the background commit task
        /// use this method.
        /// </summary>
        public void InvalidateRow(int rowHandle = -1) {
            if (this.Grid.InvokeRequired) {
                this.Grid.Invoke(new MethodInvoker(() => this.InvalidateRow(rowHandle)));
                return;
            }
            if (rowHandle < 0) {
                rowHandle = this.GridView.FocusedRowHandle;
            }
            this.GridView.RefreshRow(rowHandle);
        }

        /// <summary>
        /// Commits the pending edits of the row that is losing focus. Rows without cached edits are
        /// skipped. The edits are applied to a clone of the entity, and the save runs on a
        /// background task so the live entity stays as it is until the server accepts the change.
        /// </summary>
        private void CommitRowIfChanged(int rowHandle) {
            Dictionary<string, string> cache;
            int rowIndex = this.GridView.ViewRowHandleToDataSourceIndex(rowHandle);
            if (this.m_editCache.TryGetValue(rowIndex, out cache)) {
                TableEntity entity = this.Entities[rowIndex];
                TableEntity newEntity = (TableEntity)entity.Clone();
                TableEntity previousEntity = null;
                TableEntityProperty previousProperty = null;
                foreach (string key in cache.Keys) {
                    string newValue = cache[key];
                    TableEntityProperty existingProperty = newEntity.GetProperty(key);
                    // A cached field that the entity does not have yet becomes a new property. Its
                    // type is copied from the same property on the row above; when there is no
                    // such property, or the row is row 0, the type is String. The text is then
                    // converted to that type.
                    if (existingProperty == null) {
                        if (rowIndex > 0) {
                            if (previousEntity == null) {
                                previousEntity = this.Entities[rowIndex - 1];
                            }
                            previousProperty = previousEntity.GetProperty(key);
                        }
                        if (previousProperty == null) {
                            previousProperty = new TableEntityProperty("model") { Type = EntityPropertyType.String };
                        }
                        newEntity.AddProperty(new TableEntityProperty(key) {
                            Type = previousProperty.Type,
                            Value = EntityPropertyHelper.GetConvertedValue(previousProperty.Type, newValue)
                        });
                        continue;
                    }
                    // A string property is removed only when its edit is null. Other types are
                    // removed when the edit is empty. The edit handler stores an empty string, not
                    // null, when a value is cleared, so a cleared string property stays as an
                    // empty string while a cleared number or date is deleted.
                    if (newValue == null && existingProperty.Type == EntityPropertyType.String ||
                        String.IsNullOrEmpty(newValue) && existingProperty.Type != EntityPropertyType.String) {
                        newEntity.RemoveProperty(existingProperty);
                        continue;
                    }
                    existingProperty.Value = EntityPropertyHelper.GetConvertedValue(existingProperty.Type, newValue);
                }
                // Form, account and table name are read here on the UI thread, because the
                // background task must not touch the form except through Invoke or BeginInvoke.
                ITableForm form = (ITableForm)this.Grid.FindForm();
                IStorageAccount account = form.Account;
                String tableName = form.TableName;
                Task.Factory.StartNew(() => {
                    // The first save is a conditional update. overwrite becomes true only after
                    // the user chooses to overwrite, or when the server no longer has a copy to
                    // merge with.
                    bool overwrite = false;
                    while (true) {
                        try {
                            new TableContext(account).UpdateEntity(tableName, newEntity, overwrite);
                        }
                        catch (StorageException exc) {
                            RequestResult result = exc.RequestInformation;
                            // Only HTTP 404 (entity missing) and 412 (precondition failed, meaning
                            // the entity changed on the server) lead to a prompt. Any other
                            // storage error is shown once and the edits stay pending in the cache.
                            if (result == null || result.HttpStatusCode != 404 && result.HttpStatusCode != 412) {
                                form.BeginInvoke(
                                    new Action(() => {
                                        TaskDialogMessageBox.Show(
                                            (IWin32Window)form,
                                            String.Format(Error.CannotSaveEntity, ExceptionHelper.GetExceptionMessage(exc)),
                                            Resources.TableXplorer,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Error);
                                    }));
                                return;
                            }
                            if (result != null) {
                                if (result.HttpStatusCode == 404) {
                                    // The lock keeps concurrent commit tasks from opening conflict
                                    // dialogs at the same time. Invoke blocks this task until the
                                    // user has answered.
                                    lock (form) {
                                        DialogResult dlgResult = DialogResult.Cancel;
                                        form.Invoke(new Action(() => {
                                            dlgResult = TaskDialogHelper.RequestMissingEntity((IWin32Window)form, newEntity);
                                        }));
                                        switch (dlgResult) {
                                            // Ignore drops the row locally. RemoveCached then
                                            // shifts the cache indexes of later rows down to
                                            // match.
                                            case DialogResult.Ignore:
                                                form.BeginInvoke(
                                                    new Action(() => {
                                                        this.Entities.RemoveAt(rowIndex);
                                                        this.RemoveCached(rowIndex);
                                                        this.GridView.ClearSelection();
                                                    }));
                                                return;

                                            // Retry inserts the edited entity as new. If the
                                            // insert succeeds, the loop breaks and the local row
                                            // is updated the same way as after a normal save.
                                            case DialogResult.Retry:
                                                try {
                                                    new TableContext(account).InsertEntity(tableName, newEntity);
                                                }
                                                catch (StorageException se) {
                                                    form.BeginInvoke(
                                                        new Action(() => {
                                                            TaskDialogMessageBox.Show(
                                                                (IWin32Window)form,
                                                                String.Format(Error.CannotSaveEntity, ExceptionHelper.GetExceptionMessage(se)),
                                                                Resources.TableXplorer,
                                                                MessageBoxButtons.OK,
                                                                MessageBoxIcon.Error);
                                                        }));
                                                    return;
                                                }
                                                break;

                                            default:
                                                return;
                                        }
                                    }
                                }
                                else if (result.HttpStatusCode == 412) {
                                    lock (form) {
                                        DialogResult dlgResult = DialogResult.Cancel;
                                        form.Invoke(new Action(() => {
                                            dlgResult = TaskDialogHelper.RequestOverwriteEntity((IWin32Window)form, newEntity);
                                        }));
                                        switch (dlgResult) {
                                            // Both Abort and Retry read the current server copy.
                                            // Retry then merges it with the user's edits and tries
                                            // the update again; Abort only replaces the grid row
                                            // with the server copy and stops.
                                            case DialogResult.Abort:
                                            case DialogResult.Retry:
                                                TableEntity existingEntity;
                                                try {
                                                    existingEntity = new TableContext(account).GetEntity(tableName, newEntity.PartitionKey, newEntity.RowKey);
                                                }
                                                catch (StorageException se) {
                                                    form.BeginInvoke(
                                                        new Action(() => {
                                                            TaskDialogMessageBox.Show(
                                                                (IWin32Window)form,
                                                                ExceptionHelper.GetExceptionMessage(se),
                                                                Resources.TableXplorer,
                                                                MessageBoxButtons.OK,
                                                                MessageBoxIcon.Error);
                                                        }));
                                                    return;
                                                }
                                                if (existingEntity != null) {
                                                    if (dlgResult == DialogResult.Retry) {
                                                        // The merge takes the server's ETag, so the next
                                                        // conditional update matches the current server
                                                        // version. Fields the user edited keep the user's
                                                        // values, and every other field takes the server's
                                                        // value or is removed when the server no longer has
                                                        // it.
                                                        newEntity.ETag = existingEntity.ETag;
                                                        newEntity.Timestamp = existingEntity.Timestamp;
                                                        foreach (TableEntityProperty property in newEntity.GetProperties()) {
                                                            if (!cache.ContainsKey(property.Name) && !existingEntity.HasProperty(property.Name)) {
                                                                newEntity.RemoveProperty(property);
                                                            }
                                                        }
                                                        foreach (TableEntityProperty property in existingEntity.GetProperties()) {
                                                            if (!cache.ContainsKey(property.Name)) {
                                                                TableEntityProperty newProperty = newEntity.GetProperty(property.Name);
                                                                if (newProperty != null) {
                                                                    newProperty.Type = property.Type;
                                                                    newProperty.Value = property.Value;
                                                                }
                                                                else {
                                                                    newEntity.AddProperty(property);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    form.BeginInvoke(
                                                        new Action(() => {
                                                            // The grid shows the server copy until the merged
                                                            // save completes. At that point the completion step
                                                            // assigns newEntity onto this replacement.
                                                            this.Entities[rowIndex] = existingEntity;
                                                            entity = existingEntity;
                                                            this.InvalidateRow(rowHandle);
                                                        }));
                                                }
                                                else {
                                                    // The entity is gone from the server, so the next
                                                    // pass writes unconditionally. With Retry this
                                                    // continues the loop; with Abort the task still
                                                    // stops below.
                                                    overwrite = true;
                                                }

                                                if (dlgResult == DialogResult.Abort) {
                                                    return;
                                                }
                                                continue;

                                            // Ignore forces an unconditional overwrite with the
                                            // user's version on the next pass of the loop.
                                            case DialogResult.Ignore:
                                                overwrite = true;
                                                continue;

                                            case DialogResult.Cancel:
                                                return;
                                        }
                                    }
                                }
                            }
                        }
                        // Reached after a successful update or after a successful insert on Retry.
                        break;
                    }
                    // Runs on the UI thread after a successful save. The saved values are copied
                    // into the row's entity, the row's pending edits are dropped, and the row is
                    // redrawn. The cache index captured when the task started is used here.
                    form.BeginInvoke(
                        new Action(() => {
                            entity.Assign(newEntity);
                            this.m_editCache.Remove(rowIndex);
                            this.InvalidateRow(rowHandle);
                        }));
                });
            }
        }

        public void BestFit() {
            this.GridView.BestFitColumns();
        }

        /// <summary>
        /// A new query invalidates the paging continuation of the old one.
        /// </summary>
        private void TableQueryManager_QueryChanged(object sender, EventArgs e) {
            this.NextPartitionKey = this.NextRowKey = null;
        }

        private void Grid_ProcessGridKey(object sender, KeyEventArgs e) {
            switch (e.KeyData) {
                // Escape closes an open editor. If no editor is open, it discards all pending
                // edits of the focused row and redraws the row so the stored values show again.
                case Keys.Escape: {
                        if (this.IsEditing) {
                            this.GridView.HideEditor();
                        }
                        else {
                            int rowHandle = this.GridView.FocusedRowHandle;
                            if (this.GridView.IsValidRowHandle(rowHandle)) {
                                int index = this.GridView.ViewRowHandleToDataSourceIndex(rowHandle);
                                if (this.m_editCache.Remove(index)) {
                                    this.InvalidateRow(rowHandle);
                                }
                            }
                        }
                        e.SuppressKeyPress = true;
                        e.Handled = true;
                        break;
                    }

                // Closing the editor before moving posts its value into the edit cache, because
                // the cell-change handler caches values only while an editor is active.
                case Keys.Tab:
                case Keys.Up:
                case Keys.Down:
                    if (this.IsEditing) {
                        this.GridView.CloseEditor();
                    }
                    break;
            }
        }

        /// <summary>
        /// A left double-click on the row indicator or on a key column is passed to the command
        /// manager as Alt+Return, acting on the focused entity.
        /// </summary>
        private void GridView_DoubleClick(object sender, EventArgs e) {
            DXMouseEventArgs ee = (DXMouseEventArgs)e;
            if (ee.Button == MouseButtons.Left) {
                GridHitInfo hitInfo = this.GridView.CalcHitInfo(ee.Location);
                if (hitInfo.HitTest == GridHitTest.RowIndicator ||
                    hitInfo.Column != null && hitInfo.Column.AbsoluteIndex < ReservedColumns) {
                    int entityIndex = this.GridView.ViewRowHandleToDataSourceIndex(hitInfo.RowHandle);
                    if (entityIndex >= 0 && entityIndex < this.Entities.Count) {
                        TableEntity entity = this.Entities[entityIndex];
                        int keyCode = (int)Keys.Alt | (int)Keys.Return;
                        TableStorageCommandState state = new TableStorageCommandState(new TableEntity[] { this.FocusedEntity }) { Context = this.Context };
                        TableStorageKeyboardCommandManager.Process((Keys)keyCode, state);
                    }
                }
            }
        }

        private void GridView_KeyDown(object sender, KeyEventArgs e) {
            // m_clipCopy is reset in finally, so trimming resumes even when copying throws. Any
            // exception from the copy is ignored.
            if (e.KeyData == (Keys.C | Keys.Control)) {
                this.m_clipCopy = true;
                try {
                    this.GridView.CopyToClipboard();
                }
                catch (Exception) {
                }
                finally {
                    this.m_clipCopy = false;
                }
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
            // With no editor open, only Ctrl+Shift+A is handled here (it best-fits the columns).
            // Every other key falls through to the grid.
            BaseEdit edit = this.GridView.ActiveEditor;
            if (edit == null) {
                e.Handled = true;
                switch (e.KeyData) {
                    case (Keys.Control | Keys.Shift | Keys.A):
                        this.GridView.BestFitColumns();
                        break;

                    default:
                        e.Handled = false;
                        break;
                }
            }
            else {
                switch (e.KeyData) {
                    case Keys.Return:
                        // Return closes the editor except in a memo editor, where it has to stay
                        // available for typing line breaks.
                        if (!(edit is MemoEdit)) {
                            this.GridView.CloseEditor();
                            e.Handled = true;
                        }
                        break;

                    // PageUp and PageDown are swallowed while editing so they cannot move the grid
                    // away from the row being edited.
                    case Keys.PageUp:
                    case Keys.PageDown:
                        e.Handled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Groups on DateTime properties are formed by calendar date, as the custom grouping below
        /// does, so the group caption shows only the date in short format instead of the first
        /// row's full time.
        /// </summary>
        private void GridView_CustomDrawGroupRow(object sender, RowObjectCustomDrawEventArgs e) {
            GridGroupRowInfo row = (e.Info as GridGroupRowInfo);
            if (row != null) {
                TableEntity entity = this.GridView.GetRow(row.RowHandle) as TableEntity;
                if (entity != null) {
                    TableEntityProperty property = entity.GetProperty(row.Column.FieldName);
                    if (property != null && property.Type == EntityPropertyType.DateTime) {
                        if (property.Value is DateTime) {
                            row.GroupValueText = ((DateTime)property.Value).Date.ToString("d");
                            row.GroupText = String.Format("{0}: {1} {2}", row.Column.Caption, row.GroupValueText, this.GridView.GetGroupSummaryText(e.RowHandle));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Two DateTime values fall into the same group when their dates match, so 10:00 and 18:30
        /// on the same day give 0. Other value types are left to the grid's default grouping.
        /// </summary>
        private void GridView_CustomColumnGroup(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e) {
            string fieldName = e.Column.FieldName;
            TableEntityProperty property1 = ((TableEntity)e.RowObject1).GetProperty(fieldName);
            TableEntityProperty property2 = ((TableEntity)e.RowObject2).GetProperty(fieldName);
            if (property1 != null && property1.Value is DateTime && property2 != null && property2.Value is DateTime) {
                e.Handled = true;
                e.Result = ((DateTime)property1.Value).Date == ((DateTime)property2.Value).Date ? 0 : 1;
            }
        }

        /// <summary>
        /// Sorting treats missing properties and null values as the smallest values. In ascending
        /// order, null against 5 gives -1, and two nulls give 0.
        /// </summary>
        private void GridView_CustomColumnSort(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnSortEventArgs e) {
            e.Handled = true;
            string fieldName = e.Column.FieldName;
            TableEntityProperty property1 = ((TableEntity)e.RowObject1).GetProperty(fieldName);
            TableEntityProperty property2 = ((TableEntity)e.RowObject2).GetProperty(fieldName);
            bool asc = e.SortOrder == ColumnSortOrder.Ascending;
            if (property1 == null || property1.Value == null) {
                e.Result = property2 == null || property2.Value == null ? 0 : (asc ? -1 : 1);
            }
            else {
                if (property2 == null || property2.Value == null) {
                    e.Result = asc ? 1 : -1;
                }
                else {
                    // Values of the same entity type are compared through IComparable; if only the
                    // second value is comparable, its result is negated. Values of different types
                    // fall back to a case-insensitive text comparison.
                    if (property1.Type == property2.Type) {
                        if (property1.Value is IComparable) {
                            e.Result = ((IComparable)property1.Value).CompareTo(property2.Value);
                        }
                        else if (property2.Value is IComparable) {
                            e.Result = -((IComparable)property2.Value).CompareTo(property1.Value);
                        }
                        else {
                            e.Result = String.Compare(property1.Value.ToString(), property2.Value.ToString(), true);
                        }
                    }
                    else {
                        e.Result = String.Compare(property1.Value.ToString(), property2.Value.ToString(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Dynamic cells whose string contains a newline are edited with the grid's first memo
        /// repository item, and all other dynamic cells with its first text item. The reserved
        /// columns keep their own editors.
        /// </summary>
        private void GridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e) {
            if (e.Column != null && e.Column.AbsoluteIndex >= ReservedColumns) {
                if (e.CellValue is string && ((string)e.CellValue).Contains("\n")) {
                    e.RepositoryItem = this.Grid.RepositoryItems.OfType<RepositoryItemMemoEdit>().FirstOrDefault();
                }
                else {
                    e.RepositoryItem = this.Grid.RepositoryItems.OfType<RepositoryItemTextEdit>().FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Dynamic columns are unbound. A pending edit in the cache takes precedence over the
        /// stored value, while reserved columns always read from the entity.
        /// </summary>
        private void GridView_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e) {
            if (e.IsGetData) {
                if (e.Column.AbsoluteIndex >= ReservedColumns) {
                    string result;
                    Dictionary<string, string> cache;
                    if (this.m_editCache.TryGetValue(e.ListSourceRowIndex, out cache)) {
                        if (cache.TryGetValue(e.Column.FieldName, out result)) {
                            e.Value = result;
                            return;
                        }
                    }
                }
                e.Value = this.GetCellValue(e.ListSourceRowIndex, e.Column.FieldName);
            }
        }

        /// <summary>
        /// Only changes made through an active editor are recorded. The editor's value is stored as
        /// text keyed by data-source row and field name, with null stored as an empty string.
        /// </summary>
        private void GridView_CellValueChanged(object sender, CellValueChangedEventArgs e) {
            if (this.IsEditing) {
                int rowIndex = this.GridView.ViewRowHandleToDataSourceIndex(e.RowHandle);
                Dictionary<string, string> cache;
                if (!this.m_editCache.TryGetValue(rowIndex, out cache)) {
                    cache = new Dictionary<string, string>(StringComparer.CurrentCulture);
                    this.m_editCache[rowIndex] = cache;
                }
                var value = this.GridView.ActiveEditor.EditValue;
                cache[e.Column.FieldName] = (string)value ?? String.Empty;
            }
        }

        /// <summary>
        /// The row is committed on validation only when the list holds exactly one entity. Other
        /// rows are committed when the focused row changes.
        /// </summary>
        private void GridView_ValidateRow(object sender, ValidateRowEventArgs e) {
            if (this.Entities.Count == 1) {
                this.CommitRowIfChanged(e.RowHandle);
            }
        }

        /// <summary>
        /// Empty text is always accepted, because at commit time it means removing the value. The
        /// type check uses the property in the focused cell, or the one on the row above as commit
        /// does for new properties. When neither row has the property, the text is not checked.
        /// </summary>
        private void GridView_ValidatingEditor(object sender, BaseContainerValidateEditorEventArgs e) {
            if (e.Value is string) {
                if (String.IsNullOrEmpty((string)e.Value)) {
                    return;
                }
                int rowIndex = this.RowIndex;
                int columnIndex = this.ColumnIndex;
                TableEntityProperty property = this.GetEntityProperty(rowIndex, columnIndex);
                if (property == null && rowIndex > 0) {
                    property = this.GetEntityProperty(rowIndex - 1, columnIndex);
                }
                if (property != null) {
                    string error;
                    if (!EntityPropertyHelper.IsDataValid(property.Name, property.Type, (string)e.Value, out error)) {
                        e.ErrorText = error;
                        e.Valid = false;
                    }
                    else {
                        e.ErrorText = null;
                        e.Valid = true;
                    }
                }
            }
        }

        /// <summary>
        /// NoAction turns off the grid's own error dialog for invalid rows.
        /// </summary>
        private void GridView_InvalidRowException(object sender, InvalidRowExceptionEventArgs e) {
            e.ExceptionMode = ExceptionMode.NoAction;
        }

        /// <summary>
        /// Draws the normal cell and then a small filled triangle in its top-right corner to mark a
        /// pending edit. The three points span 5 pixels in each direction, starting 2 pixels in
        /// from the right edge.
        /// </summary>
        private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e) {
            int columnIndex = e.Column.AbsoluteIndex;
            if (columnIndex >= ReservedColumns) {
                int rowIndex = this.GridView.ViewRowHandleToDataSourceIndex(e.RowHandle);
                Dictionary<string, string> cellCache;
                if (this.m_editCache.TryGetValue(rowIndex, out cellCache) &&
                    cellCache.ContainsKey(e.Column.FieldName)) {
                    Point[] points = new Point[] { new Point(e.Bounds.Right - 7, e.Bounds.Top), new Point(e.Bounds.Right - 2, e.Bounds.Top), new Point(e.Bounds.Right - 2, e.Bounds.Top + 5) };
                    e.DefaultDraw();
                    e.Graphics.DrawPolygon(SystemInformation.HighContrast ? SystemPens.Highlight : Pens.Red, points);
                    using (SolidBrush b = new SolidBrush(SystemInformation.HighContrast ? SystemColors.Highlight : Color.Red)) {
                        e.Graphics.FillPolygon(b, points);
                    }
                    e.Handled = true;
                }
            }
        }

        private void GridView_ShownEditor(object sender, EventArgs e) {
            TextEdit edit = this.GridView.ActiveEditor as TextEdit;
            if (edit != null) {
                if (edit.MaskBox != null) {
                    if (edit is MemoEdit) {
                        NativeMethods.SendMessage(edit.MaskBox.Handle, 0x00D3, 3, IntPtr.Zero);
                    }
                    NativeMethods.SendMessage(edit.MaskBox.Handle, 0xB1, 0, new IntPtr(-1));
                }
                // Removing the handler before adding it prevents a double subscription when the
                // grid reuses the same editor instance for another cell.
                edit.QueryProcessKey -= this.ActiveEditor_QueryProcessKey;
                edit.QueryProcessKey += this.ActiveEditor_QueryProcessKey;
                Skin skin = CommonSkins.GetSkin(UserLookAndFeel.Default);
                // The editor background takes the skin's version of the system window color, so
                // the editor matches the current look and feel.
                edit.BackColor = skin != null ? skin.TranslateColor(SystemColors.Window) : SystemColors.Window;
            }
        }

        /// <summary>
        /// Left and Right stay inside the editor to move the caret, instead of moving focus to the
        /// next cell.
        /// </summary>
        private void ActiveEditor_QueryProcessKey(object sender, QueryProcessKeyEventArgs e) {
            switch (e.KeyData) {
                case Keys.Left:
                case Keys.Right:
                    e.IsNeededKey = true;
                    break;
            }
        }

        private void GridView_FocusedColumnChanged(object sender, FocusedColumnChangedEventArgs e) {
            this.SelectedCellChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Leaving a row commits its pending edits, keyed by the handle of the row that lost focus.
        /// </summary>
        private void GridView_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e) {
            this.CommitRowIfChanged(e.PrevFocusedRowHandle);
            this.SelectedCellChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// While copying to the clipboard, mayTrim is false, so copied text is never shortened.
        /// </summary>
        private void GridView_CustomColumnDisplayText(object sender, CustomColumnDisplayTextEventArgs e) {
            if (e.Column.AbsoluteIndex >= ReservedColumns) {
                e.DisplayText = this.GetCellDisplayText(e.ListSourceRowIndex, e.Column.AbsoluteIndex, false, !this.m_clipCopy);
            }
        }

        private void GridView_CustomDrawEmptyForeground(object sender, CustomDrawEventArgs e) {
            // An error message takes priority over the loading and no-data texts. The last
            // argument tells the painter whether the text is an error.
            string message = this.ErrorMessage ?? (this.IsLoading ? Resources.Loading : Resources.NoData);
            if (!String.IsNullOrEmpty(message)) {
                GridHelper.PaintMessage(
                    new HandleRef(this.Grid, this.Grid.Handle),
                    e.Graphics,
                    e.Appearance,
                    e.Cache,
                    e.Bounds,
                    message,
                    !String.IsNullOrEmpty(this.ErrorMessage));
            }
        }

        /// <summary>
        /// Returns null for the three reserved columns, because partition key, row key and
        /// timestamp are entity members and not entries in its property list. It also returns null
        /// for indexes out of range.
        /// </summary>
        private TableEntityProperty GetEntityProperty(int rowIndex, int columnIndex) {
            if (columnIndex >= 0 && rowIndex >= 0 && rowIndex < this.Entities.Count) {
                switch (columnIndex) {
                    case 0: break; // Partition key
                    case 1: break; // Row key
                    case 2: break; // Timestamp
                    default:
                        TableEntity entity = this.Entities[rowIndex];
                        return entity.GetProperty(this.GridView.Columns[columnIndex].FieldName);
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the stored value of a cell, formatted as text for dynamic properties. Binary data
        /// goes through the helper, and dates use the general "G" format. The result is null when
        /// the row index is out of range or the property is missing or null.
        /// </summary>
        public object GetCellValue(int rowIndex, string property) {
            if (rowIndex < 0 || rowIndex >= this.Entities.Count) {
                return null;
            }
            object value;
            TableEntity entity = this.Entities[rowIndex];
            switch (property) {
                case "PartitionKey": value = entity.PartitionKey; break;
                case "RowKey": value = entity.RowKey; break;
                case "Timestamp": value = entity.Timestamp; break;
                default:
                    TableEntityProperty entityProperty = entity.GetProperty(property);
                    if (entityProperty != null && entityProperty.Value != null) {
                        switch (entityProperty.Type) {
                            case EntityPropertyType.Binary:
                                value = EntityPropertyHelper.ByteBufferToString((byte[])entityProperty.Value);
                                break;
                            case EntityPropertyType.DateTime:
                                value = ((DateTime)entityProperty.Value).ToString("G");
                                break;
                            case EntityPropertyType.Boolean:
                                value = entityProperty.Value.ToString().ToLowerInvariant(); // XML format for Boolean is lowercase; show it in the grid this way
                                break;
                            default:
                                value = entityProperty.Value.ToString();
                                break;
                        }
                    }
                    else {
                        value = null;
                    }
                    break;
            }
            return value;
        }

        public string GetCellDisplayText(int rowIndex, int columnIndex, bool needTooltip, bool mayTrim = true) {
            if (columnIndex < 0 || columnIndex >= this.GridView.Columns.Count) {
                return null;
            }
            return this.GetCellDisplayText(rowIndex, this.GridView.Columns[columnIndex].FieldName, needTooltip, mayTrim);
        }

        /// <summary>
        /// Picks a pending edit over the stored value and then trims the text. Tooltip text is cut
        /// at 1024 characters, and cell text at 100. Example: a 250-character cell value becomes
        /// its first 100 characters plus "…". When mayTrim is false, the full text is returned.
        /// </summary>
        public string GetCellDisplayText(int rowIndex, string property, bool needTooltip, bool mayTrim = true) {
            object value;
            string editValue;
            Dictionary<string, string> cellCache;
            if (!this.m_editCache.TryGetValue(rowIndex, out cellCache) ||
                !cellCache.TryGetValue(property, out editValue)) {
                value = this.GetCellValue(rowIndex, property);
            }
            else {
                value = editValue;
            }
            if (value != null) {
                string text = value.ToString();
                if (mayTrim) {
                    if (needTooltip) {
                        if (text.Length > 1024) {
                            text = text.Substring(0, 1024); // SuperToolTip show issue
                            if (needTooltip) {
                                text += "…";
                            }
                        }
                    }
                    else if (text.Length > 0x0064) {
                        text = text.Substring(0, 0x0064) + "…";
                    }
                }
                return text;
            }
            return null;
        }

        /// <summary>
        /// Only one fetch is tracked at a time, and starting a new one replaces the reference. The
        /// completion wrapper clears the field before calling back, so Abort sees no running fetch
        /// afterwards.
        /// </summary>
        private void ExecuteQuery(FetchActionType action, string tableName, string where, List<string> columns, int? rows, Action<Exception> callback) {
            this.LastRequestAborted = false;
            this.m_fetchThread = new FetchThread(this) {
                Rows = rows,
                Where = where,
                Columns = columns,
                TableName = tableName,
                Account = ((ITableForm)this.Grid.FindForm()).Account
            };
            this.m_fetchThread.Start(action, exc => {
                this.m_fetchThread = null;
                callback(exc);
            });
        }

        /// <summary>
        /// Drops all loaded data, the pending edits and the paging state. Clearing Entities raises
        /// a reset with zero rows, so the existing columns stay.
        /// </summary>
        private void Clear() {
            this.m_allEntities = null;
            this.m_editCache.Clear();
            this.Entities.Clear();
            this.NextPartitionKey = this.NextRowKey = null;
        }

        /// <summary>
        /// Parses the current query text and starts a fetch. A parse error highlights the offending
        /// token, shows the message in the empty grid and clears the data. Empty query text only
        /// clears the data.
        /// </summary>
        public void QueryData(FetchActionType action, int? rows = default(int?), bool clear = false) {
            string toked = this.GetInstance<TableQueryManager>().Query;
            if (!String.IsNullOrEmpty(toked)) {
                SelectQuery query;
                try {
                    query = SelectQuery.Parse(toked);
                }
                catch (Exception exc) {
                    if (exc is TalraRo.TableXplorer.Azure.Query.ParseException) {
                        this.GetInstance<TableQueryManager>().HighlightToken(((TalraRo.TableXplorer.Azure.Query.ParseException)exc).LineNumber, ((TalraRo.TableXplorer.Azure.Query.ParseException)exc).LinePosition, ((TalraRo.TableXplorer.Azure.Query.ParseException)exc).TokenLength);
                    }
                    this.ErrorMessage = exc.Message;
                    this.Clear();
                    this.GridView.Invalidate();
                    return;
                }
                // NumberOfRows is set to the rows currently shown when loading starts, and set
                // back to 0 when the fetch completes.
                this.IsLoading = true;
                this.ErrorMessage = null;
                this.NumberOfRows = this.Entities.Count;
                ApplicationHelper.SetAppWaitCursor(this.Grid.FindForm(), true);
                if (action == FetchActionType.Fetch) {
                    // Executing a query for the first time

                    this.BeforeExecuteQuery(this, new GenericEventArgs<QueryBase>(query));
                }
                // Do not autosize if columns already exist
                bool skipBestFit = this.GridView.Columns.Count > ReservedColumns;
                if (clear) {
                    this.Clear();
                }
                this.GridView.Invalidate();
                // A table named in the query takes precedence over the form's table, and a TOP
                // clause in the query overrides the rows argument.
                string table = String.IsNullOrEmpty(query.Table) ? ((ITableForm)this.Grid.FindForm()).TableName : query.Table;
                this.ExecuteQuery(
                    action,
                    table,
                    query.Where,
                    query.Columns,
                    query.TopRows ?? rows,
                    exc => {
                        // The fetch can finish after the form has closed, and then nothing is
                        // touched.
                        if (this.Grid.IsDisposed) {
                            return;
                        }
                        if (exc != null) {
                            // A failure before any entity has been received shows in the empty
                            // grid. Once rows exist, the error appears in a dialog so the loaded
                            // rows stay visible.
                            if (this.m_allEntities == null) {
                                this.ErrorMessage = ExceptionHelper.GetExceptionMessage(exc);
                            }
                            else {
                                TaskDialogMessageBox.Show(
                                    ApplicationHelper.GetOwner(this.Grid.FindForm()),
                                    ExceptionHelper.GetExceptionMessage(exc),
                                    Resources.TableXplorer,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                            }
                        }
                        else if (!skipBestFit) {
                            this.GridView.BestFitColumns();
                        }
                        this.NumberOfRows = 0;
                        this.IsLoading = false;
                        this.GridView.Invalidate();
                        ApplicationHelper.SetAppWaitCursor(this.Grid.FindForm(), false);
                    });
            }
            else {
                this.Clear();
                this.ErrorMessage = null;
                this.GridView.Invalidate();
            }
        }

        /// <summary>
        /// Adds a column for each property name not yet in the grid, up to 1024 columns in total.
        /// The name is marked as known even when the limit stops it from being added. Unless
        /// noRemove is set, dynamic columns whose name appears in none of the given entities are
        /// then removed.
        /// </summary>
        public void AdjustColumns(IEnumerable<TableEntity> entities, bool noRemove = false) {
            Dictionary<string, GridColumn> columnCache = this.GridView.Columns.Cast<GridColumn>().ToDictionary(c => c.FieldName, StringComparer.CurrentCulture);
            Dictionary<string, object> namesEncountered = new Dictionary<string, object>(StringComparer.CurrentCulture);

            this.GridView.BeginUpdate();
            try {
                foreach (TableEntity entity in entities) {
                    foreach (TableEntityProperty property in entity.GetProperties()) {
                        namesEncountered[property.Name] = null;
                        if (!columnCache.ContainsKey(property.Name)) {
                            columnCache[property.Name] = null;
                            if (this.GridView.Columns.Count < 1024) {
                                GridColumn column = new GridColumn() {
                                    Caption = property.Name,
                                    Visible = true
                                };
                                this.GridView.Columns.Add(column);
                                // Non-string, non-binary types such as numbers and dates are
                                // right-aligned in both cell and header.
                                if (property.Type != EntityPropertyType.Binary && property.Type != EntityPropertyType.String) {
                                    column.AppearanceCell.TextOptions.HAlignment = column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Far;
                                    column.AppearanceCell.Options.UseTextOptions = column.AppearanceHeader.Options.UseTextOptions = true;
                                }
                                column.FieldName = property.Name;
                                // Custom sorting routes every dynamic column through the custom
                                // sort handler. An unbound string type makes the grid ask for the
                                // cell values through the unbound-data handler.
                                column.SortMode = ColumnSortMode.Custom;
                                column.UnboundType = UnboundColumnType.String;
                                column.VisibleIndex = this.GridView.Columns.Count - 1;
                            }
                        }
                    }
                }
                if (!noRemove) {
                    // The loop runs from the last column down to ReservedColumns, so removals do
                    // not shift the columns still to be checked and the key columns are never
                    // removed.
                    for (int i = this.GridView.Columns.Count - 1; i >= ReservedColumns; i--) {
                        GridColumn column = this.GridView.Columns[i];
                        if (!namesEncountered.ContainsKey(column.FieldName)) {
                            this.GridView.Columns.RemoveAt(i);
                        }
                    }
                }
            }
            finally {
                this.GridView.EndUpdate();
            }
        }

        /// <summary>
        /// The field is cleared before the thread is aborted, so a second Abort call does nothing.
        /// LastRequestAborted stays set until the next fetch starts.
        /// </summary>
        public void Abort() {
            FetchThread thread = this.m_fetchThread;
            if (thread != null) {
                this.m_fetchThread = null;
                thread.Abort();
                this.LastRequestAborted = true;
            }
        }

        /// <summary>
        /// The first batch becomes the full list itself; later batches are appended to it. Only the
        /// new entities are then added to the bound list. Example: with 1000 rows loaded, a batch
        /// of 500 gives startIndex 1000, so only those 500 are added.
        /// </summary>
        public void AppendEntities(List<TableEntity> entities) {
            if (entities == null || entities.Count == 0) {
                return;
            }
            int index = 0;
            if (this.m_allEntities == null) {
                this.m_allEntities = entities;
            }
            else {
                index = this.m_allEntities.Count;
                this.m_allEntities.AddRange(entities);
            }
            this.ApplyCriteria(index);
        }

        /// <summary>
        /// A new result set invalidates every cached edit, because the cache is keyed by row index.
        /// </summary>
        public void SetEntities(List<TableEntity> entities) {
            this.m_editCache.Clear();
            this.m_allEntities = entities;
            this.ApplyCriteria();
        }

        /// <summary>
        /// A startIndex of 0 rebuilds the bound list from scratch; otherwise rows are appended.
        /// Per-item events are turned off during the adds, so the single ResetBindings at the end
        /// triggers one column adjustment instead of one for each row.
        /// </summary>
        private void ApplyCriteria(int startIndex = 0) {
            if (startIndex == 0) {
                this.Entities.Clear();
            }
            this.Entities.RaiseListChangedEvents = false;
            try {
                foreach (TableEntity entity in this.m_allEntities.Skip(startIndex)) {
                    this.Entities.Add(entity);
                }
            }
            finally {
                this.Entities.RaiseListChangedEvents = true;
                this.Entities.ResetBindings();
            }
        }
    }
}
