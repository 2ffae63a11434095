/*
 * Displays one storage table in a virtual-mode grid, where each cell value is read on demand from
 * Controller.Model.Entities and from a per-row edit cache. Init must run first: it creates the
 * controller and hooks the entity list's change events, which resize the grid and add a column for
 * each new property name. Queries run through QueryData, which sets IsLoading and clears it in the
 * controller's completion callback, and most Can* checks read that flag. Typed cell edits are
 * stored in Model.EditCache, validated as a whole row in RowValidated, and then written back to
 * the entity and saved.
 */
namespace TalraRo.AzureXplorer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Common.UI;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services.TableService;
    using TalraRo.AzureXplorer.UI;
    using VSXtra.Shell;

    internal partial class TableUIControl :
        UserControl
    {
        /// <summary>
        /// Backing field for ReadOnly, so the setter can skip its side effects when the value does
        /// not change.
        /// </summary>
        private bool m_readOnly;

        public TableUIControl()
        {
            // Builds the designer layout. The grid starts with three fixed read-only columns
            // (PartitionKey, RowKey, Timestamp), so property columns start at index 2 or higher.
            InitializeComponent();

            // One-shot debounce for the preview pane: each current-cell change restarts it, and
            // the preview only fills after 500 ms without further movement.
            PreviewTimer = new Timer {Interval = 500};
            PreviewTimer.Tick += PreviewTimer_Tick;

            // Uses the shell font when one is returned, otherwise the system icon-title font. The
            // filter box gets a font 10% larger, so a 9 pt shell font gives 9.9 pt in the filter.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            filterTextBox.Font = new Font(Font.Name, Font.Size*1.1f, Font.Unit);
        }

        /// <summary>
        /// True from the start of QueryData until its completion callback or Abort runs; most Can*
        /// checks refuse to act while it is set.
        /// </summary>
        private bool IsLoading { get; set; }

        /// <summary>
        /// Disposed in Dispose; the Tick handler stops it at once, so it fires once per restart.
        /// </summary>
        private Timer PreviewTimer { get; set; }

        public bool ReadOnly
        {
            get { return m_readOnly; }
            // Changing the value refreshes the shell command UI, so that commands such as edit
            // re-read CanEditEntity, and it also locks or unlocks the grid.
            set
            {
                if (m_readOnly != value)
                {
                    m_readOnly = value;
                    VsUIShell.UpdateCommandUI();
                    mainDataGridView.ReadOnly = value;
                }
            }
        }

        /// <summary>
        /// Null until Init runs. Several Can* checks test for null, but most action methods use it
        /// directly and assume Init has run.
        /// </summary>
        public TableToolWindowController Controller { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is created in the constructor and not added to components, so it is
                // disposed here.
                PreviewTimer.Dispose();

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Escape has different meanings depending on focus. In the filter box it aborts a running
        /// query. On the grid itself it drops the current row's cached edits. Inside a cell editor
        /// it cancels only the edit in progress. Every branch returns false.
        /// </summary>
        internal bool ProcessEscapeKey()
        {
            if (filterTextBox.Focused)
            {
                Abort();
            }
            else if (mainDataGridView.Focused)
            {
                RollbackEdit();
            }
            else if (mainDataGridView.EditingControl != null && mainDataGridView.EditingControl.Focused)
            {
                mainDataGridView.CancelEdit();
            }
            return false;
        }

        internal void Init(IStorageAccount account, string tableName, bool readOnly)
        {
            // Set before the controller exists; the setter does not touch Controller, so this
            // order works.
            ReadOnly = readOnly;
            Controller = new TableToolWindowController(account, tableName);
            // Keeps the grid's virtual row count equal to the entity count on every list change,
            // then adds columns for properties not shown yet.
            Controller.Model.Entities.ListChanged += delegate(object sender, ListChangedEventArgs e)
                                                         {
                                                             mainDataGridView.RowCount = Controller.Model.Entities.Count;
                                                             switch (e.ListChangedType)
                                                             {
                                                                 // An added item is assumed to be at the end of the
                                                                 // list, so only the last entity is scanned for new
                                                                 // property names.
                                                                 case ListChangedType.ItemAdded:
                                                                     AddMissingColumns(
                                                                         Controller.Model.Entities[
                                                                             Controller.Model.Entities.Count - 1]);
                                                                     break;
                                                                 case ListChangedType.Reset:
                                                                     // On a reset, only the last 1000 entities are
                                                                     // scanned. With 2500 entities Skip(1500) scans rows
                                                                     // 1500 to 2499; with 300, Skip gets -200 and scans
                                                                     // all of them.
                                                                     AddMissingColumns(
                                                                         Controller.Model.Entities.Skip(
                                                                             Controller.Model.Entities.Count -
                                                                             1000));
                                                                     break;
                                                             }
                                                             // In virtual mode the grid does not see model
                                                             // changes, so it is repainted to pull values again
                                                             // through CellValueNeeded.
                                                             mainDataGridView.Invalidate();
                                                         };
        }

        internal void SetStatusBar()
        {
            // While a query runs the status text is cleared; otherwise it shows the entity count
            // and elapsed time.
            if (IsLoading)
            {
                StatusBarHelper.Clear();
            }
            else
            {
                // ExecutionTime is treated as a tick count for the TimeSpan(long) constructor.
                var executionTime = new TimeSpan(Controller.Model.ExecutionTime);
                // The "plus" format is chosen when either continuation key is set, meaning the
                // service has more results. The current decimal separator is passed as the last
                // argument for the format string to place between seconds and milliseconds.
                StatusBarHelper.SetText(
                    string.Format(
                        Controller.Model.NextPartitionKey != null || Controller.Model.NextRowKey != null ? Resources.TableStatisticsPlus : Resources.TableStatistics,
                        Controller.Model.Entities.Count, executionTime.Hours, executionTime.Minutes,
                        executionTime.Seconds, executionTime.Milliseconds, NumberFormatInfo.CurrentInfo.NumberDecimalSeparator
                        ));
            }
        }

        /// <summary>
        /// Finds the property behind a grid cell by matching the column's DataPropertyName against
        /// property names, ignoring case. It returns null for the three key columns, for
        /// out-of-range indexes, and when the entity has no such property.
        /// </summary>
        private TableEntityProperty GetEntityProperty(int rowIndex, int columnIndex)
        {
            if (rowIndex >= 0 && columnIndex >= 0 && rowIndex < Controller.Model.Entities.Count)
            {
                var entity = Controller.Model.Entities[rowIndex];
                switch (columnIndex)
                {
                    // Key columns have no TableEntityProperty, so they fall through to the null
                    // result.
                    case 0:
                    case 1:
                    case 2:
                        break;
                    default:
                        var LookupProperties = entity.Properties.ToLookup(t => t.Name, t => t, StringComparer.CurrentCultureIgnoreCase);
                        return LookupProperties[mainDataGridView.Columns[columnIndex].DataPropertyName].FirstOrDefault();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the user's edited text for a cell while it is not yet saved, or null when the
        /// row or column has no cached entry. An empty string means the user cleared the cell.
        /// </summary>
        private object GetCachedValue(int rowIndex, int columnIndex)
        {
            Dictionary<string, string> editCacheRow;
            if (Controller.Model.EditCache.TryGetValue(rowIndex, out editCacheRow))
            {
                string editCacheValue;
                var key = mainDataGridView.Columns[columnIndex].DataPropertyName;
                if (editCacheRow.TryGetValue(key, out editCacheValue))
                {
                    return editCacheValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the displayed string for a cell. The three key columns come from the entity's
        /// fields; property columns come from the first property whose name matches the column
        /// exactly (case-sensitive here). Byte arrays are converted with Utils.ByteBufferToString.
        /// When mayTrim is true the text is shortened for display; callers pass false to get the
        /// full value.
        /// </summary>
        private object GetCellValue(int rowIndex, int columnIndex, bool needTooltip, bool mayTrim = true)
        {
            if (rowIndex >= 0 && columnIndex >= 0 && rowIndex < Controller.Model.Entities.Count)
            {
                object value;
                var item = Controller.Model.Entities[rowIndex];
                switch (columnIndex)
                {
                    case 0:
                        value = item.PartitionKey;
                        break;
                    case 1:
                        value = item.RowKey;
                        break;
                    case 2:
                        // Timestamp is shown with the current culture's default format.
                        value = item.Timestamp.ToString();
                        break;
                    default:
                        var LookupProperties = item.Properties.ToLookup(t => t.Name, t => t);
                        var property = LookupProperties[mainDataGridView.Columns[columnIndex].DataPropertyName].FirstOrDefault();
                        value = property == null || property.Value == null
                                    ? null
                                    : property.Value is byte[]
                                          ? Utils.ByteBufferToString((byte[]) property.Value)
                                          : property.Value.ToString();
                        break;
                }
                if (value != null)
                {
                    var strValue = value.ToString();
                    //check if the user selected a cell or a whole row
                    if (mayTrim)
                    {
                        // Tooltips and selected cells or rows may show up to 1024 characters, and
                        // other cells are cut to 100. A 1500-character value gives 100 characters
                        // in an unselected cell, 1024 in a selected one, and 1027 in a tooltip
                        // with "..." appended.
                        if (needTooltip || mainDataGridView.Rows[rowIndex].Selected ||
                            mainDataGridView.Rows[rowIndex].Cells[columnIndex].Selected)
                        {
                            if (strValue.Length > 1024)
                            {
                                strValue = strValue.Substring(0, 1024);
                                if (needTooltip)
                                {
                                    strValue += "...";
                                }
                            }
                        }
                        else if (strValue.Length > 100)
                        {
                            strValue = strValue.Substring(0, 100);
                        }
                    }
                    value = strValue;
                }
                return value;
            }
            return null;
        }

        /// <summary>
        /// Resets the grid before a fresh query: no rows, only the three key columns, and an empty
        /// preview.
        /// </summary>
        private void Clear()
        {
            StatusBarHelper.Clear();
            mainDataGridView.RowCount = 0;
            // Removes columns from the end so the three designer key columns at indexes 0 to 2
            // stay.
            while (mainDataGridView.Columns.Count > 3)
            {
                mainDataGridView.Columns.RemoveAt(mainDataGridView.Columns.Count - 1);
            }
            previewTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Adds a property column whose Name, DataPropertyName and header all equal the property
        /// name. No more columns are added once the grid has 1024.
        /// </summary>
        private void AddColumn(string name)
        {
            if (mainDataGridView.Columns.Count < 1024)
            {
                mainDataGridView.Columns.Add(
                    new DataGridViewTextBoxColumn {Name = name, DataPropertyName = name, HeaderText = name});
            }
        }

        /// <summary>
        /// Adds one column for each property name not yet in the grid, comparing names
        /// case-insensitively against the existing headers.
        /// </summary>
        private void AddMissingColumns(IEnumerable<TableEntity> entities)
        {
            var columns = mainDataGridView.Columns.Cast<DataGridViewColumn>().ToDictionary(c => c.HeaderText,
                                                                                         c => c,
                                                                                         StringComparer.
                                                                                             CurrentCultureIgnoreCase);
            foreach (var entity in entities)
            {
                foreach (var prop in entity.Properties)
                {
                    if (!columns.ContainsKey(prop.Name))
                    {
                        // Records the name before adding it, so a property that appears in many
                        // entities gives only one column. The name stays recorded even if
                        // AddColumn skipped it because of the 1024 limit.
                        columns[prop.Name] = null;
                        AddColumn(prop.Name);
                    }
                }
            }
        }

        private void AddMissingColumns(TableEntity entity)
        {
            AddMissingColumns(new[] {entity});
        }

        /// <summary>
        /// Starts an asynchronous fetch through the controller. The wait cursor and IsLoading are
        /// set before the call, and the completion delegate resets them. Command UI is refreshed
        /// before and after, so Abort and fetch commands change state. With clear set, rows and
        /// property columns are removed first.
        /// </summary>
        private void QueryData(FetchActionType action, bool clear)
        {
            VsUIShell.SetWaitCursor();
            mainDataGridView.Cursor = Cursors.WaitCursor;
            IsLoading = true;
            ForceUpdateUI();
            if (clear)
            {
                Clear();
            }
            Cursor = Cursors.WaitCursor;
            Controller.ExecuteQuery(action, delegate(Exception exc)
                                               {
                                                   // The completion can arrive after the tool window
                                                   // has closed, so it does nothing once the control is
                                                   // disposed.
                                                   if (IsDisposed)
                                                   {
                                                       return;
                                                   }
                                                   Cursor = Cursors.Default;
                                                   mainDataGridView.Cursor = Cursors.Default;
                                                   IsLoading = false;
                                                   if (exc != null)
                                                   {
                                                       // Shows the inner exception's message when there is
                                                       // one, since that usually holds the service error.
                                                       VsMessageBox.Show((exc.InnerException ?? exc).Message, null,
                                                                         MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                   }
                                                   else
                                                   {
                                                       VsUIShell.SetWaitCursor();
                                                       // Sizes columns only to the rows on screen, which
                                                       // avoids measuring every loaded entity.
                                                       mainDataGridView.AutoResizeColumns(
                                                           DataGridViewAutoSizeColumnsMode.DisplayedCells);
                                                       SetStatusBar();
                                                   }
                                                   ForceUpdateUI();
                                               });
        }

        private static void ForceUpdateUI()
        {
            VsUIShell.UpdateCommandUI();
        }

        /// <summary>
        /// The preview pane is the collapsed second panel of the lower splitter, so visible means
        /// not collapsed.
        /// </summary>
        internal bool IsPreviewVisible()
        {
            return !splitBottomContainer.Panel2Collapsed;
        }

        internal void TogglePreview()
        {
            VsUIShell.SetWaitCursor();
            splitBottomContainer.Panel2Collapsed = !splitBottomContainer.Panel2Collapsed;
            if (!splitBottomContainer.Panel2Collapsed)
            {
                // Calls the current-cell handler directly so the debounce timer starts and the
                // newly shown pane fills with the current cell.
                mainDataGridView_CurrentCellChanged(null, null);
            }
        }

        /// <summary>
        /// The filter is hidden by moving the top splitter to zero rather than collapsing the
        /// panel.
        /// </summary>
        internal bool IsFilterVisible()
        {
            return splitContainer.SplitterDistance > 0;
        }

        internal void ToggleFilter()
        {
            VsUIShell.SetWaitCursor();
            if (splitContainer.SplitterDistance > 0)
            {
                // Stores the current height in the splitter's Tag so the next toggle restores it.
                // If the filter has never been hidden, 85 is used.
                splitContainer.Tag = splitContainer.SplitterDistance;
                splitContainer.SplitterDistance = 0;
            }
            else
            {
                splitContainer.SplitterDistance = splitContainer.Tag != null ? (int) splitContainer.Tag : 85;
            }
        }

        internal bool CanSharedAccessSignatures()
        {
            return Controller != null;
        }

        /// <summary>
        /// Opens the shared access signature dialog for this table, with the four remaining
        /// arguments left null.
        /// </summary>
        internal void SharedAccessSignatures()
        {
            if (CanSharedAccessSignatures())
            {
                VsUIShell.SetWaitCursor();
                using (var form = new TableSharedAccessSignatureForm(Controller.Model.Account,
                                                                      Controller.Model.TableName, null, null, null, null))
                {
                    form.ShowDialog();
                }
            }
        }

        internal void ExecuteQuery()
        {
            if (CanExecuteQuery())
            {
                var model = Controller.Model;
                // When part of the filter text is selected, only that part is run as the query, so
                // several filters can be kept in the box and run one at a time.
                model.FilterExpression = filterTextBox.SelectedText.Length > 0
                                             ? filterTextBox.SelectedText.Trim()
                                             : filterTextBox.Text.Trim();
                // A new query discards unsaved cell edits and the continuation keys, so the fetch
                // starts from the beginning of the table and cache row indexes do not refer to old
                // rows.
                model.EditCache.Clear();
                model.NextPartitionKey = null;
                model.NextRowKey = null;
                QueryData(FetchActionType.Fetch, true);
            }
        }

        internal bool CanExecuteQuery()
        {
            return !IsLoading;
        }

        internal bool CanAbort()
        {
            // Abort needs a running query and a controller to cancel it through.
            return IsLoading && Controller != null;
        }

        internal void Abort()
        {
            if (CanAbort())
            {
                VsUIShell.SetWaitCursor();
                // The request is cancelled through the controller, and the loading state is
                // cleared here because the completion callback may never clear it.
                Controller.Abort();
                Cursor = Cursors.Default;
                mainDataGridView.Cursor = Cursors.Default;
                IsLoading = false;
                ForceUpdateUI();
            }
        }

        internal bool CanFetchMore()
        {
            // More results exist only while the service returned a next partition key. Only that
            // key is checked, and an aborted last request also blocks further fetching.
            return !IsLoading && Controller != null && !Controller.LastRequestAborted &&
                   Controller.Model.NextPartitionKey != null;
        }

        internal bool CanFetchAll()
        {
            return CanFetchMore();
        }

        internal void FetchMore()
        {
            // Append keeps the current rows and columns; new entities arrive through the list
            // events.
            QueryData(FetchActionType.Append, false);
        }

        internal void FetchAll()
        {
            // Fetching everything can be long, so the user must confirm first.
            if (VsMessageBox.Show(Resources.SureToFetchAll, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                DialogResult.Yes)
            {
                QueryData(FetchActionType.FetchAll, false);
            }
        }

        internal void AddEntity()
        {
            VsUIShell.SetWaitCursor();

            // A null entity asks the edit dialog to create a new one.
            var edc = new EditEntityController(Controller.Model.Account, Controller.Model.TableName, null);

            if (edc.ShowDialog() == DialogResult.OK)
            {
                // Adding to the list raises ItemAdded, and the handler in Init grows the row count
                // and adds columns for the new entity's properties.
                Controller.Model.Entities.Add(edc.Model.Entity);
                mainDataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
            }
        }

        internal bool CanDeleteEntity()
        {
            return !IsLoading && mainDataGridView.SelectedRows.Count > 0;
        }

        /// <summary>
        /// Sends one batch to the controller. Each deleted row's index is reported back and removed
        /// from the list and the edit cache on the UI thread through BeginInvoke, because the
        /// callback may run on a worker thread.
        /// </summary>
        private void DeleteBatch(List<KeyValuePair<TableEntity, int>> batch)
        {
            Controller.DeleteBatch(batch, delegate(int index)
                                              {
                                                  BeginInvoke(new MethodInvoker(delegate
                                                                                    {
                                                                                        var model = Controller.Model;
                                                                                        model.Entities.RemoveAt(index);
                                                                                        model.EditCache.Remove(index);
                                                                                    }));
                                              });
        }

        /// <summary>
        /// Deletes the given rows in a background worker behind a progress form, grouping them into
        /// batches of at most 100 that share one partition key. The indexes arrive in descending
        /// order, so removing a higher row first does not shift the lower rows still waiting to be
        /// deleted.
        /// </summary>
        private void DeleteEntities(int[] idxs)
        {
            var hourGlass = new HourGlassForm
                                {
                                    Text =
                                        string.Format(CultureInfo.CurrentCulture, "{0}:{1}", Controller.Model.Account.AccountName,
                                                      Controller.Model.TableName)
                                };

            hourGlass.WorkCallback = delegate(BackgroundWorker worker, DoWorkEventArgs ee)
                                         {
                                             // Progress percent, updated after each step. With 250
                                             // indexes, x is 40 after 100 items and 80 after 200.
                                             var x = 0;
                                             worker.ReportProgress(0, Resources.DeletingEntities);
                                             var PartitionKey = (string) null;
                                             var batch = new List<KeyValuePair<TableEntity, int>>();
                                             for (var i = 0; i < idxs.Length; i++, x = (i*100)/idxs.Length)
                                             {
                                                 var item = Controller.Model.Entities[idxs[i]];
                                                 // A batch is sent when it holds 100 entities or when
                                                 // the next entity's partition key differs from the
                                                 // last one. So keys A, A, B give one batch of two,
                                                 // then a batch of one.
                                                 if (batch.Count == 100 || (batch.Count > 0 && string.Compare(PartitionKey, item.PartitionKey, StringComparison.CurrentCulture) != 0))
                                                 {
                                                     // Cancellation is only checked between batches; a
                                                     // batch already sent still completes.
                                                     if (worker.CancellationPending)
                                                     {
                                                         return;
                                                     }
                                                     DeleteBatch(batch);
                                                     batch.Clear();
                                                     worker.ReportProgress(x);
                                                 }
                                                 batch.Add(new KeyValuePair<TableEntity, int>(item, idxs[i]));
                                                 PartitionKey = item.PartitionKey;
                                             }
                                             // Sends the last, partly filled batch.
                                             if (batch.Count > 0)
                                             {
                                                 if (worker.CancellationPending)
                                                 {
                                                     return;
                                                 }
                                                 DeleteBatch(batch);
                                             }
                                             worker.ReportProgress(100);
                                         };

            // List events are switched off while rows are removed, so each RemoveAt does not
            // resize and repaint the grid.
            Controller.Model.Entities.RaiseListChangedEvents = false;

            hourGlass.Run(() =>
                              {

                                  var result = hourGlass.DialogResult;

                                  hourGlass.Dispose();

                                  // Events are switched back on, and ResetBindings raises one
                                  // Reset, which sets the final row count and rescans columns
                                  // through the handler in Init.
                                  Controller.Model.Entities.RaiseListChangedEvents = true;
                                  Controller.Model.Entities.ResetBindings();

                                  // Abort is the result when the work failed, and the form's Error
                                  // holds the exception shown.
                                  if (result == DialogResult.Abort)
                                  {
                                      VsMessageBox.Show(hourGlass.Error.Message, null, MessageBoxButtons.OK,
                                                        MessageBoxIcon.Error);
                                  }
                                  else if (result == DialogResult.OK)
                                  {
                                      mainDataGridView.ClearSelection();
                                      if (mainDataGridView.RowCount > 0)
                                      {
                                          // Moves the current cell to the lowest deleted index, or
                                          // to the last row if that index is now past the end.
                                          // Deleting rows 7, 5 and 3 from 10 rows selects row 3;
                                          // if only 3 rows remain, row 2 is selected.
                                          mainDataGridView.CurrentCell =
                                              mainDataGridView.Rows[idxs[idxs.Length - 1] < mainDataGridView.RowCount
                                                                       ? idxs[idxs.Length - 1]
                                                                       : mainDataGridView.RowCount - 1].Cells[0];
                                      }
                                  }
                              });
        }

        internal void DeleteEntity()
        {
            if (mainDataGridView.SelectedRows.Count > 0 &&
                VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                                  MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                VsUIShell.SetWaitCursor();
                // Sorted from high to low so that the deletions keep the lower indexes valid.
                var idxs =
                    (from row in mainDataGridView.SelectedRows.Cast<DataGridViewRow>()
                     select row.Index).OrderByDescending(r => r).ToArray();

                DeleteEntities(idxs);
            }
        }

        internal bool IsSearchEnabled()
        {
            return !IsLoading && Controller != null;
        }

        internal string[] GetSearchList()
        {
            // Returns an empty array before Init, so callers can fill a search list at any time.
            return Controller != null ? Controller.Model.SearchList.ToArray() : new string[0];
        }

        internal void SetCurrentSearch(string value)
        {
            VsUIShell.SetWaitCursor();
            // The model keeps the search term, and the repaint lets CellPainting highlight the new
            // matches.
            Controller.Model.SetCurrentSearch(value);
            mainDataGridView.Invalidate();
        }

        internal string GetCurrentSearch()
        {
            return Controller.Model.SearchTerm;
        }

        internal bool CanAddEntity()
        {
            return !IsLoading;
        }

        internal bool CanEditEntity()
        {
            // Needs a current cell because EditEntity edits that cell's row.
            return !IsLoading && !ReadOnly && mainDataGridView.CurrentCell != null;
        }

        internal void EditEntity()
        {
            // The wait cursor is set before the Can check, so it shows even when no edit follows.
            VsUIShell.SetWaitCursor();
            if (!CanEditEntity())
            {
                return;
            }
            var currIndex = mainDataGridView.CurrentCell.RowIndex;
            if (currIndex >= 0 && currIndex < Controller.Model.Entities.Count)
            {
                // The edit dialog works on the existing entity object, so on OK the row in the
                // list already holds the changes.
                var edc = new EditEntityController(Controller.Model.Account, Controller.Model.TableName, Controller.Model.Entities[currIndex]);
                if (edc.ShowDialog() == DialogResult.OK)
                {
                    // The dialog may have added properties, so new names get columns.
                    AddMissingColumns(Controller.Model.Entities[currIndex]);
                    mainDataGridView.CancelEdit();
                    // Values saved from the dialog replace any cell edits the user typed and has
                    // not saved, so the edits and their error marks are removed.
                    if (Controller.Model.EditCache.ContainsKey(currIndex))
                    {
                        for (var i = 0; i < mainDataGridView.Columns.Count; i++)
                        {
                            mainDataGridView.Rows[currIndex].Cells[i].ErrorText = null;
                        }
                        Controller.Model.EditCache.Remove(currIndex);
                    }
                    mainDataGridView.InvalidateRow(currIndex);
                }
            }
        }

        /// <summary>
        /// Throws away the current row's unsaved cell edits, so the grid shows the entity's stored
        /// values again.
        /// </summary>
        private void RollbackEdit()
        {
            if (mainDataGridView.CurrentRow == null)
            {
                return;
            }
            var currIndex = mainDataGridView.CurrentRow.Index;
            if (currIndex < 0 || currIndex >= Controller.Model.Entities.Count)
            {
                return;
            }
            if (Controller.Model.EditCache.ContainsKey(currIndex))
            {
                Controller.Model.EditCache.Remove(currIndex);
                // Clears error marks from column 2 onward; the columns before it are read-only key
                // columns that are not validated.
                for (var i = 2; i < mainDataGridView.Columns.Count; i++)
                {
                    mainDataGridView.Rows[currIndex].Cells[i].ErrorText = null;
                }
                mainDataGridView.InvalidateRow(currIndex);
            }
        }

        private void mainDataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            // Property columns show a cached edit when there is one. The key columns always show
            // the entity's own values.
            if (e.ColumnIndex > 2)
            {
                e.Value = GetCachedValue(e.RowIndex, e.ColumnIndex);
                if (e.Value != null)
                {
                    return;
                }
            }
            // The grid's virtual mode asks for every shown cell here, so values are trimmed to the
            // display limits.
            e.Value = GetCellValue(e.RowIndex, e.ColumnIndex, false);
        }

        private void mainDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is handled by default; the default branch releases keys that have no meaning
            // here.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Insert:
                    AddEntity();
                    break;
                case Keys.Escape:
                    RollbackEdit();
                    break;
                case Keys.Delete:
                case Keys.Shift | Keys.Delete:
                    DeleteEntity();
                    break;
                // Ctrl+Shift+A resizes columns to fit the rows on screen.
                case Keys.Control | Keys.A | Keys.Shift:
                    mainDataGridView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
                    break;
                case Keys.Control | Keys.V:
                    // Pastes only into one selected, editable cell that is not being edited yet.
                    // It opens the cell editor and puts the clipboard text in it, and the edit
                    // then goes through the normal push and validation path.
                    if (mainDataGridView.SelectedCells.Count == 1
                        && !mainDataGridView.SelectedCells[0].IsInEditMode
                        && !mainDataGridView.SelectedCells[0].ReadOnly
                        && System.Windows.Forms.Clipboard.ContainsText())
                    {
                        mainDataGridView.BeginEdit(true);
                        mainDataGridView.EditingControl.Text = System.Windows.Forms.Clipboard.GetText();
                    }
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void mainDataGridView_DoubleClick(object sender, EventArgs e)
        {
            // The grid's DoubleClick gives no position, so the current mouse position is
            // hit-tested. A header has index -1, so double-clicking a header does not open the
            // editor.
            var pt = mainDataGridView.PointToClient(Control.MousePosition);
            var hit = mainDataGridView.HitTest(pt.X, pt.Y);
            if (hit.RowIndex >= 0 && hit.ColumnIndex >= 0)
            {
                EditEntity();
            }
        }

        private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // The filter accepts Return for new lines, so Ctrl+Enter runs the query.
            // SuppressKeyPress stops that key from also adding a new line.
            if (e.KeyData == (Keys.Enter | Keys.Control))
            {
                if (Controller != null)
                {
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                    ExecuteQuery();
                }
            }
            else if (e.KeyData == (Keys.A | Keys.Control))
            {
                filterTextBox.SelectAll();
                e.Handled = true;
            }
            else if (e.KeyData == Keys.Escape)
            {
                Abort();
                e.Handled = true;
            }
        }

        private void mainDataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Like CellValueNeeded, but the tooltip path allows 1024 characters plus "..." for
            // longer values.
            if (e.ColumnIndex > 2)
            {
                e.ToolTipText = (string)GetCachedValue(e.RowIndex, e.ColumnIndex);
                if (e.ToolTipText != null)
                {
                    return;
                }
            }

            e.ToolTipText = (string)GetCellValue(e.RowIndex, e.ColumnIndex, true);
        }

        /// <summary>
        /// Stores the typed text in the row's edit cache under the column's property name, with
        /// names compared ignoring case. The entity is not changed until RowValidated. A null value
        /// is stored as an empty string, which later means "remove this property".
        /// </summary>
        private void mainDataGridView_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            Dictionary<string, string> editCacheRow;
            if (!Controller.Model.EditCache.TryGetValue(e.RowIndex, out editCacheRow))
            {
                editCacheRow = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
                Controller.Model.EditCache[e.RowIndex] = editCacheRow;
            }

            var column = mainDataGridView.Columns[e.ColumnIndex];
            var key = column.DataPropertyName;
            editCacheRow[key] = (string)e.Value ?? string.Empty;
        }

        private void mainDataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            // The editor starts from the current cell, the one that is about to be edited.
            var rowIndex = mainDataGridView.CurrentCell.RowIndex;
            var columnIndex = mainDataGridView.CurrentCell.ColumnIndex;

            var tbox = (TextBox) e.Control;
            // Multiline so long or multi-line values can be edited, and the editor is filled with
            // the cached edit or the full untrimmed value, not the trimmed text shown in the grid.
            tbox.Multiline = true;
            tbox.Text = (string) GetCachedValue(rowIndex, columnIndex) ?? (string) GetCellValue(rowIndex, columnIndex, true, false);
        }

        private void mainDataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Only changed property cells are checked; an empty value is allowed, since it removes
            // the property.
            if (e.ColumnIndex <= 2 || !mainDataGridView.IsCurrentCellDirty)
            {
                return;
            }

            if (string.IsNullOrEmpty((string)e.FormattedValue))
            {
                return;
            }

            var entityProperty = GetEntityProperty(e.RowIndex, e.ColumnIndex);
            // If this entity has no property for the column, the type is taken from the row above,
            // on the view that neighbouring rows share a schema. If neither row has it, no check
            // is made.
            if (entityProperty == null && e.RowIndex > 0)
            {
                entityProperty = GetEntityProperty(e.RowIndex - 1, e.ColumnIndex);
            }

            if (entityProperty != null)
            {
                var cell = mainDataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
                string message;
                // An invalid value gets an error mark, but the edit is not cancelled. The value
                // stays in the cache, and RowValidated refuses to save the row while any value is
                // invalid.
                if (!EntityPropertyHelper.IsDataValid(entityProperty.Name, entityProperty.Type, (string) e.FormattedValue, out message))
                {
                    cell.ErrorText = message;
                }
                else
                {
                    cell.ErrorText = null;
                }
            }
        }

        private void mainDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Header cells keep the grid's default painting.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
        
            e.Handled = true;

            var searchString = Controller.Model.SearchTerm;

            // When a search term is set, the background is painted first and a coloured box is
            // drawn under the first case-insensitive match, then the text is painted over it.
            if (!string.IsNullOrEmpty(searchString) && e.FormattedValue != null)
            {
                e.PaintBackground(e.CellBounds, true);
                var val = e.FormattedValue.ToString();
                var startIndex = val.IndexOf(searchString, StringComparison.CurrentCultureIgnoreCase);
                if (startIndex >= 0)
                {
                    var rectangle = new Rectangle {Y = e.CellBounds.Y + 2, Height = e.CellBounds.Height - 5};
                    var preString = val.Substring(0, startIndex);
                    var selected = val.Substring(startIndex, searchString.Length);

                    var preWidth = TextRenderer.MeasureText(e.Graphics, preString, e.CellStyle.Font,
                                                            e.CellBounds.Size, TextFormatFlags.NoPrefix);
                    var selWidth = TextRenderer.MeasureText(e.Graphics, selected, e.CellStyle.Font,
                                                            e.CellBounds.Size, TextFormatFlags.NoPrefix);

                    // TextRenderer's measured widths include side padding, so the box is shifted
                    // and narrowed to fit the glyphs. With a prefix 40 px wide, the box starts 35
                    // px into the cell; a short prefix of 5 px or less starts it at 2 px.
                    if (preWidth.Width > 5)
                    {
                        rectangle.X = e.CellBounds.X + preWidth.Width - 5;
                    }
                    else
                    {
                        rectangle.X = e.CellBounds.X + 2;
                    }
                    rectangle.Width = selWidth.Width - 6;

                    SolidBrush brush;
                    // A darker colour is used on selected cells so the highlight still shows
                    // against the selection background.
                    if ((e.State & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                    {
                        brush = new SolidBrush(Color.DarkGoldenrod);
                    }
                    else
                    {
                        brush = new SolidBrush(Color.Orange);
                    }
                    e.Graphics.FillRectangle(brush, rectangle);

                    brush.Dispose();
                }

                e.PaintContent(e.CellBounds);
            }
            else
            {
                e.Paint(e.ClipBounds, e.PaintParts);
            }

            // Property cells with an unsaved cached edit get a small filled triangle in the
            // top-right corner, 5 px on each side. High-contrast mode uses the system highlight
            // colour instead of red.
            if (e.ColumnIndex > 2)
            {
                Dictionary<string, string> editCacheRow;
                if (Controller.Model.EditCache.TryGetValue(e.RowIndex, out editCacheRow) && editCacheRow.ContainsKey(mainDataGridView.Columns[e.ColumnIndex].DataPropertyName))
                {
                    var points = new[]
                                     {
                                         new Point(e.CellBounds.Right - 7, e.CellBounds.Top),
                                         new Point(e.CellBounds.Right - 2, e.CellBounds.Top),
                                         new Point(e.CellBounds.Right - 2, e.CellBounds.Top + 5)
                                     };
                    e.Graphics.DrawPolygon(SystemInformation.HighContrast ? SystemPens.Highlight : Pens.Red,
                                           points);
                    using (var brush = new SolidBrush(SystemInformation.HighContrast ? SystemColors.Highlight : Color.Red))
                    {
                        e.Graphics.FillPolygon(brush, points);
                    }
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Runs when the user leaves a row. It checks all cached edits first and, only if every
        /// non-empty value is valid, applies them to the entity, clears the cache and saves. If any
        /// value is invalid it returns with the cache left as it is, so the row keeps its marks and
        /// can be fixed or rolled back.
        /// </summary>
        private void mainDataGridView_RowValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= Controller.Model.Entities.Count)
            {
                return;
            }
            Dictionary<string, string> editCacheRow;
            if (Controller.Model.EditCache.TryGetValue(e.RowIndex, out editCacheRow))
            {
                var item = Controller.Model.Entities[e.RowIndex];
                TableEntity prevItem = null;
                ILookup<string, TableEntityProperty> LookupProperties2 = null;
                // Property names are matched ignoring case, like the edit cache keys.
                ILookup<string, TableEntityProperty> LookupProperties1 = item.Properties.ToLookup(t => t.Name, t => t, StringComparer.CurrentCultureIgnoreCase);
                foreach (var key in editCacheRow.Keys)
                {
                    var value = editCacheRow[key];
                    if (!string.IsNullOrEmpty(value))
                    {
                        var property = LookupProperties1[key].FirstOrDefault();
                        // For a column this entity lacks, the type comes from the previous row's
                        // property with the same name. That row's lookup is built once and reused
                        // for later keys.
                        if (property == null && e.RowIndex > 0)
                        {
                            if (LookupProperties2 == null)
                            {
                                prevItem = Controller.Model.Entities[e.RowIndex - 1];
                                LookupProperties2 = prevItem.Properties.ToLookup(t => t.Name, t => t, StringComparer.CurrentCultureIgnoreCase);
                            }
                            property = LookupProperties2[key].FirstOrDefault();
                        }
                        string message;
                        if (property != null && !EntityPropertyHelper.IsDataValid(property.Name, property.Type, value, out message))
                        {
                            return;
                        }
                    }
                }
                // Second pass: every cached key is applied, including empty values, which were
                // skipped during validation.
                foreach (var key in editCacheRow.Keys)
                {
                    var value = editCacheRow[key];
                    var property = LookupProperties1[key].FirstOrDefault();
                    // A property the entity lacks is added, taking its type from the row above or
                    // defaulting to String, and its value converted to that type.
                    if (property == null)
                    {
                        if (e.RowIndex > 0)
                        {
                            if (LookupProperties2 == null)
                            {
                                prevItem = Controller.Model.Entities[e.RowIndex - 1];
                                LookupProperties2 = prevItem.Properties.ToLookup(t => t.Name, t => t, StringComparer.CurrentCultureIgnoreCase);
                            }
                            property = LookupProperties2[key].FirstOrDefault();
                        }
                        item.Properties.Add(new TableEntityProperty
                                                {
                                                    Name = key,
                                                    Value = EntityPropertyHelper.GetConvertedValue(property == null
                                                                                                       ? EntityPropertyType.
                                                                                                             String
                                                                                                       : property.Type,
                                                                                                   value),
                                                    Type = property == null
                                                               ? EntityPropertyType.String
                                                               : property.Type
                                                });
                    }
                    else if (string.IsNullOrEmpty(value))
                    {
                        // Clearing a cell removes the property from the entity.
                        item.Properties.Remove(property);
                    }
                    else
                    {
                        property.Value = EntityPropertyHelper.GetConvertedValue(property.Type, value);
                    }
                }
                // The cache is removed before saving, so the row shows its new values and loses
                // its edit marks. The save is called with a null callback.
                Controller.Model.EditCache.Remove(e.RowIndex);
                mainDataGridView.InvalidateRow(e.RowIndex);
                Controller.SaveEntity(item, null);
            }
        }

        private void mainDataGridView_CurrentCellChanged(object sender, EventArgs e)
        {
            // The preview only follows the current cell while the pane is shown; stopping and
            // starting the timer resets its 500 ms delay.
            if (IsPreviewVisible())
            {
                if (mainDataGridView.CurrentCell != null)
                {
                    PreviewTimer.Stop();
                    PreviewTimer.Start();
                }
            }
        }

        private void PreviewTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first, so each restart produces one preview update.
            PreviewTimer.Stop();
            if (mainDataGridView.CurrentCell == null)
            {
                return;
            }

            // Shows the full untrimmed value of the current cell, keys included, in the preview
            // pane.
            var value = GetCellValue(mainDataGridView.CurrentCell.RowIndex, mainDataGridView.CurrentCell.ColumnIndex, true, false);
            previewTextBox.Text = value == null ? string.Empty : value.ToString();
        }

        private void previewTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects all preview text, which single-line text boxes do not do by
            // themselves.
            if (e.KeyData == (Keys.A | Keys.Control))
            {
                previewTextBox.SelectAll();
                e.Handled = true;
            }
        }
    }
}
