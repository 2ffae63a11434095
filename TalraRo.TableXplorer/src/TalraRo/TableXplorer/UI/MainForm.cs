/*
 * MainForm is the MDI shell window that hosts table and query documents next to a navigation pane
 * of account groups. On load it initializes the IoC-resolved managers, icons and saved settings,
 * then binds the ribbon and tree popup buttons to commands. It loads accounts on a background task
 * and marshals the group building back to the UI thread. It follows the active MDI child to mirror
 * that child's status message and busy flag in the status bar, and it folds a child's merged
 * ribbon pages into one colored context category. Window settings are saved on close unless the
 * close came from an application exit call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.DragDrop;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Commands;
using TalraRo.TableXplorer.Core.Controls;
using TalraRo.TableXplorer.Hierarchy;
using TalraRo.TableXplorer.Infrastructure;

using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Helpers;
using DevExpress.XtraNavBar;
using SystemDrawing = System.Drawing;
namespace TalraRo.TableXplorer.UI {
    internal partial class MainForm : DpiAwareRibbonForm, IHostSite, IWaitCursor, ICommandManager, IStatusBarHost {
        /// <summary>
        /// Set only by UpdateStatusBarUser; it remembers which child's status events are
        /// subscribed, so they can be detached when another child becomes active.
        /// </summary>
        public Form LastActiveMdiChild { get; private set; }
        public MainRibbonCommandManager CommandManager { get; private set; }
        public MainPopupMenuCommandManager PopupMenuManager { get; private set; }
        /// <summary>
        /// InitializeComponent must run first because the ribbon and treeViewPopupMenu passed to
        /// the two command managers are created there.
        /// </summary>
        public MainForm() {
            InitializeComponent();
            this.MinimumSize = new Size(600,400);
            InitSkinGallery();
            this.Font = SystemFonts.IconTitleFont;
            this.CommandManager = new MainRibbonCommandManager(ribbon);
            this.PopupMenuManager = new MainPopupMenuCommandManager(treeViewPopupMenu);
        }
        protected override bool ProcessKeyPreview(ref Message m) {
            // Handles the key-up message (0x0101) for key code 87 (Keys.W) when Control alone is
            // held, so Ctrl+W closes the active child; Ctrl+Shift+W does not match. The message is
            // consumed even when no child is open.
            if (m.Msg == 0x0101 && (int)m.WParam == 87 && ModifierKeys == Keys.Control) {
                if(this.ActiveMdiChild != null) {
                    this.ActiveMdiChild.Close();
                }
                return true;
            }
            return base.ProcessKeyPreview(ref m);
        }
        protected override bool ProcessDialogKey(Keys keyData) {
            // Tab and Shift+Tab first cycle through the shell's own controls; forward is true
            // unless Shift is set.
            if (keyData == Keys.Tab || keyData == (Keys.Shift | Keys.Tab) ) {
                if(!this.SelectNextControl(this.ActiveControl, ((keyData & Keys.Shift) != Keys.Shift), true, false, false)) {
                    // When the shell cannot move focus, focus jumps into the active child starting
                    // from its first (or last) tab stop; with no child, the key falls through to
                    // the base handling.
                    if(this.ActiveMdiChild != null) {
                        this.ActiveMdiChild.SelectNextControl(null, ((keyData & Keys.Shift) != Keys.Shift), true, true, false);
                        return true;
                    }
                }
            }
            return base.ProcessDialogKey(keyData);
        }
        private void InitSkinGallery() {
            SkinHelper.InitSkinGallery(skinRibbonGalleryBarItem, true);
        }
        /// <summary>
        /// Detaches from the previously tracked child before storing the new one; reversing this
        /// would leave the old child's events wired to the status bar. A null or non-IStatusBarUser
        /// form only detaches.
        /// </summary>
        private void UpdateStatusBarUser(Form form) {
            var statusBarUser = this.LastActiveMdiChild as IStatusBarUser;
            if (statusBarUser != null) {
                statusBarUser.BusyChanged -= MainForm_BusyChanged;
                statusBarUser.StatusMessageChanged -= MainForm_StatusMessageChanged;
            }
            statusBarUser = form as IStatusBarUser;
            if (statusBarUser != null) {
                statusBarUser.StatusMessageChanged += MainForm_StatusMessageChanged;
                statusBarUser.BusyChanged += MainForm_BusyChanged;
            }
            this.LastActiveMdiChild = form;
        }
        /// <summary>
        /// The sender cast relies on these handlers being attached only in UpdateStatusBarUser, to
        /// IStatusBarUser instances.
        /// </summary>
        void MainForm_BusyChanged(object sender, EventArgs e) {
            ((IStatusBarHost)this).IsBusy = ((IStatusBarUser)sender).IsBusy;
        }
        void MainForm_StatusMessageChanged(object sender, EventArgs e) {
            ((IStatusBarHost)this).StatusMessage = ((IStatusBarUser)sender).StatusMessage;
        }
        /// <summary>
        /// RestoreBounds keeps the normal-state bounds, so a window closed while maximized still
        /// has usable size information saved alongside its state.
        /// </summary>
        private void SaveSettings() {
            var settings = IoC.Resolve<SettingsManager>().Settings;
            settings.Size = this.Size;
            settings.Location = this.Location;
            settings.WindowState = this.WindowState;
            settings.RestoreBounds = this.RestoreBounds;
            settings.SplitterDistance = splitter.SplitPosition;
            settings.Theme = defaultLookAndFeel.LookAndFeel.ActiveSkinName;
            IoC.Resolve<SettingsManager>().SaveSettings();
        }
        /// <summary>
        /// The same Windows icon is registered under two account-type keys, the enum names as
        /// strings, so hierarchy nodes of either Azure type can look it up; tables use the literal
        /// key "table".
        /// </summary>
        private void LoadIcons() {
            Stream stream;
            Icon icon;
            using(stream = typeof(MainForm).Assembly.GetManifestResourceStream("TalraRo.TableXplorer.Images.windows.ico")) {
                icon = new SystemDrawing.Icon(stream, SystemInformation.SmallIconSize);
                IoC.Resolve<ImageManager>().AddImage(icon, StorageAccountType.WindowsAzure.ToString());
                IoC.Resolve<ImageManager>().AddImage(icon, StorageAccountType.WindowsAzureDevStorage.ToString());
            }
            using(stream = typeof(MainForm).Assembly.GetManifestResourceStream("TalraRo.TableXplorer.Images.amazon.ico")) {
                icon = new SystemDrawing.Icon(stream, SystemInformation.SmallIconSize);
                IoC.Resolve<ImageManager>().AddImage(icon, StorageAccountType.AmazonSimpleDB.ToString());
            }
            using(stream = typeof(MainForm).Assembly.GetManifestResourceStream("TalraRo.TableXplorer.Images.table.ico")) {
                icon = new SystemDrawing.Icon(stream, SystemInformation.SmallIconSize);
                IoC.Resolve<ImageManager>().AddImage(icon, "table");
            }
        }
        /// <summary>
        /// Settings are applied only when the loaded settings exist and are not empty; otherwise
        /// the designer defaults stay.
        /// </summary>
        private void LoadSettings() {
            IoC.Resolve<SettingsManager>().LoadSettings();
            Settings settings = IoC.Resolve<SettingsManager>().Settings;
            if (settings != null && !settings.IsEmpty) {
                try {
                    Screen last = Screen.AllScreens.LastOrDefault();
                    // Only the last screen in AllScreens is checked. Example: with a working area
                    // right edge of 3840, a saved X of 4000 is ignored and the form keeps its
                    // default position, state and size.
                    if (last != null) {
                        //if x-coordinate of upper-left corner is within last screen...
                        if (settings.Location.X < last.WorkingArea.Right) {
                            //... and y-coordinate of upper-left corner is within last screen...
                            if (settings.Location.Y < last.WorkingArea.Bottom) {
                                //...restore the window to its old position.
                                this.Location = settings.Location;
                                //Restore window state and size
                                if (settings.WindowState != FormWindowState.Minimized) {
                                    // A saved Minimized state is not restored, so the window never
                                    // opens minimized.
                                    this.WindowState = settings.WindowState;
                                }
                                // Size is applied only when not maximized and when a non-empty
                                // size was saved.
                                if (this.WindowState != FormWindowState.Maximized) {
                                    if (!settings.Size.IsEmpty) {
                                        this.Size = settings.Size;
                                    }
                                }
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(settings.Theme)) {
                        this.defaultLookAndFeel.LookAndFeel.SetSkinStyle(settings.Theme);
                    }
                    // Splitter positions of 25 or less are ignored, which keeps the navigation
                    // pane from reopening nearly collapsed.
                    if(settings.SplitterDistance > 25) {
                        splitter.SplitPosition = settings.SplitterDistance;
                    }
                } catch(Exception exc) {
                    // Any exception while applying settings is logged and the remaining steps are
                    // skipped, so startup continues.
                    Log.Exception(exc);
                }
            }
        }
        /// <summary>
        /// Builds a group's hierarchy view lazily on first activation; a null Tag marks a group
        /// that has not been built, so repeated activations do nothing.
        /// </summary>
        private void InitHierarchy(NavBarGroup navBarGroup) {
            if (navBarGroup.Tag == null) {
                HierarchyUI ui = new HierarchyUI() {
                    Dock = DockStyle.Fill,
                    Visible = true
                };
                StorageAccountHierarchyManager cm = IoC.Resolve<StorageAccountHierarchyManager>();
                
                // The all-accounts group passes a null group filter; other groups pass their
                // caption, which is the lowercased group name.
                cm.Initialize(ui.TreeView, ui.FilterEdit, navBarGroup == navBarGroupAll ? null : navBarGroup.Caption);
                // The hierarchy manager is stored on both the group and the tree view so other
                // forms can reach it from either.
                navBarGroup.Tag = ui.TreeView.Tag = cm; //we need a reference to the central connection manager
                                                        //when object in other forms gets activated....

                ui.TreeView.SelectImageList = cm.ImageManager.ImageList;
                ui.TreeView.PopupMenu = treeViewPopupMenu;
                if (navBarGroup.ControlContainer == null) {
                    navBarGroup.ControlContainer = new NavBarGroupControlContainer();
                }
                navBarGroup.ControlContainer.Controls.Add(ui);
            }
        }
        /// <summary>
        /// Binary search for the insertion index of a group caption, using natural (numeric-aware)
        /// string order from StrCmpLogicalW. The search starts at 1 so index 0, the all-accounts
        /// group, is never displaced. Example with [All, "a2", "a10"] and "a3": index 2 "a10" is
        /// greater, so max becomes 2; index 1 "a2" is less, so min becomes 2; the result is 2,
        /// between them.
        /// </summary>
        static int GetNavBarGroupIndex(NavGroupCollection navGroups, string text) {
            int minIndex = 1;
            int maxIndex = navGroups.Count;

            while (minIndex < maxIndex) {
                int currentIndex = minIndex + ((maxIndex - minIndex) / 2);
                string item1 = navGroups[currentIndex].Caption;

                if (NativeMethods.StrCmpLogicalW(item1, text) < 0) {
                    minIndex = currentIndex + 1;
                } else {
                    maxIndex = currentIndex;
                }
            }

            return minIndex;
        }
        /// <summary>
        /// Ribbon buttons bind to CommandManager and tree popup items to PopupMenuManager, so each
        /// manager refreshes only its own items.
        /// </summary>
        private void BindCommands() {
            this.CommandManager.Bind(aboutBarButtonItem, new RibbonAboutCommand());
            this.CommandManager.Bind(preferencesBarButtonItem, new RibbonPreferencesCommand());
            this.CommandManager.Bind(sendFeedbackBarButtonItem, new RibbonSendFeedbackCommand());
            this.CommandManager.Bind(checkUpdatesBarButtonItem, new RibbonCheckUpdatesCommand());
            this.CommandManager.Bind(helpBarButtonItem, new RibbonHelpCommand());
            this.CommandManager.Bind(requestLogBarButtonItem, new RibbonRequestLogCommand());
            this.CommandManager.Bind(queryBarButtonItem, new RibbonQueryCommand());
            this.CommandManager.Bind(createBarButtonItem, new RibbonCreateCommand());
            this.CommandManager.Bind(deleteBarButtonItem, new RibbonDeleteCommand());
            this.CommandManager.Bind(propsBarButtonItem, new RibbonPropertiesCommand());
            this.CommandManager.Bind(accountsBarButtonItem, new RibbonAccountsCommand());
            this.CommandManager.Bind(exportConfigBarButtonItem, new RibbonExportConfigCommand());
            this.CommandManager.Bind(importConfigBarButtonItem, new RibbonImportConfigCommand());
            this.CommandManager.Bind(exitBarButtonItem, new RibbonExitCommand());

            this.PopupMenuManager.Bind(refreshBarButtonItem, new RibbonRefreshCommand());
            this.PopupMenuManager.Bind(newQueryBarButtonItem, new RibbonQueryCommand());
            // Same command type as newQuery, but TopRows limits the opened query to 1000 rows.
            this.PopupMenuManager.Bind(selectTopTableBarButtonItem, new RibbonQueryCommand() { TopRows = 1000 });
            this.PopupMenuManager.Bind(newTableBarButtonItem, new RibbonCreateTableCommand());
            this.PopupMenuManager.Bind(newDomainBarButtonItem, new RibbonCreateDomainCommand());
            this.PopupMenuManager.Bind(deleteTableBarButtonItem, new RibbonDeleteTableCommand());
            this.PopupMenuManager.Bind(deleteDomainBarButtonItem, new RibbonDeleteDomainCommand());
            this.PopupMenuManager.Bind(propertiesBarButtonItem, new RibbonPropertiesCommand());
            this.PopupMenuManager.Bind(signaturesBarButtonItem, new RibbonSignaturesCommand());
        }
        CommandManager ICommandManager.CommandManager => CommandManager;
        /// <summary>
        /// The form is asked to update itself only when the document manager hosts it and it
        /// implements IHostSite.
        /// </summary>
        void IHostSite.UpdateUI(Form form) {
            if (documentManager.GetDocument(form) != null) {
                var h = form as IHostSite;
                if (h != null) {
                    h.UpdateUI(form);
                }
            }
            var af = this.ActiveMdiChild;
            // The status bar mirrors the form only when it is the active child; for another form
            // it is cleared only once no children remain.
            if (object.ReferenceEquals(af, form)) {
                if (af is IStatusBarUser) {
                    barMessageItem.Caption = ((IStatusBarUser)af).StatusMessage;
                    progressBarItem.Visibility = ((IStatusBarUser)af).IsBusy ? BarItemVisibility.Always : BarItemVisibility.Never;
                } else {
                    barMessageItem.Caption = null;
                    progressBarItem.Visibility = BarItemVisibility.Never;
                }
            } else if(this.MdiChildren.Length == 0) {
                barMessageItem.Caption = null;
                progressBarItem.Visibility = BarItemVisibility.Never;
            }
            // When a child's pages have been merged there is more than one page, and the second
            // one is selected.
            if(this.ribbon.Pages.Count > 1) {
                this.ribbon.SelectedPage = ribbon.Pages[1];
            }
        }
        /// <summary>
        /// The wait form covers the callback that builds the form; the finally block closes it even
        /// if the callback throws. A null result means nothing is shown.
        /// </summary>
        void IHostSite.OpenUI(Func<Form> callback) {
            splashScreenManager.ShowWaitForm();
            try {
                Form form = callback();
                if (form != null) {
                    form.MdiParent = this;
                    form.Show();
                }
            } finally {
                splashScreenManager.CloseWaitForm();
            }
        }
        /// <summary>
        /// Selects the first page of the first merged category, the one ribbon_Merge creates;
        /// nothing happens when no category or page exists.
        /// </summary>
        void IHostSite.SwitchRibbonContext() {
            if (ribbon.MergedCategories.Count > 0 && ribbon.MergedCategories[0].MergedPages.Count > 0) {
                ribbon.SelectedPage = ribbon.MergedCategories[0].MergedPages[0];
            }
        }
        /// <summary>
        /// Both methods reset to the default cursor when wait is false, so a cursor set by either
        /// is cleared by either.
        /// </summary>
        void IWaitCursor.SetWaitCursor(bool wait) {
            this.Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
        }
        void IWaitCursor.SetAppWaitCursor(bool wait) {
            this.Cursor = wait ? Cursors.AppStarting : Cursors.Default;
        }
        string IStatusBarHost.StatusMessage {
            get {
                return this.barMessageItem.Caption;
            }
            set {
                this.barMessageItem.Caption = value;
            }
        }
        /// <summary>
        /// Busy state is stored only as the marquee progress bar's visibility; there is no separate
        /// field.
        /// </summary>
        bool IStatusBarHost.IsBusy {
            get {
                return this.progressBarItem.Visibility == BarItemVisibility.Always;
            }
            set {
                this.progressBarItem.Visibility = value ? BarItemVisibility.Always : BarItemVisibility.Never;
            }
        }
        /// <summary>
        /// Accounts load on a thread-pool task; Invoke then runs the nav bar changes on the UI
        /// thread.
        /// </summary>
        void PopulateNodes() {
            Task.Factory.StartNew(() => {
                IoC.Resolve<AccountManager>().Load();
                this.Invoke(new MethodInvoker(() => {
                    navBar.BeginUpdate();
                    try {
                        // Non-empty group names are lowercased, sorted and de-duplicated. Example:
                        // "Prod", "prod", "Dev" become ["dev", "prod"].
                        List<string> groups = IoC.Resolve<AccountManager>().Accounts.Where(x => !string.IsNullOrEmpty(x.GroupName)).Select(x => x.GroupName.ToLowerInvariant()).OfType<string>().Select(x => x).OrderBy(x => x).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();

                        foreach (string groupName in groups) {
                            navBar.Groups.Add(new NavBarGroup(groupName) {
                                SmallImage = navBarGroupAll.SmallImage,
                                GroupStyle = NavBarGroupStyle.ControlContainer
                            });
                        }
                        
                        // The all-accounts group is built after the named groups are added; the
                        // change subscription follows, so later edits are reconciled by
                        // AccountManager_AccountsChanged.
                        InitHierarchy(navBarGroupAll);
                        IoC.Resolve<AccountManager>().AccountsChanged += AccountManager_AccountsChanged;
                    } finally {
                        navBar.EndUpdate();
                    }
                }));
            });
        }
        /// <summary>
        /// Runs after the window handle exists, which Initialize may require.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            ApplicationHelper.Initialize(this);
        }
        /// <summary>
        /// Managers are initialized before LoadIcons, because it adds images to the ImageManager
        /// initialized here, and before BindCommands.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e) {
            DevExpress.Skins.SkinManager.EnableFormSkins();
            DevExpress.Skins.SkinManager.EnableMdiFormSkins();
            IoC.Resolve<AccountManager>().Initialize();
            IoC.Resolve<RibbonManager>().Initialize(ribbon);
            IoC.Resolve<UIManager>().Initialize(navBar);
            IoC.Resolve<ImageManager>().Initialize(SystemInformation.SmallIconSize);
            IoC.Resolve<QueryManager>().Initialize();
            LoadIcons();
            LoadSettings();
            IoC.Resolve<MainKeyboardCommandManager>().Initialize();
            BindCommands();
            PopulateNodes();
            // BeginInvoke delays the first can-execute refresh until the Load handler has returned
            // and queued messages run.
            BeginInvoke(new MethodInvoker(() => {
                CommandManager.RaiseCanExecuteChanged();
            }));
        }
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e) {
            // An application exit call skips saving window settings.
            if (e.CloseReason != CloseReason.ApplicationExitCall) {
                SaveSettings();
            }
        }
        /// <summary>
        /// Status events must be rewired to the new child before UpdateUI reads its status message
        /// and busy flag.
        /// </summary>
        private void MainForm_MdiChildActivate(object sender, EventArgs e) {
            this.UpdateStatusBarUser(this.ActiveMdiChild);
            ((IHostSite)this).UpdateUI(this.ActiveMdiChild);
        }
        private void navBar_NavPaneStateChanged(object sender, EventArgs e) {
            // The splitter is shown only while the navigation pane is expanded.
            splitter.Visible = navBar.OptionsNavPane.ActualNavPaneState == NavPaneState.Expanded;
        }
        private void navBar_ActiveGroupChanged(object sender, NavBarGroupEventArgs e) {
            InitHierarchy(e.Group);
        }
        /// <summary>
        /// Reconciles the nav bar groups with the current accounts without rebuilding groups that
        /// still exist.
        /// </summary>
        private void AccountManager_AccountsChanged(object sender, EventArgs e) {
            navBar.BeginUpdate();
            try {
                List<string> groups = IoC.Resolve<AccountManager>().Accounts.Where(x => !string.IsNullOrEmpty(x.GroupName)).Select(x => x.GroupName.ToLowerInvariant()).OfType<string>().Select(x => x).OrderBy(x => x).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
                //remove unused groups
                for (int i = navBar.Groups.Count - 1; i > 0; i--) {
                    int index = groups.FindIndex(x => string.Equals(navBar.Groups[i].Caption, x, StringComparison.CurrentCultureIgnoreCase));
                    if (index < 0) {
                        NavBarGroup g = navBar.Groups[i];
                        // A removed group's hierarchy manager is reset before the group is
                        // dropped.
                        if (g.Tag is StorageAccountHierarchyManager) {
                            ((StorageAccountHierarchyManager)g.Tag).Reset();
                        }
                        navBar.Groups.RemoveAt(i);
                    } else {
                        groups.RemoveAt(index);
                    }
                }

                //add new groups
                foreach (string groupName in groups) {
                    // New groups go to their natural-order position. Example: groups [All, "dev"]
                    // and new "prod" gives index 2, after "dev".
                    int index = GetNavBarGroupIndex(navBar.Groups, groupName);
                    navBar.Groups.Insert(index, new NavBarGroup(groupName) {
                        SmallImage = navBarGroupAll.SmallImage,
                        GroupStyle = NavBarGroupStyle.ControlContainer
                    });
                }
            } finally {
                navBar.EndUpdate();
            }
        }
        private void ribbon_ApplicationButtonDoubleClick(object sender, EventArgs e) {
            this.Close();
        }
        /// <summary>
        /// Applies only when the merged child's form implements IContextRibbon and it brought
        /// pages; they move under one category with the child's caption and color.
        /// </summary>
        private void ribbon_Merge(object sender, RibbonMergeEventArgs e) {
            IContextRibbon contextRibbon = e.MergedChild.FindForm() as IContextRibbon;
            if (contextRibbon != null && ribbon.MergedPages.Count > 0) {
                ribbon.MergedCategories.Clear();
                ribbon.MergedCategories.Add(new RibbonPageCategory(contextRibbon.Caption, contextRibbon.Color) { AutoStretchPageHeaders = true });
                // Walking from the end and inserting at 0 keeps the original order: pages P1, P2
                // go P2 first, then P1 ahead of it, giving P1, P2.
                for (int i = ribbon.MergedPages.Count - 1; i >= 0; i--) {
                    RibbonPage page = ribbon.MergedPages[i];
                    ribbon.MergedPages.RemoveAt(i);
                    ribbon.MergedCategories[0].MergedPages.Insert(0, page);
                }
                ((IHostSite)this).SwitchRibbonContext();
            }

        }
        private void ribbon_UnMerge(object sender, RibbonMergeEventArgs e) {
            // Clearing the categories on unmerge drops the context category built during merge.
            ribbon.MergedCategories.Clear();
        }
        private void MainForm_DragDrop(object sender, DragEventArgs e) {
            // Drag events from both the form and the nav bar are forwarded to DropTargetHelper
            // with no drop effect, so nothing is accepted as a drop.
            DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), DragDropEffects.None);
        }
        private void MainForm_DragEnter(object sender, DragEventArgs e) {
            // Enter is forwarded only when the data carries the "DragImageBits" format.
            if (e.Data.GetDataPresent("DragImageBits")) {
                DropTargetHelper.DragEnter(this, e.Data, new Point(e.X, e.Y), DragDropEffects.None);
            }
        }
        private void MainForm_DragLeave(object sender, EventArgs e) {
            // Leave is forwarded unconditionally, even if enter was skipped for lack of that
            // format.
            DropTargetHelper.DragLeave();
        }
        private void MainForm_DragOver(object sender, DragEventArgs e) {
            // Each move passes the pointer position with no drop effect, matching the other drag
            // handlers.
            DropTargetHelper.DragOver(new Point(e.X, e.Y), DragDropEffects.None);
        }
    }
}
