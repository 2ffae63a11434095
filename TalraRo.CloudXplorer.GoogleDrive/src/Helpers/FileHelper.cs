/*
 * Converts between local and Drive path forms and resolves Drive references from relative paths.
 * Local names are split on both separator characters, and invalid characters are replaced with
 * underscores. Drive-relative names use forward slashes, which AdjustFileName produces and
 * GetTargetFile splits on. GetTargetFolder and GetTargetFile walk path components from either an
 * account root, through a new GoogleDriveStorage, or a FolderItem's Folder, chaining
 * GetFolderReference calls.
 */
using System;
using System.IO;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.Helpers
{
    internal static class FileHelper
    {
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(value);
            foreach (char c in charsToReplace)
            {
                builder.Replace(c, '_');
            }

            return builder.ToString();
        }

        /// <summary>
        /// A null value leaves both times unchanged. Only ArgumentOutOfRangeException is swallowed,
        /// so other I/O errors still reach the caller.
        /// </summary>
        public static void SetFileTimes(string path, DateTime? value)
        {
            try
            {
                if (value != null)
                {
                    System.IO.File.SetCreationTimeUtc(path, value.Value);
                    System.IO.File.SetLastWriteTimeUtc(path, value.Value);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // Ignore file set time errors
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
                // Ignore errors on deletion
            }
        }

        public static string AdjustLocalFileName(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Empty entries are dropped, so doubled, leading and trailing separators vanish.
            // Directory parts lose only invalid path characters, while the last part also loses
            // characters invalid in file names: a//b:c becomes a\b_c on Windows.
            string[] components = value.Split(new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < (components.Length - 1); ++i)
            {
                components[i] = ReplaceInvalidChars(components[i], Path.GetInvalidPathChars());
            }

            components[components.Length - 1] = ReplaceInvalidChars(components[components.Length - 1], Path.GetInvalidFileNameChars());
            return String.Join(new string(Path.DirectorySeparatorChar, 1), components);
        }

        public static string AdjustFileName(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Normalises to the forward-slash form: \a\\b\ becomes a/b.
            string[] components = value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return String.Join("/", components);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            // Trailing separators are trimmed so the Substring below skips exactly one separator:
            // C:\data\x\y.txt relative to C:\data\ gives x\y.txt. A path that does not start with
            // the prefix (ignoring case) and run past it gives an empty string.
            relativeTo = relativeTo.TrimEnd(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1);
            }

            return string.Empty;
        }

        public static Folder GetTargetFolder(ICloudItem target, string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return ((FolderItem)target).Folder;
            }

            string[] components = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            // A null current folder stands for the account root, so the first component comes from
            // the storage and later ones from the previous folder: a\b under an account resolves
            // to storage folder a, then its child b.
            object currentFolder = target is AccountItem ? null : ((FolderItem)target).Folder;
            foreach (string component in components)
            {
                currentFolder = currentFolder != null ? ((Folder)currentFolder).GetFolderReference(component) : new GoogleDriveStorage(target.StorageAccount).GetFolderReference(component);
            }

            return (Folder)currentFolder;
        }

        public static Infrastructure.File GetTargetFile(ICloudItem target, string relativeName)
        {
            string[] components = relativeName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (components.Length == 1)
            {
                return target is AccountItem ? new GoogleDriveStorage(target.StorageAccount).GetFileReference(components[0]) : ((FolderItem)target).Folder.GetFileReference(components[0]);
            }

            // For a/b/c.txt, folder a comes from the target, the loop adds b, and c.txt is taken
            // from b. A single component is looked up directly in the target.
            Folder currentFolder = target is AccountItem ? new GoogleDriveStorage(target.StorageAccount).GetFolderReference(components[0]) : ((FolderItem)target).Folder.GetFolderReference(components[0]);
            for (int i = 1; i < components.Length - 1; ++i)
            {
                currentFolder = currentFolder.GetFolderReference(components[i]);
            }

            return currentFolder.GetFileReference(components[components.Length - 1]);
        }
    }
}
