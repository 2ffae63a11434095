/*
 * Immutable payload for change notifications: the kind of event plus one or two cloud items. Item2
 * is null when raised through the single-item ChangeNotify overload.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Infrastructure
{
	public class NotificationEventArgs : System.EventArgs
	{
        public NotificationEvent Event { get; private set; }

        public ICloudItem Item1 { get; private set; }

        public ICloudItem Item2 { get; private set; }

        public NotificationEventArgs(NotificationEvent @event, ICloudItem item1, ICloudItem item2)
        {
            Event = @event;
            Item1 = item1;
            Item2 = item2;
        }
	}
}
