/*
 * Converts file names between their local form and their share form, and resolves relative paths
 * against a share item or folder item. Paths are split on both separator characters. For the share
 * they are rejoined with '/'; for local files they are rejoined with the platform separator, with
 * invalid characters replaced by '_'. GetTargetFolder and GetTargetFile walk the path segments
 * from a ShareItem or FolderItem down through folder references, without contacting the service.
 * SetFileTimes and Delete wrap file-system calls and ignore the failures they catch.
 */
using System;
using System.IO;
using System.Text;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Helpers
{
    internal static class FileHelper
    {
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            var sb = new StringBuilder(value);
            foreach (var c in charsToReplace)
            {
                // Each listed character becomes '_'; for example, if ':' is in the set, 'a:b'
                // gives 'a_b'.
                sb.Replace(c, '_');
            }
            return sb.ToString();
        }

        public static void SetFileTimes(string path, DateTime? value)
        {
            try
            {
                if (value != null)
                {
                    // Creation time and last write time both receive the same UTC value; a null
                    // value leaves the file untouched.
                    System.IO.File.SetCreationTimeUtc(path, value.Value);
                    System.IO.File.SetLastWriteTimeUtc(path, value.Value);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // ignore
            }
        }

        public static void Delete(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception)
            {
                // ignore
            }
        }

        public static string AdjustFileName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Leading, trailing and doubled separators produce empty segments, which are removed,
            // so segments a and b separated by two backslashes become 'a/b'.
            var v = value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", v);
        }

        public static string AdjustLocalFileName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            var parts = value.Split(new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            // Folder segments get the invalid path characters replaced; the last segment, loop
            // excluded, gets the stricter set of invalid file name characters.
            for (int i = 0; i < parts.Length - 1; i++)
            {
                parts[i] = ReplaceInvalidChars(parts[i], Path.GetInvalidPathChars());
            }

            // The final segment is treated as the file name.
            parts[parts.Length - 1] = ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars());

            return string.Join(new string(Path.DirectorySeparatorChar, 1), parts);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            // Trailing separators are trimmed so that the +1 below skips exactly one separator;
            // for example, relativeTo C:\data\ and FullName C:\data\x\y.txt give x\y.txt.
            relativeTo = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1);
            }
            // An item equal to relativeTo, or outside it, yields an empty string.
            return string.Empty;
        }

        public static Folder GetTargetFolder(ICloudItem target, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                // With no path, the target must be a FolderItem; the cast throws for any other
                // item type.
                return ((FolderItem)target).Folder;
            }

            // StringSplitOptions.None keeps empty segments and passes them on;
            // Share.GetFolderReference throws for an empty name.
            var parts = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.None);

            object result = target is ShareItem ? ((ShareItem)target).Share : ((FolderItem)target).Folder;
            foreach (var part in parts)
            {
                // After the first step the result is always a Folder, so only the first segment is
                // resolved through the share.
                result = result is Share ? ((Share)result).GetFolderReference(part) : ((Folder)result).GetFolderReference(part);
            }
            return (Folder)result;
        }

        public static Infrastructure.File GetTargetFile(ICloudItem target, string relativeName)
        {
            // Unlike GetTargetFolder, this method splits only on '/'; for example, 'a/b/c.txt'
            // resolves folder a, then folder b, then file c.txt.
            var parts = relativeName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                // A single segment names a file directly under the target.
                return ((target is ShareItem) ? ((ShareItem)target).Share.GetFileReference(parts[0]) : ((FolderItem)target).Folder.GetFileReference(parts[0]));
            }

            var dirRef = (target is ShareItem) ? ((ShareItem)target).Share.GetFolderReference(parts[0]) : ((FolderItem)target).Folder.GetFolderReference(parts[0]);
            for (int i = 1; i < parts.Length - 1; i++)
            {
                dirRef = dirRef.GetFolderReference(parts[i]);
            }
            return dirRef.GetFileReference(parts[parts.Length - 1]);
        }
    }
}
