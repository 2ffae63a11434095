/*
 * Converts between local paths and bucket object names. Remote names get forward slashes, and
 * local names get sanitised segments. It computes a path relative to a root folder and walks a
 * slash-separated name from a bucket or folder item down to a file or folder reference. It also
 * stamps file times and deletes local files, ignoring any failure.
 */
using System;
using System.IO;
using System.Text;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.Helpers
{
    internal static class FileHelper
    {
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            var builder = new StringBuilder(value);
            foreach (char ch in charsToReplace)
            {
                // Each listed character becomes an underscore, in one pass per character.
                builder.Replace(ch, '_');
            }
            return builder.ToString();
        }

        public static void SetFileTimes(string path, DateTime? value)
        {
            if (value != null)
            {
                // Creation time and last-write time get the same UTC value, and a null value
                // leaves the file untouched.
                System.IO.File.SetCreationTimeUtc(path, value.Value);
                System.IO.File.SetLastWriteTimeUtc(path, value.Value);
            }
        }

        public static void Delete(string path)
        {
            // Deletion is best effort: any exception is swallowed.
            try
            {
                System.IO.File.Delete(path);
            }
            catch (Exception) { }
        }

        public static string AdjustFileName(string value)
        {
            if(string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            // Empty segments are dropped, so leading, trailing and doubled separators vanish.
            // Example: "\a\\b\c.txt" becomes "a/b/c.txt".
            string[] parts = value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar },
                                         StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", parts);
        }

        public static string AdjustLocalFileName(string value)
        {
            if(string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            var parts = value.Split(new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar },
                                         StringSplitOptions.RemoveEmptyEntries);
            // Directory segments use the path-invalid set. Only the last segment uses the stricter
            // file-name set.
            for(int i = 0; i < parts.Length - 1; i++)
            {
                parts[i] = ReplaceInvalidChars(parts[i], Path.GetInvalidPathChars());
            }
            parts[parts.Length - 1] = ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars());
            return string.Join(new string(Path.DirectorySeparatorChar, 1), parts);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            relativeTo = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The comparison ignores case under the current culture. A path equal to the root
            // returns an empty string. Example: "C:\data\" trims to "C:\data", so
            // "C:\data\x\y.txt" gives "x\y.txt".
            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1); //Strip directory separator
            }
            return string.Empty;
        }

        public static B2File GetTargetObject(ICloudItem target, string relativeName)
        {
            // A null or empty name becomes one empty segment, so it resolves to a file with an
            // empty name directly under the target.
            var parts = string.IsNullOrEmpty(relativeName) ? new[]{string.Empty} : relativeName.Split('/');
            if(parts.Length == 1)
            {
                // Any target that isn't a BucketItem is cast to FolderItem.
                return target is BucketItem 
                    ? ((BucketItem)target).Bucket.GetFileReference(parts[0]) 
                    : ((FolderItem)target).Folder.GetFileReference(parts[0]);
            }
            //Complex path
            B2Folder folder = target is BucketItem 
                ? ((BucketItem)target).Bucket.GetFolderReference(parts[0]) 
                : ((FolderItem)target).Folder.GetFolderReference(parts[0]);
            // The first segment was resolved from the target, the middle segments descend one
            // folder each, and the last segment names the file. Example: "a/b/c.txt" gives folder
            // a, then b, then file c.txt.
            for(int i = 1; i < parts.Length - 1; i++)
            {
                folder = folder.GetFolderReference(parts[i]);
            }
            return folder.GetFileReference(parts[parts.Length - 1]);
        }

        public static B2Folder GetTargetFolder(ICloudItem target, string path)
        {
            // Unlike GetTargetObject, this splits on local separators and drops empty segments.
            var parts = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            object o = target is BucketItem
                           ? (object)((BucketItem)target).Bucket 
                           : (object)((FolderItem)target).Folder;
            foreach(string part in parts)
            {
                // The variable holds either a bucket or a folder, so each step branches on its
                // current type.
                o = o is B2Bucket
                        ? (object)((B2Bucket)o).GetFolderReference(part) 
                        : (object)((B2Folder)o).GetFolderReference(part);
            }
            return (B2Folder)o;
        }
    }
}
