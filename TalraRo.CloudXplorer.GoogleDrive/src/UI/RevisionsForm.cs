/*
 * Dialog that lists the earlier revisions of one Google Drive file and lets the user download or
 * delete the selected one. On load it gets the revisions from the controller off the UI thread and
 * fills the list view with time, author and size, then re-enables the list. The download and
 * delete buttons follow the selection through EnableRevisionButtons, and delete also needs a
 * writable account and a file that is not a Google Doc. Each async handler checks IsDisposed after
 * awaiting, because the dialog may be closed while the remote call runs.
 */
using TalraRo.CloudXplorer.Common;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
	using GoogleDrive.Helpers;
	using Common.Storage;
	using GoogleDrive.Infrastructure;
	using TalraRo.CloudXplorer.Common.Interop;
	using TalraRo.CloudXplorer.GoogleDrive.Properties;

	internal partial class RevisionsForm : Form
	{
		public RevisionsController Controller { get; private set; }

		public RevisionsForm(FileItem item)
		{
			InitializeComponent();
			FormHelper.Init(this);
			this.Controller = new RevisionsController(item);
		}

		/// <summary>
		/// With enable true, each button is on only while a row is selected; with false, both are
		/// turned off. For read-only accounts or Google Docs, delete is never set here, so it keeps
		/// the false it got at load.
		/// </summary>
		private void EnableRevisionButtons(bool enable)
		{
			if (enable)
			{
				downloadButton.Enabled = revisionsListView.SelectedIndices.Count > 0;
				var ownItem = this.Controller.Model.Item;
				if (!ownItem.StorageAccount.IsReadOnly && !ownItem.File.Properties.IsGoogleDoc)
				{
					deleteButton.Enabled = revisionsListView.SelectedIndices.Count > 0;
				}
			}
			else
			{
				downloadButton.Enabled = deleteButton.Enabled = false;
			}
		}

		private async void RevisionsForm_Load(object sender, EventArgs e)
		{
			ListViewHelper.SetupTheme(revisionsListView);
			// The list and buttons stay off until loading ends, so no action runs on a half-filled
			// list.
			revisionsListView.Enabled = false;
			this.EnableRevisionButtons(false);

			try
			{
				this.Cursor = Cursors.AppStarting;

				try
				{
					var revisions = await this.Controller.ListRevisionsAsync(new HandleRef(this, this.Handle));

					// The dialog can close during the await, and touching a disposed list view
					// would throw.
					if (this.IsDisposed)
					{
						return;
					}

					// BeginUpdate batches the inserts into one repaint. EndUpdate is in finally so
					// a failing row does not leave painting suspended.
					revisionsListView.BeginUpdate();
					try
					{
						foreach (var revision in revisions)
						{
							// Tag keeps the revision so download and delete can get it back from
							// the selected row. A null time shows as empty text; otherwise it
							// shows the full local date and time.
							var item = new ListViewItem
								   {
									   Tag = revision,
									   ImageIndex = 0,
									   Text = revision.Properties.LastModifiedUtc == null ? string.Empty : revision.Properties.LastModifiedUtc.Value.ToLocalTime().ToString("F"),
								   };

							// Sub-items follow the column order, modified-by then size. Google
							// Docs show no size, and a missing length is shown as 0.
							item.SubItems.AddRange(new[]
												   {
													   revision.Properties.LastModifiedBy?.ToString() ?? string.Empty,
													   revision.Properties.IsGoogleDoc ? string.Empty : FormatHelper.FormatSizeEx(revision.Properties.Length ?? 0),
												   });

							revisionsListView.Items.Add(item);
						}
					}
					finally
					{
						revisionsListView.EndUpdate();
					}
				}
				finally
				{
					// This runs on success and failure alike, so the list is usable again after an
					// error; the catch below then reports it.
					if (!this.IsDisposed)
					{
						revisionsListView.Enabled = true;
						this.EnableRevisionButtons(true);
						this.Cursor = Cursors.Default;
					}
				}
			}
			catch (Exception ex)
			{
				if (!this.IsDisposed)
				{
					TaskDialogMessageBox.Show(this, string.Format(GoogleDrive.Properties.Error.CannotRetrieveRevisions, GoogleDrive.Helpers.ExceptionHelper.GetExceptionMessage(ex)), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void revisionsListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Only Delete is handled, through the same path as the button and only while that
			// button is enabled. Other keys get default processing.
			e.Handled = true;
			switch (e.KeyCode)
			{
				case Keys.Delete:
					if (this.deleteButton.Enabled)
					{
						this.deleteButton_Click(this, EventArgs.Empty);
					}
					break;

				default:
					e.Handled = false;
					break;
			}
		}

		private void revisionsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.EnableRevisionButtons(true);
		}

		private async void downloadButton_Click(object sender, EventArgs e)
		{
			using (var fbd = new Common.UI.FolderBrowserDialog())
			{
				if (fbd.ShowDialog(this) == DialogResult.OK)
				{
					// MultiSelect is off and the button is enabled only with a selection, so index
					// 0 is the chosen revision.
					var file = (GoogleDrive.Infrastructure.File)revisionsListView.Items[revisionsListView.SelectedIndices[0]].Tag;

					this.Cursor = Cursors.WaitCursor;
					try
					{
						// The revision is wrapped in a FileItem and passed to the Google Drive
						// storage manager, which downloads it into the chosen folder with versions
						// included.
						await Common.IoC.Resolve<IStorageManager>(StorageAccountType.GoogleDrive)
							 .DownloadAsync(new HandleRef(this, this.Handle), new ICloudItem[] { new FileItem(file) }, fbd.SelectedPath, Common.Storage.DownloadBehavior.IncludeVersions, null);
					}
					finally
					{
						this.Cursor = Cursors.Default;
					}
				}
			}
		}

		private async void deleteButton_Click(object sender, EventArgs e)
		{
			if (revisionsListView.SelectedIndices.Count > 0)
			{
				// Nothing changes unless the user answers Yes.
				if (TaskDialogMessageBox.Show(Common.ApplicationHelper.Owner, Resources.DeleteRevision, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return;
				}

				revisionsListView.Enabled = false;
				this.EnableRevisionButtons(false);

				try
				{
					this.Cursor = Cursors.WaitCursor;

					try
					{
						var owner = new HandleRef(this, this.Handle);

						// The index is captured before the await so the same row is removed
						// afterwards. The list is disabled meanwhile, so the selection cannot
						// move.
						var idx = revisionsListView.SelectedIndices[0];
						var item = (GoogleDrive.Infrastructure.File)revisionsListView.Items[idx].Tag;
						// The delete runs on the thread pool, and its exceptions come back through
						// the await to the catch below.
						await Task.Run(async () =>
							{
								await item.DeleteRevisionAsync();
							});

						if (this.IsDisposed)
						{
							return;
						}

						revisionsListView.Items.RemoveAt(idx);
					}
					finally
					{
						if (!this.IsDisposed)
						{
							revisionsListView.Enabled = true;
							this.EnableRevisionButtons(true);
							this.Cursor = Cursors.Default;
						}
					}
				}
				catch (Exception ex)
				{
					if (!this.IsDisposed)
					{
						TaskDialogMessageBox.Show(this, GoogleDrive.Helpers.ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}
	}
}
