/*
 * Keeps one process-wide list of AzureChangeNotifier objects and broadcasts change events to them.
 * Register and UnRegister change the list of a single static instance while holding a shared lock.
 * ChangeNotify packs the event and up to two items into one NotificationEventArgs and hands that
 * same object to each registered notifier in the order they registered.
 */
namespace TalraRo.AzureXplorer
{
    using System.Collections.Generic;

    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Services.ManagementService;

    internal class AzureChangeNotificationManager
    {
        static AzureChangeNotificationManager Instance = new AzureChangeNotificationManager();

        /// <summary>
        /// A notifier registered twice is called twice per event, and UnRegister removes only one
        /// occurrence. Removing a notifier that was never added does nothing.
        /// </summary>
        List<AzureChangeNotifier> Notifiers = new List<AzureChangeNotifier>();

        static object LockObject = new object();

        public static void Register(AzureChangeNotifier item)
        {
            lock (LockObject)
            {
                Instance.Notifiers.Add(item);
            }
        }

        public static void UnRegister(AzureChangeNotifier item)
        {
            lock (LockObject)
            {
                Instance.Notifiers.Remove(item);
            }
        }

        /// <summary>
        /// Change notification
        /// </summary>
        public static void ChangeNotify(NotificationEvent @event, object item1)
        {
            // Forwards to the two-item overload with null as the second item.
            ChangeNotify(@event, item1, null);
        }

        /// <summary>
        /// Change notification
        /// </summary>
        public static void ChangeNotify(NotificationEvent @event, object item1, object item2)
        {
            // One args object is built per call and shared by every notifier in the loop.
            var notificationEvent = new NotificationEventArgs(@event, item1, item2);
            foreach (var notifier in Instance.Notifiers)
            {
                notifier.OnChangeNotification(notificationEvent);
            }            
        }
    }
}
