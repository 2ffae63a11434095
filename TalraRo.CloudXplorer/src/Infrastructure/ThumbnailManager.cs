/*
 * Downloads image blobs in the background and turns them into icon-sized thumbnails for list rows.
 * QueueThumbnail stamps each request with the current generation number. A single worker loop
 * takes requests, downloads each blob to a temp file, sizes the image, and posts it to the
 * captured context to be registered with ImageManager and to redraw its row. Reset runs when the
 * hierarchy selection changes: it bumps the generation so that stale work is skipped at three
 * checks, drains the queue, and releases old image keys.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure
{
	[Export]
	internal class ThumbnailManager
	{
		/// <summary>
		/// Each entry holds the blob, its list row index, and the generation stamp that was current
		/// when it was queued.
		/// </summary>
		private BlockingCollection<Tuple<ICloudBlobItem, int, int>> m_queue = new BlockingCollection<Tuple<ICloudBlobItem, int, int>>();
		/// <summary>
		/// Generation counter; it is volatile because the worker reads it while Reset increments it
		/// on another thread.
		/// </summary>
		private volatile int m_timestamp;

		private SynchronizationContext m_context;

		public void Initialize()
		{
			// All later UI work is posted to the context of the thread that calls Initialize.
			m_context = SynchronizationContext.Current;
			this.Thumbnails = new Dictionary<ICloudItem, string>();

			Task.Run(async () =>
			{
				while (true)
				{
					try
					{
						var tuple = m_queue.Take();
						// Requests queued before the last Reset are dropped before any download
						// starts.
						if (tuple.Item3 != m_timestamp) continue;
						string path = Path.GetTempFileName();

						try
						{
							using (var writeStream = new FileStream(path, FileMode.Create, FileAccess.ReadWrite, FileShare.Read))
							{
								var item = tuple.Item1;
								// The storage manager is chosen by the blob's account type.
								await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).DownloadBlobAsync(item, writeStream, null);
								writeStream.Flush();
								writeStream.Seek(0, SeekOrigin.Begin);

								// Checked again because Reset may have run during the download.
								if (tuple.Item3 == m_timestamp)
								{
									var image = Image.FromStream(writeStream);
									Image thumbnail = null;
									// Larger images are scaled down to fit; smaller ones are
									// centred on a transparent icon-sized canvas. An image of
									// exactly icon size is copied, so that nothing depends on the
									// stream once it is closed.
									if (image.Width > ImageManager.LargeIconSize.Width || image.Height > ImageManager.LargeIconSize.Height)
									{
										thumbnail = CreateThumbnail(image, ImageManager.LargeIconSize.Width, ImageManager.LargeIconSize.Height);
									}
									else if (image.Width < ImageManager.LargeIconSize.Width || image.Height < ImageManager.LargeIconSize.Height)
									{
										thumbnail = new Bitmap(ImageManager.LargeIconSize.Width, ImageManager.LargeIconSize.Height);
										using (var graphics = Graphics.FromImage(thumbnail))
										{
											graphics.DrawImageUnscaled(image, new Rectangle { X = (thumbnail.Width - image.Width) / 2, Y = (thumbnail.Height - image.Height) / 2, Width = image.Width, Height = image.Height });
										}
									}
									else
									{
										thumbnail = new Bitmap(image);
									}

									m_context.Post(_ =>
									{
										// Third check, made on the context thread just before the
										// image is registered.
										if (tuple.Item3 == m_timestamp)
										{
											try
											{
												// Create a new random key. This must be done on the UI thread, so the ImageManager is happy.
												string imageKey = Guid.NewGuid().ToString();
												IoC.Resolve<ImageManager>().AddImage(thumbnail ?? image, imageKey, false);
												Thumbnails[item] = imageKey;

												IoC.Resolve<ListManager>().RedrawItem(tuple.Item2);
											}
											finally
											{
												if (thumbnail != null) thumbnail.Dispose();
												image.Dispose();
											}
										}
									}, null);
								}
							}
						}
						finally
						{
							// The temp file is deleted whatever happened, and a failed delete is
							// ignored.
							try { File.Delete(path); }
							catch { }
						}
					}
					catch (Exception) { }
				}
			});

			IoC.Resolve<HierarchyManager>().SelectedItemChanged += HierarchyManagerSelectedItemChanged;
		}

		private void HierarchyManagerSelectedItemChanged(object sender, EventArgs e)
		{
			Reset();
		}

		public Dictionary<ICloudItem, string> Thumbnails { get; private set; }

		public void Reset()
		{
			// Bumping the stamp first makes queued and in-flight requests stale at once.
			m_timestamp++;

			// Clear pending downloads.
			Task.Run(() =>
			{
				Tuple<ICloudBlobItem, int, int> tuple;
				while (m_queue.TryTake(out tuple)) ;
			})
			.ContinueWith(_ =>
			{
				// Swaps in a fresh dictionary and frees each old image key. Null placeholders,
				// which were queued but never loaded, are skipped.
				var thumbnails = this.Thumbnails;
				if (thumbnails.Count > 0)
				{
					Thumbnails = new Dictionary<ICloudItem, string>();
					foreach (var pair in thumbnails)
					{
						string imageKey = pair.Value;
						if (string.IsNullOrEmpty(imageKey)) continue;
						m_context.Post(_1 => IoC.Resolve<ImageManager>().RemoveKey(imageKey, false), null);
					}
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());

		}

		public void QueueThumbnail(ICloudItem item, int index)
		{
			// Null marks the item as requested until the worker stores its key.
			if (m_queue.TryAdd(new Tuple<ICloudBlobItem, int, int>((ICloudBlobItem)item, index, m_timestamp)))
			{
				this.Thumbnails[item] = null;
			}
		}

		private static Image CreateThumbnail(Image image, int width, int height)
		{
			// Calculate
			int srcWidth = image.Width;
			int srcHeight = image.Height;
			int offsetX = 0;
			int offsetY = 0;
			float scale;

			// The smaller ratio is used so the image fits, and the other axis is centred. For
			// example, 200x100 into 32x32 gives ratioX 0.16 and ratioY 0.32, so scale is 0.16 and
			// the image is drawn 32x16 at offsetY 8.
			float ratioX = (float)width / (float)srcWidth;
			float ratioY = (float)height / (float)srcHeight;
			if (ratioY < ratioX)
			{
				scale = ratioY;
				offsetX = Convert.ToInt16((width - srcWidth * scale) / 2);
			}
			else
			{
				scale = ratioX;
				offsetY = Convert.ToInt16((height - srcHeight * scale) / 2);
			}

			// The cast truncates, so a drawn size can fall one pixel short.
			int dstWidth = (int)(srcWidth * scale);
			int dstHeight = (int)(srcHeight * scale);

			// Create final image.
			var result = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			// Keeps the source DPI, so the bitmap is not rescaled when it is drawn.
			result.SetResolution(image.HorizontalResolution, image.VerticalResolution);

			using (var graphics = Graphics.FromImage(result))
			{
				// The margins left by centring stay transparent.
				graphics.Clear(Color.Transparent);
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.DrawImage(image, new Rectangle(offsetX, offsetY, dstWidth, dstHeight), new Rectangle(0, 0, srcWidth, srcHeight), GraphicsUnit.Pixel);
			}

			return result;
		}
	}
}
