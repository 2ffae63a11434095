/*
 * Turns a selection of mount items into display strings for the properties dialog. The shell icon
 * and type name are fetched once, from the first item, and cached until Dispose. The size strings
 * read totals that the controller fills in, and show a calculating text while those totals are
 * null.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Mount;

namespace TalraRo.CloudXplorer.GoogleStorage.UI {
	internal class MountItemPropertiesModel {
		private ShellInfo m_shellInfo;

		public MountItemPropertiesModel(ICloudItem[] items) {
			Items = items;
		}

		public long? CalcLength { get; set; }
		public long? StoredCalcLength { get; set; }
		public ICloudItem[] Items { get; private set; }

		/// <summary>
		/// Clears the cache only when it holds an icon.
		/// </summary>
		public void Dispose() {
			if (m_shellInfo != null && m_shellInfo.Icon != null) {
				m_shellInfo.Icon.Dispose();
				m_shellInfo = null;
			}
		}

		/// <summary>
		/// Only the first call queries the shell. Folder items ask for directory attributes;
		/// anything else asks for a normal file.
		/// </summary>
		private void GetShellInfo(ICloudItem item) {
			if (m_shellInfo == null) {
				m_shellInfo = new ShellInfo() {
					Attributes = ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.Icon | ShellInfoAttributes.TypeName,
					FileAttributes = item is MountFolderItem ? FileAttributes.Directory : FileAttributes.Normal
				};

				ShellInfoHelper.GetShellInfo(item, m_shellInfo);
			}
		}

		public Icon Icon {
			get {
				if (Items.Length == 1) {
					GetShellInfo(Items[0]);
					return m_shellInfo.Icon;
				}
				return null;
			}
		}

		public string Name {
			get {
				if (Items.Length == 1) {
					return Items[0].Name;
				}
				// For example, three folders give the Folders text with 3. Two folders and a blob
				// give FoldersAndObjects with 2 and 1. Items of other types are counted by
				// neither.
				if (Items.All(x => x is MountFolderItem)) {
					return String.Format(Properties.Resources.Folders, Items.Length);
				}
				if (Items.Any(x => x is MountFolderItem)) {
					return String.Format(Properties.Resources.FoldersAndObjects,
						Items.Count(x => x is MountFolderItem),
						Items.Count(x => x is MountBlobItem));
				}
				return String.Format(Properties.Resources.Objects, Items.Length);
			}
		}

		public string TypeName {
			get {
				if (Items.Length == 1) {
					GetShellInfo(Items[0]);
					return m_shellInfo.TypeName;
				}
				return Properties.Resources.NotApplicable;
			}
		}

		public string Url {
			get {
				if (Items.Length == 1) {
					var mountItem = Items[0] as IMountItem;
					if (mountItem != null) {
						// Trailing slashes are trimmed before unescaping, so a folder path is
						// shown without its final slash.
						return Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/'));
					}
				}
				return Properties.Resources.NotApplicable;
			}
		}

		public string StoredLength {
			get {
				if (StoredCalcLength == null) {
					return Properties.Resources.Calculating;
				}
				return FormatHelper.FormatSizeEx(StoredCalcLength.Value);
			}
		}

		public string Length {
			get {
				if (CalcLength == null) {
					return Properties.Resources.Calculating;
				}
				return FormatHelper.FormatSizeEx(CalcLength.Value);
			}
		}

		public string LastModified {
			get {
				if (Items.Length == 1 && Items[0] is MountBlobItem) {
					DateTime? value = ((MountBlobItem)Items[0]).LastModifiedUtc;
					// DateTime.MinValue is treated as no date. Otherwise the UTC time is shown in
					// local time using the general format.
					if (value != null && value.Value != DateTime.MinValue) {
						return value.Value.ToLocalTime().ToString("G");
					}
				}
				return Properties.Resources.NotApplicable;
			}
		}
	}
}
