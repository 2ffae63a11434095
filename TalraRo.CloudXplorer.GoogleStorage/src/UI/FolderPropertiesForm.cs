/*
 * Shows properties for one or more selected folders and lets the user edit the access list and
 * default object attributes of a single folder. The constructor wraps the items in a controller
 * whose model every handler reads and writes. Load fills the general tab, starts the size
 * calculation and fetches the default attributes. The security tab loads the access list the first
 * time it is selected and then builds one permission grid per chosen grantee. Two control tags
 * carry state between handlers: the grid's Tag flags unsaved permission edits, and the list's Tag
 * holds the grantee those edits belong to; OK and Apply pass both through CommitData before
 * saving.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	internal partial class FolderPropertiesForm : Form
	{
		/// <summary>
		/// Set when OK or Apply starts a save and cleared in their finally blocks while the form is
		/// alive; while it is set, Cancel, Escape and a second OK or Apply do nothing.
		/// </summary>
		private bool m_savingInProgress;

		public FolderPropertiesController Controller { get; private set; }
		
		public FolderPropertiesForm(ICloudItem[] items)
		{
			InitializeComponent();

			FormHelper.Init(this);

			Controller = new FolderPropertiesController(items);
		}

		/// <summary>
		/// Adds one list entry per distinct grantee, so several grants for one grantee give a
		/// single row. The label falls back from display name to email to Id, image 1 marks groups,
		/// and the Tag keeps the grantee for later lookups. EndUpdate sits in finally so redrawing
		/// resumes even if adding fails.
		/// </summary>
		private void AddGrantees(IEnumerable<GsGrant> grants)
		{
			granteesListView.BeginUpdate();

			try
			{
				foreach (var grantee in grants.Select(x => x.Grantee).Distinct().ToList())
				{
					granteesListView.Items.Add(new ListViewItem(grantee.DisplayName ?? grantee.EmailAddress ?? grantee.Id)
					{
						ImageIndex = grantee.IsGroup ? 1 : 0,
						Tag = grantee,
					});
				}
			}
			finally
			{
				granteesListView.EndUpdate();
			}
		}

		/// <summary>
		/// Rebuilds the access list instead of changing it in place: the owner and every other
		/// grantee's grants are copied, then at most one grant is added for this grantee. Passing
		/// null permissions drops the grantee entirely. For example, Read and Write ticked without
		/// FullControl become one FullControl grant, while Read alone stays a Read grant.
		/// </summary>
		private void CommitPermissions(GsGrantee grantee, IEnumerable<GsAclItem> permissions)
		{
			// This query is lazy, so each of the calls below runs it again and builds new grant
			// objects.
			var selectedPermissions = permissions == null ? Enumerable.Empty<GsGrant>() :
				permissions.Where(x => x.IsSelected)
				           .Select(x => new GsGrant(grantee) { Permission = x.Permission });

			var oldAcl = Controller.Model.Acl;
			var acl = new GsAccessControlPolicy(oldAcl.Owner);

			acl.Grants.AddRange(oldAcl.Grants.Where(x => !grantee.Equals(x.Grantee)));
			
			if (selectedPermissions.Any())
			{
				var fullControlItem = selectedPermissions.FirstOrDefault(x => x.Permission == GsPermission.FullControl);
				if (fullControlItem == null)
				{
					var readItem = selectedPermissions.FirstOrDefault(x => x.Permission == GsPermission.Read);
					var writeItem = selectedPermissions.FirstOrDefault(x => x.Permission == GsPermission.Write);
					
					if (readItem != null && writeItem != null)
					{
						fullControlItem = new GsGrant(readItem.Grantee) { Permission = GsPermission.FullControl };
						acl.Grants.Add(fullControlItem);
					}
					else
					{
						// With the three rows built by BindPermissions, no FullControl and at
						// least one selection mean one of these two is set.
						acl.Grants.Add(readItem ?? writeItem);
					}
				}
				else
				{
					acl.Grants.Add(fullControlItem);
				}
			}

			Controller.Model.Acl = acl;
		}
		
		/// <summary>
		/// Builds the three permission rows, ticking Read and Write whenever FullControl is
		/// granted. For example, a single FullControl grant ticks all three rows. The handlers keep
		/// the rows consistent: ticking FullControl ticks every row, and unticking Read or Write
		/// unticks FullControl. The changes they make fall into neither branch, so they do not
		/// cascade.
		/// </summary>
		private void BindPermissions(IEnumerable<GsGrant> grants)
		{
			var permissions = new BindingList<GsAclItem>
			{
				new GsAclItem(GsPermission.FullControl) { IsSelected = grants.Any(x => x.Permission == GsPermission.FullControl) },
				new GsAclItem(GsPermission.Read) { IsSelected = grants.Any(x => x.Permission == GsPermission.Read) || grants.Any(x => x.Permission == GsPermission.FullControl) },
				new GsAclItem(GsPermission.Write) { IsSelected = grants.Any(x => x.Permission == GsPermission.Write) || grants.Any(x => x.Permission == GsPermission.FullControl) },
			};

			foreach (var permission in permissions)
			{
				permission.SelectedChanged += (s, _) =>
				{
					var item = (GsAclItem) s;
					if (item.IsSelected && item.Permission == GsPermission.FullControl)
					{
						for (var i = 0; i < permissions.Count; i++)
						{
							permissions[i].IsSelected = true;
							permissions.ResetItem(i);
						}
					}
					else if (!item.IsSelected && item.Permission != GsPermission.FullControl)
					{
						// The row is found through a freshly built item, so this depends on
						// GsAclItem equality matching by permission.
						var idx = permissions.IndexOf(new GsAclItem(GsPermission.FullControl));
						permissions[idx].IsSelected = false;
						permissions.ResetItem(idx);
					}
				};
			}

			permissionsDataGridView.DataSource = permissions;
		}

		/// <summary>
		/// Copies the trimmed default attribute text into the model, then commits pending grid
		/// edits for the current grantee. OK and Apply call it before SaveModel.
		/// </summary>
		private void CommitData()
		{
			var model = Controller.Model;
			model.DefAttrContentType = defaultAttrContentTypeTextBox.Text.Trim();
			model.DefAttrContentEncoding = defaultAttrContentEncodingTextBox.Text.Trim();
			model.DefAttrContentLanguage = defaultAttrContentLanguageTextBox.Text.Trim();
			model.DefAttrCacheControl = defaultAttrCacheControlTextBox.Text.Trim();
			model.DefAttrContentDisposition = defaultAttrContentDispositionTextBox.Text.Trim();

			if (permissionsDataGridView.Tag != null)
			{
				var grantee = (GsGrantee) granteesListView.Tag;
				if (grantee != null)
				{
					CommitPermissions(grantee, (IEnumerable<GsAclItem>) permissionsDataGridView.DataSource);
				}
			}
		}

		/// <summary>
		/// With several items the security and defaults tabs are removed, so only the general tab
		/// remains. Any model change that leaves it modified enables Apply; only a successful Apply
		/// disables it again.
		/// </summary>
		private async void PropertiesForm_Load(object sender, EventArgs e)
		{
			var model = Controller.Model;

			if (model.Items.Length > 1)
			{
				tabControl.TabPages.Remove(securityTabPage);
				tabControl.TabPages.Remove(defaultAttrsTabPage);
			}
			else
			{
				ListViewHelper.SetupTheme(granteesListView);
				permissionsDataGridView.AutoGenerateColumns = false;
			}

			// For example, a title of "Properties" and a folder named "photos" give "Properties -
			// photos".
			Text = string.Join(" - ", new[]{ Text, model.Name });
			nameTextBox.Text = model.Name;
			typeTextBox.Text = model.Type;
			urlTextBox.Text = model.Url;
			sizeTextBox.Text = model.Length;

			model.PropertyChanged += (s, args) =>
			{
				if (model.IsModified)
				{
					applyButton.Enabled = true;
				}
			};

			// Queued so the size calculation starts after Load returns; the second callback lets
			// the controller check whether the form is already disposed.
			BeginInvoke((MethodInvoker) (async () =>
			{
				await Controller.CalcLength(() => sizeTextBox.Text = model.Length, () => IsDisposed);			
			}));

			if (Controller.Model.Items.Length == 1)
			{
				var folder = model.Items[0];
				try
				{
					// The lookup runs on a worker thread, and the IsDisposed check after the await
					// keeps a closed form's controls from being touched. Any failure is swallowed
					// and leaves the defaults fields empty.
					var attributes = await Task.Run(() => IoC.Resolve<DefaultAttributesManager>().Get(IoC.Resolve<ICloudItemFactory>(StorageAccountType.GoogleStorage).CreateItem(folder)));
					if (attributes != null && !IsDisposed)
					{
						model.SetDefAttrContentType(attributes.ContentType);
						model.SetDefAttrContentEncoding(attributes.ContentEncoding);
						model.SetDefAttrContentLanguage(attributes.ContentLanguage);
						model.SetDefAttrCacheControl(attributes.CacheControl);
						model.SetDefAttrContentDisposition(attributes.ContentDisposition);

						defaultAttrContentTypeTextBox.Text = model.DefAttrContentType;
						defaultAttrContentEncodingTextBox.Text = model.DefAttrContentEncoding;
						defaultAttrContentLanguageTextBox.Text = model.DefAttrContentLanguage;
						defaultAttrCacheControlTextBox.Text = model.DefAttrCacheControl;
						defaultAttrContentDispositionTextBox.Text = model.DefAttrContentDisposition;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			if (!m_savingInProgress)
			{
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		/// <summary>
		/// The progress dialog's source path is "account:absolute path" of the parent folder. A
		/// true result from SaveModel, or a disposed form, returns early: the outer finally still
		/// closes the progress dialog, but the form stays open. An exception shows an error unless
		/// it is a cancellation, and also keeps the form open.
		/// </summary>
		private async void okButton_Click(object sender, EventArgs e)
		{
			if (!m_savingInProgress)
			{
				m_savingInProgress = true;

				var srcFolder = Controller.Model.Parent;
				var dialog = new OperationsProgressDialog
				{
					Action = OperationAction.ApplyingAttributes,
					Mode = OperationMode.Preflight,
					ShowsTimeRemaining = false,
					DisplaysTargetPath = false,
					SourcePath = string.Format("{0}:{1}", srcFolder.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage).GetAbsolutePath(srcFolder)),
				};
				
				dialog.ResetTimer();
				dialog.ShowDialog(this);
				
				CommitData();

				try
				{
					Cursor = Cursors.WaitCursor;

					try
					{
						if (await Controller.SaveModel(dialog, srcFolder) || IsDisposed) return;
					}
					finally
					{
						if (!IsDisposed)
						{
							m_savingInProgress = false;
							Cursor = Cursors.Default;
						}
					}
				}
				catch (Exception ex)
				{
					if (!IsDisposed && !ex.IsCanceled())
					{
						TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.GoogleStorage.Properties.Error.CannotSaveProperties, ex.GetExceptionMessage()), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);	
					}
					
					return;
				}
				finally
				{
					dialog.CloseDialog();
					dialog.Dispose();
				}

				// Reached only when SaveModel returned false on a live form.
				DialogResult = DialogResult.Cancel;
				Close();
			}
		}

		/// <summary>
		/// KeyPreview lets the form see Escape first, and routing it through the Cancel handler
		/// keeps the saving guard in force.
		/// </summary>
		private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Escape)
			{
				cancelButton_Click(sender, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Same save path as OK, but the form stays open. A false result disables Apply and clears
		/// the edit flag, so the same permission edits are not committed again.
		/// </summary>
		private async void applyButton_Click(object sender, EventArgs e)
		{
			if (!m_savingInProgress)
			{
				m_savingInProgress = true;

				var srcFolder = Controller.Model.Parent;
				var dialog = new OperationsProgressDialog
				{
					Action = OperationAction.ApplyingAttributes,
					Mode = OperationMode.Preflight,
					ShowsTimeRemaining = false,
					DisplaysTargetPath = false,
					SourcePath = string.Format("{0}:{1}", srcFolder.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage).GetAbsolutePath(srcFolder)),
				};
				
				dialog.ResetTimer();
				dialog.ShowDialog(this);
				
				CommitData();

				try
				{
					Cursor = Cursors.WaitCursor;

					try
					{
						if (!await Controller.SaveModel(dialog, srcFolder) && !IsDisposed)
						{
							applyButton.Enabled = false;
							permissionsDataGridView.Tag = null;
						}
					}
					finally
					{
						if (!IsDisposed)
						{
							m_savingInProgress = false;
							Cursor = Cursors.Default;
						}
					}
				}
				catch (Exception ex)
				{
					if (!IsDisposed && !ex.IsCanceled())
					{
						TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.GoogleStorage.Properties.Error.CannotSaveProperties, ex.GetExceptionMessage()), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);	
					}
				}
				finally
				{
					dialog.CloseDialog();
					dialog.Dispose();
				}
			}
		}
		
		/// <summary>
		/// Ctrl+A selects the whole read-only URL. Any other key is left unhandled so normal
		/// behaviour applies.
		/// </summary>
		private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;
			
			switch (e.KeyData)
			{
				case Keys.Control | Keys.A:
					((TextBox) sender).SelectAll();
					break;
				
				default:
					e.Handled = false;
					break;
			}
		}

		/// <summary>
		/// Opens the header editor with the current values and read-only flag. After OK only
		/// non-null values are copied back, so a null leaves that header unchanged.
		/// </summary>
		private void headersButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;
			
			using (var dialog = new ObjectHeadersForm(model.ContentType, model.ContentEncoding, model.ContentLanguage, model.CacheControl, model.ContentDisposition, model.IsReadOnly))
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					if (dialog.Controller.Model.ContentType != null)
					{
						model.ContentType = dialog.Controller.Model.ContentType;
					}

					if (dialog.Controller.Model.ContentEncoding != null)
					{
						model.ContentEncoding = dialog.Controller.Model.ContentEncoding;
					}

					if (dialog.Controller.Model.ContentLanguage != null)
					{
						model.ContentLanguage = dialog.Controller.Model.ContentLanguage;
					}

					if (dialog.Controller.Model.CacheControl != null)
					{
						model.CacheControl = dialog.Controller.Model.CacheControl;
					}

					if (dialog.Controller.Model.ContentDisposition != null)
					{
						model.ContentDisposition = dialog.Controller.Model.ContentDisposition;
					}
				}
			}
		}

		/// <summary>
		/// Runs only for a single item. The tab's Tag marks it as loaded so the access list is
		/// fetched once; a failure resets it so selecting the tab again retries. The controls stay
		/// disabled while loading.
		/// </summary>
		private async void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			var model = Controller.Model;
			if (model.Items.Length > 1 || e.TabPage.Tag != null) return;
			
			var folder = model.Items[0];

			if (e.TabPage == securityTabPage)
			{
				e.TabPage.Tag = new object();

				granteesListView.Enabled = permissionsDataGridView.Enabled = false;
				addGranteeButton.Enabled = removeGranteeButton.Enabled = false;

				try
				{
					Cursor = Cursors.AppStarting;

					try
					{
						await Controller.LoadPermissionsAsync(folder);
						if (IsDisposed) return;

						var acl = Controller.Model.Acl;
						if (acl != null)
						{
							var grants = new List<GsGrant>();
							var knownGrantees = new[]
							{
								new GsGrantee
								{
									// For example, an owner with no display name is shown as its
									// Id followed by the owner label in parentheses.
									Id = acl.Owner.Id,
									IsGroup = true,
									DisplayName = string.Format("{0} ({1})", acl.Owner.DisplayName ?? acl.Owner.Id, Properties.Resources.Owner),
								},
								new GsGrantee
								{
									IsAuthenticatedUsers = true,
									IsGroup = true,
									DisplayName = Properties.Resources.AuthenticatedUsers,
								},
								new GsGrantee
								{
									IsAllUsers = true,
									IsGroup = true,
									DisplayName = Properties.Resources.AllUsers,
								},
							};

							// The owner, authenticated users and all users always head the list. A
							// grantee without grants gets a None placeholder so it still appears.
							foreach (var grantee in knownGrantees)
							{
								var existingGrants = acl.Grants.Where(x => grantee.Equals(x.Grantee));
								if (existingGrants.Any())
								{
									grants.AddRange(existingGrants.Select(x => new GsGrant(grantee) { Permission = x.Permission }));
								}
								else
								{
									grants.Add(new GsGrant(grantee) { Permission = GsPermission.None });
								}
							}

							foreach (var grant in acl.Grants)
							{
								// IndexOf compares with Equals, so grants for the known grantees,
								// already added above, are skipped here.
								if (Array.IndexOf(knownGrantees, grant.Grantee) < 0)
								{
									grants.Add(grant);
								}
							}

							AddGrantees(grants);

							// Selecting the first entry raises SelectedIndexChanged, which binds
							// its permissions. This happens only if the user is still on this tab.
							if (tabControl.SelectedTab == securityTabPage)
							{
								granteesListView.Items[0].Selected = true;
								granteesListView.Focus();
							}
						}
					}
					finally
					{
						if (!IsDisposed)
						{
							Cursor = Cursors.Default;
							granteesListView.Enabled = permissionsDataGridView.Enabled = true;
							
							if (model.IsReadOnly)
							{
								addGranteeButton.Enabled = false;
								permissionsDataGridView.ReadOnly = true;
							}
							else
							{
								addGranteeButton.Enabled = true;
							}

							// Remove stays off until SelectedIndexChanged picks a grantee that may
							// be removed.
							removeGranteeButton.Enabled = false;
						}
					}
				}
				catch (Exception ex)
				{
					if (IsDisposed) return;

					e.TabPage.Tag = null;
					TaskDialogMessageBox.Show(this, string.Format(TalraRo.CloudXplorer.GoogleStorage.Properties.Error.CannotRetrievePermissions, ex.GetExceptionMessage()), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private void permissionsDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
		{
			e.PaintParts &= ~DataGridViewPaintParts.Focus; // prevent drawing of focus border
		}

		/// <summary>
		/// Space flips the current row, marks the grid as edited, ends the edit and repaints the
		/// row. It is marked handled even when read-only, so the grid never toggles the check box
		/// itself.
		/// </summary>
		private void permissionsDataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Space)
			{
				if (!Controller.Model.IsReadOnly && permissionsDataGridView.CurrentCell != null && permissionsDataGridView.CurrentRow != null)
				{
					((GsAclItem) permissionsDataGridView.CurrentRow.DataBoundItem).IsSelected ^= true;
					permissionsDataGridView.Tag = new object();
					permissionsDataGridView.EndEdit();
					permissionsDataGridView.InvalidateRow(permissionsDataGridView.CurrentRow.Index);
					Controller.Model.IsModified = true;
				}

				e.Handled = true;
			}
		}

		/// <summary>
		/// EndEdit pushes the clicked check box value into the bound item at once, so the
		/// SelectedChanged rules from BindPermissions run and the grid is flagged as edited.
		/// </summary>
		private void permissionsDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			if (!Controller.Model.IsReadOnly)
			{
				permissionsDataGridView.EndEdit();
				permissionsDataGridView.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		/// <summary>
		/// Pending edits belong to the previously selected grantee in the list's Tag, so they are
		/// committed before the new grantee is bound. A ListView usually raises this event when the
		/// old item is deselected too, and that call does the commit. The owner (Id compared
		/// ignoring case), authenticated users and all users cannot be removed.
		/// </summary>
		private void granteesListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!Controller.Model.IsReadOnly && permissionsDataGridView.Tag != null)
			{
				var grantee = (GsGrantee) granteesListView.Tag;
				if (grantee != null)
				{
					CommitPermissions(grantee, (IEnumerable<GsAclItem>) permissionsDataGridView.DataSource);
				}

				permissionsDataGridView.Tag = null;
			}

			if (granteesListView.SelectedItems.Count > 0)
			{
				var grantee = (GsGrantee) granteesListView.SelectedItems[0].Tag;
				var acl = Controller.Model.Acl;
				BindPermissions(acl.Grants.Where(x => grantee.Equals(x.Grantee)));
				granteesListView.Tag = grantee;
				removeGranteeButton.Enabled = !Controller.Model.IsReadOnly && !grantee.IsAllUsers && !grantee.IsAuthenticatedUsers
				                              && !string.Equals(grantee.Id, acl.Owner.Id, StringComparison.InvariantCultureIgnoreCase);
			}
			else
			{
				granteesListView.Tag = null;
				removeGranteeButton.Enabled = false;
				permissionsDataGridView.DataSource = null;
			}
		}

		/// <summary>
		/// Input containing '@' becomes an email grantee and anything else an Id. Selecting the new
		/// entry binds an empty grant list, so the grantee enters the access list only after a
		/// permission is ticked and committed.
		/// </summary>
		private void addGranteeButton_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			try
			{
				using (var dialog = new AddGranteeForm())
				{
					if (dialog.ShowDialog(this) == DialogResult.OK)
					{
						var str = dialog.Controller.Model.Grantee;
						var grantee = str.Contains('@') ? new GsGrantee {EmailAddress = str, DisplayName = str} : new GsGrantee {Id = str, DisplayName = str};

						granteesListView.Items.Add(new ListViewItem(grantee.DisplayName)
						{
							ImageIndex = 0,
							Tag = grantee,
						});

						granteesListView.Items[granteesListView.Items.Count - 1].Selected = true;
					}
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void removeGranteeButton_Click(object sender, EventArgs e)
		{
			if (granteesListView.SelectedItems.Count > 0)
			{
				var grantee = (GsGrantee) granteesListView.SelectedItems[0].Tag;

				if (grantee != null)
				{
					// Asks the user to confirm before the grantee is removed.
					var result = TaskDialogMessageBox.Show(this, string.Format(Properties.Resources.RemoveGrantee, grantee), Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (result == DialogResult.Yes)
					{
						granteesListView.Items.Remove(granteesListView.SelectedItems[0]);
						// Runs after the entry is removed, so it has the final say over any edits
						// committed while the selection changed, dropping every grant for this
						// grantee.
						CommitPermissions(grantee, null);
					}
				}
			}
		}
	}
}
