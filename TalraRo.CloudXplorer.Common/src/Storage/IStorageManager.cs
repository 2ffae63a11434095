using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Common.Storage
{
	/// <summary>
	/// The per-provider storage API, exported with [ExportMetadata("AccountType", ...)]. owner is the
	/// parent window.
	/// </summary>
	public interface IStorageManager
	{
		Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token);

		Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback);

		Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state = null);

		Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob, UploadBehavior behavior, object state);

		Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state);

		Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<bool> callback);

		Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target);

		Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden);

		Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo);

		Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName);

		void CreateNewFolder(HandleRef owner, ICloudItem parent);

		void CreateNewContainer(HandleRef owner, ICloudItem parent);

		void ShowProperties(HandleRef owner, ICloudItem[] items);

		bool CanCopy(ICloudItem item);

		bool CanMove(ICloudItem item);

		bool CanDelete(ICloudItem item);

		bool CanRename(ICloudItem item);

		bool CanShowProperties(ICloudItem item);

		bool CanCreateNewFolder(ICloudItem item);

		bool CanCreateNewContainer(ICloudItem item);

		bool SupportsCopy(ICloudItem item);

		bool SupportsCut(ICloudItem item);

		bool SupportsPaste(ICloudItem item);

		bool SupportsContainers();

		bool SupportsSignatures();

		/// <summary>The pairs are the formats and values put on the drag data object.</summary>
		KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget);

		Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target);

		DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState = 0);

		ColumnHeader[] GetCustomColumns();

		object GetColumnValue(ICloudItem item, int columnIndex);

		int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically);

		void LoadColumns(Dictionary<StorageAccountType, List<int>> state);

		void SaveColumns(Dictionary<StorageAccountType, List<int>> state);

		ICloudItem GetChild(ICloudItem parent, string name);

		ICloudItem GetContainer(ICloudItem item);

		IStorageAccount ParseUri(string value, out string path);

		string GetAbsolutePath(ICloudItem item);

		string GetFullName(ICloudItem item);

		string GetPath(ICloudItem item);

		string GetUri(ICloudItem item);

		string GetRelativePath(ICloudBlobItem item, ICloudItem parent);

		string GetRelativePath(ICloudFolderItem item, ICloudItem parent);

		string GetSignature(ICloudItem item, DateTime? expiration, object state);
	}
}
