/*
 * Hosts one table's query grid inside a ribbon window: the constructor embeds a DomainUIControl
 * for the account and table, and Load binds each ribbon button to a command object and fills the
 * insert-query submenu from saved queries loaded in the background. Command enablement is
 * refreshed through UpdateUI whenever the busy state or the selected cell changes. The form serves
 * as its own status bar, wait-cursor, dispatcher and command-manager provider, so commands and the
 * embedded control reach the UI through these interfaces. Keyboard shortcuts, MDI tab navigation,
 * drag-image feedback and cleanup on close are handled here too.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.DragDrop;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Commands;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Events;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal partial class DomainUIForm : DpiAwareRibbonForm, 
        IWaitCursor, IStatusBarUser, IContextRibbon, ICommandManager, IStatusBarHost, ITableForm, IDispatcher
    {
        public DomainUIControl UIControl { get; private set; }
        public TalraRo.TableXplorer.Common.Commands.RibbonCommandManager CommandManager { get; private set; }

        public IStorageAccount Account { get { return UIControl.Account; } }
        public string TableName { get { return UIControl.TableName; } }

        /// <summary>
        /// Order matters: InitializeComponent must run first so panel and popupMenu exist, and Init
        /// must run before UpdateTitle because the title reads Account and TableName from the
        /// control. Commands are bound later, in Load, not here.
        /// </summary>
        public DomainUIForm(IStorageAccount account, string tableName)
        {
            InitializeComponent();            
            
            this.Icon = new System.Drawing.Icon(Properties.Resources.domain_icon, SystemInformation.SmallIconSize);

            this.UIControl = new DomainUIControl() { Dock = DockStyle.Fill };
            this.panel.Controls.Add(this.UIControl);
            this.UIControl.Init(this, account, tableName, false);
            this.UIControl.RequestPopupMenu += (_sender, _e) => this.popupMenu.ShowPopup(MousePosition);
            UpdateTitle();

            this.Font = SystemFonts.IconTitleFont;

            this.CommandManager = new TableStorageRibbonCommandManager(this.ribbon, this);

            // BusyChanged is raised by the IStatusBarHost.IsBusy setter, so every busy toggle
            // re-evaluates command availability.
            this.BusyChanged += (sender, _) => this.UpdateUI();
            IoC.GetInstance<Infrastructure.TableManager>(this).SelectedCellChanged += (sender, e) => UpdateUI();
        }

        /// <summary>
        /// Tab and Shift+Tab cycle through this form's controls; when there is no next control and
        /// the form is an MDI child, focus moves on in the parent and the key is consumed.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Tab || keyData == (Keys.Tab | Keys.Shift))
            {
                if (!this.SelectNextControl(this.ActiveControl, keyData == Keys.Tab, true, true, false))
                {
                    // Support of tabbing to MDI child form
                    if (this.MdiParent != null)
                    {
                        MdiParent.SelectNextControl(null, keyData == Keys.Tab, true, true, true);
                        return true;
                    }
                }
            }            

            return base.ProcessDialogKey(keyData);
        }
        /// <summary>
        /// Entering the form asks an IHostSite MDI parent to switch the ribbon context, so the
        /// parent shows this child's commands.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);

            // Support MDI scenario: switch to ribbon bar context of this child form
            if (this.MdiParent is IHostSite)
            {
                ((IHostSite)this.MdiParent).SwitchRibbonContext();
            }
        }

        /// <summary>
        /// Builds a select over the whole table and adds a limit only for a positive count, e.g.
        /// 100 gives "select * from T limit 100". A null count only places the query in the editor
        /// without running it; zero or a negative count runs it unlimited.
        /// </summary>
        internal void LoadData(int? topRows)
        {
            var query = string.Format("select * from {0}", this.TableName);
            if (topRows.HasValue && topRows.Value > 0)
            {
                query = string.Format("{0} limit {1}", query, topRows.ToString());
            }
            this.UIControl.QueryManager.Query = query;
            if (topRows != null)
            {
                this.UIControl.QueryManager.ExecuteQuery();
            }
        }

        internal void UpdateTitle()
        {
            this.Text = string.Format(Properties.Resources.DomainUITitle, this.UIControl.Account, this.UIControl.TableName);
        }
        /// <summary>
        /// Safe to call from any thread, because the refresh is posted to the UI thread. It does
        /// nothing once the form is disposed or before its handle exists, and it tolerates a
        /// CommandManager that is not yet created.
        /// </summary>
        internal void UpdateUI()
        {
            if (!IsDisposed && IsHandleCreated)
            {
                BeginInvoke((MethodInvoker)(() =>
                {
                    if (CommandManager != null)
                    {
                        CommandManager.RaiseCanExecuteChanged();
                    }
                }));
            }
        }
        TalraRo.TableXplorer.Common.Commands.CommandManager TalraRo.TableXplorer.Common.UI.ICommandManager.CommandManager { get { return this.CommandManager; } }
        /// <summary>
        /// Invoke blocks until the action finishes on the UI thread; BeginInvoke below only queues
        /// it and returns at once.
        /// </summary>
        void IDispatcher.Invoke(Action action)
        {
            Invoke((MethodInvoker)(() => action()));
        }

        void IDispatcher.BeginInvoke(Action action)
        {
            BeginInvoke((MethodInvoker)(() => action()));
        }
        /// <summary>
        /// Links each ribbon item to its command through CommandManager, then refreshes enablement
        /// once so the initial button states match the commands.
        /// </summary>
        private void BindCommands()
        {
            CommandManager.Bind(manageQueriesBarButtonItem, new RibbonTableStorageManageQueriesCommand());
            CommandManager.Bind(executeQueryBarButtonItem, new RibbonTableStorageExecuteQueryCommand());
            CommandManager.Bind(abortQueryBarButtonItem, new RibbonTableStorageAbortQueryCommand());
            CommandManager.Bind(fetchMoreBarButtonItem, new RibbonTableStorageFetchMoreCommand());
            CommandManager.Bind(fetchAllBarButtonItem, new RibbonTableStorageFetchAllCommand());

            CommandManager.Bind(addEntityBarButtonItem, new RibbonTableStorageAddEntityCommand());
            CommandManager.Bind(editEntityBarButtonItem, new RibbonTableStorageEditEntityCommand());
            CommandManager.Bind(deleteEntitiesBarButtonItem, new RibbonTableStorageDeleteEntitiesCommand());

            CommandManager.Bind(toggleReadOnlyBarCheckItem, new RibbonTableStorageToggleReadonlyCommand());
            CommandManager.Bind(togglePreviewBarCheckItem, new RibbonTableStorageTogglePreviewCommand());

            CommandManager.Bind(importBarButtonItem, new RibbonTableStorageImportCommand());
            CommandManager.Bind(importSqlBarButtonItem, new RibbonTableStorageImportSQLCommand());
            CommandManager.Bind(backupBarButtonItem, new RibbonTableStorageBackupCommand());
            CommandManager.Bind(exportBarButtonItem, new RibbonTableStorageExportCommand());
            CommandManager.Bind(generateDataBarButtonItem, new RibbonTableStorageGenDataCommand());
            CommandManager.Bind(truncateBarButtonItem, new RibbonTableStorageTruncateDataCommand());

            UpdateUI();
        }

        /// <summary>
        /// Queries load on a worker task; the continuation then calls the change handler directly
        /// from that thread, which relies on the handler marshalling to the UI thread. The key must
        /// match the one used in QueryManager_OnQueriesChanged.
        /// </summary>
        private void DomainUIForm_Load(object sender, EventArgs e)
        {
            BindCommands();

            var queryMgr = IoC.Resolve<IQueryManager>();
            queryMgr.QueriesChanged += QueryManager_OnQueriesChanged;

            const string key = "2986F6BC-4F88-4ED6-A215-4B9E12569754";
            Task.Factory.StartNew(() => queryMgr.Load(key))
                .ContinueWith(_ => QueryManager_OnQueriesChanged(queryMgr, new GenericEventArgs<string>(key)));
        }

        /// <summary>
        /// Only items whose Tag is a Query, as set when the submenu is rebuilt, insert text; any
        /// other click is ignored.
        /// </summary>
        private void OnQueryItemClicked(object sender, DevExpress.XtraBars.ItemClickEventArgs e)
        {
            if (e.Item != null)
            {
                var q = e.Item.Tag as Query;
                if (q != null)
                {
                    UIControl.QueryManager.InsertQuery(q.Content);
                }
            }
        }
        /// <summary>
        /// Called from worker threads too: the call re-posts itself to the UI thread, and if the
        /// handle does not exist yet the update is dropped.
        /// </summary>
        private void QueryManager_OnQueriesChanged(object sender, GenericEventArgs<string> e)
        {
            const string key = "2986F6BC-4F88-4ED6-A215-4B9E12569754";

            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke((MethodInvoker)(() => QueryManager_OnQueriesChanged(sender, e)));
                }
            }
            else
            {
                // Links are removed back to front so the remaining indexes stay valid; each item's
                // click handler is detached and the item is removed from the ribbon so rebuilds do
                // not pile up items.
                var links = this.insertQueryBarSubItem.ItemLinks;
                for (int i = links.Count - 1; i >= 0; i--)
                {
                    var barItem = links[i].Item;
                    links.RemoveAt(i);
                    barItem.ItemClick -= this.OnQueryItemClicked;

                    this.ribbon.Items.Remove(barItem);
                }
                var queries = IoC.Resolve<IQueryManager>().Get(key);
                // One button per saved query, sorted by display text and tagged with the Query so
                // OnQueryItemClicked can retrieve its content.
                foreach (var q in queries.OrderBy(x => x.ToString()))
                {
                    var cloneBarItem = this.ribbon.Items.CreateButton(q.ToString());
                    cloneBarItem.Tag = q;
                    cloneBarItem.ItemClick += this.OnQueryItemClicked;

                    links.Add(cloneBarItem);
                }
            }
        }

        public void SetWaitCursor(bool wait)
        {
            Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
        }
        /// <summary>
        /// As an MDI child the wait cursor is applied app-wide, and clearing it also resets this
        /// form's own cursor; a standalone form only shows AppStarting on itself.
        /// </summary>
        public void SetAppWaitCursor(bool wait)
        {
            if (this.IsMdiChild)
            {
                ApplicationHelper.SetAppWaitCursor(wait);
                if (!wait)
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                this.Cursor = wait ? Cursors.AppStarting : Cursors.Default;
            }
        }

        #region IStatusBar
        public event EventHandler StatusMessageChanged;
        public event EventHandler BusyChanged;
        #endregion

        private void DomainUIForm_DragDrop(object sender, DragEventArgs e)
        {
            DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), DragDropEffects.None);
        }
        private void DomainUIForm_DragEnter(object sender, DragEventArgs e)
        {
            // The drag-image helper is engaged only when the data carries a DragImageBits format;
            // the other drag handlers forward every event with no drop effect.
            if (e.Data.GetDataPresent("DragImageBits"))
            {
                DropTargetHelper.DragEnter(this, e.Data, new Point(e.X, e.Y), DragDropEffects.None);
            }
        }
        private void DomainUIForm_DragLeave(object sender, EventArgs e)
        {
            DropTargetHelper.DragLeave();
        }
        private void DomainUIForm_DragOver(object sender, DragEventArgs e)
        {
            DropTargetHelper.DragOver(new Point(e.X, e.Y), DragDropEffects.None);
        }
        /// <summary>
        /// Unsubscribing matters because the query manager is resolved from the container and can
        /// outlive this form; without it, the handler would keep running on a closed form.
        /// </summary>
        private void DomainUIForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            IoC.Resolve<IQueryManager>().QueriesChanged -= QueryManager_OnQueriesChanged;
            IoC.Release(this);
        }

        /// <summary>
        /// Shortcuts are skipped during cell editing, and the query editor keeps any key it needs
        /// while it has focus. With nothing selected, the focused entity alone becomes the command
        /// target; a key the command manager handles is suppressed so it goes no further.
        /// </summary>
        private void DomainUIForm_KeyDown(object sender, KeyEventArgs e)
        {
            var manager = IoC.GetInstance<Infrastructure.TableManager>(this);
            var queryMgr = IoC.GetInstance<Infrastructure.TableQueryManager>(this);

            if (!manager.IsEditing)
            {
                if (queryMgr.Edit.MaskBox.Focused &&
                    queryMgr.Edit.IsNeededKey(new KeyEventArgs(e.KeyData)))
                {
                    return;
                }

                var entities = manager.SelectedEntities;
                if (entities.Length == 0 && manager.FocusedEntity != null)
                {
                    entities = new[] { manager.FocusedEntity };
                }

                if (TableStorageKeyboardCommandManager.Process(e.KeyData, 
                        new TableStorageCommandState(entities) { Context = this }))
                {
                    e.SuppressKeyPress = true;
                    e.Handled = true;
                }
            }
        }

        #region IContextRibbon Members
        string IContextRibbon.Caption { get { return Properties.Resources.AmazonSimpleDB; } }
        Color IContextRibbon.Color { get { return Color.FromArgb(192, 192, 0); } }
        #endregion

        #region IStatusBarHost Members
        string IStatusBarHost.StatusMessage
        {
            get
            {
                return this.barMessageItem.Caption;
            }
            set
            {
                this.barMessageItem.Caption = value;
                if (this.StatusMessageChanged != null)
                {
                    this.StatusMessageChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Busy state is just the visibility of the marquee progress item in the status bar;
        /// setting it raises BusyChanged, which the constructor hooks to UpdateUI.
        /// </summary>
        bool IStatusBarHost.IsBusy
        {
            get
            {
                return this.barProgressItem.Visibility == BarItemVisibility.Always;
            }
            set
            {
                this.barProgressItem.Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never;
                if (this.BusyChanged != null)
                {
                    this.BusyChanged(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region IStatusBarUser Members
        /// <summary>
        /// The IStatusBarUser members are read-only views over the IStatusBarHost values above.
        /// </summary>
        string IStatusBarUser.StatusMessage
        {
            get { return ((IStatusBarHost)this).StatusMessage; }
        }

        bool IStatusBarUser.IsBusy
        {
            get { return ((IStatusBarHost)this).IsBusy; }
        }
        #endregion
    }
}
