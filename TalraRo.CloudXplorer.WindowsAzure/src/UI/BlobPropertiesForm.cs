/*
 * Shows and edits the properties of one or more blob storage items through a
 * BlobPropertiesController, whose Model is the data source that propertiesBindingSource binds to
 * the controls. On load the form removes the tabs the controller rules out, mirrors the model's
 * Snapshots list into the list view and starts an asynchronous size calculation. The policies,
 * metadata and snapshots tabs fetch their data only the first time they are selected. Edits go
 * into the model, and OK or Apply saves it asynchronously, with SavingInProgress blocking
 * overlapping saves and closing. Each controller callback checks IsDisposed first, because the
 * form may close before the work ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Microsoft.Win32;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using TalraRo.CloudXplorer.WindowsAzure.Common;
using FolderBrowserDialog = TalraRo.CloudXplorer.Common.UI.FolderBrowserDialog;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
	internal class BlobPropertiesForm : Form
	{
		private IContainer components;
		private TabPage generalTabPage;
		private TabPage policiesTabPage;
		private TabPage metaDataTabPage;
		private Button applyButton;
		private TextBox nameTextBox;
		private TabControl tabControl;
		private Label typeLabel;
		private Label modifiedLabel;
		private Label sizeLabel;
		private PictureBox pictureBox;
		private DataGridView metaDataGridView;
		private DataGridViewTextBoxColumn Property;
		private DataGridViewTextBoxColumn Value;
		private Label eTagLabel;
		private ComboBox aclComboBox;
		private BindingSource propertiesBindingSource;
		private Button policiesButton;
		private TabPage snapshotsTabPage;
		private ListView snapshotsListView;
		private Button deleteSnapshotButton;
		private Button createSnapshotButton;
		private Button signaturesButton;
		private Button advancedButton;
		private ImageList snapshotsImageList;
		private Label blobLabel;
		private Button promoteSnapshotButton;
		private TextBox urlTextBox;
		private TabPage defaultAttrsTabPage;
		private TextBox defaultAttrCacheControlTextBox;
		private TextBox defaultAttrContentLanguageTextBox;
		private TextBox defaultAttrContentEncodingTextBox;
		private TextBox defaultAttrContentTypeTextBox;
		private ContextMenu contextMenu;
		private Button moreSnapshotButton;
		private MenuItem downloadSnapshotMenuItem;
		private MenuItem copySnapshotMenuItem;

		/// <summary>
		/// Set when OK or Apply starts a save and reset in the save callback; while it is true, OK,
		/// Apply, the Cancel button and Escape do nothing.
		/// </summary>
		public bool SavingInProgress { get; private set; }

		/// <summary>
		/// Created in the constructor from the items and disposed in Dispose.
		/// </summary>
		public BlobPropertiesController Controller { get; private set; }

		/// <summary>
		/// Load adds these bounds to the form's position so the dialog opens on this monitor; a
		/// form at (100, 80) on a screen whose bounds start at (1920, 0) ends up at (2020, 80).
		/// </summary>
		public Screen Screen { get; private set; }

		/// <summary>
		/// Optional; FormClosed invokes it after the icon bitmap and the system-event handler are
		/// released.
		/// </summary>
		public MethodInvoker CloseCallback { get; set; }

		public BlobPropertiesForm(Screen screen, ICloudItem[] items)
		{
			InitializeComponent();
			Screen = screen;
			Controller = new BlobPropertiesController(items);
			// Set after InitializeComponent so it replaces the font applied from resources.
			Font = SystemFonts.DialogFont;
		}

		/// <summary>
		/// When enabling, Create is always on, Delete, Download and Copy need at least one selected
		/// snapshot, and Promote needs exactly one. With two rows selected, Delete is on and
		/// Promote is off. When disabling, every snapshot action is turned off.
		/// </summary>
		private void EnableSnapshotButtons(bool enable)
		{
			if (enable)
			{
				createSnapshotButton.Enabled = true;
				deleteSnapshotButton.Enabled = downloadSnapshotMenuItem.Enabled = copySnapshotMenuItem.Enabled = snapshotsListView.SelectedIndices.Count > 0;
				promoteSnapshotButton.Enabled = snapshotsListView.SelectedIndices.Count == 1;
			}
			else
			{
				createSnapshotButton.Enabled = deleteSnapshotButton.Enabled = promoteSnapshotButton.Enabled = false;
				downloadSnapshotMenuItem.Enabled = copySnapshotMenuItem.Enabled = false;
			}
		}

		private void AddSnapshotListViewItem(DateTime snapshot)
		{
			// The group is picked by comparing against the current UTC date, while the text shows
			// local time; at 01:00 UTC, a snapshot taken at 23:00 UTC the day before goes into
			// "Yesterday". The group names must match the names of the groups loaded from
			// resources.
			var groupName = (snapshot.Date == DateTime.UtcNow.Date) ? "Today" :
				(snapshot.Date == DateTime.UtcNow.Date.AddDays(-1)) ? "Yesterday" : "Older";
			var t = snapshot.ToLocalTime();
			var item = new ListViewItem
							{
								Text = t.ToString("o", CultureInfo.InvariantCulture),
								Group = snapshotsListView.Groups[groupName],
								ImageIndex = 0
							};
			snapshotsListView.Items.Add(item);
		}

		/// <summary>
		/// Must run on the UI thread, because the continuation is scheduled on the current
		/// synchronization context so that it can write to the bound model.
		/// </summary>
		private void BindModel(BlobPropertiesModel model)
		{
			propertiesBindingSource.DataSource = model;

			var item = model.Items[0];

			// The default attributes are looked up for the first item only, on a background task.
			Task.Factory.StartNew(() =>
				IoC.Resolve<DefaultAttributesManager>().Get(
				IoC.Resolve<ICloudItemFactory>(StorageAccountType.WindowsAzureBlobStorage).
					CreateItem(item))
			).ContinueWith(e =>
			{
				// Exception is tested before Result because reading Result on a faulted task
				// rethrows; on failure or a null result the defaults stay unchanged.
				if (e.Exception == null && e.Result != null)
				{
					model.SetDefAttrContentType(e.Result.ContentType);
					model.SetDefAttrContentEncoding(e.Result.ContentEncoding);
					model.SetDefAttrContentLanguage(e.Result.ContentLanguage);
					model.SetDefAttrCacheControl(e.Result.CacheControl);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());

			var icon = model.Icon;
			if (icon != null)
			{
				// The bitmap belongs to the form and is disposed in FormClosed.
				pictureBox.Image = icon.ToBitmap();
			}
		}

		/// <summary>
		/// Even when enabling, the Advanced and Signatures buttons follow the controller's checks.
		/// The ACL box, metadata grid and policies button follow the flag directly. Apply and the
		/// snapshot buttons are not touched.
		/// </summary>
		private void EnableControls(bool enable)
		{
			if (enable)
			{
				advancedButton.Enabled = Controller.CanChangeProperties();
			}
			else
			{
				advancedButton.Enabled = false;
			}
			if (enable)
			{
				signaturesButton.Enabled = Controller.CanBuildSharedAccessSignature();
			}
			else
			{
				signaturesButton.Enabled = false;
			}
			aclComboBox.Enabled = enable;
			metaDataGridView.Enabled = enable;
			policiesButton.Enabled = enable;
		}

		private void PropertiesForm_Load(object sender, EventArgs e)
		{
			Left += Screen.Bounds.Left;
			Top += Screen.Bounds.Top;

			// Tabs are removed before binding and before any tab can be selected, so no lazy load
			// starts for a hidden tab.
			if (Controller.ShouldHidePoliciesTab())
			{
				tabControl.TabPages.Remove(policiesTabPage);
			}

			if (Controller.ShouldHideMetadataTab())
			{
				tabControl.TabPages.Remove(metaDataTabPage);
			}

			if (Controller.ShouldHideAttributesTab())
			{
				tabControl.TabPages.Remove(defaultAttrsTabPage);
			}

			if (Controller.ShouldHideSnapshotTab())
			{
				tabControl.TabPages.Remove(snapshotsTabPage);
			}
			else
			{
				// Keeps the list view in step with Model.Snapshots: an added snapshot is appended,
				// a deletion removes the row at the same index, and a reset rebuilds every row.
				// This depends on row order matching list order.
				Controller.Model.Snapshots.ListChanged += (s, ee) =>
				{
					switch (ee.ListChangedType)
					{
						case ListChangedType.ItemAdded:
							AddSnapshotListViewItem(Controller.Model.Snapshots[ee.NewIndex].Snapshot.Value);
							break;
						case ListChangedType.ItemDeleted:
							snapshotsListView.Items.RemoveAt(ee.NewIndex);
							break;
						case ListChangedType.Reset:
							// EndUpdate sits in finally so that drawing resumes even if rebuilding
							// throws.
							snapshotsListView.BeginUpdate();
							try
							{
								snapshotsListView.Items.Clear();
								foreach (var snapshot in Controller.Model.Snapshots)
								{
									AddSnapshotListViewItem(snapshot.Snapshot.Value);
								}
							}
							finally
							{
								snapshotsListView.EndUpdate();
							}
							break;
					}
				};
			}

			advancedButton.Enabled = Controller.CanChangeProperties();
			signaturesButton.Enabled = Controller.CanBuildSharedAccessSignature();

			BindModel(Controller.Model);

			// This only turns Apply on; only a successful Apply turns it off again.
			Controller.Model.PropertyChanged += (s, args) =>
			{
				if (Controller.Model.Modified)
				{
					applyButton.Enabled = true;
				}
			};

			// SystemEvents is static, so the handler is removed in FormClosed. The direct call
			// that follows sets the initial colour.
			SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
			SystemEvents_UserPreferenceChanged(this,
				new UserPreferenceChangedEventArgs(UserPreferenceCategory.Window));

			// Produces "<designer title> - <item name>".
			Text = string.Join(" - ", Text, Controller.Model.Name);

			// The first delegate shows the computed length, and the second lets the controller see
			// that the form has been disposed.
			Controller.CalcLength(() =>
			{
				if (!IsDisposed)
				{
					sizeLabel.Text = Controller.Model.Length;
				}
			}, () => IsDisposed);
		}

		private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			if (e.Category == UserPreferenceCategory.Window)
			{
				// Uses the Window background only when visual styles are both supported and
				// enabled, otherwise Control.
				urlTextBox.BackColor = VisualStyleInformation.IsSupportedByOS & VisualStyleInformation.IsEnabledByUser ?
					SystemColors.Window : SystemColors.Control;
			}
		}

		/// <summary>
		/// Ignored during a save so the dialog cannot close under a pending save; OK on success and
		/// Escape also come through here.
		/// </summary>
		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (!SavingInProgress)
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		/// <summary>
		/// On success the dialog closes through cancelButton_Click. SavingInProgress must be reset
		/// first, otherwise that call would return without closing.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (!SavingInProgress)
			{
				SavingInProgress = true;
				EnableControls(false);
				Cursor = Cursors.WaitCursor;

				Controller.SaveModel(exc =>
				{
					if (IsDisposed) { return; }
					// NB: Make sure we reset these in case the user cancels.
					SavingInProgress = false;
					Cursor = Cursors.Default;

					if (exc == null)
					{
						cancelButton_Click(sender, e);
					}
					else
					{
						// On failure the controls are re-enabled so the user can retry or cancel.
						EnableControls(true);
						MessageBox.Show(this, string.Format(Properties.Error.CannotSaveProperties, exc),
										Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
										MessageBoxIcon.Error);
					}
				});
			}
		}

		/// <summary>
		/// KeyPreview is on, so the form sees Escape before the focused control does.
		/// </summary>
		private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Escape)
			{
				cancelButton_Click(sender, e);
				e.Handled = true;
			}
		}

		private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (pictureBox.Image != null)
			{
				pictureBox.Image.Dispose();
			}
			SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;

			if (CloseCallback != null)
			{
				CloseCallback();
			}
		}

		/// <summary>
		/// Like OK, but the dialog stays open: on success Apply is disabled and
		/// ResetBindings(false) makes every bound control reread the model's current values.
		/// </summary>
		private void applyButton_Click(object sender, EventArgs e)
		{
			if (!SavingInProgress)
			{
				SavingInProgress = true;
				EnableControls(false);
				Cursor = Cursors.WaitCursor;

				Controller.SaveModel(exc =>
				{
					if (IsDisposed) { return; }
					// NB: Make sure we reset these in case the user cancels.
					SavingInProgress = false;
					Cursor = Cursors.Default;

					EnableControls(true);

					if (exc == null)
					{
						applyButton.Enabled = false;
						propertiesBindingSource.ResetBindings(false);
					}
					else
					{
						MessageBox.Show(this, string.Format(Properties.Error.CannotSaveProperties, exc),
							Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				});
			}
		}

		/// <summary>
		/// The index is cast straight to ContainerAccessControl, so the three combo items must be
		/// in the enum's order; -1 (no selection) is ignored.
		/// </summary>
		private void aclComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (aclComboBox.SelectedIndex >= 0)
			{
				Controller.Model.ContainerAcl = (ContainerAccessControl)aclComboBox.SelectedIndex;
			}
		}

		/// <summary>
		/// Each lazily loaded tab uses its Tag as a "loaded or loading" marker. It is set before
		/// the request so that reselecting does not start a second load, and cleared on failure so
		/// that the next selection retries.
		/// </summary>
		private void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			if (e.TabPage == policiesTabPage)
			{
				if (e.TabPage.Tag != null) { return; }
				// NB: Make sure we only load values once.
				e.TabPage.Tag = new object();
				Cursor = Cursors.AppStarting;
				aclComboBox.Enabled = false;

				Controller.LoadPermissions(exc =>
				{
					if (IsDisposed) { return; }
					Cursor = Cursors.Default;

					if (exc == null)
					{
						aclComboBox.Enabled = true;
						// Setting SelectedIndex raises SelectedIndexChanged, which writes the same
						// value back into the model.
						aclComboBox.SelectedIndex = (int)Controller.Model.ContainerAcl;
					}
					else
					{
						e.TabPage.Tag = null;
						MessageBox.Show(this, string.Format(Properties.Error.CannotRetrieveContainerPermissions, exc),
							Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				});
			}
			else if (e.TabPage == metaDataTabPage)
			{
				if (e.TabPage.Tag != null) { return; }
				// NB: Make sure we only load values once.
				e.TabPage.Tag = new object();
				Cursor = Cursors.AppStarting;
				metaDataGridView.Enabled = false;

				Controller.LoadMetadata(exc =>
				{
					if (IsDisposed) { return; }
					Cursor = Cursors.Default;

					if (exc == null)
					{
						metaDataGridView.Enabled = true;
						var col = Controller.Model.Metadata;
						if (col != null)
						{
							foreach (var key in col.Keys.Cast<string>())
							{
								metaDataGridView.Rows.Add(key, col[key]);
							}
						}
					}
					else
					{
						e.TabPage.Tag = null;
						MessageBox.Show(this, string.Format(Properties.Error.CannotRetrieveMetadata, exc),
							Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				});
			}
			else if (e.TabPage == snapshotsTabPage)
			{
				if (e.TabPage.Tag != null) { return; }
				// NB: Make sure we only load values once.
				e.TabPage.Tag = new object();
				// The list and its buttons stay disabled until the snapshots arrive; the rows
				// themselves come from the Snapshots ListChanged handler hooked in Load.
				snapshotsListView.Enabled = false;
				EnableSnapshotButtons(false);
				Cursor = Cursors.AppStarting;

				Controller.LoadSnapshots(exc =>
				{
					if (IsDisposed) { return; }
					Cursor = Cursors.Default;

					if (exc == null)
					{
						snapshotsListView.Enabled = true;
						EnableSnapshotButtons(true);
					}
					else
					{
						e.TabPage.Tag = null;
						MessageBox.Show(this, string.Format(Properties.Error.CannotRetrieveSnapshots, exc),
							Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
							MessageBoxIcon.Error);
					}
				});
			}
		}

		/// <summary>
		/// Rebuilds the whole metadata collection from the grid on every edit. Rows with an empty
		/// key or value are skipped, including the blank new row, and spaces in keys become
		/// underscores, so "my key" = "x" is stored as "my_key" = "x". Header cells (negative row
		/// index) are ignored; the null argument from UserDeletedRow passes.
		/// NameValueCollection.Add joins duplicate keys under one entry.
		/// </summary>
		private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e != null && e.RowIndex < 0)
			{
				return;
			}

			var metadata = new System.Collections.Specialized.NameValueCollection();

			foreach (DataGridViewRow row in metaDataGridView.Rows)
			{
				var key = (string)row.Cells[0].Value;
				var value = (string)row.Cells[1].Value;
				if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
				{
					metadata.Add(key.Replace(' ', '_'), value);
				}
			}

			Controller.Model.Metadata = metadata;
		}

		/// <summary>
		/// Deleting a row raises no CellValueChanged, so the rebuild is run directly.
		/// </summary>
		private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
		{
			metaDataGridView_CellValueChanged(sender, null);
		}

		/// <summary>
		/// The model's policies are replaced with a new list only when the dialog returns OK.
		/// </summary>
		private void policiesButton_Click(object sender, EventArgs e)
		{
			using (var f = new SharedAccessPolicyForm(Controller.Model.ContainerPolicies))
			{
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					Controller.Model.ContainerPolicies = f.Controller.Model.Policies.ToList();
				}
			}
		}

		/// <summary>
		/// The Tag is non-null while a delete runs, so selection changes caused by removed rows do
		/// not re-enable the buttons.
		/// </summary>
		private void snapshotsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (snapshotsListView.Tag == null)
			{
				EnableSnapshotButtons(true);
			}
		}

		/// <summary>
		/// New snapshots reach the list view through the Snapshots ListChanged handler, not through
		/// this callback.
		/// </summary>
		private void createSnapshotButton_Click(object sender, EventArgs e)
		{
			EnableSnapshotButtons(false);
			Cursor = Cursors.AppStarting;

			Controller.CreateSnapshot(exc =>
			{
				if (IsDisposed) { return; }
				Cursor = Cursors.Default;
				EnableSnapshotButtons(true);
				if (exc != null)
				{
					MessageBox.Show(this, string.Format(Properties.Error.CannotCreateSnapshot,
						exc.Message),
						Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
			});
		}

		private void deleteSnapshotButton_Click(object sender, EventArgs e)
		{
			// Sorted descending, so the last entry is the smallest selected index. With rows 2 and
			// 5 selected, indices is {5, 2}, and after the delete row 1 is selected. When row 0
			// was selected, nothing is selected afterwards.
			var indices = (from int i in snapshotsListView.SelectedIndices
						   orderby i descending
						   select i).ToArray();

			EnableSnapshotButtons(false);
			snapshotsListView.Tag = new object();
			Cursor = Cursors.AppStarting;

			Controller.DeleteSnapshots(indices, exc =>
			{
				if (IsDisposed) { return; }
				Cursor = Cursors.Default;
				snapshotsListView.Tag = null;
				EnableSnapshotButtons(true);
				if (exc != null)
				{
					MessageBox.Show(this, string.Format(Properties.Error.CannotDeleteSnapshots,
						exc.Message),
						Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
				else if (indices[indices.Length - 1] > 0)
				{
					snapshotsListView.Items[--indices[indices.Length - 1]].Selected = true;
				}
			});
		}

		private void moreSnapshotButton_Click(object sender, EventArgs e)
		{
			contextMenu.Show(moreSnapshotButton, new Point(0, moreSnapshotButton.Height));
		}

		/// <summary>
		/// Insert and Delete act only when the matching button is enabled, which reuses its
		/// selection rules; other keys are left unhandled.
		/// </summary>
		private void snapshotsListView_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			switch (e.KeyData)
			{
				case Keys.Insert:
					if (createSnapshotButton.Enabled)
					{
						createSnapshotButton_Click(sender, EventArgs.Empty);
					}
					break;
				case Keys.Delete:
					if (deleteSnapshotButton.Enabled)
					{
						deleteSnapshotButton_Click(sender, EventArgs.Empty);
					}
					break;

				default:
					e.Handled = false;
					break;
			}
		}

		/// <summary>
		/// All four values are written back only on OK.
		/// </summary>
		private void advancedButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			using (var f = new AdvancedBlobPropertiesForm(
				model.ContentType, model.ContentEncoding, model.ContentLanguage, model.CacheControl))
			{
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					model.ContentType = f.Controller.Model.ContentType;
					model.ContentEncoding = f.Controller.Model.ContentEncoding;
					model.ContentLanguage = f.Controller.Model.ContentLanguage;
					model.CacheControl = f.Controller.Model.CacheControl;
				}
			}
		}

		/// <summary>
		/// The Container type is chosen only when every item is a Container; any mix gives Blob.
		/// </summary>
		private void signaturesButton_Click(object sender, EventArgs e)
		{
			using (var f = new SharedAccessSignatureForm(Controller.Model.Items,
				Controller.Model.Items.All(x => x is Container) ? SharedAccessSignatureObjectType.Container :
																  SharedAccessSignatureObjectType.Blob))
			{
				f.ShowDialog(this);
			}
		}

		/// <summary>
		/// The Promote button is enabled only with exactly one selection, so index 0 is that
		/// snapshot. After a successful promote the bindings are refreshed from the model.
		/// </summary>
		private void promoteButton_Click(object sender, EventArgs e)
		{
			var index = snapshotsListView.SelectedIndices[0];

			if (MessageBox.Show(this, Properties.Resources.PromoteSnapshot, Properties.Resources.CloudXplorer,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}

			EnableSnapshotButtons(false);
			Cursor = Cursors.AppStarting;

			Controller.PromoteSnapshot(index, exc =>
			{
				if (IsDisposed) { return; }

				Cursor = Cursors.Default;
				EnableSnapshotButtons(true);
				if (exc != null)
				{
					MessageBox.Show(this, string.Format(Properties.Error.CannotPromoteSnapshot, exc.Message),
						Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
				else
				{
					propertiesBindingSource.ResetBindings(false);
				}
			});
		}

		/// <summary>
		/// Copies the selected snapshots to the target picked in BrowseFolderForm. The HandleRef
		/// passes this window's handle and keeps the form reachable during the call; no completion
		/// callback is given.
		/// </summary>
		private void copySnapshotMenuItem_Click(object sender, EventArgs e)
		{
			var m = Controller.Model;
			var item = m.Items[0];

			using (var f = new BrowseFolderForm())
			{
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					Controller.CopySnapshots(new HandleRef(this, Handle),
						snapshotsListView.SelectedIndices.Cast<int>().ToArray(),
						f.Controller.Model.Target);
				}
			}
		}

		/// <summary>
		/// Same flow as copying, but the target is a local folder from the folder dialog.
		/// </summary>
		private void downloadSnapshotMenuItem_Click(object sender, EventArgs e)
		{
			using (var f = new FolderBrowserDialog())
			{
				if (f.ShowDialog(this) == DialogResult.OK)
				{
					Controller.DownloadSnapshots(new HandleRef(this, Handle),
						snapshotsListView.SelectedIndices.Cast<int>().ToArray(),
						f.SelectedPath);
				}
			}
		}

		/// <summary>
		/// The controller is disposed only on the disposing path, together with the designer
		/// components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				Controller.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Bindings name model properties by string, so those names must match BlobPropertiesModel.
		/// The list view groups from resources must be named as in AddSnapshotListViewItem, and the
		/// ACL items must follow the enum order.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			Button okButton;
			var resources = new ComponentResourceManager(typeof(BlobPropertiesForm));
			Button cancelButton;
			Label typeDescLabel, urlDescLabel, sizeDescLabel, modifiedDescLabel, eTagDescLabel, aclLabel, policiesLabel;
			ColumnHeader columnName;
			Label blobDescLabel;
			GroupBox defaultAttrsGroupBox;
			Label defaultAttrCacheControlLabel, defaultAttrContentLanguageLabel, defaultAttrContentEncodingLabel, defaultAttrContentTypeLabel;
			var rowsCellStyle = new DataGridViewCellStyle();
			defaultAttrCacheControlTextBox = new TextBox();
			propertiesBindingSource = new BindingSource(components);
			defaultAttrContentLanguageTextBox = new TextBox();
			defaultAttrContentEncodingTextBox = new TextBox();
			defaultAttrContentTypeTextBox = new TextBox();
			moreSnapshotButton = new Button();
			downloadSnapshotMenuItem = new MenuItem();
			copySnapshotMenuItem = new MenuItem();
			createSnapshotButton = new Button();
			tabControl = new TabControl();
			generalTabPage = new TabPage();
			urlTextBox = new TextBox();
			blobLabel = new Label();
			signaturesButton = new Button();
			advancedButton = new Button();
			eTagLabel = new Label();
			modifiedLabel = new Label();
			sizeLabel = new Label();
			typeLabel = new Label();
			nameTextBox = new TextBox();
			pictureBox = new PictureBox();
			policiesTabPage = new TabPage();
			policiesButton = new Button();
			aclComboBox = new ComboBox();
			metaDataTabPage = new TabPage();
			metaDataGridView = new DataGridView();
			Property = new DataGridViewTextBoxColumn();
			Value = new DataGridViewTextBoxColumn();
			defaultAttrsTabPage = new TabPage();
			snapshotsTabPage = new TabPage();
			promoteSnapshotButton = new Button();
			deleteSnapshotButton = new Button();
			snapshotsListView = new ListView();
			snapshotsImageList = new ImageList(components);
			applyButton = new Button();
			contextMenu = new ContextMenu();
			okButton = new Button();
			cancelButton = new Button();
			typeDescLabel = new Label();
			urlDescLabel = new Label();
			sizeDescLabel = new Label();
			modifiedDescLabel = new Label();
			eTagDescLabel = new Label();
			aclLabel = new Label();
			policiesLabel = new Label();
			columnName = new ColumnHeader();
			blobDescLabel = new Label();
			defaultAttrsGroupBox = new GroupBox();
			defaultAttrCacheControlLabel = new Label();
			defaultAttrContentLanguageLabel = new Label();
			defaultAttrContentEncodingLabel = new Label();
			defaultAttrContentTypeLabel = new Label();
			defaultAttrsGroupBox.SuspendLayout();
			((ISupportInitialize)propertiesBindingSource).BeginInit();
			tabControl.SuspendLayout();
			generalTabPage.SuspendLayout();
			((ISupportInitialize)pictureBox).BeginInit();
			policiesTabPage.SuspendLayout();
			metaDataTabPage.SuspendLayout();
			((ISupportInitialize)metaDataGridView).BeginInit();
			defaultAttrsTabPage.SuspendLayout();
			snapshotsTabPage.SuspendLayout();
			SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += okButton_Click;
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += cancelButton_Click;
			// 
			// typeDescLabel
			// 
			resources.ApplyResources(typeDescLabel, "typeDescLabel");
			typeDescLabel.Name = "typeDescLabel";
			// 
			// urlDescLabel
			// 
			resources.ApplyResources(urlDescLabel, "urlDescLabel");
			urlDescLabel.Name = "urlDescLabel";
			// 
			// sizeDescLabel
			// 
			resources.ApplyResources(sizeDescLabel, "sizeDescLabel");
			sizeDescLabel.Name = "sizeDescLabel";
			// 
			// modifiedDescLabel
			// 
			resources.ApplyResources(modifiedDescLabel, "modifiedDescLabel");
			modifiedDescLabel.Name = "modifiedDescLabel";
			// 
			// eTagDescLabel
			// 
			resources.ApplyResources(eTagDescLabel, "eTagDescLabel");
			eTagDescLabel.Name = "eTagDescLabel";
			// 
			// aclLabel
			// 
			resources.ApplyResources(aclLabel, "aclLabel");
			aclLabel.Name = "aclLabel";
			// 
			// policiesLabel
			// 
			policiesLabel.ForeColor = SystemColors.ControlDarkDark;
			resources.ApplyResources(policiesLabel, "policiesLabel");
			policiesLabel.Name = "policiesLabel";
			// 
			// columnName
			// 
			resources.ApplyResources(columnName, "columnName");
			// 
			// blobDescLabel
			// 
			resources.ApplyResources(blobDescLabel, "blobDescLabel");
			blobDescLabel.Name = "blobDescLabel";
			// 
			// defaultAttrsGroupBox
			// 
			defaultAttrsGroupBox.Controls.Add(defaultAttrCacheControlTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrCacheControlLabel);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentLanguageTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentLanguageLabel);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentEncodingTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentEncodingLabel);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentTypeTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentTypeLabel);
			resources.ApplyResources(defaultAttrsGroupBox, "defaultAttrsGroupBox");
			defaultAttrsGroupBox.Name = "defaultAttrsGroupBox";
			defaultAttrsGroupBox.TabStop = false;
			// 
			// defaultAttrCacheControlTextBox
			// 
			defaultAttrCacheControlTextBox.DataBindings.Add(new Binding("Text", propertiesBindingSource, "DefAttrCacheControl", true));
			resources.ApplyResources(defaultAttrCacheControlTextBox, "defaultAttrCacheControlTextBox");
			defaultAttrCacheControlTextBox.Name = "defaultAttrCacheControlTextBox";
			// 
			// propertiesBindingSource
			// 
			propertiesBindingSource.AllowNew = false;
			propertiesBindingSource.DataSource = typeof(BlobPropertiesModel);
			// 
			// defaultAttrCacheControlLabel
			// 
			resources.ApplyResources(defaultAttrCacheControlLabel, "defaultAttrCacheControlLabel");
			defaultAttrCacheControlLabel.Name = "defaultAttrCacheControlLabel";
			// 
			// defaultAttrContentLanguageTextBox
			// 
			defaultAttrContentLanguageTextBox.DataBindings.Add(new Binding("Text", propertiesBindingSource, "DefAttrContentLanguage", true));
			resources.ApplyResources(defaultAttrContentLanguageTextBox, "defaultAttrContentLanguageTextBox");
			defaultAttrContentLanguageTextBox.Name = "defaultAttrContentLanguageTextBox";
			// 
			// defaultAttrContentLanguageLabel
			// 
			resources.ApplyResources(defaultAttrContentLanguageLabel, "defaultAttrContentLanguageLabel");
			defaultAttrContentLanguageLabel.Name = "defaultAttrContentLanguageLabel";
			// 
			// defaultAttrContentEncodingTextBox
			// 
			defaultAttrContentEncodingTextBox.DataBindings.Add(new Binding("Text", propertiesBindingSource, "DefAttrContentEncoding", true));
			resources.ApplyResources(defaultAttrContentEncodingTextBox, "defaultAttrContentEncodingTextBox");
			defaultAttrContentEncodingTextBox.Name = "defaultAttrContentEncodingTextBox";
			// 
			// defaultAttrContentEncodingLabel
			// 
			resources.ApplyResources(defaultAttrContentEncodingLabel, "defaultAttrContentEncodingLabel");
			defaultAttrContentEncodingLabel.Name = "defaultAttrContentEncodingLabel";
			// 
			// defaultAttrContentTypeTextBox
			// 
			defaultAttrContentTypeTextBox.DataBindings.Add(new Binding("Text", propertiesBindingSource, "DefAttrContentType", true));
			resources.ApplyResources(defaultAttrContentTypeTextBox, "defaultAttrContentTypeTextBox");
			defaultAttrContentTypeTextBox.Name = "defaultAttrContentTypeTextBox";
			// 
			// defaultAttrContentTypeLabel
			// 
			resources.ApplyResources(defaultAttrContentTypeLabel, "defaultAttrContentTypeLabel");
			defaultAttrContentTypeLabel.Name = "defaultAttrContentTypeLabel";
			// 
			// moreSnapshotButton
			// 
			resources.ApplyResources(moreSnapshotButton, "moreSnapshotButton");
			moreSnapshotButton.Name = "moreSnapshotButton";
			moreSnapshotButton.UseVisualStyleBackColor = true;
			moreSnapshotButton.Click += moreSnapshotButton_Click;
			// 
			// downloadSnapshotMenuItem
			// 
			downloadSnapshotMenuItem.Index = 1;
			resources.ApplyResources(downloadSnapshotMenuItem, "downloadSnapshotMenuItem");
			downloadSnapshotMenuItem.Click += downloadSnapshotMenuItem_Click;
			// 
			// copySnapshotMenuItem
			// 
			copySnapshotMenuItem.Index = 0;
			resources.ApplyResources(copySnapshotMenuItem, "copySnapshotMenuItem");
			copySnapshotMenuItem.Click += copySnapshotMenuItem_Click;
			// 
			// createSnapshotButton
			// 
			resources.ApplyResources(createSnapshotButton, "createSnapshotButton");
			createSnapshotButton.Name = "createSnapshotButton";
			createSnapshotButton.UseVisualStyleBackColor = true;
			createSnapshotButton.Click += createSnapshotButton_Click;
			// 
			// tabControl
			// 
			resources.ApplyResources(tabControl, "tabControl");
			tabControl.Controls.Add(generalTabPage);
			tabControl.Controls.Add(policiesTabPage);
			tabControl.Controls.Add(metaDataTabPage);
			tabControl.Controls.Add(defaultAttrsTabPage);
			tabControl.Controls.Add(snapshotsTabPage);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Selected += tabControl_Selected;
			// 
			// generalTabPage
			// 
			generalTabPage.Controls.Add(urlTextBox);
			generalTabPage.Controls.Add(blobLabel);
			generalTabPage.Controls.Add(blobDescLabel);
			generalTabPage.Controls.Add(signaturesButton);
			generalTabPage.Controls.Add(advancedButton);
			generalTabPage.Controls.Add(eTagLabel);
			generalTabPage.Controls.Add(eTagDescLabel);
			generalTabPage.Controls.Add(modifiedLabel);
			generalTabPage.Controls.Add(modifiedDescLabel);
			generalTabPage.Controls.Add(sizeLabel);
			generalTabPage.Controls.Add(sizeDescLabel);
			generalTabPage.Controls.Add(urlDescLabel);
			generalTabPage.Controls.Add(typeLabel);
			generalTabPage.Controls.Add(typeDescLabel);
			generalTabPage.Controls.Add(nameTextBox);
			generalTabPage.Controls.Add(pictureBox);
			resources.ApplyResources(generalTabPage, "generalTabPage");
			generalTabPage.Name = "generalTabPage";
			generalTabPage.UseVisualStyleBackColor = true;
			// 
			// urlTextBox
			// 
			resources.ApplyResources(urlTextBox, "urlTextBox");
			urlTextBox.BorderStyle = BorderStyle.None;
			urlTextBox.DataBindings.Add(new Binding("Text", propertiesBindingSource, "Url", true));
			urlTextBox.Name = "urlTextBox";
			urlTextBox.ReadOnly = true;
			// 
			// blobLabel
			// 
			resources.ApplyResources(blobLabel, "blobLabel");
			blobLabel.DataBindings.Add(new Binding("Text", propertiesBindingSource, "BlobType", true));
			blobLabel.Name = "blobLabel";
			// 
			// signaturesButton
			// 
			resources.ApplyResources(signaturesButton, "signaturesButton");
			signaturesButton.Name = "signaturesButton";
			signaturesButton.UseVisualStyleBackColor = true;
			signaturesButton.Click += signaturesButton_Click;
			// 
			// advancedButton
			// 
			resources.ApplyResources(advancedButton, "advancedButton");
			advancedButton.Name = "advancedButton";
			advancedButton.UseVisualStyleBackColor = true;
			advancedButton.Click += advancedButton_Click;
			// 
			// eTagLabel
			// 
			resources.ApplyResources(eTagLabel, "eTagLabel");
			eTagLabel.DataBindings.Add(new Binding("Text", propertiesBindingSource, "ETag", true, DataSourceUpdateMode.Never));
			eTagLabel.Name = "eTagLabel";
			// 
			// modifiedLabel
			// 
			resources.ApplyResources(modifiedLabel, "modifiedLabel");
			modifiedLabel.DataBindings.Add(new Binding("Text", propertiesBindingSource, "LastModified", true, DataSourceUpdateMode.Never));
			modifiedLabel.Name = "modifiedLabel";
			// 
			// sizeLabel
			// 
			resources.ApplyResources(sizeLabel, "sizeLabel");
			sizeLabel.Name = "sizeLabel";
			// 
			// typeLabel
			// 
			resources.ApplyResources(typeLabel, "typeLabel");
			typeLabel.DataBindings.Add(new Binding("Text", propertiesBindingSource, "TypeName", true, DataSourceUpdateMode.Never));
			typeLabel.Name = "typeLabel";
			// 
			// nameTextBox
			// 
			resources.ApplyResources(nameTextBox, "nameTextBox");
			nameTextBox.BackColor = SystemColors.Window;
			nameTextBox.DataBindings.Add(new Binding("Text", propertiesBindingSource, "Name", true, DataSourceUpdateMode.Never));
			nameTextBox.Name = "nameTextBox";
			nameTextBox.ReadOnly = true;
			// 
			// pictureBox
			// 
			resources.ApplyResources(pictureBox, "pictureBox");
			pictureBox.Name = "pictureBox";
			pictureBox.TabStop = false;
			// 
			// policiesTabPage
			// 
			policiesTabPage.Controls.Add(policiesLabel);
			policiesTabPage.Controls.Add(policiesButton);
			policiesTabPage.Controls.Add(aclComboBox);
			policiesTabPage.Controls.Add(aclLabel);
			resources.ApplyResources(policiesTabPage, "policiesTabPage");
			policiesTabPage.Name = "policiesTabPage";
			policiesTabPage.UseVisualStyleBackColor = true;
			// 
			// policiesButton
			// 
			resources.ApplyResources(policiesButton, "policiesButton");
			policiesButton.Name = "policiesButton";
			policiesButton.UseVisualStyleBackColor = true;
			policiesButton.Click += policiesButton_Click;
			// 
			// aclComboBox
			// 
			aclComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(aclComboBox, "aclComboBox");
			aclComboBox.FormattingEnabled = true;
			aclComboBox.Items.AddRange(new object[]
			{
				resources.GetString("aclComboBox.Items"),
				resources.GetString("aclComboBox.Items1"),
				resources.GetString("aclComboBox.Items2")
			});
			aclComboBox.Name = "aclComboBox";
			aclComboBox.SelectedIndexChanged += aclComboBox_SelectedIndexChanged;
			// 
			// metaDataTabPage
			// 
			metaDataTabPage.Controls.Add(metaDataGridView);
			resources.ApplyResources(metaDataTabPage, "metaDataTabPage");
			metaDataTabPage.Name = "metaDataTabPage";
			metaDataTabPage.UseVisualStyleBackColor = true;
			// 
			// metaDataGridView
			// 
			resources.ApplyResources(metaDataGridView, "metaDataGridView");
			metaDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			metaDataGridView.BackgroundColor = SystemColors.Window;
			metaDataGridView.BorderStyle = BorderStyle.Fixed3D;
			metaDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
			metaDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
			metaDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			metaDataGridView.Columns.AddRange(new DataGridViewColumn[] { Property, Value });
			metaDataGridView.MultiSelect = false;
			metaDataGridView.Name = "metaDataGridView";
			metaDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
			rowsCellStyle.WrapMode = DataGridViewTriState.True;
			metaDataGridView.RowsDefaultCellStyle = rowsCellStyle;
			metaDataGridView.RowTemplate.Height = 24;
			metaDataGridView.RowTemplate.Resizable = DataGridViewTriState.True;
			metaDataGridView.StandardTab = true;
			metaDataGridView.CellValueChanged += metaDataGridView_CellValueChanged;
			metaDataGridView.UserDeletedRow += metaDataGridView_UserDeletedRow;
			// 
			// Property
			// 
			resources.ApplyResources(Property, "Property");
			Property.Name = "Property";
			// 
			// Value
			// 
			resources.ApplyResources(Value, "Value");
			Value.Name = "Value";
			// 
			// defaultAttrsTabPage
			// 
			defaultAttrsTabPage.Controls.Add(defaultAttrsGroupBox);
			resources.ApplyResources(defaultAttrsTabPage, "defaultAttrsTabPage");
			defaultAttrsTabPage.Name = "defaultAttrsTabPage";
			defaultAttrsTabPage.UseVisualStyleBackColor = true;
			// 
			// snapshotsTabPage
			// 
			snapshotsTabPage.Controls.Add(promoteSnapshotButton);
			snapshotsTabPage.Controls.Add(moreSnapshotButton);
			snapshotsTabPage.Controls.Add(deleteSnapshotButton);
			snapshotsTabPage.Controls.Add(createSnapshotButton);
			snapshotsTabPage.Controls.Add(snapshotsListView);
			resources.ApplyResources(snapshotsTabPage, "snapshotsTabPage");
			snapshotsTabPage.Name = "snapshotsTabPage";
			snapshotsTabPage.UseVisualStyleBackColor = true;
			// 
			// promoteSnapshotButton
			// 
			resources.ApplyResources(promoteSnapshotButton, "promoteSnapshotButton");
			promoteSnapshotButton.Name = "promoteSnapshotButton";
			promoteSnapshotButton.UseVisualStyleBackColor = true;
			promoteSnapshotButton.Click += promoteButton_Click;
			// 
			// deleteSnapshotButton
			// 
			resources.ApplyResources(deleteSnapshotButton, "deleteSnapshotButton");
			deleteSnapshotButton.Name = "deleteSnapshotButton";
			deleteSnapshotButton.UseVisualStyleBackColor = true;
			deleteSnapshotButton.Click += deleteSnapshotButton_Click;
			// 
			// snapshotsListView
			// 
			snapshotsListView.Columns.AddRange(new ColumnHeader[] { columnName });
			snapshotsListView.FullRowSelect = true;
			snapshotsListView.Groups.AddRange(new ListViewGroup[]
			{
				(ListViewGroup)resources.GetObject("snapshotsListView.Groups"),
				(ListViewGroup)resources.GetObject("snapshotsListView.Groups1"),
				(ListViewGroup)resources.GetObject("snapshotsListView.Groups2")
			});
			snapshotsListView.HideSelection = false;
			resources.ApplyResources(snapshotsListView, "snapshotsListView");
			snapshotsListView.Name = "snapshotsListView";
			snapshotsListView.ShowItemToolTips = true;
			snapshotsListView.SmallImageList = snapshotsImageList;
			snapshotsListView.UseCompatibleStateImageBehavior = false;
			snapshotsListView.View = View.Details;
			snapshotsListView.SelectedIndexChanged += snapshotsListView_SelectedIndexChanged;
			snapshotsListView.KeyDown += snapshotsListView_KeyDown;
			// 
			// snapshotsImageList
			// 
			snapshotsImageList.ImageStream = (ImageListStreamer)resources.GetObject("snapshotsImageList.ImageStream");
			snapshotsImageList.TransparentColor = Color.Transparent;
			snapshotsImageList.Images.SetKeyName(0, "bookmark_blue.png");
			// 
			// applyButton
			// 
			resources.ApplyResources(applyButton, "applyButton");
			applyButton.Name = "applyButton";
			applyButton.UseVisualStyleBackColor = true;
			applyButton.Click += applyButton_Click;
			// 
			// contextMenu
			// 
			contextMenu.MenuItems.AddRange(new MenuItem[] { copySnapshotMenuItem, downloadSnapshotMenuItem });
			// 
			// BlobPropertiesForm
			// 
			AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = cancelButton;
			Controls.Add(applyButton);
			Controls.Add(cancelButton);
			Controls.Add(okButton);
			Controls.Add(tabControl);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			KeyPreview = true;
			MaximizeBox = false;
			Name = "BlobPropertiesForm";
			ShowIcon = false;
			FormClosed += PropertiesForm_FormClosed;
			Load += PropertiesForm_Load;
			KeyDown += PropertiesForm_KeyDown;
			defaultAttrsGroupBox.ResumeLayout(false);
			defaultAttrsGroupBox.PerformLayout();
			((ISupportInitialize)propertiesBindingSource).EndInit();
			tabControl.ResumeLayout(false);
			generalTabPage.ResumeLayout(false);
			generalTabPage.PerformLayout();
			((ISupportInitialize)pictureBox).EndInit();
			policiesTabPage.ResumeLayout(false);
			policiesTabPage.PerformLayout();
			metaDataTabPage.ResumeLayout(false);
			((ISupportInitialize)metaDataGridView).EndInit();
			defaultAttrsTabPage.ResumeLayout(false);
			snapshotsTabPage.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
