/*
 * Path and name helpers for moving files between the local disk and OneDrive. Local names are
 * split on both separator characters and their invalid characters are replaced with underscores.
 * Remote names are rebuilt with forward slashes. GetTargetFolder and GetTargetFile walk a relative
 * path one segment at a time, starting from the storage root for an account item or from the
 * folder of a folder item. SetFileTimes and Delete are best-effort and swallow their failures.
 */
using System;
using System.IO;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;
using Folder = TalraRo.CloudXplorer.OneDrive.Infrastructure.Folder;

namespace TalraRo.CloudXplorer.OneDrive.Helpers
{
    internal static class FileHelper
    {
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            StringBuilder sb = new StringBuilder(value);

            foreach (var ch in charsToReplace)
            {
                // Every occurrence of each listed character becomes '_', so "a:b?.txt" under
                // file-name rules becomes "a_b_.txt".
                sb.Replace(ch, '_');
            }

            return sb.ToString();
        }

        public static void SetFileTimes(String path, DateTime? value)
        {
            try
            {
                if (value.HasValue)
                {
                    // Creation and last-write times both get the same UTC value. A null value
                    // leaves the file untouched, and an out-of-range date is ignored.
                    File.SetCreationTimeUtc(path, value.Value);
                    File.SetLastWriteTimeUtc(path, value.Value);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
            }
        }

        public static void Delete(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces parts of the specified path so it can be presented to the user as a valid local path.
        /// A valid local path contains no invalid directory or file name characters.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AdjustLocalFileName(this string value)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentNullException("value");

            // Empty segments are dropped, so "a//b\c" becomes a, b and c, and leading or trailing
            // separators disappear from the result.
            String[] stringArray = value.Split(new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            for (int c = 0; c < stringArray.Length - 1; c++)
            {
                // Every segment except the last is a directory and uses the looser path-character
                // rules; the last uses the stricter file-name rules.
                stringArray[c] = ReplaceInvalidChars(stringArray[c], Path.GetInvalidPathChars());
            }

            stringArray[stringArray.Length - 1] = ReplaceInvalidChars(stringArray[stringArray.Length - 1], Path.GetInvalidFileNameChars());

            return String.Join(new String(Path.DirectorySeparatorChar, 1), stringArray);
        }

        /// <summary>
        /// Replaces all directory separator characters in the specified file name
        /// with forward slashes (/).
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string AdjustFileName(this string value)
        {
            if (String.IsNullOrEmpty(value))
                throw new ArgumentNullException("value");

            // For example, "dir\sub/file.txt" becomes "dir/sub/file.txt", and doubled or edge
            // separators are dropped.
            String[] stringArray = value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return String.Join("/", stringArray);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            relativeTo = relativeTo.TrimEnd(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            // For example, "C:\data\x\a.txt" relative to "C:\data\" trims the base to "C:\data"
            // and returns "x\a.txt". A path equal to the base, or one not under it, yields an
            // empty string.
            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1);
            }

            return String.Empty;
        }

        public static Folder GetTargetFolder(this ICloudItem target, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return ((FolderItem)target).Folder;
            }

            var segments = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            object currentFolder = target is AccountItem ? null : ((FolderItem)target).Folder;
            foreach (var segment in segments)
            {
                // For an account target, the first segment comes from the storage root; each later
                // segment is looked up beneath the previous folder.
                currentFolder = currentFolder == null ? new Infrastructure.OneDriveStorage(target.StorageAccount).GetFolderReference(segment) : ((Folder)currentFolder).GetFolderReference(segment);
            }

            return (Folder)currentFolder;
        }

        public static Infrastructure.File GetTargetFile(this ICloudItem target, string relativeName)
        {
            // Only forward slashes split here, matching names built by AdjustFileName; for
            // example, "a/b/c.txt" gives folders a and b and file c.txt.
            var relativePath = relativeName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (relativePath.Length == 1)
            {
                return target is AccountItem ? new Infrastructure.OneDriveStorage(target.StorageAccount).GetFileReference(relativePath[0])
                                            : ((FolderItem)target).Folder.GetFileReference(relativePath[0]);
            }

            Folder folder = target is AccountItem ? new Infrastructure.OneDriveStorage(target.StorageAccount).GetFolderReference(relativePath[0])
                                                                          : ((FolderItem)target).Folder.GetFolderReference(relativePath[0]);

            // The loop starts at 1 because the first segment was resolved above, and it stops
            // before the last segment, which is the file name.
            for (int i = 1; i < relativePath.Length - 1; i++)
            {
                folder = folder.GetFolderReference(relativePath[i]);
            }

            return folder.GetFileReference(relativePath[relativePath.Length - 1]);
        }
    }
}
