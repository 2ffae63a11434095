/*
 * Keeps the first panel of a status bar showing an icon and a summary of the item list. Selection
 * changes and list population restart a 250 ms timer, so a burst of events leads to a single
 * refresh once they stop. On each tick the text describes all items and their total size, the one
 * selected item, or the count and size of several selected items. Initialize must run before any
 * event arrives, because it sets StatusBar and Timer and registers with the event broker. A
 * hierarchy selection change clears the panel at once.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Storage;
using System.Linq;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export]
    internal class StatusBarManager
    {
        /// <summary>
        /// Expects the status bar to have at least one panel; all output goes to index 0.
        /// </summary>
        private StatusBarPanel Panel
        {
            get { return StatusBar.Panels[0]; }
        }

        private Timer Timer { get; set; }

        public void Initialize(StatusBar statusBar)
        {
            if (statusBar == null)
            {
                throw new ArgumentNullException("statusBar");
            }

            StatusBar = statusBar;
            // This is the Windows Forms timer, so Tick runs on the UI thread and may touch the
            // panel directly.
            Timer = new Timer {Interval = 250};
            Timer.Tick += TimerTick;
            // Registration links the EventSubscription methods below to their topics; it comes
            // last so Timer already exists when the first event arrives.
            IoC.Resolve<TalraRo.CloudXplorer.Common.Events.IEventBroker>().Register(this);
        }

        public StatusBar StatusBar { get; private set; }

        private void TimerTick(object sender, EventArgs e)
        {
            Clear();
            // Stopped on each tick so the refresh runs once per restart and not every 250 ms.
            Timer.Stop();

            var manager = IoC.Resolve<ListManager>();

            // While the list is loading the panel stays cleared; a later Populated event restarts
            // the timer.
            if (!manager.IsLoading)
            {
                var selection = manager.SelectedItems;

                // The icon comes from the single selected item, or from the list's parent when
                // nothing or several items are selected.
                var shellInfo = ListManager.GetShellInfo(selection.Length == 1 ? selection[0] : manager.Parent, true, true, true);
                if (shellInfo != null && shellInfo.Icon != null)
                {
                    // The panel keeps this icon until Clear disposes it on the next refresh.
                    Panel.Icon = shellInfo.Icon;
                }

                if (selection.Length == 0)
                {
                    // Compute total
                    var list = IoC.Resolve<ListManager>().Items;
                    // Only blob items count toward the size, and items without a size add 0; the
                    // message varies by one versus many items and by zero versus nonzero size, so
                    // 3 items totalling 0 bytes use the multiple-items text without size.
                    long totalSize = list.OfType<ICloudBlobItem>().Sum(x => x.Size.GetValueOrDefault());
                    Panel.Text = string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        list.Count == 1 
                            ? (totalSize == 0 ? Resources.StatusMessageOneItem : Resources.StatusMessageOneItemSize) 
                            : (totalSize == 0 ? Resources.StatusMessageMultipleItems : Resources.StatusMessageMultipleItemsSize),
                        list.Count.ToString(),
                        FormatHelper.FormatSize(totalSize, false));
                }
                else if(selection.Length == 1)
                {
                    
                    var item = selection[0];

                    // Without shell info for the item only its name is shown.
                    if (shellInfo == null)
                    {
                        // Unknown file type
                        Panel.Text = item.Name;
                    }
                    else
                    {
                        // Known file type
                        Panel.Text = item is ICloudBlobItem && !string.IsNullOrEmpty(shellInfo.Size) 
                            ? string.Format(Resources.StatusMessageDisplayName, item.Name, shellInfo.Size) 
                            : item.Name;
                    }
                }
                else
                {
                    // Multiple items selected
                    long totalSize = selection.OfType<ICloudBlobItem>().Sum(x => x.Size.GetValueOrDefault());
                    // For example, 4 selected items including two blobs of 1024 and 2048 bytes
                    // give totalSize 3072, so the size variant is used with count "4".
                    Panel.Text = string.Format(
                        System.Globalization.CultureInfo.CurrentCulture,
                        totalSize == 0 ? Resources.StatusMessageMultipleItemsSelected : Resources.StatusMessageMultipleItemsSelectedSize,
                        selection.Length.ToString(),
                        FormatHelper.FormatSize(totalSize, false));
                }
            }
        }

        [EventSubscription("topic://HierarchyManager.SelectedItemChanged", typeof(OnPublisher))]
        public void HierarchySelectedItemChanged(object sender, EventArgs e)
        {
            // Clears immediately without touching the timer, so a tick that is still pending can
            // refill the panel afterwards.
            Clear();
        }

        [EventSubscription("topic://ListManager.Populated", typeof(OnPublisher))]
        [EventSubscription("topic://ListManager.SelectedItemsChanged", typeof(OnPublisher))]
        public void ListManagerSelectedItemsChanged(object sender, EventArgs e)
        {
            // Stop followed by Start resets the interval, so the refresh happens 250 ms after the
            // last of several quick events.
            Timer.Stop();
            Timer.Start();
        }

        public void Clear()
        {
            if (Panel.Icon != null)
            {
                // Each refresh assigns a new icon, so the old one is disposed before the reference
                // is dropped to release its handle.
                Panel.Icon.Dispose();
                Panel.Icon = null;
            }
            Panel.Text = string.Empty;
        }
    }
}
