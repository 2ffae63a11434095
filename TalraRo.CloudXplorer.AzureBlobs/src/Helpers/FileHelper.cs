/*
 * File-system utilities for moving data between local disk and blob storage. They map file paths
 * to '/'-separated blob names and compute paths relative to a base folder. They also stamp file
 * times, delete files on a best-effort basis, and resolve the target blob for a relative file name
 * through BlobHelper.GetTargetBlob.
 */
using System;
using System.IO;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    internal static class FileHelper
    {
        public static void SetFileTimes(string path, DateTime? value)
        {
            // A null value leaves both times untouched. Otherwise the creation time and the
            // last-write time get the same UTC value.
            if (value.HasValue)
            {
                File.SetCreationTimeUtc(path, value.Value);
                File.SetLastWriteTimeUtc(path, value.Value);
            }
        }

        public static void Delete(string path)
        {
            // Any failure, such as a locked file or a denied permission, is swallowed, so callers
            // never see an exception from this method.
            try
            {
                File.Delete(path);
            }
            catch (Exception) { }
        }

        public static string FileNameToBlobName(string value)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentNullException("value");
            // Empty segments are dropped, so "\a\b\" becomes "a/b".
            string[] parts = value.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", parts);
        }

        public static string GetRelativePath(FileSystemInfo info, string relativeTo)
        {
            // Trimming the base first makes "C:\data\" and "C:\data" behave the same. The +1 skips
            // the separator after the base, so "C:\data\x\y.txt" relative to "C:\data" gives
            // "x\y.txt". A path that equals the base or does not start with it gives an empty
            // string.
            relativeTo = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (info.FullName.StartsWith(relativeTo, StringComparison.CurrentCultureIgnoreCase) && info.FullName.Length > relativeTo.Length)
            {
                return info.FullName.Substring(relativeTo.Length + 1);
            }
            return string.Empty;
        }

        /// <summary>
        /// The blob name of a selected local path (its last segment); relativePath, the blob-name
        /// prefix the selection lands under in the target, starts empty.
        /// </summary>
        public static string PathStripDirectory(string fileName, ref string relativePath)
        {
            // A null relativePath becomes empty, and a non-null one is left as it is.
            if (relativePath == null)
            {
                relativePath = string.Empty;
            }

            // Trailing separators are trimmed first, so a folder path such as "C:\docs\" yields
            // "docs" rather than an empty name.
            return FileNameToBlobName(Path.GetFileName(fileName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
        }

        public static Blob FileNameToBlob(ICloudItem target, string fileNameRelative, BlobType blobType)
        {
            // Either separator in fileNameRelative is accepted, because the name is converted to
            // '/' form before the path walk.
            return BlobHelper.GetTargetBlob(target, FileNameToBlobName(fileNameRelative), blobType);
        }
    }
}
