/*
 * Shows a preview of the selected blob inside a container control. The blob is first downloaded to
 * a temp file on a BackgroundWorker. That file is then loaded into a preview UI picked by mode:
 * text, image, or hex for anything else. Wait and error panels are kept centered over the
 * container. Timestamp is a generation counter: each download takes the next value and Abort bumps
 * it. The worker's progress check and the completion handler compare against it, so a superseded
 * download stops or its result is dropped. For example, A's download gets 4; selecting B starts
 * download 5, and A's completion then sees 5≠4 and is ignored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer {
	class PreviewManager {

		/// <summary>
		/// This is 1,048,576 bytes; larger blobs are not previewed.
		/// </summary>
		const int MaxPreviewSize = 1 << 20;

		public PreviewManager(Control container) {
			this.Container = container;
			this.PreviewWait = new PreviewWait { Visible = false };
			// Cancel in the wait panel bumps Timestamp, which makes the running download stale.
			this.PreviewWait.Cancelled += (sender, e) => Abort();
			this.PreviewError = new PreviewError { Visible = false };

			Container.Controls.AddRange(new Control[] { PreviewWait, PreviewError });
			// Both panels are re-centered whenever the container resizes.
			Container.Resize += (sender, e) => {
				ControlsHelper.CenterInParent(Container, PreviewWait);
				ControlsHelper.CenterInParent(Container, PreviewError);
			};
		}

		public void Abort() {
			Timestamp++;
		}

		/// <summary>
		/// Volatile because the worker thread reads it inside blob.Get's callback while the UI
		/// thread changes it.
		/// </summary>
		volatile int Timestamp;

		Control Container { get; set; }
		IPreviewUI PreviewUI { get; set; }
		PreviewWait PreviewWait { get; set; }
		PreviewError PreviewError { get; set; }
		PreviewMode Mode { get; set; }

		Type GetPreviewModeUIType(PreviewMode mode) {
			switch(mode) {
				case PreviewMode.Text:
					return typeof(TextPreviewUI);
				case PreviewMode.Image:
					return typeof(ImagePreviewUI);
				default:
					return typeof(HexPreviewUI);
			}
		}

		void ShowPreviewUI(string filePath) {
			// The preview UI is created lazily for the current Mode. It is reused for later
			// previews until Preview(null, …) disposes it.
			if(PreviewUI == null)
				PreviewUI = (IPreviewUI)Activator.CreateInstance(GetPreviewModeUIType(Mode));

			// A load error goes to the error panel. On success, the control is added docked to
			// fill on first use, kept hidden until loaded, and then shown in place of the wait
			// panel.
			PreviewUI.LoadAsync(filePath, exc => ShowError(exc), () => {
				VSXtra.Shell.VsUIShell.SetWaitCursor();
				Control control = (Control)PreviewUI;
				if(control.Parent == null) {
					control.Visible = false;
					control.Dock = DockStyle.Fill;
					Container.Controls.Add(control);
				}
				ShowWait(false);
				control.Show();
				Container.Show();
			});
		}

		public void SetPreviewMode(PreviewMode mode) {
			if(Mode != mode) {
				// The path is captured before Preview(null, false) disposes the UI. Passing false
				// keeps the temp file, so the UI of the new mode can reopen it.
				string path = PreviewUI == null ? null : PreviewUI.FilePath;
				Preview(null, false);
				Mode = mode;
				if(!String.IsNullOrEmpty(path))
					ShowPreviewUI(path);
			}
		}

		public void Preview(IBlobItem item, bool removeData) {
			// Null items, directories and blobs over MaxPreviewSize dispose the preview UI and
			// hide the container. A new selection (removeData) also makes a running download
			// stale; a mode change keeps it for the new mode's UI.
			if(item == null || item is BlobDirectory || item is Blob && ((Blob)item).Properties.Length > MaxPreviewSize) {
				if(removeData)
					Abort();
				if(PreviewUI != null) {
					PreviewUI.Dispose();
					if(removeData)
						DeleteHelper.Delete(PreviewUI.FilePath);
					PreviewUI = null;
					Container.Hide();
				}
				return;
			}

			// For a previewable blob, the old UI is reset and its temp file deleted, but the UI
			// object is kept for the next load.
			Container.Show();
			ShowWait(true);
			if(PreviewUI != null) {
				PreviewUI.Reset();
				DeleteHelper.Delete(PreviewUI.FilePath);
			}

			// By this point item is neither null nor a directory. A null error means cancellation,
			// which only hides the wait panel.
			DownloadAsync(item as Blob, exc => {
				if(exc == null)
					ShowWait(false);
				else
					ShowError(exc);
			}, filePath => {
				ShowPreviewUI(filePath);
			});
		}

		/// <summary>
		/// Always hides the error panel. When showing, it also hides the preview control and falls
		/// back to the Loading text if the message is empty.
		/// </summary>
		void ShowWait(bool show, string message) {
			PreviewError.Hide();
			if(show) {
				if(PreviewUI != null) {
					((Control)PreviewUI).Hide();
				}
				PreviewWait.Message = String.IsNullOrEmpty(message) ? Resources.Loading : message;
				PreviewWait.Show();
			}
			else {
				PreviewWait.Hide();
			}
		}

		void ShowWait(bool show) {
			ShowWait(show, null);
		}

		void ShowError(Exception exc) {
			PreviewWait.Hide();
			if(PreviewUI != null) {
				((Control)PreviewUI).Hide();
			}
			PreviewError.Error = exc;
			PreviewError.Show();
		}

		void DownloadAsync(Blob blob, Action<Exception> errorCallback, Action<string> successCallback) {
			// The prefix increment makes this download's stamp equal the new Timestamp. Any later
			// Abort or download makes them differ.
			int timestamp = ++Timestamp;
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += delegate(object sender, DoWorkEventArgs e) {
				string filePath = Path.GetTempFileName();
				try {
					using(var file = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
						blob.Get(file, bytes => Timestamp != timestamp);
					e.Result = filePath;
				}
				catch(AzureClientException exc) {
          try
          {
  					// The partial temp file is removed, ignoring delete failures. Only
  					// UserCanceled becomes a cancel; other client errors are rethrown and arrive
  					// as e.Error.
  					File.Delete(filePath);
          }
          catch {}
					if(exc.GetErrorCode() == AzureErrorCode.UserCanceled) {
						e.Cancel = true;
					}
					else {
						throw;
					}
				}
			};
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) => {
				// A cancel is reported whatever the stamp. Errors and results are delivered only
				// if no newer download or Abort has happened.
				if(e.Cancelled) {
					errorCallback(null);
					return;
				}
				if(Timestamp == timestamp) {
					if(e.Error != null)
						errorCallback(e.Error);
					else
						successCallback((string)e.Result);
				}
			});
			worker.RunWorkerAsync();
		}
	}
}
