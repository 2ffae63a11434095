/*
 * Exported through MEF as IChangeNotifier. Between Install and Uninstall, NotificationManager
 * calls RaiseChangeNotificationEvent for each change, which passes it to Received subscribers.
 */
using System;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Infrastructure
{
    [Export(typeof(IChangeNotifier))]
    public class ChangeNotifier : IChangeNotifier
    {
        public void Install()
        {
            NotificationManager.Register(this);
        }

        public void Uninstall()
        {
            NotificationManager.UnRegister(this);
        }

        public event EventHandler<NotificationEventArgs> Received;

        public void RaiseChangeNotificationEvent(NotificationEventArgs e)
        {
            // Copying the delegate first stops a concurrent unsubscribe from nulling it between
            // the check and the call.
            var evt = Received;
            if (evt != null)
            {
                evt(this, e);
            }
        }
    }
}
