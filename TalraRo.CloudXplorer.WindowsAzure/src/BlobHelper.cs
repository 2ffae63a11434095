/*
 * Converts names between local file paths and '/'-separated blob names, orders names the way
 * Windows Explorer does, and walks container and directory references to reach a target folder or
 * blob. The two conversions are not symmetric. FileNameToBlobName only re-joins path segments,
 * while BlobNameToFileName also rewrites each segment so it is a legal Windows file name. The
 * reference-walking methods accept only a ContainerItem or DirectoryItem as target and cast to one
 * of them.
 */
namespace TalraRo.CloudXplorer.WindowsAzure
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.WindowsAzure.BlobService;

    static class BlobHelper
    {
        /// <summary>
        /// Each occurrence of any listed character becomes '_'. Length is kept, so the segment
        /// count and position of a name stay the same.
        /// </summary>
        private static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            var sb = new StringBuilder(value);
            foreach (var chr in charsToReplace)
            {
                sb.Replace(chr, '_');
            }

            return sb.ToString();
        }

        /// <summary>
        /// A segment made only of dots and spaces, such as ".." or " . ", becomes the same number
        /// of underscores. This stops a blob name from producing a relative path step on disk.
        /// </summary>
        private static string ReplaceRelativeSegment(string value)
        {
            if (value.Trim('.', ' ').Length == 0)
            {
                return new string('_', value.Length);
            }

            return value;
        }

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int StrCmpLogicalW(string psz1, string psz2);
        /// <summary>
        /// StrCmpLogicalW compares case-insensitively and treats digit runs as numbers, so "file2"
        /// sorts before "file10".
        /// </summary>
        public static int CompareNamesLogicalIgnoreCase(string name1, string name2)
        {
            return StrCmpLogicalW(name1, name2);
        }

        /// <summary>
        /// Trailing slashes are dropped first, so "a/b/" gives "b" as "a/b" does.
        /// </summary>
        public static string GetName(string value)
        {
            var fixedValue = value.TrimEnd('/');
            var parts = fixedValue.Split(new[] { '/' });
            if (parts.Length == 0)
            {
                return string.Empty;
            }

            return parts[parts.Length - 1];
        }

        /// <summary>
        /// Empty entries are removed, so leading, trailing or doubled separators vanish:
        /// "dir\\sub\file.txt" becomes "dir/sub/file.txt".
        /// </summary>
        public static string FileNameToBlobName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }
            
            var parts = value.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            return string.Join("/", parts);
        }

        public static string BlobNameToFileName(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException("value");
            }

            var parts = value.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                // Example: "a/../b:c" splits into "a", "..", "b:c". ':' is an invalid file-name
                // character and ".." is all dots, so the result is "a\__\b_c".
                parts[i] = ReplaceRelativeSegment(ReplaceInvalidChars(parts[i], Path.GetInvalidFileNameChars()));
            }
            
            return string.Join(new string(new[] { Path.DirectorySeparatorChar }), parts);
        }

        /// <summary>
        /// Precondition: value starts with relativeTo followed by one separator. That separator is
        /// skipped without being checked. Example: value "C:\root\a\b" with relativeTo "C:\root\"
        /// gives "a\b".
        /// </summary>
        public static string GetRelativePath(string value, string relativeTo)
        {
            relativeTo = relativeTo.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (value.Length > relativeTo.Length)
            {
                return value.Substring(relativeTo.Length + 1);
            }

            return string.Empty;
        }

        /// <summary>
        /// With no parent the path is taken against the blob's own parent. Otherwise parent must be
        /// a DirectoryItem. oneLevel measures from that directory. Without oneLevel it measures one
        /// level higher, from the directory's parent, or from its container when it has no parent.
        /// </summary>
        public static string GetRelativePath(BlobItem item, ICloudItem parent, bool oneLevel = false)
        {
            if (parent == null)
            {
                return item.Blob.GetRelativePath(item.Blob.Parent);
            }

            var asDirItemParent = parent as DirectoryItem;

            return item.Blob.GetRelativePath(oneLevel ? asDirItemParent.Directory : asDirItemParent.Directory.Parent ?? (IBlobEntity)asDirItemParent.Directory.Container);
        }

        /// <summary>
        /// Separators are split without removing empty entries, so every part, even an empty one,
        /// adds one directory level. The result is always a BlobDirectory reference. Example: path
        /// "a\b" from a container yields container/a/b.
        /// </summary>
        public static BlobDirectory GetTargetFolder(ICloudItem target, string path)
        {
            var parts = path.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.None);

            IBlobEntity blobEntity = (target is ContainerItem ? (IBlobEntity)((ContainerItem)target).Container : ((DirectoryItem)target).Directory);
            foreach (var part in parts)
            {
                blobEntity = blobEntity is Container ?
                    (IBlobEntity)((Container)blobEntity).GetDirectoryReference(part) :
                    (IBlobEntity)((BlobDirectory)blobEntity).GetDirectoryReference(part);
            }

            return (BlobDirectory)blobEntity;
        }

        public static Blob GetTargetBlob(ICloudItem target, string relativeName, bool asPageBlob)
        {
            // Example: "x/y/z.txt" gives directory x from the target, then y, then blob "z.txt" in
            // y. A single part such as "z.txt" is placed directly on the target container or
            // directory.
            var parts = relativeName.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                return (target is ContainerItem ?
                    ((ContainerItem)target).Container.GetBlobReference(asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob, parts[0]) :
                    ((DirectoryItem)target).Directory.GetBlobReference(asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob, parts[0]));
            }

            var dir = (target is ContainerItem ?
                    ((ContainerItem)target).Container.GetDirectoryReference(parts[0]) :
                    ((DirectoryItem)target).Directory.GetDirectoryReference(parts[0]));

            for (int i = 1; i < parts.Length - 1; i++)
            {
                dir = dir.GetDirectoryReference(parts[i]);
            }

            return dir.GetBlobReference(asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob, parts[parts.Length - 1]);
        }
    }
}
