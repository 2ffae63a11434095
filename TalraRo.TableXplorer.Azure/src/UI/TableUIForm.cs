/*
 * Hosts one table's TableUIControl inside a ribbon form and wires the designer's ribbon buttons to
 * table-storage commands. The constructor creates the control and the command manager; Load binds
 * the commands and fills the saved-query submenu from a background load. Busy changes and
 * selected-cell changes both lead to UpdateUI, which re-queries command availability on the UI
 * thread. The form also serves as the dispatcher, status bar host and keyboard-shortcut entry
 * point for its table, and unsubscribes from the query manager when it closes.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Commands;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.DragDrop;
using TalraRo.TableXplorer.Common.Events;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using DevExpress.XtraEditors;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal partial class TableUIForm : DpiAwareRibbonForm, IWaitCursor, IStatusBarUser, IContextRibbon, ICommandManager, IStatusBarHost, ITableForm, IDispatcher
    {
        public TableUIControl UIControl { get; private set; }
        public RibbonCommandManager CommandManager { get; private set; }
        /// <summary>
        /// Account and TableName are read through UIControl, so they are only valid after the
        /// constructor has called UIControl.Init.
        /// </summary>
        public IStorageAccount Account { get { return UIControl.Account; } }
        public string TableName { get { return UIControl.TableName; } }

        public TableUIForm(IStorageAccount account, string tableName)
        {
            InitializeComponent();

            // UI setup
            this.Icon = new Icon(Resources.table_icon, SystemInformation.SmallIconSize);
            // The control fills the designer's panel, so the ribbon and status bar keep their own
            // docked space.
            UIControl = new TableUIControl { Dock = DockStyle.Fill };
            panel.Controls.Add(UIControl);
            string[] mdsTableNames = { 
                                         "WADDiagnosticInfrastructureLogsTable",
                                         "WADLogsTable",
                                         "WADPerformanceCountersTable",
                                         "WADWindowsEventLogsTable",
                                     };
            // The last argument is true only when tableName matches one of the four names above,
            // ignoring case; any other table gets false.
            UIControl.Init(this, account, tableName, mdsTableNames.Any(x => x.Equals(tableName, StringComparison.InvariantCultureIgnoreCase)));
            UIControl.RequestPopupMenu += (sender, _) => popupMenu.ShowPopup(Control.MousePosition);
            UpdateTitle();

            this.Font = SystemFonts.IconTitleFont;

            // commands
            CommandManager = new TableStorageRibbonCommandManager(ribbon, this);
            // Setting IStatusBarHost.IsBusy raises BusyChanged, so every busy toggle re-evaluates
            // which ribbon commands are enabled.
            BusyChanged += (sender, _) => UpdateUI();
            IoC.GetInstance<TableManager>(this).SelectedCellChanged += (sender, _) => UpdateUI();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // Tab moves forward and Shift+Tab backward; wrap is off here, so reaching the last
            // control returns false instead of cycling inside this form.
            if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift))
            {
                if (!SelectNextControl(this.ActiveControl, keyData == Keys.Tab, true, true, false))
                {
                    if (this.MdiParent != null)
                    {
                        // As an MDI child, focus then moves on through the parent's controls with
                        // wrapping, and returning true consumes the key so base handling does not
                        // move it again.
                        this.MdiParent.SelectNextControl(null, keyData == Keys.Tab, true, true, true);
                        return true;
                    }
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // Only a parent implementing IHostSite is told to switch ribbon context; any other
            // parent is left alone.
            if (this.MdiParent is IHostSite)
                ((IHostSite)this.MdiParent).SwitchRibbonContext();
        }

        /// <summary>
        /// Null topRows only fills in the query text without running it; any value, even 0 or
        /// negative, runs it. Example: topRows 100 on table Orders gives "select top 100 * from
        /// Orders", while 0 gives "select * from Orders".
        /// </summary>
        internal void LoadData(int? topRows)
        {
            string queryCommand = topRows.HasValue && topRows.Value > 0 ?
                string.Format("select top {1} * from {0}", TableName, topRows.ToString())
                : string.Format("select * from {0}", TableName);

            UIControl.QueryManager.Query = queryCommand;
            if (topRows.HasValue)
                UIControl.QueryManager.ExecuteQuery();
        }

        internal void UpdateTitle()
        {
            this.Text = string.Format(Resources.TableUITitle, UIControl.Account, UIControl.TableName);
        }

        internal void UpdateUI()
        {
            // BeginInvoke throws when the window handle is missing, so calls that arrive before
            // the handle exists or after disposal are dropped.
            if (!IsDisposed && IsHandleCreated)
            {
                MethodInvoker action = () =>
                {
                    if (CommandManager != null)
                        CommandManager.RaiseCanExecuteChanged();
                };
                // Queuing with BeginInvoke makes RaiseCanExecuteChanged run on the UI thread,
                // whichever thread raised the triggering event.
                BeginInvoke(action);
            }
        }

        CommandManager ICommandManager.CommandManager
        {
            get { return this.CommandManager; }
        }

        void IDispatcher.Invoke(Action action)
        {
            // Invoke blocks until the action has run on the UI thread; the BeginInvoke variant
            // below returns at once.
            Invoke(new MethodInvoker(() => action()));
        }

        void IDispatcher.BeginInvoke(Action action)
        {
            BeginInvoke(new MethodInvoker(() => action()));
        }

        #region Commands

        /// <summary>
        /// Called from Load rather than the constructor, once the window handle exists, so the
        /// closing UpdateUI can compute each command's initial enabled state.
        /// </summary>
        private void BindCommands()
        {
            CommandManager.Bind(manageQueriesBarButtonItem,  new RibbonTableStorageManageQueriesCommand());
            CommandManager.Bind(executeQueryBarButtonItem,   new RibbonTableStorageExecuteQueryCommand());
            CommandManager.Bind(abortQueryBarButtonItem,     new RibbonTableStorageAbortQueryCommand());
            CommandManager.Bind(fetchMoreBarButtonItem,      new RibbonTableStorageFetchMoreCommand());
            CommandManager.Bind(fetchAllBarButtonItem,       new RibbonTableStorageFetchAllCommand());

            CommandManager.Bind(addEntityBarButtonItem,      new RibbonTableStorageAddEntityCommand());
            CommandManager.Bind(editEntityBarButtonItem,     new RibbonTableStorageEditEntityCommand());
            CommandManager.Bind(deleteEntitiesBarButtonItem, new RibbonTableStorageDeleteEntitiesCommand());

            CommandManager.Bind(toggleReadOnlyBarCheckItem,  new RibbonTableStorageToggleReadonlyCommand());
            CommandManager.Bind(togglePreviewBarCheckItem,   new RibbonTableStorageTogglePreviewCommand());

            CommandManager.Bind(backupBarButtonItem,         new RibbonTableStorageBackupCommand());
            CommandManager.Bind(importBarButtonItem,         new RibbonTableStorageImportCommand());
            CommandManager.Bind(importSqlBarButtonItem,      new RibbonTableStorageImportSQLCommand());
            CommandManager.Bind(exportBarButtonItem,         new RibbonTableStorageExportCommand());
            CommandManager.Bind(generateDataBarButtonItem,   new RibbonTableStorageGenDataCommand());
            CommandManager.Bind(truncateBarButtonItem,       new RibbonTableStorageTruncateDataCommand());

            CommandManager.Bind(sasBarButtonItem,            new RibbonTableStorSharedAccessSignaturesCommand());

            UpdateUI();
        }

        #endregion

        private void TableUIForm_Load(object sender, EventArgs e)
        {
            BindCommands();

            var queryMgr = IoC.Resolve<IQueryManager>();
            queryMgr.QueriesChanged += QueryManager_OnQueriesChanged;
            // Loading runs off the UI thread; the continuation runs on a pool thread whether the
            // load succeeded or faulted, and reaches the UI through the InvokeRequired branch of
            // the handler.
            var run = Task.Factory.StartNew(() => queryMgr.Load("2A806E82-92B8-4A33-B0BD-1B8AF3A9FA4C"));
            run.ContinueWith(ee => QueryManager_OnQueriesChanged(queryMgr, new GenericEventArgs<string>("2A806E82-92B8-4A33-B0BD-1B8AF3A9FA4C")));
        }

        private void OnQueryItemClicked(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (e.Item != null)
            {
                Common.Infrastructure.Query query = e.Item.Tag as Common.Infrastructure.Query;
                if (query != null)
                {
                    string queryText = query.Content;
                    if (!string.IsNullOrEmpty(queryText))
                    {
                        // Replace the first time marker with the computed date
                        string dateTimeMarkerGroup = @"\%(?<time>(UTCNOW|NOW))(\s?(?<op>[+-])\s?(?<amount>[0-9]+)\s?(?<quantifier>[smdDhHwWMyY])\s?){0,1}\%";
                        // Only the first marker in the query text is replaced. Examples: "%NOW%"
                        // stands for the current time, "%UTCNOW + 3 h%" for three hours from now.
                        var match = Regex.Match(queryText, dateTimeMarkerGroup, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                        if (match.Success)
                        {
                            // "UTCNOW" selects DateTime.UtcNow; "NOW" selects local time.
                            bool utcTime = match.Groups["time"].Success ? "UTCNOW".Equals(match.Groups["time"].Value, StringComparison.OrdinalIgnoreCase) : false;
                            // A missing operator counts as minus, but without an amount nothing is
                            // shifted anyway.
                            bool more = match.Groups["op"].Success ? "+".Equals(match.Groups["op"].Value, StringComparison.OrdinalIgnoreCase) : false;
                            int amount = match.Groups["amount"].Success ? int.Parse(match.Groups["amount"].Value) : 0;
                            string quantifier = match.Groups["quantifier"].Success ? match.Groups["quantifier"].Value : null;
                            
                            DateTime date = utcTime ? DateTime.UtcNow : DateTime.Now;
                            // The switch is case-sensitive, so "m" is minutes and "M" is months.
                            // Example: "%NOW-2d%" gives amount 2, op "-", quantifier "d", so two
                            // days are subtracted. A letter with no case below, or amount 0,
                            // leaves the time unshifted.
                            if (amount > 0)
                            {
                                switch (quantifier)
                                {
                                    case "s": date = date.AddSeconds(more ? amount : -amount); break;
                                    case "m": date = date.AddMinutes(more ? amount : -amount); break;
                                    case "h":
                                    case "H": date = date.AddHours(more ? amount : -amount); break;
                                    case "d":
                                    case "D": date = date.AddDays(more ? amount : -amount); break;
                                    case "w": date = date.AddDays(7 * (more ? amount : -amount)); break;
                                    case "M": date = date.AddMonths(more ? amount : -amount); break;
                                }
                            }

                            // The result is always written as UTC in round-trip "O" format, even
                            // when it was computed from local time.
                            queryText = queryText.Remove(match.Index, match.Length)
                                .Insert(match.Index, date.ToUniversalTime().ToString("O"));
                        }
                    }
                    // Queries with empty content, or with no marker, are inserted unchanged.
                    UIControl.QueryManager.InsertQuery(queryText);
                }
            }
        }

        private void QueryManager_OnQueriesChanged(object sender, GenericEventArgs<string> e)
        {
            // Calls from another thread are re-posted to the UI thread; if the handle is not yet
            // created the notification is dropped.
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    MethodInvoker action = () => QueryManager_OnQueriesChanged(sender, e);
                    BeginInvoke(action);
                }
                return;
            }

            // clean up
            DevExpress.XtraBars.BarItemLinkCollection items = insertQueryBarSubItem.ItemLinks;

            // Walking backward keeps RemoveAt from shifting links not yet visited; each item is
            // also unhooked and removed from ribbon.Items so rebuilds do not pile up stale
            // buttons.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                DevExpress.XtraBars.BarItem hItem = items[i].Item;
                items.RemoveAt(i);
                hItem.ItemClick -= OnQueryItemClicked;
                ribbon.Items.Remove(hItem);
            }

            var mgr = IoC.Resolve<IQueryManager>();
            // The list is always rebuilt from the same fixed key used at load, whatever the event
            // argument carries.
            var queries = mgr.Get("2A806E82-92B8-4A33-B0BD-1B8AF3A9FA4C");

            // Buttons are ordered by each query's ToString text, which also becomes the button
            // caption; each button's Tag holds the query that OnQueryItemClicked reads back.
            foreach (var query in queries.OrderBy(x => x.ToString()))
            {
                DevExpress.XtraBars.BarButtonItem item = ribbon.Items.CreateButton(query.ToString());
                item.Tag = query;
                item.ItemClick += OnQueryItemClicked;
                items.Add(item);
            }
        }

        public void SetWaitCursor(bool wait)
        {
            this.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
        }

        public void SetAppWaitCursor(bool wait)
        {
            // As an MDI child the wait cursor is set application-wide; clearing it also resets
            // this form's own cursor.
            if (this.IsMdiChild)
            {
                ApplicationHelper.SetAppWaitCursor(wait);
                if (!wait)
                    this.Cursor = Cursors.Default;
            }
            else
                this.Cursor = wait ? Cursors.AppStarting : Cursors.Default;
        }

        public event EventHandler StatusMessageChanged;
        public event EventHandler BusyChanged;

        private void TableUIForm_DragDrop(object sender, DragEventArgs e)
        {
            DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), DragDropEffects.None);
        }

        private void TableUIForm_DragEnter(object sender, DragEventArgs e)
        {
            // The shell helper is only told about drags that carry drag-image data; other drags
            // get no enter notification.
            if (e.Data.GetDataPresent("DragImageBits"))
            {
                DropTargetHelper.DragEnter(this, e.Data, new Point(e.X, e.Y), DragDropEffects.None);
            }
        }

        private void TableUIForm_DragLeave(object sender, EventArgs e)
        {
            DropTargetHelper.DragLeave();
        }

        private void TableUIForm_DragOver(object sender, DragEventArgs e)
        {
            DropTargetHelper.DragOver(new Point(e.X, e.Y), DragDropEffects.None);
        }

        private void TableUIForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Unsubscribing stops the query manager from calling into this closed form on later
            // query changes.
            IoC.Resolve<IQueryManager>().QueriesChanged -= QueryManager_OnQueriesChanged;
            IoC.Release(this);
        }

        private void TableUIForm_KeyDown(object sender, KeyEventArgs e)
        {
            var entityManager = IoC.GetInstance<TableManager>(this);
            var queryManager = IoC.GetInstance<TableQueryManager>(this);
            // While an entity is being edited, shortcuts are not processed so keystrokes reach the
            // editor.
            if (!entityManager.IsEditing)
            {
                // Respect the query edit box's key settings
                if (queryManager.Edit.MaskBox.Focused &&
                    queryManager.Edit.IsNeededKey(new KeyEventArgs(e.KeyData)))
                    return;

                var entities = entityManager.SelectedEntities;
                // With nothing selected, the focused entity alone becomes the command target; with
                // neither, an empty array is passed.
                if (entities.Length == 0 && entityManager.FocusedEntity != null)
                    entities = new[] { entityManager.FocusedEntity };

                if (TableStorageKeyboardCommandManager
                    .Process(e.KeyData, new TableStorageCommandState(entities) { Context = this }))
                {
                    // SuppressKeyPress also blocks the KeyPress event, so a handled shortcut types
                    // no character; KeyPreview lets the form see keys before the focused control.
                    e.Handled = true;
                    e.SuppressKeyPress = true;
                }
            }
        }

        #region IXyzHost Members

        string IContextRibbon.Caption { get { return Resources.AzureTables; } }
        Color IContextRibbon.Color { get { return Color.FromArgb(192, 192, 0); } }

        string IStatusBarHost.StatusMessage
        {
            get { return this.barMessageItem.Caption; }
            set
            {
                // Every set raises StatusMessageChanged, even when the caption is unchanged.
                this.barMessageItem.Caption = value;
                if (StatusMessageChanged != null)
                    StatusMessageChanged(this, EventArgs.Empty);
            }
        }

        bool IStatusBarHost.IsBusy
        {
            // Busy state is the progress bar's visibility, which the designer starts at Never, so
            // a new form reads as not busy.
            get { return this.barProgressItem.Visibility == DevExpress.XtraBars.BarItemVisibility.Always; }
            set
            {
                this.barProgressItem.Visibility = value ? DevExpress.XtraBars.BarItemVisibility.Always : DevExpress.XtraBars.BarItemVisibility.Never;
                if (BusyChanged != null)
                    BusyChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Read-only views that return the IStatusBarHost values above.
        /// </summary>
        string IStatusBarUser.StatusMessage { get { return (this as IStatusBarHost).StatusMessage; } }
        bool IStatusBarUser.IsBusy { get { return (this as IStatusBarHost).IsBusy; } }

        #endregion
    }
}
