/*
 * Converts local file paths to slash-separated blob names and back, and resolves a relative blob
 * name into a blob reference under a container or directory. It also formats byte counts for
 * display and reads length, modification time and shell icon data for blob list items.
 * GetShellInfo adds each new icon to the caller's image list, keyed by icon index.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.Helpers
{
	internal static class BlobHelper
	{
		private static string ReplaceInvalidChars(string value, char[] charsToReplace)
		{
			StringBuilder sb = new StringBuilder(value);
			foreach (char ch in charsToReplace)
			{
				sb.Replace(ch, '_');
			}
			return sb.ToString();
		}

		public static string FileNameToBlobName(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentNullException("value");
			}
			// Both separator kinds split the path and empty pieces are dropped, so "\a\\b\c.txt"
			// becomes "a/b/c.txt" with no leading or doubled slash.
			string[] parts = value.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
			return string.Join("/", parts);
		}

		public static string BlobNameToFileName(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				throw new ArgumentNullException("value");
			}
			string[] parts = value.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			// Every segment but the last is a directory name and only loses characters invalid in
			// paths. The last is the file name and gets the stricter file-name set, so "dir/a:b"
			// becomes "dir\a_b" on Windows.
			for (int i = 0; i < parts.Length - 1; i++)
			{
				parts[i] = ReplaceInvalidChars(parts[i], Path.GetInvalidPathChars());
			}
			parts[parts.Length - 1] = ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars());
			return string.Join(new string(Path.DirectorySeparatorChar, 1), parts);
		}

		/// <summary>
		/// Cuts the base plus one separator off the front of value: "C:\data\" trims to 7
		/// characters, so "C:\data\x\y.txt" yields "x\y.txt". The prefix is never compared, so
		/// value must start with relativeTo.
		/// </summary>
		public static string GetRelativePath(string value, string relativeTo)
		{
			relativeTo = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (value.Length > relativeTo.Length)
			{
				return value.Substring(relativeTo.Length + 1);
			}
			return string.Empty;
		}

		/// <summary>
		/// target must be a Container or a BlobDirectory, or the cast fails. For "a/b/c.vhd",
		/// directory a comes from target, then b, and c.vhd is returned as a blob of the requested
		/// type.
		/// </summary>
		public static Blob GetTargetBlob(object target, string relativeName, bool asPageBlob)
		{
			string[] parts = relativeName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 1)
			{
				if (target is Container)
				{
					return ((Container)target).GetBlobReference(asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob, parts[0]);
				}
				else
				{
					return ((BlobDirectory)target).GetBlobReference(asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob, parts[0]);
				}
			}
			else
			{
				BlobDirectory dir = target is Container ? ((Container)target).GetDirectoryReference(parts[0]) : ((BlobDirectory)target).GetDirectoryReference(parts[0]);
				for (int i = 1; i < parts.Length - 1; i++)
				{
					dir = dir.GetDirectoryReference(parts[i]);
				}
				return dir.GetBlobReference(asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob, parts[parts.Length - 1]);
			}
		}

		public static string FormatSizeEx(long size)
		{
			if (size < 0)
			{
				size = 0;
			}

			// N with precision 00 groups thousands with no decimals, so 1536 shows 1 in the
			// kilobyte part and 1,536 in parentheses under an en-US culture.
			return string.Format(CultureInfo.CurrentCulture, "{0} ({1} {2})", FormatSize(size, false), size.ToString("N00", CultureInfo.CurrentCulture), Resources.Bytes);
		}

		public static string FormatSize(long size, bool kbOnly)
		{
			if (size < 0)
			{
				size = 0;
			}

			// Whole kilobytes, truncated, with 0 to 1023 bytes raised to 1, so 0 and 1023 both
			// show 1 KB. Larger sizes use float division with two decimals, so 5,000,000 bytes
			// shows 4.77 MB.
			if (kbOnly || size < 1048576)
			{
				return string.Join(" ", (size / 1024 + (size < 1024 ? 1 : 0)).ToString("N0", CultureInfo.CurrentCulture), Resources.KB);
			}
			else if (size < 1073741824)
			{
				return string.Join(" ", (size / 1048576f).ToString("N2", CultureInfo.CurrentCulture), Resources.MB);
			}
			else
			{
				return string.Join(" ", (size / 1073741824f).ToString("N2", CultureInfo.CurrentCulture), Resources.GB);
			}
		}

		/// <summary>
		/// Any item that is not a Blob, such as a directory, reports -1.
		/// </summary>
		public static long GetBlobLength(IBlobItem item)
		{
			Blob blob = item as Blob;
			if (blob != null)
			{
				return blob.Properties.Length;
			}
			else
			{
				return -1;
			}
		}

		public static DateTime GetBlobLastModifiedUtc(IBlobItem item)
		{
			Blob blob = item as Blob;
			if (blob != null)
			{
				return blob.Properties.LastModifiedUtc;
			}
			else
			{
				return DateTime.MinValue;
			}
		}

		public static ShellInfo GetShellInfo(IBlobItem item, ImageList images, bool smallIcon)
		{
			ShellInfo shellInfo = new ShellInfo()
				{
					FileAttributes = item is BlobDirectory ? FileAttributes.Directory : FileAttributes.Normal,
					Attributes = ShellInfoAttributes.SysIconIndex | ShellInfoAttributes.TypeName | ShellInfoAttributes.DisplayName | ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.LastModified | ShellInfoAttributes.Size
				};

			if (smallIcon)
			{
				if (images != null)
				{
					shellInfo.Attributes |= ShellInfoAttributes.SmallIcon;
				}
			}

			try
			{
				ShellInfoHelper.GetShellInfo(item, shellInfo);

				if (images != null)
				{
					int imageIndex = shellInfo.IconIndex;

					if (imageIndex >= 0)
					{
						// Image keys are the icon index in invariant text, so an icon is fetched
						// and added only the first time its index appears.
						if (!images.Images.ContainsKey(imageIndex.ToString(CultureInfo.InvariantCulture)))
						{
							// there is no image - get the icon itself

							shellInfo.Attributes = ShellInfoAttributes.Icon | ShellInfoAttributes.UseFileAttributes;
							if (smallIcon)
							{
								shellInfo.Attributes |= ShellInfoAttributes.SmallIcon;
							}
							ShellInfoHelper.GetShellInfo(item, shellInfo);

							if (shellInfo.Icon != null)
							{
								ImageListHelper.AddIconToImageList(images, shellInfo.Icon, shellInfo.IconIndex, smallIcon);
								shellInfo.Icon.Dispose();
								shellInfo.Icon = null;
							}
						}
					}
				}

				return shellInfo;
			}
			catch (Exception ex)
			{
				// Critical exceptions are rethrown; any other failure is swallowed and the method
				// returns null, which callers must handle.
				if (ExceptionHelper.IsExceptionCritical(ex))
				{
					throw;
				}
			}

			return null;
		}
	}
}
