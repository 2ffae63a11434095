/*
 * Helpers that map S3 object names to local paths and compare names for sorting. GetTargetObject
 * and GetTargetFolder start at a bucket or folder item and walk a relative name down through
 * folder references. ObjectNameToFileName turns an object key into a relative Windows path,
 * replacing characters not allowed in file names with underscores.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Helpers
{
    internal static class ObjectHelper
    {
        [DllImport("shlwapi.dll", EntryPoint = "StrCmpLogicalW", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);

        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            var stringBuilder = new StringBuilder(value);

            foreach (char c in charsToReplace)
            {
                stringBuilder.Replace(c, '_');
            }

            return stringBuilder.ToString();
        }

        public static int CompareNamesIgnoreCase(string name1, string name2, bool sortAlphabetically)
        {
            // StrCmpLogicalW compares without regard to case and orders digit runs by numeric
            // value, so "file2" sorts before "file10"; the alphabetic mode puts "file10" first.
            return sortAlphabetically ? String.Compare(name1, name2, true) : StrCmpLogicalW(name1, name2);
        }

        public static S3Object GetTargetObject(this ICloudItem target, string relativeName)
        {
            // An empty name yields one empty segment, so an object reference with an empty name is
            // returned from the target itself.
            var splitted = String.IsNullOrEmpty(relativeName) ? new[] { String.Empty } : relativeName.Split('/');

            if (splitted.Length == 1)
            {
                // The target must be a BucketItem or a FolderItem; any other type fails the
                // FolderItem cast.
                return target is BucketItem ? ((BucketItem)target).Bucket.GetObjectReference(splitted[0]) : ((FolderItem)target).Folder.GetObjectReference(splitted[0]);
            }

            // Example: "a/b/c.txt" gives folder a, then folder b inside it, then object c.txt in
            // b.
            S3Folder folder = target is BucketItem ? ((BucketItem)target).Bucket.GetFolderReference(splitted[0]) : ((FolderItem)target).Folder.GetFolderReference(splitted[0]);

            for (int i = 1; i < splitted.Length - 1; i++)
            {
                folder = folder.GetFolderReference(splitted[i]);
            }

            return folder.GetObjectReference(splitted[splitted.Length - 1]);
        }

        public static string ObjectNameToFileName(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            // Empty segments are dropped, so "a//b" and "a\\b" both give two parts.
            var parts = value.Split(new[] { Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            // Folder segments and the last segment both use the stricter file-name set.
            for (int i = 0; i < parts.Length - 1; i++)
            {
                parts[i] = ReplaceInvalidChars(parts[i], Path.GetInvalidFileNameChars());
            }

            parts[parts.Length - 1] = ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars());

            // Segments made only of dots and spaces would refer to the current or parent folder.
            for (int i = 0; i < parts.Length; i++)
            {
                // Example: ".." and " . " each become "_", while "a.b" is kept.
                if (parts[i].Trim('.', ' ').Length == 0)
                {
                    parts[i] = "_";
                }
            }

            return String.Join(Path.DirectorySeparatorChar.ToString(), parts);
        }

        public static S3Folder GetTargetFolder(this ICloudItem target, string path)
        {
            // Each segment descends one folder level; "x\\y" from a bucket returns folder y inside
            // folder x.
            string[] parts = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            object dir = target is BucketItem ? (object)((BucketItem)target).Bucket : ((FolderItem)target).Folder;

            foreach (string name in parts)
            {
                dir = dir is S3Bucket ? ((S3Bucket)dir).GetFolderReference(name) : ((S3Folder)dir).GetFolderReference(name);
            }

            return (S3Folder)dir;
        }
    }
}
