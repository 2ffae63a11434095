/*
 * Keeps browser-style back/forward navigation history for the items selected in the hierarchy.
 * Each new selection from the hierarchy pushes the previous current item onto the back list and
 * empties the forward list. Back and Forward move entries between the two lists through Go. Delete
 * and replace notifications are posted to the synchronization context captured at construction,
 * which prunes or swaps matching entries. Initialize must run before the Changed publication and
 * the selection subscription are wired through the event broker.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System;
using System.Linq;
using System.Threading;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Favorites;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export]
    internal class HistoryJournal
    {
        /// <summary>
        /// When adding pushes the back list past 100 entries, the oldest entry at index 0 is
        /// dropped.
        /// </summary>
        private const int MAX_DEPTH = 100;
        /// <summary>
        /// Number of entries the back and forward drop-down lists return.
        /// </summary>
        private const int MAX_SHOW = 10;
        public SynchronizationContext Context { get; private set; }
        /// <summary>
        /// The last element is the most recent entry, so both lists act as stacks that are pushed
        /// and popped at the end.
        /// </summary>
        public List<ICloudItem> BackItems { get; private set; }
        public List<ICloudItem> ForwardItems { get; private set; }
        public ICloudItem CurrentItem { get; private set; }

        [EventPublication("topic://HistoryJournal.Changed")]
        public event EventHandler Changed;

        public HistoryJournal()
        {
            BackItems = new List<ICloudItem>();
            ForwardItems = new List<ICloudItem>();
            // Captured here so that change notifications arriving on another thread are applied
            // through this context.
            Context = SynchronizationContext.Current;
            IoC.Resolve<IChangeNotifier>().Received += ChangeNotificationReceived;
        }

        public void Initialize()
        {
            // Until this registration runs, Changed reaches no broker subscriber and
            // HierarchySelectedItemChanged is not called.
            IoC.Resolve<IEventBroker>().Register(this);
        }

        private void ChangeNotificationReceived(object sender, NotificationEventArgs e)
        {
            if (e.Event == NotificationEvent.ItemDeleted ||
                e.Event == NotificationEvent.ItemReplaced)
            {
                // Both loops run from the end so that RemoveAt does not shift entries not yet
                // visited. A replace swaps Item1 for Item2 in place, a delete removes every match,
                // and CurrentItem and Changed are left alone.
                Context.Post(_ =>
                {
                    for (var i = BackItems.Count - 1; i >= 0; i--)
                        if (Equals(BackItems[i], e.Item1))
                            if (e.Event == NotificationEvent.ItemReplaced)
                                BackItems[i] = e.Item2;
                            else
                                BackItems.RemoveAt(i);

                    for (var i = ForwardItems.Count - 1; i >= 0; i--)
                        if (Equals(ForwardItems[i], e.Item1))
                            if (e.Event == NotificationEvent.ItemReplaced)
                                ForwardItems[i] = e.Item2;
                            else
                                ForwardItems.RemoveAt(i);
                }, null);
            }
        }

        protected void OnChanged(EventArgs e)
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // leave a null delegate to invoke.
            var changed = Changed;
            if (changed != null)
            {
                changed(this, e);
            }
        }

        public bool CanBack
        {
            get
            {
                return BackItems.Count > 0;
            }
        }

        public bool CanForward
        {
            get
            {
                return ForwardItems.Count > 0;
            }
        }

        public ICloudItem Back(int length)
        {
            return Go(length, true);
        }

        public ICloudItem Forward(int length)
        {
            return Go(length, false);
        }

        public ICloudItem[] GetBackList()
        {
            // Reversed so the most recent entry comes first, then cut to MAX_SHOW entries in a new
            // array.
            return BackItems.AsEnumerable().Reverse().Take(MAX_SHOW).ToArray();
        }

        public ICloudItem[] GetForwardList()
        {
            return ForwardItems.AsEnumerable().Reverse().Take(MAX_SHOW).ToArray();
        }

        [EventSubscription("topic://HierarchyManager.SelectedItemChanged", typeof(OnPublisher))]
        public void HierarchySelectedItemChanged(object sender, EventArgs e)
        {
            ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;

            // Favorite nodes are skipped, so selecting one never enters the history.
            if (item is FavItemBase)
                return;

            // Reselecting the current item changes nothing. Any other selection discards the
            // forward list.
            if (!Equals(item, CurrentItem))
            {
                if (CurrentItem != null)
                {
                    BackItems.Add(CurrentItem);
                    if (BackItems.Count > MAX_DEPTH)
                        BackItems.RemoveAt(0);
                }
                CurrentItem = item;
                ForwardItems.Clear();
                OnChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// With back=true, length 3, BackItems [A,B,C,D] and current E: E goes to forward, D and C
        /// follow, then B is popped and returned. That leaves back [A], forward [E,D,C] and current
        /// B.
        /// </summary>
        private ICloudItem Go(int length, bool back)
        {
            // Throws when the chosen direction has no entries.
            if ((back && !CanBack) || (!back && !CanForward))
                throw new InvalidOperationException();

            ICloudItem item;

            var pop = back ? BackItems : ForwardItems;
            var push = back ? ForwardItems : BackItems;

            if (CurrentItem != null)
                push.Add(CurrentItem);

            // Moves length-1 entries but always leaves one for the final pop, so a length past the
            // list's end lands on its oldest entry. A length of 0 or 1 takes a single step.
            while (--length > 0 && pop.Count > 1)
            {
                item = pop[pop.Count - 1];
                pop.RemoveAt(pop.Count - 1);
                push.Add(item);
            }

            item = pop[pop.Count - 1];
            pop.RemoveAt(pop.Count - 1);

            if (CurrentItem != null)
            {
                CurrentItem = item;
            }
            OnChanged(EventArgs.Empty);

            return item;
        }
    }
}
