/*
 * Converts between local and cloud path forms and resolves cloud folder and file references from
 * relative paths. Local names get invalid characters replaced with underscores, and cloud names
 * use '/' separators. Paths are resolved from the storage root when the target is an account, and
 * from the folder's own reference when it is a folder. The remaining helpers set file times and
 * delete files, ignoring the failures they catch.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Helpers
{
    using System;
    using System.IO;
    using System.Text;
    using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
    using TalraRo.CloudXplorer.Common.Storage;
    using File = TalraRo.CloudXplorer.CloudDrive.Infrastructure.File;

    internal static class FileHelper
    {
        /// <summary>
        /// Each listed character is replaced with '_' throughout the string.
        /// </summary>
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            var builder = new StringBuilder(value);

            foreach (var ch in charsToReplace)
            {
                builder.Replace(ch, '_');
            }

            return builder.ToString();
        }

        public static string AdjustLocalFileName(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // RemoveEmptyEntries drops leading, trailing and doubled separators, so a rooted path
            // loses its root.
            var parts = value.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            for (var i = 0; i < parts.Length - 1; i++)
            {
                // Directory segments are checked against invalid path characters, and the last
                // segment against the stricter file-name set. For example, "dir/a?b.txt" becomes
                // "dir\a_b.txt".
                parts[i] = ReplaceInvalidChars(parts[i], Path.GetInvalidPathChars());
            }

            parts[parts.Length - 1] = ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars());

            return String.Join(new string(new char[] { Path.DirectorySeparatorChar }), parts);
        }

        public static string AdjustFileName(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Either separator is accepted and empty segments are dropped, so "a\\b//c" becomes
            // "a/b/c".
            var parts = value.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            return String.Join("/", parts);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            // Trailing separators are trimmed so the single character skipped below is the
            // separator. For example, with "C:\data\" and "C:\data\a\b.txt" the result is
            // "a\b.txt".
            relativeTo = relativeTo.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1);
            }

            // An empty string is returned when the path is not under relativeTo or equals it.
            return String.Empty;
        }

        public static void SetFileTimes(string path, DateTime? value)
        {
            try
            {
                if (value.HasValue)
                {
                    // Both creation and last-write times get the same UTC value; a null value
                    // leaves the file unchanged.
                    System.IO.File.SetCreationTimeUtc(path, value.Value);
                    System.IO.File.SetLastWriteTimeUtc(path, value.Value);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                 // IGNORE
            }
        }

        public static Folder GetTargetFolder(ICloudItem target, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                // With no path, the target itself is the destination: null stands for the account
                // root, otherwise the folder's own reference. Any target that is not an
                // AccountItem is cast to FolderItem.
                return target is AccountItem ? null : ((FolderItem)target).Folder;
            }

            var folders = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            Folder folder = target is AccountItem ? null : ((FolderItem)target).Folder;

            foreach (var child in folders)
            {
                if (folder == null)
                {
                    // The first segment under an account is resolved from the storage root; later
                    // segments chain from the previous folder.
                    folder = new CloudDriveStorage(target.StorageAccount).GetFolderReference(child);
                }
                else
                {
                    folder = folder.GetFolderReference(child);
                }
            }

            return folder;
        }

        public static File GetTargetFile(ICloudItem item, string relativeName)
        {
            // The name must use '/' separators, as produced by AdjustFileName; a single part is a
            // file directly in the target.
            var parts = relativeName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 1)
            {
                if (item is AccountItem)
                {
                    return new CloudDriveStorage(item.StorageAccount).GetFileReference(parts[0]);
                }
                else
                {
                    return ((FolderItem)item).Folder.GetFileReference(parts[0]);
                }
            }

            {
                // For "a/b/c.txt" this resolves folder a, then b in the loop, and then file c.txt.
                var folder = item is AccountItem ? new CloudDriveStorage(item.StorageAccount).GetFolderReference(parts[0]) : ((FolderItem)item).Folder.GetFolderReference(parts[0]);

                for (var i = 1; i < parts.Length - 1; i++)
                {
                    folder = folder.GetFolderReference(parts[i]);
                }

                return folder.GetFileReference(parts[parts.Length - 1]);
            }
        }

        public static void Delete(string path)
        {
            try
            {
                // Any failure, such as a missing or locked file, is swallowed.
                System.IO.File.Delete(path);
            }
            catch (Exception)
            {
                // ignore
            }
        }
    }
}
