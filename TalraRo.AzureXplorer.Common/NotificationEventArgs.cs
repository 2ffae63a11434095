using System;

namespace TalraRo.AzureXplorer.Common
{
    /// <summary>
    /// Item2 is null for single-item events; what each item means depends on Event.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public NotificationEventArgs(NotificationEvent @event, object item1, object item2)
        {
            Event = @event;
            Item1 = item1;
            Item2 = item2;
        }

        public NotificationEvent Event { get; private set; }

        public object Item1 { get; private set; }

        public object Item2 { get; private set; }
    }
}
