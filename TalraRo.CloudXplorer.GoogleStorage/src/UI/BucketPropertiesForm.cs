/*
 * Shows and edits the properties of one or more buckets through a BucketPropertiesController and
 * its Model. Load fills the general fields and starts the size calculation; with more than one
 * item, only the general tab is kept. The security, advanced and website tabs load their data from
 * the controller the first time each is selected. Edits mark a section dirty by putting an object
 * in a control's Tag and set Model.IsModified. OK and Apply copy only the dirty sections into the
 * model in CommitData and then call SaveModel. Permissions are edited one grantee at a time, and a
 * grantee's ticks are written into the ACL when the selection moves away or on save.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;
using TalraRo.CloudXplorer.GoogleStorage.UI;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	internal partial class BucketPropertiesForm : Form
	{
		/// <summary>
		/// Set while OK or Apply is awaiting SaveModel so that OK, Apply, Cancel and Escape are
		/// ignored until the save finishes. It is cleared in a finally block only if the form still
		/// exists.
		/// </summary>
		private bool m_savingInProgress;

		public BucketPropertiesController Controller { get; private set; }

		/// <summary>
		/// The controller builds its model from the given items; every handler below reads and
		/// writes that same Controller.Model.
		/// </summary>
		public BucketPropertiesForm(ICloudItem[] items)
		{
			InitializeComponent();

			FormHelper.Init(this);

			Controller = new BucketPropertiesController(items);
		}

		/// <summary>
		/// Distinct relies on GsGrantee equality, so several grants to one grantee give a single
		/// list row. The label falls back from DisplayName to EmailAddress to Id. Image 1 marks
		/// groups and image 0 marks others. Each item's Tag holds the grantee for later lookups.
		/// EndUpdate sits in finally so the list repaints even if filling throws.
		/// </summary>
		private void AddGrantees(IEnumerable<GsGrant> grants)
		{
			granteesListView.BeginUpdate();

			try
			{
				var distinctGrantees = grants.Select(x => x.Grantee).Distinct().ToList();

				foreach (var grantee in distinctGrantees)
				{
					var item = new ListViewItem(grantee.DisplayName ?? grantee.EmailAddress ?? grantee.Id)
					                                   {
					                                   	ImageIndex = grantee.IsGroup ? 1 : 0,
					                                   	Tag = grantee
					                                   };

					granteesListView.Items.Add(item);
				}
			}
			finally
			{
				granteesListView.EndUpdate();
			}
		}

		/// <summary>
		/// Rebuilds the ACL as a new policy with the same owner. Every grant of other grantees is
		/// copied, and at most one grant is added for this grantee. Null permissions, as passed by
		/// the remove button, drop the grantee entirely. newGrants is a deferred query, so each Any
		/// or FirstOrDefault re-reads the current IsSelected values.
		/// </summary>
		private void CommitPermissions(GsGrantee grantee, IEnumerable<GsAclItem> permissions)
		{
			var newGrants = permissions == null
				? Enumerable.Empty<GsGrant>()
				: permissions
					.Where(x => x.IsSelected)
					.Select(x => new GsGrant(grantee)
					             	{
					             		Permission = x.Permission
					             	});

			var acp = Controller.Model.Acl;
			var newAcp = new GsAccessControlPolicy(acp.Owner);

			newAcp.Grants.AddRange(acp.Grants.Where(x => !grantee.Equals(x.Grantee)));

			// With no row ticked, the grantee simply vanishes from the new policy. A newly added
			// grantee left with no ticks is therefore never stored.
			if (newGrants.Any())
			{
				var grant = newGrants.FirstOrDefault(x => x.Permission == GsPermission.FullControl);

				// Read plus Write is collapsed into one FullControl grant. Example: Read and Write
				// ticked, FullControl not, gives a single FullControl grant. Read alone gives only
				// the Read grant.
				if (grant == null)
				{
					var readGrant = newGrants.FirstOrDefault(x => x.Permission == GsPermission.Read);
					var writeGrant = newGrants.FirstOrDefault(x => x.Permission == GsPermission.Write);

					if (readGrant != null && writeGrant != null)
					{
						newAcp.Grants.Add(new GsGrant(readGrant.Grantee) { Permission = GsPermission.FullControl });
					}
					else
					{
						// The grid holds only the FullControl, Read and Write rows, and
						// FullControl is not ticked here, so at least one of these two is set.
						newAcp.Grants.Add(readGrant ?? writeGrant);
					}
				}
				else
				{
					newAcp.Grants.Add(grant);
				}
			}

			Controller.Model.Acl = newAcp;
		}

		/// <summary>
		/// Builds the three check rows for one grantee's grants. FullControl also shows Read and
		/// Write as ticked: grants [FullControl] give three ticks, while grants [Read] tick only
		/// Read.
		/// </summary>
		private void AddPermissions(IEnumerable<GsGrant> grants)
		{
			var permissions = new BindingList<GsAclItem>
			                  	{
			                  		new GsAclItem(GsPermission.FullControl)
			                  			{
			                  				IsSelected = grants.Any(x => x.Permission == GsPermission.FullControl)
			                  			},
			                  		new GsAclItem(GsPermission.Read)
			                  			{
			                  				IsSelected =
			                  					grants.Any(x => x.Permission == GsPermission.Read) ||
			                  					grants.Any(x => x.Permission == GsPermission.FullControl)
			                  			},
			                  		new GsAclItem(GsPermission.Write)
			                  			{
			                  				IsSelected =
			                  					grants.Any(x => x.Permission == GsPermission.Write) ||
			                  					grants.Any(x => x.Permission == GsPermission.FullControl)
			                  			}
			                  	};

			foreach (var item in permissions)
			{
				// Keeps the ticks consistent. Ticking FullControl ticks every row. Unticking Read
				// or Write unticks FullControl. ResetItem makes the bound grid redraw the changed
				// row.
				item.SelectedChanged += (_, __) =>
				                        {
				                        	var changedItem = (GsAclItem)_;

				                        	if (changedItem.IsSelected && changedItem.Permission == GsPermission.FullControl)
				                        	{
				                        		for (int n = 0; n < permissions.Count; n++)
				                        		{
				                        			permissions[n].IsSelected = true;
				                        			permissions.ResetItem(n);
				                        		}
				                        	}
				                        	else if (!changedItem.IsSelected && changedItem.Permission != GsPermission.FullControl)
				                        	{
				                        		// Finds the FullControl row by comparing with a
				                        		// fresh item, which depends on GsAclItem equality.
				                        		var fullControlIndex = permissions.IndexOf(new GsAclItem(GsPermission.FullControl));

				                        		permissions[fullControlIndex].IsSelected = false;
				                        		permissions.ResetItem(fullControlIndex);
				                        	}
				                        };
			}

			permissionsDataGridView.DataSource = permissions;
		}

		/// <summary>
		/// Sections whose Tag is null are left untouched, so values loaded from the server are not
		/// rewritten. Unticked logging or website gives a null config. Ticked sections store
		/// trimmed text, and logging stores the selected bucket name.
		/// </summary>
		private void CommitData()
		{
			var model = Controller.Model;

			if (loggingCheckBox.Tag != null)
			{
				model.LoggingConfig = !loggingCheckBox.Checked
				                      	? null
				                      	: new GsLoggingConfig
				                      	  	{
				                      	  		Prefix = logPrefixTextBox.Text.Trim(),
				                      	  		BucketName = (string)logBucketComboBox.SelectedItem
				                      	  	};
			}

			if (websiteCheckBox.Tag != null)
			{
				var config = websiteCheckBox.Checked
				             	? new GsWebsiteConfig()
				             	: null;

				if (config != null)
				{
					config.IndexDocument = websiteIndexDocTextBox.Text.Trim();
					config.NotFoundDocument = websiteErrorDocTextBox.Text.Trim();
				}

				model.WebsiteConfig = config;
			}

			if (versioningCheckBox.Tag != null)
			{
				model.Versioning = versioningCheckBox.Checked;
			}

			// Only the grantee shown now (granteesListView.Tag) is committed here. Earlier
			// grantees were committed when the list selection moved away from them.
			if (permissionsDataGridView.Tag != null)
			{
				var grantee = (GsGrantee)granteesListView.Tag;

				if (grantee != null)
				{
					CommitPermissions(grantee, (IEnumerable<GsAclItem>)permissionsDataGridView.DataSource);
				}
			}
		}

		/// <summary>
		/// The only check: logging switched on needs a target bucket. SelectedIndex is -1 when the
		/// list has no selection.
		/// </summary>
		private bool ValidateData()
		{
			if (loggingCheckBox.Checked && logBucketComboBox.SelectedIndex < 0)
			{
				TaskDialogMessageBox.Show(this, Error.LoggingBucketNameEmpty, Resources.CloudXplorer, MessageBoxButtons.OK,
				                          MessageBoxIcon.Error);

				return false;
			}

			return true;
		}

		private async void PropertiesForm_Load(object sender, EventArgs e)
		{
			var model = Controller.Model;

			// Appends the bucket name to the designer caption; a caption "A" and name "b" give "A
			// - b".
			Text = string.Join(" - ", new[] { Text, model.Name });

			nameTextBox.Text = model.Name;
			typeTextBox.Text = model.TypeName;
			urlTextBox.Text = model.Url;
			createdTextBox.Text = model.CreatedAt;

			// Only enables Apply. It is disabled again in applyButton_Click after a save that
			// returns false.
			model.PropertyChanged += (s, args) =>
			                         	{
			                         		if (model.IsModified)
			                         		{
			                         			applyButton.Enabled = true;
			                         		}
			                         	};

		    // BeginInvoke runs the size calculation after Load has returned. One callback writes
		    // model.Length into the size box, and the other reports whether the form has been
		    // disposed.
		    BeginInvoke(new MethodInvoker(async () =>
		    {
		        await Controller.CalcLength(() => sizeTextBox.Text = model.Length, () => IsDisposed);
		    }));

			// Security, logging, versioning and website settings are handled only for a single
			// bucket.
			if (model.Items.Length > 1)
			{
				tabControl.TabPages.Remove(securityTabPage);
				tabControl.TabPages.Remove(advancedTabPage);
				tabControl.TabPages.Remove(websiteTabPage);
			}
			else
			{
                ListViewHelper.SetupTheme(granteesListView);
				// The grid uses the designer's columns, bound by DataPropertyName to Description
				// and IsSelected, so extra columns are not generated.
				permissionsDataGridView.AutoGenerateColumns = false;

				try
				{
					// A failure to read the storage class is swallowed and the box stays empty.
					// IsDisposed is checked because the form may close during the await.
					await Controller.GetStorageClassAsync(model.Items[0]);

					if (IsDisposed) return;

					storageClassTextBox.Text = model.StorageClass;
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
		/// Steps run in this order: validate, lock, show the progress dialog, commit the UI into
		/// the model, then save. If SaveModel returns true, or the form is gone, the form stays as
		/// it is. If it returns false, the progress dialog is closed and the form closes with
		/// DialogResult.Cancel.
		/// </summary>
		private async void okButton_Click(object sender, EventArgs e)
		{
			if (!m_savingInProgress)
			{
			    if (!ValidateData()) return;

			    m_savingInProgress = true;

			    var cloudFolder = Controller.Model.Parent;
			    var dialog = new OperationsProgressDialog()
			        {
			            Action = OperationAction.Uploading,
			            Mode = OperationMode.Preflight,
			            ShowsTimeRemaining = false,
			            DisplaysTargetPath = false,
			            SourcePath = $"{cloudFolder.StorageAccount.AccountInfo}:{IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage).GetAbsolutePath(cloudFolder)}"
			        };

			    dialog.ResetTimer();
			    dialog.ShowDialog(this);

			    CommitData();

			    try
			    {
			        Cursor = Cursors.WaitCursor;

			        try
			        {
			            var modified = await Controller.SaveModel(dialog);

			            if (IsDisposed || modified)
			            {
			                return;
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
			    catch (Exception exc)
			    {
			        if (IsDisposed) return;

			        if (!exc.IsCanceled())
			        {
			            TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.CannotSaveProperties, exc.GetExceptionMessage()),
			                                      Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
			        }

			        return;
			    }
			    finally
			    {
			        dialog.CloseDialog();
			        dialog.Dispose();
			    }

			    DialogResult = DialogResult.Cancel;
			    Close();
			}
		}

		/// <summary>
		/// KeyPreview is on, so the form sees Escape first; routing it through cancelButton_Click
		/// makes it ignored during a save.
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
		}

		/// <summary>
		/// Same sequence as OK, but the form stays open. After a save that returns false, Apply is
		/// disabled and every dirty Tag is cleared, so the next commit sends only newer edits.
		/// </summary>
		private async void applyButton_Click(object sender, EventArgs e)
		{
			if (!m_savingInProgress)
			{
			    if (!ValidateData()) return;

                m_savingInProgress = true;

			    var cloudFolder = Controller.Model.Parent;
			    var dialog = new OperationsProgressDialog()
			        {
			            Action = OperationAction.Uploading,
			            Mode = OperationMode.Preflight,
			            ShowsTimeRemaining = false,
			            DisplaysTargetPath = false,
			            SourcePath = $"{cloudFolder.StorageAccount.AccountInfo}:{IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage).GetAbsolutePath(cloudFolder)}"
			        };

			    dialog.ResetTimer();
			    dialog.ShowDialog(this);

			    CommitData();

			    try
			    {
			        Cursor = Cursors.WaitCursor;

			        try
			        {
			            var modified = await Controller.SaveModel(dialog);

			            if (IsDisposed)
			            {
			                return;
			            }

			            if (!modified)
			            {
			                applyButton.Enabled = false;

			                loggingCheckBox.Tag = null;
			                websiteCheckBox.Tag = null;
			                versioningCheckBox.Tag = null;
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
			    catch (Exception exc)
			    {
			        if (IsDisposed) return;

			        if (!exc.IsCanceled())
			        {
			            TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.CannotSaveProperties, exc.GetExceptionMessage()),
			                                      Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
		/// Each tab loads once. The page Tag is set before the await so that reselecting the tab
		/// during loading does not start a second load. It is reset to null on failure so the next
		/// selection retries.
		/// </summary>
		private async void tabControl_Selected(object sender, TabControlEventArgs e)
		{
			var model = Controller.Model;

			if (model.Items.Length > 1 || e.TabPage.Tag != null)
			{
				return;
			}

			var bucket = model.Items[0];

			if (e.TabPage == securityTabPage)
			{
				e.TabPage.Tag = new object();

				Cursor = Cursors.AppStarting;

				// The whole security page is disabled while the ACL loads, so no edits can be made
				// against a half-filled list.
				granteesListView.Enabled =
				permissionsDataGridView.Enabled =
				permissionsApplyAllCheckBox.Enabled =
				addGranteeButton.Enabled =
				removeGranteeButton.Enabled = false;

				try
				{
					try
					{
						await Controller.LoadPermissionsAsync(bucket);

						if (IsDisposed) return;

						var acp = model.Acl;

						if (acp != null)
						{
							var grants = new List<GsGrant>();
							// Owner, authenticated users and all users always appear first in the
							// list. A placeholder grant with Permission None is added when one of
							// them has no real grant. Matching grants are copied onto these
							// entries, so the list shows their friendly names.
							var grantees = new[]
							               	{
							               		new GsGrantee
							               			{
							               				Id = acp.Owner.Id,
							               				IsGroup = true,
							               				DisplayName = string.Format("{0} ({1})", acp.Owner.DisplayName ?? acp.Owner.Id, Resources.Owner)
							               			},
							               		new GsGrantee
							               			{
							               				IsAuthenticatedUsers = true,
							               				IsGroup = true,
							               				DisplayName = Resources.AuthenticatedUsers
							               			},
							               		new GsGrantee
							               			{
							               				IsAllUsers = true,
							               				IsGroup = true,
							               				DisplayName = Resources.AllUsers
							               			}
							               	};

							foreach (var grantee in grantees)
							{
								var anyGrants = acp.Grants.Where(x => grantee.Equals(x.Grantee));

								if (anyGrants.Any())
								{
									grants.AddRange(anyGrants.Select(x => new GsGrant(grantee)
									                                      	{
									                                      		Permission = x.Permission
									                                      	}));
								}
								else
								{
									grants.Add(new GsGrant(grantee)
									           	{
									           		Permission = GsPermission.None
									           	});
								}
							}

							// Grants whose grantee equals one of the three entries are skipped,
							// having been added above. These placeholder grants only feed the
							// list; the grid reads the model ACL.
							foreach (var grant in acp.Grants)
							{
								if (Array.IndexOf(grantees, grant.Grantee) < 0)
								{
									grants.Add(grant);
								}
							}

							AddGrantees(grants);

							// Selecting the first row raises SelectedIndexChanged, which fills the
							// grid. This is done only if the user is still on this tab.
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

							// A read-only model leaves Add disabled and the grid read-only. Remove
							// stays disabled until a removable grantee is selected.
							if (model.IsReadOnly)
							{
								addGranteeButton.Enabled = false;
								permissionsDataGridView.ReadOnly = true;
							}
							else
							{
								permissionsApplyAllCheckBox.Enabled = addGranteeButton.Enabled = true;
							}

							removeGranteeButton.Enabled = false;
						}
					}
				}
				catch (Exception exc)
				{
					if (IsDisposed) return;

					e.TabPage.Tag = null;

					TaskDialogMessageBox.Show(this, string.Format(Error.CannotRetrievePermissions, exc.GetExceptionMessage()),
					                          Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else if (e.TabPage == advancedTabPage)
			{
				e.TabPage.Tag = new object();

				Cursor = Cursors.AppStarting;

				// Versioning and logging load in separate try blocks, so a versioning failure
				// still lets logging load.
				try
				{
					await Controller.LoadAdvancedPropertiesAsync(bucket);

					if (IsDisposed) return;

					// Checked is set before Enabled. While the box is disabled, the change handler
					// does not treat the assignment as an edit.
					versioningCheckBox.Checked = model.Versioning;
					versioningCheckBox.Enabled = !model.IsReadOnly;
				}
				catch (Exception exc)
				{
					if (IsDisposed) return;

					e.TabPage.Tag = null;

					TaskDialogMessageBox.Show(this, string.Format(Error.CannotRetrieveAdvancedProperties, exc.GetExceptionMessage()),
					                          Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				try
				{
					var buckets = await Controller.LoadLoggingAsync(bucket);

					if (IsDisposed) return;

					// A null bucket list leaves the combo empty, which makes ValidateData reject
					// switching logging on.
					logBucketComboBox.DataSource = buckets == null ? null : buckets.Select(x => x.Name).ToList();

					var config = model.LoggingConfig;

					// The prefix and bucket are filled before the box is checked. Their change
					// handlers flag edits only for enabled controls, so loading does not count as
					// an edit while they are disabled.
					if (config != null && !string.IsNullOrEmpty(config.BucketName))
					{
						logPrefixTextBox.Text = config.Prefix;
						logBucketComboBox.SelectedItem = config.BucketName;
						loggingCheckBox.Checked = true;
					}

					// In read-only mode the logging check box is not enabled here. The prefix
					// keeps the window background so its text stays readable.
					if (model.IsReadOnly)
					{
						logPrefixTextBox.Enabled = logBucketComboBox.Enabled = false;
						logPrefixTextBox.BackColor = SystemColors.Window;
					}
					else
					{
						loggingCheckBox.Enabled = true;
					}
				}
				catch (Exception exc)
				{
					if (IsDisposed) return;

					e.TabPage.Tag = null;

					TaskDialogMessageBox.Show(this, string.Format(Error.CannotRetrieveLogging, exc.GetExceptionMessage()),
					                          Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				finally
				{
					if (!IsDisposed)
					{
						Cursor = Cursors.Default;
					}
				}
			}
			else if (e.TabPage == websiteTabPage)
			{
				e.TabPage.Tag = new object();

				try
				{
					Cursor = Cursors.AppStarting;

					try
					{
						await Controller.LoadWebsiteAsync(bucket);

						if (IsDisposed) return;

						var wsc = model.WebsiteConfig;

						// Filled before the website box is enabled, so these assignments do not
						// mark the website section as edited.
						if (wsc != null)
						{
							websiteCheckBox.Checked = true;
							websiteIndexDocTextBox.Text = wsc.IndexDocument;
							websiteErrorDocTextBox.Text = wsc.NotFoundDocument;
						}

						if (model.IsReadOnly)
						{
							websiteErrorDocTextBox.ReadOnly = websiteIndexDocTextBox.ReadOnly = true;
							websiteIndexDocTextBox.BackColor = websiteErrorDocTextBox.BackColor = SystemColors.Window;
						}
						else
						{
							websiteCheckBox.Enabled = true;
						}
					}
					finally
					{
						if (!IsDisposed)
						{
							Cursor = Cursors.Default;
						}
					}
				}
				catch (Exception exc)
				{
					if (IsDisposed) return;

					e.TabPage.Tag = null;

					TaskDialogMessageBox.Show(this, string.Format(Error.CannotRetrieveWebsite, exc.GetExceptionMessage()),
					                          Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Edits the content headers in ObjectHeadersForm. Only values that form returns as
		/// non-null are copied back, so null means leave the value unchanged.
		/// </summary>
		private void headersButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;

			using (var form = new ObjectHeadersForm(model.ContentType, model.ContentEncoding, model.ContentLanguage,
			                                        model.CacheControl, model.ContentDisposition, model.IsReadOnly))
			{
				if (form.ShowDialog(this) == DialogResult.OK)
				{
					if (form.Controller.Model.ContentType != null)
					{
						model.ContentType = form.Controller.Model.ContentType;
					}

					if (form.Controller.Model.ContentEncoding != null)
					{
						model.ContentEncoding = form.Controller.Model.ContentEncoding;
					}

					if (form.Controller.Model.ContentLanguage != null)
					{
						model.ContentLanguage = form.Controller.Model.ContentLanguage;
					}

					if (form.Controller.Model.CacheControl != null)
					{
						model.CacheControl = form.Controller.Model.CacheControl;
					}

					if (form.Controller.Model.ContentDisposition != null)
					{
						model.ContentDisposition = form.Controller.Model.ContentDisposition;
					}
				}
			}
		}

		/// <summary>
		/// Ctrl+A selects the whole URL in this read-only box. Any other key is passed on
		/// unhandled.
		/// </summary>
		private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = true;

			switch (e.KeyData)
			{
				case Keys.Control | Keys.A:
					((TextBox)sender).SelectAll();
					break;
				default:
					e.Handled = false;
					break;
			}
		}

		/// <summary>
		/// Switches the prefix, bucket and note controls on and off with the check box. The section
		/// is flagged only when the box itself is enabled, so checking it while loading does not
		/// count.
		/// </summary>
		private void loggingCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Array.ForEach(new Control[]
			{
				logPrefixLabel,
				logPrefixTextBox,
				logBucketLabel,
				logBucketComboBox,
				logNoteLabel
			},
				x => x.Enabled = loggingCheckBox.Checked);

			if (loggingCheckBox.Enabled)
			{
				loggingCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		/// <summary>
		/// Any prefix change re-flags the whole logging section, because CommitData writes the full
		/// logging config from all its fields.
		/// </summary>
		private void logPrefixTextBox_TextChanged(object sender, EventArgs e)
		{
			if (logPrefixTextBox.Enabled)
			{
				loggingCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		private void logBucketComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (logBucketComboBox.Enabled)
			{
				loggingCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		/// <summary>
		/// Flags versioning only for user changes; while the box is disabled, loading sets Checked
		/// without flagging.
		/// </summary>
		private void versioningCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (versioningCheckBox.Enabled)
			{
				versioningCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		/// <summary>
		/// Same pattern as logging: toggles the document fields and flags the section only when the
		/// box is enabled.
		/// </summary>
		private void websiteCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Array.ForEach(new Control[]
			{
				websiteIndexDocLabel,
				websiteIndexDocTextBox,
				websiteErrorDocLabel,
				websiteErrorDocTextBox
			},
				x => x.Enabled = websiteCheckBox.Checked);

			if (websiteCheckBox.Enabled)
			{
				websiteCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		private void websiteIndexDocTextBox_TextChanged(object sender, EventArgs e)
		{
			if (websiteIndexDocTextBox.Enabled)
			{
				websiteCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		private void websiteErrorDocTextBox_TextChanged(object sender, EventArgs e)
		{
			if (websiteErrorDocTextBox.Enabled)
			{
				websiteCheckBox.Tag = new object();
				Controller.Model.IsModified = true;
			}
		}

		private void permissionsDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
		{
			// Removes the focus rectangle from grid rows.
			e.PaintParts &= ~DataGridViewPaintParts.Focus;
		}

		/// <summary>
		/// Space flips IsSelected on the current row's item; XOR with true toggles it. EndEdit and
		/// InvalidateRow refresh the checkbox cell. Setting Handled in every case keeps the grid's
		/// own Space handling from toggling the value a second time.
		/// </summary>
		private void permissionsDataGridView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData == Keys.Space)
			{
				if (!Controller.Model.IsReadOnly && permissionsDataGridView.CurrentCell != null && permissionsDataGridView.CurrentRow != null)
				{
					((GsAclItem)permissionsDataGridView.CurrentRow.DataBoundItem).IsSelected ^= true;

					permissionsDataGridView.Tag = new object();
					permissionsDataGridView.EndEdit();
					permissionsDataGridView.InvalidateRow(permissionsDataGridView.CurrentRow.Index);

					Controller.Model.IsModified = true;
				}

				e.Handled = true;
			}
		}

		/// <summary>
		/// EndEdit pushes the clicked checkbox value into the bound item at once, so the tick rules
		/// in AddPermissions apply immediately. A click on any cell content marks the grid as
		/// edited.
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
		/// Changing the list selection from A to B raises this event twice. On the first call, with
		/// nothing selected, A's pending ticks are committed into the ACL and the grid is cleared.
		/// On the second call, B's rows are built from the updated ACL.
		/// </summary>
		private void granteesListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!Controller.Model.IsReadOnly && permissionsDataGridView.Tag != null)
			{
				var grantee = (GsGrantee)granteesListView.Tag;

				if (grantee != null)
				{
					CommitPermissions(grantee, (IEnumerable<GsAclItem>)permissionsDataGridView.DataSource);
				}

				permissionsDataGridView.Tag = null;
			}

			if (granteesListView.SelectedItems.Count > 0)
			{
				var grantee = (GsGrantee)granteesListView.SelectedItems[0].Tag;
				var acp = Controller.Model.Acl;

				AddPermissions(acp.Grants.Where(x => grantee.Equals(x.Grantee)));

				granteesListView.Tag = grantee;
				// The owner, matched by Id ignoring case, and the two group entries cannot be
				// removed.
				removeGranteeButton.Enabled = !Controller.Model.IsReadOnly && !grantee.IsAllUsers && !grantee.IsAuthenticatedUsers &&
				                              !string.Equals(grantee.Id, acp.Owner.Id, StringComparison.InvariantCultureIgnoreCase);
			}
			else
			{
				granteesListView.Tag = null;
				removeGranteeButton.Enabled = false;
				permissionsDataGridView.DataSource = null;
			}
		}

		private void addGranteeButton_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			try
			{
				using (var form = new AddGranteeForm())
				{
					if (form.ShowDialog(this) == DialogResult.OK)
					{
						var grantee = form.Controller.Model.Grantee;

						// Input containing '@' becomes an email grantee, and anything else becomes
						// an Id. The new row is selected at once, which builds an all-unticked
						// grid for it.
						var newGrantee = grantee.Contains('@')
						                 	? new GsGrantee { EmailAddress = grantee, DisplayName = grantee }
						                 	: new GsGrantee { Id = grantee, DisplayName = grantee };

						var item = new ListViewItem(newGrantee.DisplayName)
						           	{
						           		ImageIndex = 0,
						           		Tag = newGrantee
						           	};

						granteesListView.Items.Add(item);
						granteesListView.Items[granteesListView.Items.Count - 1].Selected = true;
					}
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// The confirmation text is built from the grantee object itself. Removing the row raises
		/// SelectedIndexChanged, which may commit its pending ticks first. CommitPermissions with
		/// null then strips all of its grants.
		/// </summary>
		private void removeGranteeButton_Click(object sender, EventArgs e)
		{
			if (granteesListView.SelectedItems.Count > 0)
			{
				var grantee = (GsGrantee)granteesListView.SelectedItems[0].Tag;
				if (grantee != null)
				{
					if (TaskDialogMessageBox.Show(this, string.Format(Resources.RemoveGrantee, grantee),
					                              Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						granteesListView.Items.Remove(granteesListView.SelectedItems[0]);
						CommitPermissions(grantee, null);
					}
				}
			}
		}
	}
}
