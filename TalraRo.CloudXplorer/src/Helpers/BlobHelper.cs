using System;
using System.IO;

using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Helpers
{
    internal static class BlobHelper
    {
        #region Static Fields

        /// <summary>
        /// Entries are lower case; IsImage lowers the extension before the lookup to match them.
        /// </summary>
        private static string[] ImageExtensions = new[] 
        { 
            ".png", 
            ".jpg", 
            ".jpeg", 
            ".bmp", 
            ".gif" 
        };

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets a value indicating whether or not the item is an image blob.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        ///     <c>True</c> if the item is an image blob, <c>False</c> if not.
        /// </returns>
        public static bool IsImage(ICloudItem item)
        {
            // Only blob items can be images; containers, folders and other items give false.
            ICloudBlobItem blobReference = item as ICloudBlobItem;
            if (blobReference != null)
            {
                // Only the last extension counts, so "photo.png.txt" is not an image while
                // "Photo.JPG" is.
                string extension = Path.GetExtension(item.Name);

                // If the extension is empty, we don't know the type of the blob.
                if (string.IsNullOrEmpty(extension))
                {
                    return false;
                }

                // We only support some of the extensions.
                return (Array.IndexOf(ImageExtensions, extension.ToLowerInvariant()) >= 0);
            }

            return false;
        }
        #endregion
    }
}
