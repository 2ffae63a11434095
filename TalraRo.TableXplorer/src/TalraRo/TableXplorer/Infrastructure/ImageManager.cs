/*
 * Builds one DevExpress image collection of equal, padded cells for tree icons and remembers the
 * index of each keyed image. Initialize must run first: it fixes the cell size as the requested
 * size plus three pixels on every side. The AddImage overloads then fit icons, bitmaps or embedded
 * icon resources into that cell by centering them unscaled on a new cell-sized bitmap. The
 * key-to-index cache answers IndexOfKey and ContainsKey, and CopyTo hands the keyed images to a
 * WinForms ImageList.
 */
using DevExpress.Utils;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Globalization;
using System.Reflection;

namespace TalraRo.TableXplorer.Infrastructure
{
    [Export]
    internal class ImageManager
    {
        private const int ImagePadding = 3;

        public ImageCollection ImageList { get; private set; }

        /// <summary>
        /// Maps a key to the index it was last added at. A repeated key overwrites the entry while
        /// the earlier image stays in the collection.
        /// </summary>
        Dictionary<string, int> m_cache = new Dictionary<string, int>();

        public void Initialize(Size size)
        {
            // Later calls are ignored, so the first size wins even if another is passed. For
            // example, 16x16 gives 22x22 cells.
            if (ImageList == null)
            {
                ImageList = new ImageCollection
                {
                    TransparentColor = Color.Transparent,
                    ImageSize = new Size(size.Width + (2 * ImagePadding), size.Height + (2 * ImagePadding))
                };
            }
        }

        public void CopyTo(System.Windows.Forms.ImageList images)
        {
            foreach (string imageKey in ImageList.Images.Keys)
            {
                images.Images.Add(imageKey, ImageList.Images[imageKey]);
            }
        }

        public int IndexOfKey(string key)
        {
            int index;
            if (m_cache.TryGetValue(key, out index))
            {
                return index;
            }

            return -1;
        }

        public bool ContainsKey(string key)
        {
            return m_cache.ContainsKey(key);
        }

        public int AddImage(string manifestResourceStream, string key)
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceStream))
            {
                // The icon is requested at the inner size, the cell minus padding (22x22 cells
                // give 16x16), and is then centered by the Icon overload.
                return AddImage(new Icon(stream, ImageList.ImageSize.Width - (2 * ImagePadding), ImageList.ImageSize.Height - (2 * ImagePadding)), key);
            }
        }

        public int AddImage(Bitmap bitmap, string key)
        {
            int index;
            var images = ImageList;

            // An image already as tall as the cell is added unchanged, without a width check, and
            // its magenta pixels are left as they are.
            if (bitmap.Height == images.ImageSize.Height)
            {
                index = images.Images.Add(bitmap);
                // Null or empty keys are not cached, so such images can be found only by the
                // returned index.
                if (!string.IsNullOrEmpty(key))
                {
                    m_cache[key] = index;
                }

                return index;
            }

            bitmap.MakeTransparent(Color.Magenta);

            var newBitmap = new Bitmap(images.ImageSize.Width, images.ImageSize.Height);
            using (var graphics = Graphics.FromImage(newBitmap))
            {
                // Centering uses integer division. A 16x16 bitmap in a 22x22 cell starts at (3,3),
                // and an odd gap such as 22-15 leaves the extra pixel on the right or bottom.
                graphics.DrawImageUnscaled(
                    bitmap, new Rectangle
                                {
                                    X = (images.ImageSize.Width - bitmap.Width) / 2,
                                    Y = (images.ImageSize.Height - bitmap.Height) / 2,
                                    Width = bitmap.Width,
                                    Height = bitmap.Height
                                });
            }

            index = images.Images.Add(newBitmap);
            if (!string.IsNullOrEmpty(key))
            {
                m_cache[key] = index;
            }

            return index;
        }

        public int AddImage(Icon icon, string key)
        {
            int index;
            var images = ImageList;

            if (icon.Height == images.ImageSize.Height)
            {
                index = images.Images.Add(icon.ToBitmap(), key);
                if (!string.IsNullOrEmpty(key))
                {
                    m_cache[key] = index;
                }

                return index;
            }

            var bitmap = new Bitmap(images.ImageSize.Width, images.ImageSize.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawIconUnstretched(
                    icon, new Rectangle
                              {
                                  X = (images.ImageSize.Width - icon.Width) / 2,
                                  Y = (images.ImageSize.Height - icon.Height) / 2,
                                  Width = icon.Width,
                                  Height = icon.Height
                              });
            }

            index = images.Images.Add(bitmap, key);
            if (!string.IsNullOrEmpty(key))
            {
                m_cache[key] = index;
            }

            return index;
        }

        public int AddImage(Icon icon, int iconIndex)
        {
            // The number becomes an invariant-culture key, so index 5 is stored under "5" in any
            // locale.
            return AddImage(icon, iconIndex.ToString(CultureInfo.InvariantCulture));
        }
    }
}
