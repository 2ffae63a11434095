/*
 * Shows the properties of an S3 bucket in a tabbed dialog backed by a BucketPropertiesController
 * and its model; with several items selected, only the read-only General tab remains. Each other
 * tab loads its data from the controller the first time it is selected, and a non-null TabPage.Tag
 * marks it as loaded. An edit is recorded by giving that section's marker control a non-null Tag
 * and setting IsModified on the model, and the change handlers ignore disabled controls so that
 * values set during loading do not count as edits. OK and Apply validate the input, call
 * CommitData to copy only the marked sections into the model, and then await SaveModel behind a
 * progress dialog. Permissions are edited one grantee at a time and are folded into the model's
 * ACL when the grantee selection changes or when saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    internal partial class BucketPropertiesForm : Form
    {
        /// <summary>
        /// Set while OK or Apply is saving. Both save handlers return at once while it is true, and
        /// Cancel (which Escape also goes through) will not close the form, so a second save or a
        /// close cannot start in the middle of a save.
        /// </summary>
        private bool m_savingInProgress;

        /// <summary>
        /// Holds the model that every tab reads from and that CommitData writes into; it is built
        /// once from the items passed to the constructor.
        /// </summary>
        public BucketPropertiesController Controller { get; private set; }

        public BucketPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new BucketPropertiesController(items);
        }

        /// <summary>
        /// Adds one list row per distinct grantee found in the grants, in first-seen order;
        /// Distinct relies on S3Grantee equality, so a grantee holding both Read and Write appears
        /// only once. Grantees without a Uri get image 0 and URI grantees get image 1. Each row's
        /// Tag keeps its S3Grantee for the selection handler.
        /// </summary>
        private void AddGrantees(IEnumerable<S3Grant> grants)
        {
            // BeginUpdate and EndUpdate suppress repainting while rows are added, and the finally
            // resumes drawing even if an add throws.
            granteesListView.BeginUpdate();
            try
            {
                foreach (S3Grantee grantee in grants.Select(x => x.Grantee).Distinct().ToList())
                {
                    granteesListView.Items.Add(
                        new ListViewItem(grantee.DisplayName)
                        {
                            ImageIndex = string.IsNullOrEmpty(grantee.Uri) ? 0 : 1,
                            Tag = grantee
                        });
                }
            }
            finally
            {
                granteesListView.EndUpdate();
            }
        }

        /// <summary>
        /// Replaces the model's ACL with a new policy that has the same owner. Every grant for
        /// other grantees is kept in its order, and one grant per selected item for this grantee is
        /// appended after them. Passing null permissions removes the grantee entirely. Example:
        /// grants [A:Read, B:Write, A:WriteACP] committed for A with Read and Write ticked become
        /// [B:Write, A:Read, A:Write].
        /// </summary>
        private void CommitPermissions(S3Grantee grantee, IEnumerable<S3AclItem> permissions)
        {
            // The query is lazy and only runs in AddRange below, so it reads IsSelected as it
            // stands at commit time.
            var newGrants = permissions == null ? Enumerable.Empty<S3Grant>() : 
                permissions.Where(x => x.IsSelected).Select(x => new S3Grant(grantee) { Permission = x.Permission });

            S3AccessControlPolicy originalAcl = Controller.Model.Acl;
            var updatedAcl = new S3AccessControlPolicy(originalAcl.Owner);
            updatedAcl.Grants.AddRange(originalAcl.Grants.Where(x => !grantee.Equals(x.Grantee)));
            updatedAcl.Grants.AddRange(newGrants);
            Controller.Model.Acl = updatedAcl;
        }

        /// <summary>
        /// Binds five permission rows for one grantee to the grid. A row is ticked when the grantee
        /// holds that permission or holds FullControl. Example: grants [Read] tick only Read, while
        /// grants [FullControl] tick all five rows, and committing them afterwards writes five
        /// grants.
        /// </summary>
        private void AddPermissions(IEnumerable<S3Grant> grants)
        {
            var permissions = new BindingList<S3AclItem>
                {
                    new S3AclItem(S3Permission.FullControl)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.Read)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.Read)
                                || grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.Write)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.Write) 
                                || grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.ReadACP)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.ReadACP) 
                                || grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.WriteACP) 
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.WriteACP) 
                                || grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                };

            foreach (S3AclItem item in permissions)
            {
                // Keeps FullControl consistent with the other rows. Ticking FullControl ticks
                // every row, and unticking any other row unticks FullControl. Unticking
                // FullControl itself leaves the other rows unchanged. ResetItem raises a list
                // change for that index so that the bound grid repaints the row.
                item.SelectedChanged += (s, _) =>
                {
                    var changedItem = (S3AclItem)s;
                    if (changedItem.IsSelected && changedItem.Permission == S3Permission.FullControl)
                    {
                        for (int i = 0; i < permissions.Count; i++)
                        {
                            permissions[i].IsSelected = true;
                            permissions.ResetItem(i);
                        }
                    }
                    else if (!changedItem.IsSelected && changedItem.Permission != S3Permission.FullControl)
                    {
                        // FullControl is found by looking up an equal S3AclItem rather than by
                        // position, so this relies on S3AclItem equality matching on the
                        // permission.
                        var idx = permissions.IndexOf(new S3AclItem(S3Permission.FullControl));
                        permissions[idx].IsSelected = false;
                        permissions.ResetItem(idx);
                    }
                };   
            }

            // Binding happens through the designer columns, which use Description and IsSelected;
            // Load turns off AutoGenerateColumns so that no other properties become columns.
            permissionsDataGridView.DataSource = permissions;
        }

        /// <summary>
        /// Copies UI values into the model, but only for sections whose marker Tag is non-null,
        /// meaning sections edited since loading or since the last successful Apply. Unmarked
        /// sections keep whatever the model already holds. OK and Apply call this after
        /// ValidateData.
        /// </summary>
        private void CommitData()
        {
            BucketPropertiesModel model = Controller.Model;
            if (metaDataGridView.Tag != null)
            {
                var collection = new NameValueCollection();
                // Rows with an empty name or value are skipped, which also drops the grid's blank
                // new row. Spaces in names become underscores, so "cost center" is stored as
                // "cost_center". Two rows with the same name end up under one key, and
                // NameValueCollection joins their values with commas.
                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    string name = (string)row.Cells[0].Value;
                    string value = (string)row.Cells[1].Value;
                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(value))
                        collection.Add(name.Replace(' ', '_'), value);
                }
                model.Metadata = collection;
            }

            if (loggingCheckBox.Tag != null)
            {
                // Unticking logging writes null, which clears the configuration. When logging is
                // ticked, ValidateData has already ensured that a target bucket is selected.
                model.LoggingConfig = loggingCheckBox.Checked ? 
                    new S3LoggingConfig 
                    { 
                        Prefix = logPrefixTextBox.Text.Trim(),
                        BucketName = (string)logBucketComboBox.SelectedItem
                    } : null;
            }

            if (websiteCheckBox.Tag != null)
            {
                // An unticked box gives a null configuration. Otherwise a new configuration starts
                // from the trimmed index document, and a blank error document is left unset.
                S3WebsiteConfig websiteConfig = websiteCheckBox.Checked ? 
                    new S3WebsiteConfig(websiteIndexDocTextBox.Text.Trim()) : null;

                if (websiteConfig != null)
                {
                    string errorDoc = websiteErrorDocTextBox.Text.Trim();
                    if (!string.IsNullOrEmpty(errorDoc))
                        websiteConfig.ErrorDocument = errorDoc;
                    // RedirectAll and Rules cannot be edited on this tab, so they are copied over
                    // from the loaded configuration; without this step, saving the Website tab
                    // would drop them.
                    if (model.WebsiteConfig != null)
                    {
                        websiteConfig.RedirectAll = model.WebsiteConfig.RedirectAll;
                        websiteConfig.Rules.AddRange(model.WebsiteConfig.Rules);
                    }
                }

                model.WebsiteConfig = websiteConfig;
            }

            if (requesterPaysCheckBox.Tag != null)
                model.RequesterPays = requesterPaysCheckBox.Checked;

            if (versioningCheckBox.Tag != null)
                model.Versioning = versioningCheckBox.Checked;

            // Only the grantee currently shown in the grid still needs committing, because the
            // grid was already committed for earlier grantees when the list selection moved away
            // from them.
            if (permissionsDataGridView.Tag != null)
            {
                var grantee = (S3Grantee)granteesListView.Tag;
                if (grantee != null)
                    CommitPermissions(grantee, (IEnumerable<S3AclItem>)permissionsDataGridView.DataSource);
            }
        }

        /// <summary>
        /// Shows an error and returns false when logging is ticked with no target bucket selected,
        /// or when website hosting is ticked with a blank index document (a whitespace-only name
        /// counts as blank). Both checks read the checkboxes directly, whether or not their tabs
        /// were edited.
        /// </summary>
        private bool ValidateData()
        {
            if (loggingCheckBox.Checked && logBucketComboBox.SelectedIndex < 0)
            {
                TaskDialogMessageBox.Show(
                        this,
                        Error.LoggingBucketNameEmpty,
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                return false;
            }

            if (websiteCheckBox.Checked && websiteIndexDocTextBox.Text.Trim().Length <= 0)
            {
                TaskDialogMessageBox.Show(
                        this,
                        Error.WebsiteIndexDocumentEmpty,
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                return false;
            }

            return true;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            // Fills the General tab from the model and starts the size calculation; the other tabs
            // load themselves in tabControl_Selected.
            BucketPropertiesModel model = Controller.Model;

            // Appends the bucket name to the designer title; for example, "Properties" and
            // "photos" give "Properties - photos".
            Text = string.Join(" - ", Text, model.Name);

            // With several items, every tab except General is removed, which matches
            // tabControl_Selected loading data only for a single item.
            if (model.Items.Length > 1) // We've selected multiple items
            {
                tabControl.TabPages.Remove(securityTabPage);
                tabControl.TabPages.Remove(advancedTabPage);
                tabControl.TabPages.Remove(websiteTabPage);
                tabControl.TabPages.Remove(loggingTabPage);
                tabControl.TabPages.Remove(taggingTabPage);
            }
            else
            {
                granteesListView.SetupTheme();
                permissionsDataGridView.AutoGenerateColumns = false;
            }

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            createdTextBox.Text = model.CreatedAt;
            locationTextBox.Text = model.Location;

            // Apply becomes enabled at the first property change that finds IsModified set. It is
            // disabled again only after a successful Apply.
            model.PropertyChanged += (s, args) =>
            {
                if (model.IsModified)
                    applyButton.Enabled = true;
            };

            // BeginInvoke runs the size calculation after Load returns, so the form can appear
            // first. The first callback writes model.Length into the box once it is available, and
            // the second callback tells CalcLength whether the form has been disposed. Any failure
            // is swallowed and the size box stays empty.
            BeginInvoke(new MethodInvoker(
                async () => 
                {
                    try
                    {
                        await Controller.CalcLength(
                            () =>
                            {
                                if (!IsDisposed)
                                    sizeTextBox.Text = model.Length;
                            },
                            () => IsDisposed);
                    }
                    catch (Exception)
                    {
                        // Ignore it for now
                    }
                }));
        }

        /// <summary>
        /// Closes only when no save is running; Escape reaches this handler through
        /// PropertiesForm_KeyDown.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Validates, shows the progress dialog, commits the edited sections and awaits SaveModel.
        /// When SaveModel returns true, or the form was disposed meanwhile, the handler returns and
        /// the form stays open; when it returns false, the form closes. An exception is reported
        /// unless it is a cancellation, and the form then stays open. The progress dialog is closed
        /// and disposed on every path.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            if (m_savingInProgress)
                return;

            if (!ValidateData())
                return;

            m_savingInProgress = true;
            Cursor = Cursors.WaitCursor;

            ICloudItem sourceItem = Controller.Model.Parent;
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.ApplyingAttributes,
                Mode = OperationMode.Preflight,
                ShowsTimeRemaining = false,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", sourceItem.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).GetAbsolutePath(sourceItem))
            };
            dialog.ResetTimer();
            dialog.ShowDialog(this);

            // CommitData runs before the save so that the model holds the current values of every
            // marked section when SaveModel reads it.
            CommitData();

            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (await Controller.SaveModel(dialog) || IsDisposed)
                        return;
                }
                finally
                {
                    // Once the form is disposed, the flag and the cursor are left alone.
                    if (!IsDisposed)
                    {
                        m_savingInProgress = false;
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception ex)
            {
                if (IsDisposed)
                    return;

                // Cancellations are not reported. Other errors are shown with the progress
                // dialog's handle as the owner.
                if (!ex.IsCanceled())
                {
                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        string.Format(Error.CannotSaveProperties, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                return;
            }
            finally
            {
                // This also runs after the return statements above, so the progress dialog is
                // never left open when the handler ends.
                dialog.CloseDialog();
                dialog.Dispose();
            }

            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Escape goes through the cancel handler so that the save guard applies; KeyPreview lets
        /// the form see the key before the focused control does.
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
        /// Releases the picture box image when the form closes.
        /// </summary>
        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (pictureBox.Image != null)
                pictureBox.Image.Dispose();
        }

        /// <summary>
        /// Follows the same flow as OK but never closes the form. When SaveModel returns false and
        /// the form is still alive, Apply is disabled and every section marker is cleared, so the
        /// next save commits only later edits. A true result leaves the markers set, so those
        /// sections are committed again on the next save.
        /// </summary>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (m_savingInProgress)
                return;

            if (!ValidateData())
                return;

            m_savingInProgress = true;
            Cursor = Cursors.WaitCursor;

            ICloudItem sourceItem = Controller.Model.Parent;
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.ApplyingAttributes,
                Mode = OperationMode.Preflight,
                ShowsTimeRemaining = false,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", sourceItem.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).GetAbsolutePath(sourceItem))
            };
            dialog.ResetTimer();
            dialog.ShowDialog(this);

            CommitData();

            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    if (!await Controller.SaveModel(dialog) && !IsDisposed)
                    {
                        applyButton.Enabled = false;
                        metaDataGridView.Tag = null;
                        loggingCheckBox.Tag = null;
                        websiteCheckBox.Tag = null;
                        requesterPaysCheckBox.Tag = null;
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
            catch (Exception ex)
            {
                if (IsDisposed)
                    return;

                if (!ex.IsCanceled())
                {
                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        string.Format(Error.CannotSaveProperties, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            // We don't deal with tag pages. Only 1 selected item.
            BucketPropertiesModel model = Controller.Model;
            // Each tab loads once: a non-null TabPage.Tag means the tab is loaded or loading. The
            // Tag is set before the first await, so reselecting the tab during a load does
            // nothing, and it is reset to null on failure so that the next selection tries again.
            if (model.Items.Length > 1 || e.TabPage.Tag != null)
                return;

            S3Bucket item = model.Items[0];
            if (e.TabPage == securityTabPage)
            {
                e.TabPage.Tag = new object();
                // The security controls are disabled while permissions load. The finally below
                // re-enables them whatever the outcome, provided the form still exists.
                permissionsDataGridView.Enabled = permissionsApplyAllCheckBox.Enabled = granteesListView.Enabled = false;
                addGranteeButton.Enabled = removeGranteeButton.Enabled = false;
                try
                {
                    Cursor = Cursors.AppStarting;
                    try
                    {
                        await Controller.LoadPermissionsAsync(item);
                        if (IsDisposed)
                            return;

                        S3AccessControlPolicy acl = Controller.Model.Acl;
                        if (acl != null)
                        {
                            var grants = new List<S3Grant>();
                            // The owner comes first, so it becomes list item 0 and is selected
                            // below, followed by three fixed group grantees. All four always
                            // appear in the list, even when they hold no grants.
                            var grantees = new[]
                                         {
                                             new S3Grantee
                                             {
                                                 CanonicalUser = acl.Owner.Id,
                                                 DisplayName = string.Format(
                                                     "{0} ({1})", acl.Owner.DisplayName, Resources.Owner)
                                             },
                                             new S3Grantee
                                             {
                                                 Uri = "http://acs.amazonaws.com/groups/global/AuthenticatedUsers",
                                                 DisplayName = Resources.AuthenticatedUsers
                                             },
                                             new S3Grantee
                                             {
                                                 Uri = "http://acs.amazonaws.com/groups/global/AllUsers",
                                                 DisplayName = Resources.AllUsers
                                             },
                                             new S3Grantee
                                             {
                                                 Uri = "http://acs.amazonaws.com/groups/s3/LogDelivery",
                                                 DisplayName = Resources.LogDelivery
                                             }
                                         };

                            foreach (S3Grantee grantee in grantees)
                            {
                                S3Grantee currGrantee = grantee;
                                // Existing grants for a fixed grantee are re-wrapped with that
                                // grantee so the list shows its friendly display name. A fixed
                                // grantee with no grants gets a placeholder grant with Permission
                                // None; it only feeds the list, since AddPermissions later reads
                                // the model's ACL and ticks nothing for that grantee.
                                IEnumerable<S3Grant> grantsByGrantee = acl.Grants.Where(x => currGrantee.Equals(x.Grantee));

                                if (grantsByGrantee.Any())
                                    grants.AddRange(grantsByGrantee.Select(x => new S3Grant(currGrantee) { Permission = x.Permission }));
                                else
                                    grants.Add(new S3Grant(currGrantee) { Permission = S3Permission.None });
                            }

                            // Grants for any other grantee are appended after the fixed four;
                            // Array.IndexOf uses S3Grantee equality to tell them apart from the
                            // fixed ones.
                            foreach (S3Grant grant in acl.Grants)
                            {
                                if (Array.IndexOf(grantees, grant.Grantee) < 0)
                                    grants.Add(grant);
                            }

                            AddGrantees(grants);
                            // Selecting the owner row raises SelectedIndexChanged, which fills the
                            // permission grid. This only happens if the user is still on this tab
                            // after the await.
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
                            permissionsDataGridView.Enabled = permissionsApplyAllCheckBox.Enabled = granteesListView.Enabled = true;
                            // In a read-only model, adding grantees is disabled and the grid
                            // becomes read-only. Remove stays disabled until a removable grantee
                            // is selected.
                            if (model.IsReadOnly)
                            {
                                addGranteeButton.Enabled = false;
                                permissionsDataGridView.ReadOnly = true;
                            }
                            else
                                addGranteeButton.Enabled = permissionsApplyAllCheckBox.Enabled = true;
                            removeGranteeButton.Enabled = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                        return;

                    // Clearing the Tag lets the next selection of this tab retry the load.
                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrievePermissions, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (e.TabPage == taggingTabPage)
            {
                e.TabPage.Tag = new object();
                // The grid is disabled while rows are added, and CellValueChanged ignores changes
                // on a disabled grid, so the loaded metadata does not count as an edit. If the
                // load throws, the grid stays disabled until a retry succeeds.
                metaDataGridView.Enabled = false;
                try
                {
                    Cursor = Cursors.AppStarting;
                    try
                    {
                        await Controller.LoadMetadataAsync(item);
                        if (IsDisposed)
                            return;

                        NameValueCollection metadata = Controller.Model.Metadata;
                        if (metadata != null)
                        {
                            foreach (string key in metadata.Keys)
                                metaDataGridView.Rows.Add(key, metadata[key]);
                        }
                        metaDataGridView.Enabled = true;
                        if (model.IsReadOnly)
                        {
                            metaDataGridView.ReadOnly = true;
                            metaDataGridView.AllowUserToDeleteRows = false;
                        }
                    }
                    finally
                    {
                        if (!IsDisposed)
                            Cursor = Cursors.Default;
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrieveTagging, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (e.TabPage == advancedTabPage)
            {
                e.TabPage.Tag = new object();
                try
                {
                    Cursor = Cursors.AppStarting;
                    try
                    {
                        await Controller.LoadAdvancedPropertiesAsync(item);
                        if (IsDisposed)
                            return;

                        // Checked is assigned before Enabled, and both CheckedChanged handlers
                        // ignore a disabled checkbox.
                        requesterPaysCheckBox.Checked = model.RequesterPays;
                        versioningCheckBox.Checked = model.Versioning;

                        requesterPaysCheckBox.Enabled = versioningCheckBox.Enabled = !model.IsReadOnly;
                    }
                    finally
                    {
                        if (!IsDisposed)
                            Cursor = Cursors.Default;
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrieveAdvancedProperties, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (e.TabPage == loggingTabPage)
            {
                e.TabPage.Tag = new object();
                try
                {
                    Cursor = Cursors.AppStarting;
                    try
                    {
                        IEnumerable<S3Bucket> buckets = await Controller.LoadLoggingAsync(item);
                        if (IsDisposed)
                            return;

                        // The combo box lists bucket names, and a null result clears it. Changing
                        // the selection here marks an edit only if the combo box is enabled.
                        logBucketComboBox.DataSource = buckets == null ? null : buckets.Select(b => b.Name).ToList();

                        S3LoggingConfig loggingConfig = model.LoggingConfig;
                        // Logging is shown as on only when the configuration names a target
                        // bucket; a configuration without one leaves the box unticked.
                        if (loggingConfig != null
                            && !string.IsNullOrEmpty(loggingConfig.BucketName))
                        {
                            logPrefixTextBox.Text = loggingConfig.Prefix;
                            logBucketComboBox.SelectedItem = loggingConfig.BucketName;
                            loggingCheckBox.Checked = true;
                        }

                        // In a read-only model the fields are disabled and the prefix keeps the
                        // window background. Otherwise the checkbox is enabled only after the
                        // loaded values are in place.
                        if (model.IsReadOnly)
                        {
                            logPrefixTextBox.Enabled = logBucketComboBox.Enabled = false;
                            logPrefixTextBox.BackColor = SystemColors.Window;
                        }
                        else
                            loggingCheckBox.Enabled = true;
                    }
                    finally
                    {
                        if (!IsDisposed)
                            Cursor = Cursors.Default;
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrieveLogging, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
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
                        await Controller.LoadWebsiteAsync(item);
                        if (IsDisposed)
                            return;

                        // Any non-null website configuration ticks the box and shows both document
                        // names.
                        S3WebsiteConfig websiteConfig = model.WebsiteConfig;
                        if (websiteConfig != null)
                        {
                            websiteCheckBox.Checked = true;
                            websiteIndexDocTextBox.Text = websiteConfig.IndexDocument;
                            websiteErrorDocTextBox.Text = websiteConfig.ErrorDocument;
                        }

                        // In a read-only model the text boxes become read-only but keep the window
                        // background, and the checkbox is not enabled.
                        if (model.IsReadOnly)
                        {
                            websiteErrorDocTextBox.ReadOnly = websiteIndexDocTextBox.ReadOnly = true;
                            websiteIndexDocTextBox.BackColor = websiteErrorDocTextBox.BackColor = SystemColors.Window;
                        }
                        else
                            websiteCheckBox.Enabled = true;
                    }
                    finally
                    {
                        if (!IsDisposed)
                            Cursor = Cursors.Default;
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrieveWebsite, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// RowIndex &gt;= 0 skips header cells, and the Enabled check skips the rows added while
        /// the tab loads.
        /// </summary>
        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Deleting a row counts as a metadata edit, so CommitData rebuilds the collection without
        /// that row.
        /// </summary>
        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Opens the headers dialog filled with the model's values. On OK only non-null values are
        /// copied back, so a null leaves the model's value in place while an empty string replaces
        /// it. No section marker is set here.
        /// </summary>
        private void headersButton_Click(object sender, EventArgs e)
        {
            BucketPropertiesModel model = Controller.Model;
            using (var headersDialog = new ObjectHeadersForm(
                model.ContentType, model.ContentEncoding, model.ContentLanguage, model.CacheControl, model.ContentDisposition,
                model.IsReadOnly))
            {
                if (headersDialog.ShowDialog(this) == DialogResult.OK)
                {
                    if (headersDialog.Controller.Model.ContentType != null)
                        model.ContentType = headersDialog.Controller.Model.ContentType;
                    if (headersDialog.Controller.Model.ContentEncoding != null)
                        model.ContentEncoding = headersDialog.Controller.Model.ContentEncoding;
                    if (headersDialog.Controller.Model.ContentLanguage != null)
                        model.ContentLanguage = headersDialog.Controller.Model.ContentLanguage;
                    if (headersDialog.Controller.Model.CacheControl != null)
                        model.CacheControl = headersDialog.Controller.Model.CacheControl;
                    if (headersDialog.Controller.Model.ContentDisposition != null)
                        model.ContentDisposition = headersDialog.Controller.Model.ContentDisposition;
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects all the text in the read-only URL box; every other key is passed on as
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
        /// The dependent controls follow the checkbox. A change counts as an edit only while the
        /// checkbox is enabled, and the loading code sets Checked before it enables the checkbox.
        /// </summary>
        private void loggingCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Array.ForEach(
                new Control[] { logPrefixLabel, logPrefixTextBox, logBucketLabel, logBucketComboBox, logNoteLabel }, 
                x => x.Enabled = loggingCheckBox.Checked);
            if (loggingCheckBox.Enabled)
            {
                loggingCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Prefix edits share loggingCheckBox.Tag as the logging marker, so CommitData rebuilds the
        /// whole logging configuration.
        /// </summary>
        private void logPrefixTextBox_TextChanged(object sender, EventArgs e)
        {
            if (logPrefixTextBox.Enabled)
            {
                loggingCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Bucket changes use the same logging marker; a change made while the combo box is
        /// disabled, such as during binding, is ignored.
        /// </summary>
        private void logBucketComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (logBucketComboBox.Enabled)
            {
                loggingCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Works like the logging checkbox: the document fields follow the box, and a change counts
        /// as an edit only while the box is enabled.
        /// </summary>
        private void websiteCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Array.ForEach(
                new Control[] { websiteIndexDocLabel, websiteIndexDocTextBox, websiteErrorDocLabel, websiteErrorDocTextBox }, 
                x => x.Enabled = websiteCheckBox.Checked);
            if (websiteCheckBox.Enabled)
            {
                websiteCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Index document edits mark the website section through websiteCheckBox.Tag.
        /// </summary>
        private void websiteIndexDocTextBox_TextChanged(object sender, EventArgs e)
        {
            if (websiteIndexDocTextBox.Enabled)
            {
                websiteCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Error document edits share the same website marker.
        /// </summary>
        private void websiteErrorDocTextBox_TextChanged(object sender, EventArgs e)
        {
            if (websiteErrorDocTextBox.Enabled)
            {
                websiteCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// A wait cursor shows while the signatures dialog is built and shown, and the finally
        /// restores the cursor even if the dialog throws.
        /// </summary>
        private void signaturesButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                using (var signatureForm = new SignaturesForm(Controller.Model.Items))
                {
                    signatureForm.ShowDialog(this);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Leaves out the focus rectangle when painting rows; full-row selection already highlights
        /// the current row.
        /// </summary>
        private void permissionsDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            e.PaintParts = e.PaintParts & ~DataGridViewPaintParts.Focus;
        }

        /// <summary>
        /// Space toggles the current row's bound item directly, without going through cell editing.
        /// EndEdit ends any pending cell edit, and InvalidateRow repaints the row. Space is
        /// consumed in every case, including read-only models.
        /// </summary>
        private void permissionsDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space)
            {
                if (!Controller.Model.IsReadOnly
                    && permissionsDataGridView.CurrentCell != null && permissionsDataGridView.CurrentRow != null)
                {
                    ((S3AclItem)permissionsDataGridView.CurrentRow.DataBoundItem).IsSelected =
                        !((S3AclItem)permissionsDataGridView.CurrentRow.DataBoundItem).IsSelected;
                    permissionsDataGridView.Tag = new object();
                    permissionsDataGridView.EndEdit();
                    permissionsDataGridView.InvalidateRow(permissionsDataGridView.CurrentRow.Index);
                    Controller.Model.IsModified = true;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// EndEdit pushes the clicked checkbox value into the bound S3AclItem at once, instead of
        /// waiting until the cell loses focus. A click on the content of any cell, including the
        /// name column, marks the permissions as edited.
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
        /// granteesListView.Tag holds the grantee whose permissions the grid shows. Before the grid
        /// is rebound, that grantee's pending edits are committed to the ACL and the marker is
        /// cleared; in a read-only model nothing is committed. The newly selected grantee's
        /// permissions are then loaded from the ACL.
        /// </summary>
        private void granteesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!Controller.Model.IsReadOnly && permissionsDataGridView.Tag != null)
            {
                var grantee = (S3Grantee)granteesListView.Tag;
                if (grantee != null)
                    CommitPermissions(grantee, (IEnumerable<S3AclItem>)permissionsDataGridView.DataSource);
                permissionsDataGridView.Tag = null;
            }

            if (granteesListView.SelectedItems.Count > 0)
            {
                var grantee = (S3Grantee)granteesListView.SelectedItems[0].Tag;
                S3AccessControlPolicy acl = Controller.Model.Acl;

                AddPermissions(acl.Grants.Where(x => grantee.Equals(x.Grantee)));
                granteesListView.Tag = grantee;
                // Remove is allowed only in an editable model, for a grantee without a Uri, and
                // never for the owner; canonical IDs are compared without regard to case.
                removeGranteeButton.Enabled = !Controller.Model.IsReadOnly && string.IsNullOrEmpty(grantee.Uri)
                                              && !string.Equals(grantee.CanonicalUser, acl.Owner.Id, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // With no selection, the grid is cleared and no grantee is tracked.
                granteesListView.Tag = null;
                removeGranteeButton.Enabled = false;
                permissionsDataGridView.DataSource = null;
            }
        }

        /// <summary>
        /// Input containing '@' becomes an email grantee, and any other input becomes a canonical
        /// user ID. The new row gets image 0 and is selected, which shows an empty permission grid.
        /// The grantee enters the ACL only once its permissions are edited and committed.
        /// </summary>
        private void addGranteeButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                using (var addGranteeForm = new AddGranteeForm())
                {
                    if (addGranteeForm.ShowDialog(this) == DialogResult.OK)
                    {
                        string en = addGranteeForm.Controller.Model.Grantee;
                        S3Grantee grantee = en.Contains('@')
                                                ? new S3Grantee { EmailAddress = en, DisplayName = en }
                                                : new S3Grantee { CanonicalUser = en, DisplayName = en };

                        granteesListView.Items.Add(
                            new ListViewItem(grantee.DisplayName)
                                {
                                    ImageIndex = 0,
                                    Tag = grantee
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

        /// <summary>
        /// After the user confirms, the row is removed, and CommitPermissions with null then drops
        /// every grant held by that grantee from the ACL.
        /// </summary>
        private void removeGranteeButton_Click(object sender, EventArgs e)
        {
            if (granteesListView.SelectedItems.Count > 0)
            {
                var grantee = (S3Grantee)granteesListView.SelectedItems[0].Tag;
                if (grantee != null && TaskDialogMessageBox.Show(
                    this,
                    string.Format(Resources.RemoveGrantee, grantee),
                    Resources.CloudXplorer,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    granteesListView.Items.Remove(granteesListView.SelectedItems[0]);
                    CommitPermissions(grantee, null);
                }
            }
        }

        /// <summary>
        /// A versioning change counts as an edit only while the box is enabled, which keeps the
        /// value set during loading from being treated as one.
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
        /// Follows the same rule as versioning, using its own marker.
        /// </summary>
        private void requesterPaysCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (requesterPaysCheckBox.Enabled)
            {
                requesterPaysCheckBox.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }
    }
}
