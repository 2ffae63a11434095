/*
 * Decides whether a name refers to an image by comparing its extension with a fixed list. Folders
 * and other items that are not blobs never count.
 */
using System.IO;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Helpers
{
    internal static class ImageHelper
    {
        private static readonly string[] ImageExtensions = new[] { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif" };

        public static bool IsImage(string extension)
        {
            if (string.IsNullOrEmpty(extension)) return false;

            // The extension is lowercased first, so ".JPG" matches. The leading dot is required:
            // "jpg" on its own does not match.
            return System.Array.IndexOf(ImageExtensions, extension.ToLowerInvariant()) >= 0;
        }

        public static bool IsImage(ICloudItem item)
        {
            return (item is ICloudBlobItem) && IsImage(Path.GetExtension(item.Name));
        }
    }
}
