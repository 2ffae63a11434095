/*
 * Fans out change events to every registered IChangeNotifier. One private instance holds the
 * notifier list, and a ReaderWriterLockSlim gives Register and UnRegister exclusive access.
 * ChangeNotify delivers under a shared lock, so several threads can notify at once.
 */
using System;
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System.Threading;

namespace TalraRo.CloudXplorer.Common.Infrastructure
{
    public class NotificationManager
    {
        /// <summary>
        /// Plain list: a notifier registered twice receives each event twice, and UnRegister
        /// removes one occurrence.
        /// </summary>
        private IList<IChangeNotifier> Notifiers = new List<IChangeNotifier>();

        public static void Register(IChangeNotifier item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            LockObject.EnterWriteLock();
            try
            {
                Instance.Notifiers.Add(item);
            }
            finally
            {
                LockObject.ExitWriteLock();
            }
        }

        public static void UnRegister(IChangeNotifier item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            LockObject.EnterWriteLock();
            try
            {
                Instance.Notifiers.Remove(item);
            }
            finally
            {
                LockObject.ExitWriteLock();
            }
        }

        public static void ChangeNotify(NotificationEvent @event, ICloudItem item1)
        {
            ChangeNotify(@event, item1, null);
        }

        public static void ChangeNotify(NotificationEvent @event, ICloudItem item1, ICloudItem item2)
        {
            // The second item when present, otherwise the first, is checked. If it is a mount
            // point, the event carries the object MountPointManager.CreateMountPoint returns in
            // its place.
            var item = item2 ?? item1;

            if (MountPointManager.IsMountPoint(item))
            {
                var mountPoint = MountPointManager.CreateMountPoint(item);
                if (item2 == null)
                {
                    item1 = mountPoint;
                }
                else
                {
                    item2 = mountPoint;
                }
            }

            var e = new NotificationEventArgs(@event, item1, item2);

            LockObject.EnterReadLock();
            try
            {
                foreach (var notifier in Instance.Notifiers)
                {
                    // Handlers run synchronously while the read lock is held. A handler that calls
                    // Register or UnRegister on the same thread gets a LockRecursionException from
                    // the default no-recursion lock.
                    notifier.RaiseChangeNotificationEvent(e);
                }
            }
            finally
            {
                LockObject.ExitReadLock();
            }
        }

        private static NotificationManager Instance = new NotificationManager();
        private static ReaderWriterLockSlim LockObject = new ReaderWriterLockSlim();
    }
}
