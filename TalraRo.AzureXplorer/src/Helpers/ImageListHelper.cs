/*
 * Adds an icon to an image list under the icon index, turned into a string key. A small icon
 * shorter than the list's image size is centered on a blank bitmap of that size, so it is not
 * stretched.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Helpers {
	internal static class ImageListHelper {
		public static void AddIconToImageList(ImageList images, Icon icon, int iconIndex, bool smallIcon) {
			if (smallIcon) {
				// Icons at least as tall as the list's images are added as they are.
				if (icon.Height >= images.ImageSize.Height) {
					images.Images.Add(iconIndex.ToString(), icon);
				} else {
					Bitmap bitmap = new Bitmap(images.ImageSize.Width, images.ImageSize.Height);
					using (Graphics graphics = Graphics.FromImage(bitmap)) {
						// Centering example: a 16 by 16 icon on a 20 by 20 image goes at X = (20 -
						// 16) / 2 = 2 and Y = 2.
						graphics.DrawIconUnstretched(icon, new Rectangle {
							X = (images.ImageSize.Width - icon.Width) / 2,
							Y = (images.ImageSize.Height - icon.Height) / 2,
							Width = icon.Width,
							Height = icon.Height
						});
					}
					images.Images.Add(iconIndex.ToString(), bitmap);
				}
			} else {
				images.Images.Add(iconIndex.ToString(), icon);
			}
		}
	}
}
