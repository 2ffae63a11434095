using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Infrastructure
{
	public interface IChangeNotifier
	{
		event EventHandler<NotificationEventArgs> Received;

		void Install();

		void Uninstall();

		void RaiseChangeNotificationEvent(NotificationEventArgs e);
	}

	public interface IAccountManager
	{
		IList<StorageAccount> Accounts { get; }

		void Save();

		void Update(StorageAccount account, StorageAccount newAccount);
	}

	public interface IPreferenceManager
	{
		IPreferences Preferences { get; }
	}

	public interface IPreferences
	{
		bool UseMultipleThreadsForUploads { get; }

		bool UseMultipleThreadsForDownloads { get; }

		int DegreeOfParallelismUploads { get; }

		int DegreeOfParallelismDownloads { get; }

		bool DisableObjectDelete { get; }
	}

	public interface IListManager
	{
		void Reset();
	}

	public interface IHierarchyManager
	{
		ICloudItem SelectedItem { get; set; }

		void ResetNode(ICloudItem item);
	}

	public interface IImageManager
	{
		ImageList SmallImageList { get; }

		ImageList LargeImageList { get; }

		bool ContainsKey(string key, bool smallIcon);

		int IndexOfKey(string key, bool smallIcon);

		void AddImage(Icon icon, string key, bool smallIcon);
	}
}
