/*
 * Holds the small and large icon image lists used by the UI and fills them with the built-in
 * group, drive, account-type and favorites icons. The static constructor fixes both icon sizes
 * once. The large size comes from the shell image list when that lookup succeeds, or otherwise
 * from 48x48 or the system icon size, whichever is wider. Each AddImage overload picks a list by
 * the smallIcon flag. An icon whose height differs from the list's is centered on a bitmap of the
 * list's size before it is added.
 */
using System.ComponentModel.Composition;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using TalraRo.CloudXplorer.Common.Infrastructure;
using Image = System.Drawing.Image;
using ImageList = System.Windows.Forms.ImageList;
using ColorDepth = System.Windows.Forms.ColorDepth;
using TalraRo.CloudXplorer.Common.Storage;
using SystemInformation = System.Windows.Forms.SystemInformation;

namespace TalraRo.CloudXplorer.Infrastructure
{
    [Export(typeof(ImageManager))]
    [Export(typeof(IImageManager))]
    internal class ImageManager : IImageManager
    {
        public ImageListEx SmallImageList { get; private set; }
        public ImageListEx LargeImageList { get; private set; }

        /// <summary>
        /// Computed once in the static constructor and shared by every instance.
        /// </summary>
        public static readonly Size LargeIconSize;
        public static readonly Size SmallIconSize;

        static ImageManager()
        {
            // Starting value, kept only when the shell lookup fails and the system icon is no
            // wider.
            LargeIconSize = new Size(48, 48);
            SmallIconSize = new Size(SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);

            NativeMethods.IImageList iImageList;

            // When the shell returns this image list and reports its icon size, that size wins and
            // the constructor returns early.
            var res = NativeMethods.SHGetImageList(2, typeof(NativeMethods.IImageList).GUID, out iImageList);
            if (res == 0 && iImageList != null)
            {
                try
                {
                    int cx;
                    int cy;
                    if (NativeMethods.ImageList_GetIconSize(Marshal.GetIUnknownForObject(iImageList), out cx, out cy))
                    {
                        LargeIconSize = new Size(cx, cy);
                        return;
                    }
                }
                finally
                {
                    // Runs on the early return too, so the COM object is released on every path
                    // through the try.
                    Marshal.ReleaseComObject(iImageList);
                }
            }
            // Takes the system icon size only when it is wider than 48.
            if (SystemInformation.IconSize.Width > LargeIconSize.Width)
                LargeIconSize = new Size(SystemInformation.IconSize.Width, SystemInformation.IconSize.Height);
        }

        public ImageManager()
        {
            // Six pixels larger on each axis than the system small icon, for example 16x16 giving
            // 22x22, so small icons take the centering path in AddImage(Icon).
            SmallImageList = new ImageListEx
                                 {
                                     ColorDepth = ColorDepth.Depth32Bit,
                                     TransparentColor = Color.Transparent,
                                     ImageSize = new Size(SmallIconSize.Width + 6, SmallIconSize.Height + 6)
                                 };

            // Sized exactly to LargeIconSize, so icons loaded at that size are added without
            // redrawing.
            LargeImageList = new ImageListEx
                                 {
                                     ColorDepth = ColorDepth.Depth32Bit,
                                     TransparentColor = Color.Transparent,
                                     ImageSize = LargeIconSize
                                 };
        }

        public void Initialize()
        {
            // Account icons are keyed by the StorageAccountType name, so callers look them up with
            // the enum's ToString. The harddrive icon goes into both lists.
            AddImage("TalraRo.CloudXplorer.UI.Images.group.ico", "group", true);
            AddImage("TalraRo.CloudXplorer.UI.Images.harddrive.ico", "harddrive", true);
            AddImage("TalraRo.CloudXplorer.UI.Images.harddrive.ico", "harddrive", false);

            AddImage("TalraRo.CloudXplorer.UI.Images.azure.ico", StorageAccountType.AzureBlobs.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.azure.ico", StorageAccountType.AzureDevStorage.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.amazon.ico", StorageAccountType.AmazonS3.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.share.ico", StorageAccountType.AzureFiles.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.google.ico", StorageAccountType.GoogleStorage.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.onedrive.ico", StorageAccountType.OneDrive.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.gdrive.ico", StorageAccountType.GoogleDrive.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.backblaze.ico", StorageAccountType.BackBlaze.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.datalake.ico", StorageAccountType.AzureDataLake.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.dropbox.ico", StorageAccountType.Dropbox.ToString(), true);
            AddImage("TalraRo.CloudXplorer.UI.Images.clouddrive.ico", StorageAccountType.CloudDrive.ToString(), true);

            // Arrives as an Image, so it bypasses the size check and centering in AddImage(Icon).
            AddImage(UI.Properties.Resources.Favorites, StorageAccountType.Favorites.ToString(), true);
        }

        public void RemoveKey(string key, bool smallIcon)
        {
            (smallIcon ? SmallImageList : LargeImageList).RemoveByKey(key);
        }

        public int IndexOfKey(string key, bool smallIcon)
        {
            return (smallIcon ? SmallImageList : LargeImageList).IndexOfKey(key);
        }

        public bool ContainsKey(string key, bool smallIcon)
        {
            return (smallIcon ? SmallImageList : LargeImageList).ContainsKey(key);
        }

        public void AddImage(string manifestResourceStream, string key, bool smallIcon)
        {
            // The icon is requested at the chosen list's icon size, then passed to the Icon
            // overload for the height check.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(manifestResourceStream))
                AddImage(new Icon(stream, smallIcon ? SmallIconSize : LargeIconSize), key, smallIcon);
        }

        public void AddImage(Image image, string key, bool smallIcon)
        {
            (smallIcon ? SmallImageList : LargeImageList).Add(key, image);
        }

        public void AddImage(Icon icon, string key, bool smallIcon)
        {
            var imageList = smallIcon ? SmallImageList : LargeImageList;
            // Only the heights are compared. A matching height adds the icon as it is.
            if (icon.Height == imageList.ImageSize.Height)
            {
                imageList.Add(key, icon);
            }
            else
            {
                // Have to draw the icon onto a larger bitmap that fits the image list in question.
                var bitMap = new Bitmap(imageList.ImageSize.Width, imageList.ImageSize.Height);
                using (var graphics = Graphics.FromImage(bitMap))
                {
                    // Centers without scaling. A 16x16 icon on a 22x22 list is drawn at
                    // X=(22-16)/2=3 and Y=3.
                    graphics.DrawIconUnstretched(icon,
                        new Rectangle
                        {
                            X = (imageList.ImageSize.Width - icon.Width) / 2,
                            Y = (imageList.ImageSize.Height - icon.Height) / 2,
                            Width = icon.Width,
                            Height = icon.Height
                        });
                }
                imageList.Add(key, bitMap);
            }
        }

        ImageList IImageManager.SmallImageList
        {
            // The interface exposes the plain WinForms ImageList held inside each ImageListEx.
            get { return SmallImageList.ImageList; }
        }

        ImageList IImageManager.LargeImageList
        {
            get { return LargeImageList.ImageList; }
        }
    }
}
