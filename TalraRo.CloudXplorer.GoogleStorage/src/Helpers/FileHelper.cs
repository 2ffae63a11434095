using System;
using System.IO;

namespace TalraRo.CloudXplorer.GoogleStorage.Helpers
{
    /// <summary>
    /// File helper functions.
    /// </summary>
    internal static class FileHelper
    {
        /// <summary>
        /// Sets creation and last write times for a file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <param name="value">The date and time that is the file's creation and last write time.</param>
        public static void SetFileTimes(string path, DateTime? value)
        {
            // A null time leaves the file's timestamps untouched.
            if ( value.HasValue )
            {

                // The value is applied as UTC to both creation and last write time.
                File.SetCreationTimeUtc( path, value.Value );
                File.SetLastWriteTimeUtc( path, value.Value );
            }
        }

        /// <summary>
        /// Deletes file without throwing an exception.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        public static void Delete(string path)
        {
            try
            {
                // Any failure, including a missing file or an access error, is ignored.
                File.Delete(path);
            }
// ReSharper disable EmptyGeneralCatchClause
            catch (Exception)
// ReSharper restore EmptyGeneralCatchClause
            {}
        }

        /// <summary>
        /// Adjusts object name by appending slashes and replacing backward slashes with forward ones.
        /// </summary>
        /// <param name="value">The object or folder name.</param>
        /// <returns>Adjusted object name.</returns>
        public static string AdjustObjectName(string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException("value");

            // Either separator splits, and empty segments vanish, so "\\a\\\\b\\" becomes "a/b".
            string[] parts = value.Split(new[] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar},
                                         StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", parts);
        }

        /// <summary>
        /// Gets relative path for the full path.
        /// </summary>
        /// <param name="info">The full file path.</param>
        /// <param name="relativeTo">The base directory path.</param>
        /// <returns>Relative path.</returns>
        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            string basePath = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Comparison ignores case with the current culture. The +1 skips the separator after
            // the base, so "C:\\x" with file "C:\\x\\y.txt" gives "y.txt".
            if (info.FullName.StartsWith(basePath, StringComparison.CurrentCultureIgnoreCase) && 
                info.FullName.Length > basePath.Length)
                return info.FullName.Substring(basePath.Length + 1);
            
            // A path outside the base, or equal to it, yields an empty string.
            return string.Empty;
        }
    }
}
