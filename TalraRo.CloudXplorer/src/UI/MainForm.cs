/*
 * Hosts the main window, with a tree of accounts and favorites beside a virtual list, a ribbon and
 * a status bar. When the handle is created, services are resolved from the IoC container and bound
 * to these controls. Load then restores saved layout, fills the tree on a background task and
 * installs a change notifier, and FormClosed undoes this and saves the layout. Mouse or keyboard
 * back/forward app commands, key presses and drag events are routed to commands, the keyboard
 * command manager and a drop helper.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Favorites;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Infrastructure.Commands;
using TalraRo.CloudXplorer.Infrastructure.Events;
using TalraRo.CloudXplorer.UI.Ribbon;

namespace TalraRo.CloudXplorer.UI
{
    internal partial class MainForm : Form
    {
        /// <summary>
        /// Only the four designer columns get widths saved here; custom columns are saved by the
        /// storage managers.
        /// </summary>
        private const int NUM_BASE_COLUMNS = 4;
        private const long FAPPCOMMAND_MASK = 0xF000;
        private const ulong APPCOMMAND_BROWSER_BACKWARD = 1;
        private const ulong APPCOMMAND_BROWSER_FORWARD = 2;

        /// <summary>
        /// Assigned in Load and uninstalled in FormClosed, so FormClosed relies on Load having run.
        /// </summary>
        private IChangeNotifier m_changeNotifier;

        public MainForm()
        {
            InitializeComponent();
            Font = SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Runs here rather than in the constructor because ApplicationHelper and the clipboard
        /// notifier need a valid window handle.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            IoC.Resolve<ICache>().Initialize();

            IoC.Resolve<EventBroker>().Initialize();
            IoC.Resolve<IFavoritesManager>().Initialize();
            IoC.Resolve<AccountManager>().Initialize();

            IoC.Resolve<ThumbnailManager>().Initialize();
            IoC.Resolve<ImageManager>().Initialize();
            IoC.Resolve<HierarchyManager>().Initialize(shellTreeView);
            IoC.Resolve<CustomColumnManager>().Initialize(shellListView);
            IoC.Resolve<ListManager>().Initialize(shellListView);
            IoC.Resolve<StatusBarManager>().Initialize(statusBar);
            IoC.Resolve<HistoryJournal>().Initialize();

            IoC.Resolve<RibbonManager>().Initialize(ribbon);

            ApplicationHelper.Initialize(Handle);

            IoC.Resolve<ClipboardChangeNotifier>().Install(this.Handle);
        }

        protected override void WndProc(ref Message m)
        {
            // 0x0319 is WM_APPCOMMAND; a nonzero result marks it handled, and unrecognised
            // commands fall through to the base procedure.
            if ((m.Msg == 0x0319) && AppCommand(ref m))
            {
                m.Result = (IntPtr)1;
                return;
            }

            base.WndProc(ref m);
        }

        protected virtual bool AppCommand(ref Message m)
        {
            // The command sits in the high word of LParam with device flags in its top four bits.
            // Example: LParam 0x80020000 shifts to 0x8002, and masking off 0xF000 leaves 2, which
            // is forward.
            ulong cmd = (ulong)(((long)m.LParam >> 16) & ~FAPPCOMMAND_MASK & 0xFFFF);

            if (cmd == APPCOMMAND_BROWSER_BACKWARD)
            {
                IoC.Resolve<GoBackCommand>().Execute();
                return true;
            }
            if (cmd == APPCOMMAND_BROWSER_FORWARD)
            {
                IoC.Resolve<GoForwardCommand>().Execute();
                return true;
            }

            return false;
        }

        internal void SaveSettings()
        {
            Settings settings = IoC.Resolve<SettingsManager>().Settings;

            settings.Size = Size;
            settings.Location = Location;
            settings.WindowState = WindowState;
            // RestoreBounds keeps the normal-state bounds even while the window is maximized or
            // minimized.
            settings.RestoreBounds = RestoreBounds;

            settings.View = shellListView.View;
            settings.SplitterDistance = splitter.SplitPosition;

            // Cleared first so the list holds exactly the four current widths, not ones appended
            // from earlier saves.
            settings.ColumnWidths.Clear();
            for (int i = 0; i < NUM_BASE_COLUMNS; i++)
            {
                settings.ColumnWidths.Add(shellListView.Columns[i].Width);
            }

            // Every registered storage manager writes its own custom columns into the one shared
            // collection.
            foreach (IStorageManager storageMgr in IoC.ResolveAll<IStorageManager>())
            {
                storageMgr.SaveColumns(settings.CustomColumns);
            }

            IoC.Resolve<SettingsManager>().SaveSettings();
        }

        private void LoadSettings()
        {
            IoC.Resolve<SettingsManager>().LoadSettings();

            Settings settings = IoC.Resolve<SettingsManager>().Settings;

            // With no saved settings the designer's layout stays as it is.
            if (settings != null && !settings.IsEmpty)
            {
                try
                {
                    // Check if window fits in any screen...
                    Screen lastScreen = Screen.AllScreens.LastOrDefault();
                    // Only the last screen's working area is checked: the saved top-left corner
                    // must lie left of its right edge and above its bottom. Example: with right
                    // 1920 and bottom 1040, a location of (2000, 100) fails, so position, state
                    // and size all stay at their defaults.
                    if (lastScreen != null)
                    {
                        if ((settings.Location.X < lastScreen.WorkingArea.Right) &&
                            (settings.Location.Y < lastScreen.WorkingArea.Bottom))
                        {
                            Location = settings.Location;
                            // A saved minimized state is skipped so the window does not reopen
                            // minimized.
                            if (settings.WindowState != FormWindowState.Minimized)
                            {
                                WindowState = settings.WindowState;
                            }

                            // Checks the state just restored, so a maximized window keeps its
                            // maximized bounds instead of the saved size.
                            if (WindowState != FormWindowState.Maximized)
                            {
                                if (!settings.Size.IsEmpty)
                                {
                                    Size = settings.Size;
                                }
                            }
                        }
                    }

                    // Saved distances of 25 or less are ignored, keeping the designer's tree
                    // width.
                    if (settings.SplitterDistance > 25)
                    {
                        splitter.SplitPosition = settings.SplitterDistance;
                    }

                    shellListView.View = settings.View;

                    // Extra saved widths beyond the list's columns are dropped, and columns with
                    // no saved width keep their current one.
                    for (int i = 0; i < settings.ColumnWidths.Count; i++)
                    {
                        if (i >= shellListView.Columns.Count)
                        {
                            break;
                        }

                        shellListView.Columns[i].Width = settings.ColumnWidths[i];
                    }

                    foreach (IStorageManager storageMgr in IoC.ResolveAll<IStorageManager>())
                    {
                        storageMgr.LoadColumns(settings.CustomColumns);
                    }
                }
                catch (Exception exc)
                {
                    // A failure stops the remaining restore steps, but whatever was already
                    // applied stays in effect.
                    Log.Exception(exc);
                }
            }
        }

        private void PopulateNodes()
        {
            // Account, auth and favorites loading runs off the UI thread, and tree changes are
            // marshalled back with Invoke. Invoke blocks until the UI call finishes, so the
            // favorites node is added before accounts load, and accounts are shown before
            // favorites are loaded.
            Task.Run(delegate
            {
                if (IoC.Resolve<SettingsManager>().Settings.ShowFavorites)
                {
                    Invoke((MethodInvoker)(() => IoC.Resolve<HierarchyManager>().AddFavoritesNode()));
                }

                IoC.Resolve<AccountManager>().Load();
                IoC.Resolve<IAuthContextManager>().Load();

                Invoke((MethodInvoker)(() => IoC.Resolve<HierarchyManager>().InitAccounts()));

                IoC.Resolve<IFavoritesManager>().Load();

                if (IoC.Resolve<SettingsManager>().Settings.ShowFavorites)
                {
                    Invoke((MethodInvoker)(() => IoC.Resolve<HierarchyManager>().InitFavorites()));
                }
            });
        }

        void MainForm_Load(object sender, EventArgs e)
        {
            // The image lists are assigned before settings and tree population so nodes and items
            // have icons to refer to.
            shellTreeView.ImageList = IoC.Resolve<ImageManager>().SmallImageList.ImageList;
            shellListView.SmallImageList = IoC.Resolve<ImageManager>().SmallImageList.ImageList;
            shellListView.LargeImageList = IoC.Resolve<ImageManager>().LargeImageList.ImageList;

            LoadSettings();
            IoC.Resolve<RibbonManager>().LoadSettings();

            // Returns at once; the change notifier below is installed while the tree may still be
            // filling.
            PopulateNodes();

            m_changeNotifier = IoC.Resolve<IChangeNotifier>();
            m_changeNotifier.Install();
        }

        void MainForm_Shown(object sender, EventArgs e)
        {
            IoC.Resolve<RibbonManager>().UpdateUI();
        }

        void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_changeNotifier.Uninstall();
            IoC.Resolve<ClipboardChangeNotifier>().Dispose();

            // Settings are saved on every other close reason but not when the application exit
            // call closes the form.
            if (e.CloseReason != CloseReason.ApplicationExitCall)
            {
                SaveSettings();
                IoC.Resolve<RibbonManager>().SaveSettings();
            }
        }

        void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview lets the form see keys first; tree keys act on the tree's selected item,
            // list keys on the list's parent and its selected items, and a key is marked handled
            // only when a command takes it.
            if (shellTreeView.Focused)
            {
                if ((IoC.Resolve<HierarchyManager>().SelectedItem != null) &&
                    KeyboardCommandManager.ProcessAsync(e.KeyData, 
                        new CommandState(IoC.Resolve<HierarchyManager>().SelectedItem)))
                {
                    e.Handled = true;
                }
            }
            else if (shellListView.Focused)
            {
                if ((IoC.Resolve<ListManager>().Parent != null) &&
                    KeyboardCommandManager.ProcessAsync(e.KeyData,
                        new CommandState(IoC.Resolve<ListManager>().Parent, IoC.Resolve<ListManager>().SelectedItems)))
                {
                    e.Handled = true;
                }
            }
        }

        void MainForm_DragDrop(object sender, DragEventArgs e)
        {
            DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), DragDropEffects.None);
        }

        void MainForm_DragEnter(object sender, DragEventArgs e)
        {
            // Only drags carrying a drag image are forwarded on enter, while over, leave and drop
            // are always forwarded; every call reports no drop effect.
            if (e.Data.GetDataPresent("DragImageBits"))
            {
                DropTargetHelper.DragEnter(this, e.Data, new Point(e.X, e.Y), DragDropEffects.None);
            }
        }

        void MainForm_DragLeave(object sender, EventArgs e)
        {
            DropTargetHelper.DragLeave(this);
        }

        void MainForm_DragOver(object sender, DragEventArgs e)
        {
            DropTargetHelper.DragOver(this, new Point(e.X, e.Y), DragDropEffects.None);
        }
    }
}
