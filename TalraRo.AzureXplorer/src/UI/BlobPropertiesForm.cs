/*
 * Shows the properties of a blob or container in a tabbed dialog whose data lives in a
 * BlobPropertiesModel owned by the BlobPropertiesController. Permissions, metadata and snapshots
 * are each loaded from the controller the first time their tab is selected. Every controller call
 * takes a callback, and each callback first checks IsDisposed because the form may have closed
 * before it runs. Edits are written into the model, whose PropertyChanged event enables Apply. OK
 * and Apply both call SaveModel, guarded by _SavingInProgress so only one save runs at a time. The
 * snapshot list view mirrors Model.Snapshots by index through its ListChanged event.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;
using Microsoft.Win32;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
	#region Form

	internal partial class BlobPropertiesForm : Form
	{
		#region Override

		/// <summary>
		/// Before Vista the dialog is kept out of the taskbar and cannot be minimized; the shell
		/// font is used when the shell returns one, otherwise the system icon title font.
		/// </summary>
		public BlobPropertiesForm(BlobPropertiesController controller)
		{
			InitializeComponent();

			if (!OSVersionHelper.IsWindowsVistaOrLater)
			{
				this.ShowInTaskbar = false;
				this.MinimizeBox = false;
			}

			this.Controller = controller;
			this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
		}

		#endregion

		#region Fields

		/// <summary>
		/// Set by OK and Apply before SaveModel and cleared in its callback; while it is true,
		/// Cancel, Escape, OK and Apply all do nothing.
		/// </summary>
		private bool _SavingInProgress;

		#endregion

		#region Properties

		private BlobPropertiesController Controller { get; set; }

		#endregion

		#region Methods

		/// <summary>
		/// With true, Create is always on, Delete and Download need at least one selected row, and
		/// Promote needs exactly one; for example, two selected rows turn Delete and Download on
		/// and Promote off. With false, all four are off.
		/// </summary>
		private void EnableSnapshotButtons(bool enable)
		{
			if (enable)
			{
				this.createSnapshotButton.Enabled = true;
				this.deleteSnapshotButton.Enabled = this.downloadSnapshotButton.Enabled = this.snapshotsListView.SelectedIndices.Count > 0;
				this.promoteSnapshotButton.Enabled = this.snapshotsListView.SelectedIndices.Count == 1;
			}
			else
			{
				this.createSnapshotButton.Enabled = this.deleteSnapshotButton.Enabled = this.downloadSnapshotButton.Enabled = this.promoteSnapshotButton.Enabled = false;
			}
		}

		/// <summary>
		/// The group is chosen by comparing the snapshot's date with the current UTC date: the same
		/// date goes to Today, one day earlier to Yesterday, and anything else to Older. The keys
		/// must match the group names set in InitializeComponent. The text shows local time in
		/// round-trip format, and items are always appended at the end.
		/// </summary>
		private void AddSnapshotListViewItem(DateTime snapshot)
		{
			string groupName = snapshot.Date == DateTime.UtcNow.Date ? "Today" :
				snapshot.Date == DateTime.UtcNow.Date.AddDays(-1) ? "Yesterday" : "Older";
			var localTime = snapshot.ToLocalTime();
			var listViewItem = new ListViewItem
			{
				Text = localTime.ToString("o", CultureInfo.InvariantCulture),
				Group = this.snapshotsListView.Groups[groupName],
				ImageIndex = 0
			};
			this.snapshotsListView.Items.Add(listViewItem);
		}

		/// <summary>
		/// Swapping the DataSource refreshes every label bound in InitializeComponent; the icon
		/// bitmap made here is disposed in PropertiesForm_FormClosed.
		/// </summary>
		private void BindModel(BlobPropertiesModel model)
		{
			this.propertiesBindingSource.DataSource = model;
			var icon = model.Icon;
			if (icon != null)
				this.pictureBox.Image = icon.ToBitmap();
		}

		/// <summary>
		/// When enabling, the advanced and signatures buttons also depend on what the controller
		/// allows, so true does not switch on every control.
		/// </summary>
		private void EnableControls(bool enable)
		{
			if (enable)
				this.advancedButton.Enabled = Controller.CanChangeProperties();
			else
				this.advancedButton.Enabled = false;

			if (enable)
				this.signaturesButton.Enabled = Controller.CanBuildSharedAccessSignature();
			else
				this.signaturesButton.Enabled = false;

			this.aclComboBox.Enabled = enable;
			this.metaDataGridView.Enabled = enable;
			this.policiesButton.Enabled = enable;
		}
		#endregion

		#region Events

		/// <summary>
		/// Hidden tabs are removed before any are selected, so their lazy loaders in
		/// tabControl_Selected never run.
		/// </summary>
		private void PropertiesForm_Load(object sender, EventArgs e)
		{
			if (Controller.ShouldHidePoliciesTab())
				this.tabControl.TabPages.Remove(this.policiesTabPage);
			if (Controller.ShouldHideMetadataTab())
				this.tabControl.TabPages.Remove(this.metaDataTabPage);
			if (Controller.ShouldHideSnapshotTab())
				this.tabControl.TabPages.Remove(this.snapshotsTabPage);
			else
			{
				// Keeps list view rows in step with Snapshots by index: an added snapshot is
				// appended, a deleted one is removed at the same index, and a Reset rebuilds the
				// whole list between BeginUpdate and EndUpdate so it is redrawn only once.
				this.Controller.Model.Snapshots.ListChanged += (s, ee) =>
					{
						switch (ee.ListChangedType)
						{
							case ListChangedType.ItemAdded:
								AddSnapshotListViewItem(this.Controller.Model.Snapshots[ee.NewIndex].Snapshot.Value);
								break;
							case ListChangedType.ItemDeleted:
								this.snapshotsListView.Items.RemoveAt(ee.NewIndex);
								break;
							case ListChangedType.Reset:
								this.snapshotsListView.BeginUpdate();
								try
								{
									this.snapshotsListView.Items.Clear();
									foreach (var item in this.Controller.Model.Snapshots)
										AddSnapshotListViewItem(item.Snapshot.Value);
								}
								finally
								{ this.snapshotsListView.EndUpdate(); }
                                    break;
						}
					};
			}

			this.advancedButton.Enabled = Controller.CanChangeProperties();
			this.signaturesButton.Enabled = Controller.CanBuildSharedAccessSignature();

			this.BindModel(Controller.Model);
			// Apply is only switched on here and only switched off again after a successful Apply.
			this.Controller.Model.PropertyChanged += (s, args) =>
				{
					if (Controller.Model.Modified)
						this.applyButton.Enabled = true;
				};

			// SystemEvents is static, so this handler is removed in FormClosed; the direct call
			// sets the initial text box colour.
			SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;
			this.SystemEvents_UserPreferenceChanged(this,
				new UserPreferenceChangedEventArgs(UserPreferenceCategory.Window));

			// The title becomes the designer title followed by " - " and the item name.
			this.Text = String.Join(" - ", this.Text, Controller.Model.Name);

			// The first delegate fills the size label once the length is known; the second lets
			// the controller ask whether the form has already been disposed.
			Controller.CalcLength(() =>
				{
					if (!IsDisposed)
						this.sizeLabel.Text = this.Controller.Model.Length;
				},
				() => IsDisposed);
		}

		/// <summary>
		/// The read-only URL box takes the window colour when visual styles are supported and
		/// enabled, and the control colour otherwise.
		/// </summary>
		private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			if (e.Category == UserPreferenceCategory.Window)
			{
				this.urlTextBox.BackColor = System.Windows.Forms.VisualStyles.VisualStyleInformation.IsSupportedByOS &&
					System.Windows.Forms.VisualStyles.VisualStyleInformation.IsEnabledByUser
					? System.Drawing.SystemColors.Window
					: System.Drawing.SystemColors.Control;
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (!_SavingInProgress)
			{
				this.DialogResult = DialogResult.Cancel;
				this.Close();
			}
		}

		/// <summary>
		/// A successful save closes the form through cancelButton_Click, so the DialogResult is
		/// Cancel. On failure the controls are re-enabled, an error is shown and the form stays
		/// open.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e)
		{
			if (!_SavingInProgress)
			{
				_SavingInProgress = true;
				this.EnableControls(false);
				this.Cursor = Cursors.WaitCursor;
				Controller.SaveModel(exc =>
					{
						if (this.IsDisposed)
							return;

						// This must be cleared before cancelButton_Click, otherwise that method
						// would return without closing the form.
						_SavingInProgress = false;
						this.Cursor = Cursors.Default;

						if (exc == null)
							this.cancelButton_Click(sender, e);
						else
						{
							this.EnableControls(true);
							MessageBoxHelper.ShowErrorMessage(this, Resources.CannotSaveProperties, exc);
						}
					});
			}
		}

		/// <summary>
		/// Works because KeyPreview is set, so Escape reaches the form even when a child control
		/// has focus; it is ignored during a save, like Cancel.
		/// </summary>
		private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Escape)
			{
				this.cancelButton_Click(sender, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Disposes the icon bitmap, detaches from the static SystemEvents event and then closes
		/// the controller.
		/// </summary>
		private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (this.pictureBox.Image != null)
				this.pictureBox.Image.Dispose();

			SystemEvents.UserPreferenceChanged -= SystemEvents_UserPreferenceChanged;
			Controller.Close();
		}
		/// <summary>
		/// Works like OK but keeps the form open; on success Apply is disabled, and
		/// ResetBindings(false) re-reads the model's values into the bound labels.
		/// </summary>
		private void applyButton_Click(object sender, EventArgs e)
		{
			if (!_SavingInProgress)
			{
				_SavingInProgress = true;
				this.EnableControls(false);
				this.Cursor = Cursors.WaitCursor;
				Controller.SaveModel(exc =>
				{
					if (this.IsDisposed)
						return;

					_SavingInProgress = false;
					this.Cursor = Cursors.Default;
					this.EnableControls(true);

					if (exc == null)
					{
						applyButton.Enabled = false;
						propertiesBindingSource.ResetBindings(false);
					}
					else
						MessageBoxHelper.ShowErrorMessage(this, Resources.CannotSaveProperties, exc);
				});
			}
		}

		/// <summary>
		/// The combo index is cast straight to ContainerAccessControl, so the three item entries
		/// must stay in enum value order; -1 (no selection) is skipped.
		/// </summary>
		private void aclComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.aclComboBox.SelectedIndex >= 0)
				Controller.Model.ContainerAcl = (ContainerAccessControl)this.aclComboBox.SelectedIndex;
		}

		/// <summary>
		/// Each of the three tabs loads only once: a non-null Tag marks it as loading or loaded,
		/// and a failed load resets Tag to null so selecting the tab again retries.
		/// </summary>
		private void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			if (e.TabPage == policiesTabPage)
			{
				if (e.TabPage.Tag != null)
					return;

				e.TabPage.Tag = new object();

				this.Cursor = Cursors.AppStarting;
				this.aclComboBox.Enabled = false;

				Controller.LoadPermissions(exc =>
					{
						if (this.IsDisposed)
							return;

						this.Cursor = Cursors.Default;

						if (exc == null)
						{
							this.aclComboBox.Enabled = true;
							// Setting SelectedIndex raises aclComboBox_SelectedIndexChanged, which
							// writes the same value back into the model.
							this.aclComboBox.SelectedIndex = (Int32)Controller.Model.ContainerAcl;
						}
						else
						{
							e.TabPage.Tag = null;
							MessageBoxHelper.ShowErrorMessage(this, Resources.CannotRetrieveContainerPermissions, exc);
						}
					});
			}
			else if (e.TabPage == metaDataTabPage)
			{
				if (e.TabPage.Tag != null)
					return;

				e.TabPage.Tag = new object();

				this.Cursor = Cursors.AppStarting;
				this.metaDataGridView.Enabled = false;

				Controller.LoadMetadata(exc =>
				{
					if (this.IsDisposed)
						return;

					this.Cursor = Cursors.Default;

					if (exc == null)
					{
						this.metaDataGridView.Enabled = true;

						var metadata = Controller.Model.Metadata;
						if (metadata != null)
						{
							foreach (string key in metadata.Keys)
								this.metaDataGridView.Rows.Add(key, metadata[key]);
						}
					}
					else
					{
						e.TabPage.Tag = null;
						MessageBoxHelper.ShowErrorMessage(this, Resources.CannotRetrieveMetadata, exc);
					}
				});
			}
			else if (e.TabPage == snapshotsTabPage)
			{
				if (e.TabPage.Tag != null)
					return;

				e.TabPage.Tag = new object();

				this.snapshotsListView.Enabled = false;
				this.EnableSnapshotButtons(false);

				this.Cursor = Cursors.AppStarting;

				Controller.LoadSnapshots(exc =>
					{
						if (this.IsDisposed)
							return;

						this.Cursor = Cursors.Default;

						if (exc == null)
						{
							this.snapshotsListView.Enabled = true;
							this.EnableSnapshotButtons(true);
						}
						else
						{
							e.TabPage.Tag = null;
							MessageBoxHelper.ShowErrorMessage(this, Resources.CannotRetrieveSnapshots, exc);
						}
					});
			}
		}

		/// <summary>
		/// Rebuilds the whole metadata collection from the grid. A negative RowIndex (header) is
		/// skipped, while the null args passed by UserDeletedRow go through. Rows with an empty key
		/// or value are dropped, and spaces in keys become underscores, so "my key" becomes
		/// "my_key". Rows whose keys match after this are merged by NameValueCollection.
		/// </summary>
		private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (e != null && e.RowIndex < 0)
				return;

			var metadata = new System.Collections.Specialized.NameValueCollection();
			foreach (DataGridViewRow row in this.metaDataGridView.Rows)
			{
				var key = (string) row.Cells[0].Value;
				var value = (string) row.Cells[1].Value;

				if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
					metadata.Add((key.Replace(' ', '_')), value);
			}

			Controller.Model.Metadata = metadata;
		}

		private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
		{
			this.metaDataGridView_CellValueChanged(sender, null);
		}

		/// <summary>
		/// The policies chosen in the dialog replace the model's list only when the dialog returns
		/// OK.
		/// </summary>
		private void policiesButton_Click(object sender, EventArgs e)
		{
			using (SharedAccessPolicyForm form = new SharedAccessPolicyForm(Controller.Model.ContainerPolicies, PolicyKind.Blob))
			{
				if (form.ShowDialog(this) == DialogResult.OK)
					Controller.Model.ContainerPolicies = form.Controller.Model.Policies.ToList();
			}
		}

		/// <summary>
		/// While a delete is running the list view Tag is set, so selection changes leave the
		/// buttons disabled.
		/// </summary>
		private void snapshotsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.snapshotsListView.Tag == null)
				this.EnableSnapshotButtons(true);
		}

		private void createSnapshotButton_Click(object sender, EventArgs e)
		{
			this.EnableSnapshotButtons(false);
			this.Cursor = Cursors.AppStarting;

			Controller.CreateSnapshot(exc =>
				{
					if (this.IsDisposed)
						return;

					this.Cursor = Cursors.Default;

					this.EnableSnapshotButtons(true);

					if (exc != null)
						MessageBoxHelper.ShowErrorMessage(this, Resources.CannotCreateSnapshot, exc);
				});
		}

		private void deleteSnapshotButton_Click(object sender, EventArgs e)
		{
			// The indices are sorted in descending order, so the last element is the smallest
			// deleted index. For example, deleting rows 2 and 5 gives [5, 2], and on success row 1
			// is selected.
			var indices = this.snapshotsListView.SelectedIndices.Cast<Int32>().OrderByDescending(i => i).ToArray();
					
			this.EnableSnapshotButtons(false);

			this.snapshotsListView.Tag = new object();
			this.Cursor = Cursors.AppStarting;

			Controller.DeleteSnapshots(indices, exc =>
				{
					if (this.IsDisposed)
						return;

					this.Cursor = Cursors.Default;

					this.snapshotsListView.Tag = null;
					this.EnableSnapshotButtons(true);

					if (exc != null)
						MessageBoxHelper.ShowErrorMessage(this, Resources.CannotDeleteSnapshots, exc);
					else if (indices[indices.Length - 1] > 0)
						this.snapshotsListView.Items[--indices[indices.Length - 1]].Selected = true;
				});
		}

		/// <summary>
		/// No callback is passed, so the buttons are not disabled; only the shell wait cursor is
		/// set.
		/// </summary>
		private void downloadSnapshotButton_Click(object sender, EventArgs e)
		{
			if (this.folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				VsUIShell.SetWaitCursor();

				Controller.DownloadSnapshots(
					this.snapshotsListView.SelectedIndices.Cast<Int32>().ToArray(),
					this.folderBrowserDialog.SelectedPath);
			}
		}

		/// <summary>
		/// Insert and Delete act like the Create and Delete buttons, but only while those buttons
		/// are enabled; any other key is left unhandled.
		/// </summary>
		private void snapshotsListView_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;

			switch (e.KeyData)
			{
				case Keys.Insert:
					if (this.createSnapshotButton.Enabled)
						this.createSnapshotButton_Click(sender, EventArgs.Empty);
					break;

				case Keys.Delete:
					if (this.deleteSnapshotButton.Enabled)
						this.deleteSnapshotButton_Click(sender, EventArgs.Empty);
					break;

				default:
					e.Handled = false;
					break;
			}
		}

		/// <summary>
		/// The four content settings are copied into a separate controller and written back to the
		/// model only on OK, which raises PropertyChanged and can enable Apply.
		/// </summary>
		private void advancedButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			var controller = new AdvancedBlobPropertiesController(
				model.ContentType,
				model.ContentEncoding,
				model.ContentLanguage,
				model.CacheControl);

			if (controller.ShowDialog(this) == DialogResult.OK)
			{
				model.ContentType = controller.Model.ContentType;
				model.ContentEncoding = controller.Model.ContentEncoding;
				model.ContentLanguage = controller.Model.ContentLanguage;
				model.CacheControl = controller.Model.CacheControl;
			}
		}

		/// <summary>
		/// The Container type is used only when every item is a Container; All returns true for an
		/// empty list, so that case also counts as Container.
		/// </summary>
		private void signaturesButton_Click(object sender, EventArgs e)
		{
			using (var form = new BlobSharedAccessSignatureForm(Controller.Model.Items,
				Controller.Model.Items.All(it => it is TalraRo.AzureXplorer.Services.BlobService.Container)
					? BlobSharedAccessSignatureObjectType.Container
					: BlobSharedAccessSignatureObjectType.Blob))
			{
				form.ShowDialog(this);
			}
		}

		/// <summary>
		/// Takes the first selected index; the button is only enabled when exactly one row is
		/// selected. The shell is made non-modeless around the confirmation, and the finally block
		/// turns modeless back on even when the user answers No.
		/// </summary>
		private void promoteButton_Click(object sender, EventArgs e)
		{
			var index = this.snapshotsListView.SelectedIndices[0];

			VsUIShell.EnableModeless(false);
			try
			{
				if (MessageBox.Show(this, Resources.SureToPromoteSnapshot, Resources.VS,
					MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				{
					return;
				}
			}
			finally
			{ VsUIShell.EnableModeless(true); }

			this.EnableSnapshotButtons(false);
			this.Cursor = Cursors.AppStarting;

			Controller.PromoteSnapshot(index, exc =>
				{
					if (this.IsDisposed)
						return;

					this.Cursor = Cursors.Default;
					this.EnableSnapshotButtons(true);

					if (exc != null)
						MessageBoxHelper.ShowErrorMessage(this, Resources.CannotPromoteSnapshot, exc);
					else
					{
						// Promoting changes the blob itself, so the bound general-tab labels are
						// re-read from the model.
						this.propertiesBindingSource.ResetBindings(false);
					}
				});
		}

		#endregion
	}

	#endregion
}
