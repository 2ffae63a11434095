/*
 * Path utilities for transfers. They clean names for the local disk and turn local relative paths
 * into slash-separated remote names. They also resolve a relative path under a target account or
 * folder into Folder and File references, one segment at a time, starting from a DataLakeStorage
 * root for an AccountItem and from the item's Folder for a FolderItem.
 */
using TalraRo.CloudXplorer.Common.Storage;

using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;

using System;
using System.IO;
using System.Text;

namespace TalraRo.CloudXplorer.Azure.DataLake.Helpers
{
    static class FileHelper
    {
        /// <summary>
        /// Each listed character becomes an underscore; for example "a:b" with ':' in the list
        /// becomes "a_b".
        /// </summary>
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            StringBuilder sb = new StringBuilder(value);
            foreach(char c in charsToReplace)
            {
                sb.Replace(c, '_');
            }

            return sb.ToString();
        }

        /// <summary>
        /// Creation and last-write times both get the same UTC value; a null value leaves the file
        /// untouched, and a date the file system rejects is skipped.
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
                //ignore
            }
        }

        /// <summary>
        /// Best effort: any failure, such as a missing or locked file, is swallowed.
        /// </summary>
        public static void Delete(string path)
        {
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception)
            { //ignore
            }
        }

        public static string AdjustLocalFileName(string value)
        {
            if(String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Directory segments are cleaned with the invalid path characters and only the last
            // segment with the stricter file-name set; empty segments vanish, so "a//b/" becomes
            // a\b on Windows.
            string[] tokens = value.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < tokens.Length - 1; i++)
            {
                tokens[i] = ReplaceInvalidChars(tokens[i], Path.GetInvalidPathChars());
            }
            tokens[tokens.Length - 1] = ReplaceInvalidChars(tokens[tokens.Length - 1], Path.GetInvalidFileNameChars());

            return String.Join(Path.DirectorySeparatorChar.ToString(), tokens);
        }

        public static string AdjustFileName(string value)
        {
            if(String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Example: "dir\sub\file.txt" becomes "dir/sub/file.txt"; leading, trailing and
            // doubled separators are dropped.
            string[] tokens = value.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return String.Join("/", tokens);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            // Trailing separators are trimmed so the +1 below skips exactly one separator: for
            // relativeTo C:\data\ and C:\data\x\y.txt the result is x\y.txt. A path that does not
            // start with relativeTo, or equals it, gives an empty string.
            relativeTo = relativeTo.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });

            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1);
            }
            else
            {
                return String.Empty;
            }
        }

        public static Folder GetTargetFolder(ICloudItem target, string path)
        {
            if(String.IsNullOrEmpty(path))
            {
                return ((FolderItem)target).Folder;
            }

            string[] tokens = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            Folder folder = (target is AccountItem) ? null : ((FolderItem)target).Folder;
            foreach(string token in tokens)
            {
                // The first segment under an account target comes from the storage root; each
                // later one comes from the previous folder.
                folder = (folder == null) ? new DataLakeStorage(target.StorageAccount).GetFolderReference(token) : folder.GetFolderReference(token);
            }

            return folder;
        }

        public static Infrastructure.File GetTargetFile(ICloudItem target, string relativeName)
        {
            // relativeName uses '/' separators, as AdjustFileName produces; the last segment is
            // the file and the others are folders, so a/b/c.txt resolves folder a, then b, then
            // file c.txt.
            string[] tokens = relativeName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if(tokens.Length == 1)
            {
                if(target is AccountItem)
                {
                    return new DataLakeStorage(target.StorageAccount).GetFileReference(tokens[0]);
                }
                else
                {
                    return ((FolderItem)target).Folder.GetFileReference(tokens[0]);
                }
            }
            else
            {
                Folder folder = (target is AccountItem) ? new DataLakeStorage(target.StorageAccount).GetFolderReference(tokens[0]) : ((FolderItem)target).Folder.GetFolderReference(tokens[0]);
                for(int i = 1; i < tokens.Length - 1; i++)
                {
                    folder = folder.GetFolderReference(tokens[i]);
                }

                return folder.GetFileReference(tokens[tokens.Length - 1]);
            }
        }
    }
}
