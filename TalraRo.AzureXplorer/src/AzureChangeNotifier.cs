/*
 * Wraps change notifications in a .NET event: Install and Uninstall register and unregister this
 * instance with AzureChangeNotificationManager, and OnChangeNotification raises Received only when
 * a handler is attached.
 */
using System;

using TalraRo.AzureXplorer.Common;

using VSXtra.Shell;

namespace TalraRo.AzureXplorer {
	public class AzureChangeNotifier : IChangeNotifier {

		public void Install() {
			AzureChangeNotificationManager.Register(this);
		}

		public void Uninstall() {
			AzureChangeNotificationManager.UnRegister(this);
		}

		protected internal void OnChangeNotification(NotificationEventArgs e) {
			if (Received != null) {
				Received(this, e);
			}
		}

		public event EventHandler<NotificationEventArgs> Received;
	}
}
