/*
 * Converts between blob names and local file names and resolves blob and folder references beneath
 * a container or folder item. Names are compared either by the Windows shell's logical ordering or
 * by a plain case-insensitive comparison. GetTargetFolder and GetTargetBlob walk a relative path
 * one segment at a time. They start from the container or folder wrapped by the target item and
 * take one folder reference per segment.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    internal static class BlobHelper
    {
        /// <summary>
        /// The shell's logical comparison ignores case and compares digit runs as numbers, so
        /// "file2" sorts before "file10".
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        static extern int StrCmpLogicalW(string psz1, string psz2);

        /// <summary>
        /// Every listed character becomes '_'. For example, "a|b" becomes "a_b" when '|' is in the
        /// list.
        /// </summary>
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            StringBuilder v = new StringBuilder(value);
            foreach (char c in charsToReplace)
            {
                v.Replace(c, '_');
            }
            return v.ToString();
        }

        /// <summary>
        /// When sortAlphabetically is false, the shell's logical ordering is used. When it is true,
        /// the comparison is culture-aware and ignores case.
        /// </summary>
        public static int CompareNamesIgnoreCase(string name1, string name2, bool sortAlphabetically)
        {
            if (!sortAlphabetically)
            {
                return StrCmpLogicalW(name1, name2);
            }
            else
            {
                return string.Compare(name1, name2, true);
            }
        }

        /// <summary>
        /// Both separators split the name and empty segments are dropped, so leading, trailing or
        /// doubled slashes disappear. Directory segments lose only the characters that are invalid
        /// anywhere in a path. The last segment also loses the characters that are invalid in file
        /// names, so "a/b:c" becomes "a\b_c" on Windows.
        /// </summary>
        public static string BlobNameToFileName(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");

            string[] parts = value.Split(new char[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                parts[i] = ReplaceInvalidChars(parts[i], Path.GetInvalidPathChars());
            }
            parts[parts.Length - 1] = ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars());

            return string.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        /// <summary>
        /// Each path segment descends one level, starting from the container or folder of the
        /// target. A target that is neither a ContainerItem nor a FolderItem fails the cast. This
        /// split keeps empty segments, unlike the one in GetTargetBlob.
        /// </summary>
        public static Folder GetTargetFolder(ICloudItem target, string path)
        {
            string[] parts = string.IsNullOrEmpty(path) ? new string[] { } : path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            object tmp = (target is ContainerItem) ? (object)((ContainerItem)target).Container : ((FolderItem)target).Folder;
            foreach (string part in parts)
            {
                tmp = (tmp is Container) ? ((Container)tmp).GetFolderReference(part) : ((Folder)tmp).GetFolderReference(part);
            }
            return (Folder)tmp;
        }

        /// <summary>
        /// The name is split on '/' only and empty parts are dropped. A single part is a blob
        /// directly under the target. Otherwise the first part is a folder under the target, the
        /// middle parts are nested folders and the last part is the blob, so "a/b/c.txt" resolves
        /// through folder a and folder b to blob c.txt.
        /// </summary>
        public static Blob GetTargetBlob(ICloudItem target, string relativeName, BlobType blobType)
        {
            string[] parts = relativeName.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                return (target is ContainerItem) ?
                    ((ContainerItem)target).Container.GetBlobReference(blobType, parts[0]) :
                    ((FolderItem)target).Folder.GetBlobReference(blobType, parts[0]);
            }
            else
            {
                Folder tmp = (target is ContainerItem) ?
                    ((ContainerItem)target).Container.GetFolderReference(parts[0]) :
                    ((FolderItem)target).Folder.GetFolderReference(parts[0]);
                for (int i = 1; i < parts.Length - 1; i++)
                {
                    tmp = tmp.GetFolderReference(parts[i]);
                }
                return tmp.GetBlobReference(blobType, parts[parts.Length - 1]);
            }
        }
    }
}
