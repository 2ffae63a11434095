using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.Helpers
{
    /// <summary>
    /// Object helper functions.
    /// </summary>
    internal static class ObjectHelper
    {
#region Destkop

        /// <summary>
        /// Natural ordering compares digit runs by value, so "file2" sorts before "file10".
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);
#endregion Desktop

        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            StringBuilder sb = new StringBuilder(value);
            foreach (char c in charsToReplace)
                sb.Replace(c, '_');
            return sb.ToString();
        }

        private static string ReplaceDotSegment(string value)
        {
            // A segment made only of spaces and dots, such as "..", would be trimmed by Windows or
            // point to a parent, so it becomes underscores of the same length.
            return value.TrimEnd(' ', '.').Length == 0 ? new string('_', value.Length) : value;
        }

        /// <summary>
        /// Compares two names.
        /// </summary>
        /// <param name="name1">The first object or folder name.</param>
        /// <param name="name2">The second object or folder name.</param>
        /// <param name="sortAlphabetically">Specifies whether sorting will be done by regular strings, or via natural sorting below XP</param>
        /// <returns></returns>
        public static int CompareNamesIgnoreCase(string name1, string name2, bool sortAlphabetically)
        {
            // With natural sort the comparison is case-insensitive as well.
            if (!sortAlphabetically)
                return StrCmpLogicalW(name1, name2);

            return string.Compare(name1, name2, true);
        }

        /// <summary>
        /// Replaces invalid file name or folder characteres with underscores.
        /// </summary>
        /// <param name="value">The object or folder name.</param>
        /// <returns>Object name with invalid name or folder characters replaced.</returns>
        public static string ObjectNameToFileName(string value)
        {
            // Null and empty both throw ArgumentNullException.
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException("value");

            string[] parts = value.Split(new [] {Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar},
                                         StringSplitOptions.RemoveEmptyEntries);
            // Folder segments use the invalid path characters plus the volume separator ':' so no
            // segment can name a drive.
            char[] invalidPathChars = Path.GetInvalidPathChars();
            Array.Resize(ref invalidPathChars, invalidPathChars.Length + 1);
            invalidPathChars[invalidPathChars.Length - 1] = Path.VolumeSeparatorChar;

            // Only the last segment is checked against the stricter invalid file name characters.
            for (int i = 0; i < parts.Length - 1; i++)
                parts[i] = ReplaceDotSegment(ReplaceInvalidChars(parts[i], invalidPathChars));
            
            parts[parts.Length - 1] = ReplaceDotSegment(ReplaceInvalidChars(parts[parts.Length - 1], Path.GetInvalidFileNameChars()));

            return String.Join(new string(Path.DirectorySeparatorChar, 1), parts); 
        }
        
        /// <summary>
        /// Gets target Object.
        /// </summary>
        /// <param name="target">Owner bucket or folder.</param>
        /// <param name="relativeName">Object name relative to its owner</param>
        /// <returns>Target object or folder.</returns>
        public static GsObject GetTargetObject(ICloudItem target, string relativeName)
        {
            // An empty name gives one empty part, so an object reference with an empty name is
            // returned.
            string[] parts = string.IsNullOrEmpty(relativeName) ? new[] {string.Empty} : relativeName.Split('/');

            // No '/' means the object sits directly in the owner bucket or folder.
            if (parts.Length == 1)
            {
                // Any target that is not a BucketItem is cast to FolderItem, which throws for
                // other types.
                if (target is BucketItem)
                    return ((BucketItem) target).Bucket.GetObjectReference(parts[0]);
                else
                    return ((FolderItem) target).Folder.GetObjectReference(parts[0]);
            }

            GsFolder folder = target is BucketItem ?
                                  ((BucketItem) target).Bucket.GetFolderReference(parts[0]) :
                                  ((FolderItem) target).Folder.GetFolderReference(parts[0]);
            // The middle parts become nested folders; the last part is the object, e.g.
            // "a/b/c.txt" gives folders a and b and object c.txt.
            for (int i = 1; i < parts.Length - 1; i++)
                folder = folder.GetFolderReference(parts[i]);

            return folder.GetObjectReference(parts[parts.Length - 1]);
        }

        /// <summary>
        /// Gets target folder.
        /// </summary>
        /// <param name="target">Owner bucket or folder.</param>
        /// <param name="path">The target folder path relative to its owner.</param>
        /// <returns>Target folder.</returns>
        public static GsFolder GetTargetFolder(ICloudItem target, string path)
        {
            // Either slash separates levels; empty segments are skipped, so an empty path returns
            // the owner folder itself.
            string[] parts = path.Split(new [] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar},
                                        StringSplitOptions.RemoveEmptyEntries);

            object parent = target is BucketItem ? (object) (((BucketItem) target).Bucket) : ((FolderItem) target).Folder;

            foreach (string p in parts)
                parent = parent is GsBucket ? ((GsBucket) parent).GetFolderReference(p) : ((GsFolder) parent).GetFolderReference(p);

            // If the target is a bucket and the path has no segments, this cast throws because the
            // parent is still the bucket.
            return (GsFolder) parent;
        }
    }
}
