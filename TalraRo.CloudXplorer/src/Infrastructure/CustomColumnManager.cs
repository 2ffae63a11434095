/*
 * Keeps the shell list view's columns in step with the selected hierarchy item: the first
 * StandardColumnCount columns stay fixed, and the rest come from the storage manager for the
 * selected account's type. Columns are rebuilt only when that type changes, and the extra ones are
 * removed when nothing is selected. Initialize must run before the first selection event, since
 * the handler uses ListView.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.UI;
using System;
using System.ComponentModel.Composition;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export]
    internal class CustomColumnManager
    {
        /// <summary>
        /// Columns below this index are never removed.
        /// </summary>
        public const int StandardColumnCount = 4;

        private ShellListView ListView
        {
            get;
            set;
        }

        private ICloudItem LastSelectedItem
        {
            get;
            set;
        }

        public void Initialize(ShellListView listView)
        {
            if (listView == null)
            {
                throw new ArgumentNullException("listView");
            }
            this.ListView = listView;
            IoC.Resolve<IEventBroker>().Register(this);
        }

        [EventSubscription("topic://HierarchyManager.SelectedItemChanged", typeof(OnPublisher))]
        public void HierarchySelectedItemChanged(object sender, EventArgs e)
        {
            ICloudItem selectedItem = IoC.Resolve<HierarchyManager>().SelectedItem;
            if (selectedItem != null)
            {
                // Moving between items of the same account type leaves the columns and sort order
                // untouched.
                if (LastSelectedItem == null ||
                    LastSelectedItem.StorageAccount.Type != selectedItem.StorageAccount.Type)
                {
                    // Trims from the end down to the standard columns before adding the new type's
                    // columns.
                    while (ListView.Columns.Count > StandardColumnCount)
                    {
                        ListView.Columns.RemoveAt(ListView.Columns.Count - 1);
                    }
                    ListView.Columns.AddRange(IoC.Resolve<IStorageManager>(selectedItem.StorageAccount.Type).GetCustomColumns());
                    // Resorts after the column set changes.
                    IoC.Resolve<ListManager>().SortItems(0, false, false, true);
                }
                LastSelectedItem = selectedItem;
            }
            else
            {
                LastSelectedItem = null;
                while (ListView.Columns.Count > CustomColumnManager.StandardColumnCount)
                {
                    ListView.Columns.RemoveAt(ListView.Columns.Count - 1);
                }
            }
        }
    }
}
