/*
 * Shows a properties dialog for one or more Google Storage objects and lets the user edit their
 * metadata, access grants and stored versions. An ObjectPropertiesController owns the model, and
 * this form only moves values between that model and its controls. Loading is split into stages.
 * The Load handler fills the General tab and starts the size calculation and the property load.
 * The Security and Versions tabs fetch their data the first time they are selected. Edits are
 * recorded as dirty markers in control Tag properties and are copied into the model by CommitData
 * only when OK or Apply saves.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;
using Resources = TalraRo.CloudXplorer.GoogleStorage.Properties.Resources;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal class ObjectPropertiesForm : Form
    {
        /// <summary>
        /// True while an OK or Apply save is running; it blocks a second save and makes Cancel and
        /// Escape do nothing until the save finishes.
        /// </summary>
        private bool m_savingInProgress;

        /// <summary>
        /// Holds the two image lists built in InitializeComponent, so Dispose releases them with
        /// the form.
        /// </summary>
        private IContainer components;
        private TabPage generalTabPage;
        private TabPage metaDataTabPage;
        private Button applyButton;
        private TextBox nameTextBox;
        private TabControl tabControl;
        private PictureBox pictureBox;
        private DataGridView metaDataGridView;
        private TabPage versionsTabPage;
        private ListView versionsListView;
        private Button deleteVersionButton;
        private Button headersButton;
        private Button signaturesButton;
        private Button downloadVersionButton;
        private Button copyVersionButton;
        private Button restoreButton;
        private DataGridViewTextBoxColumn propertyColumn;
        private DataGridViewTextBoxColumn valueColumn;
        private TabPage securityTabPage;
        private DataGridView permissionsDataGridView;
        private Button removeGranteeButton;
        private Button addGranteeButton;
        private ListView granteesListView;
        private DataGridViewTextBoxColumn permissionNameColumn;
        private DataGridViewCheckBoxColumn permissionEnabledColumn;
        private TextBox sizeTextBox;
        private TextBox ownerTextBox;
        private TextBox etagTextBox;
        private TextBox modifiedTextBox;
        private TextBox typeTextBox;
        private TextBox urlTextBox;
        private TextBox genTextBox;
        private TextBox deletedTimeTextBox;

        /// <summary>
        /// The controls must exist before the controller is created, because later handlers read
        /// both.
        /// </summary>
        public ObjectPropertiesForm(Common.Storage.ICloudItem[] items)
        {
            InitializeComponent();
            Controller = new ObjectPropertiesController(items);
            FormHelper.Init(this);
        }

        /// <summary>
        /// Assigned once in the constructor; every handler reads Controller.Model for the data it
        /// shows or edits.
        /// </summary>
        public ObjectPropertiesController Controller { get; private set; }

        /// <summary>
        /// Fills the grantee list with one row per distinct grantee taken from the given grants, so
        /// a grantee holding several permissions is listed once.
        /// </summary>
        private void AddGrantees(System.Collections.Generic.IEnumerable<GsGrant> grants)
        {
            granteesListView.BeginUpdate();
            try
            {
                // ToList materialises the distinct set before any items are added; Distinct relies
                // on GsGrantee equality.
                foreach (GsGrantee grantee in grants.Select(x => x.Grantee).Distinct().ToList())
                {
                    // The label falls back from display name to email address to Id. Image 1 marks
                    // groups and image 0 marks single users, and the grantee object is kept in Tag
                    // for the selection handler.
                    granteesListView.Items.Add(
                        new ListViewItem(grantee.DisplayName ?? grantee.EmailAddress ?? grantee.Id)
                        {
                            ImageIndex = grantee.IsGroup ? 1 : 0,
                            Tag = grantee
                        });
                }
            }
            finally
            {
                // Runs in finally so the list resumes painting even if an Add throws.
                granteesListView.EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the whole ACL in the model, replacing every grant of one grantee with what is
        /// checked in the permission rows and keeping all other grantees' grants unchanged. A null
        /// permissions argument removes the grantee entirely.
        /// </summary>
        private void CommitPermissions(GsGrantee grantee, System.Collections.Generic.IEnumerable<GsAclItem> permissions)
        {
            // The checked rows become fresh grants addressed to the given grantee. The query is
            // lazy, so it reads the rows' current IsSelected values each time it is enumerated
            // below.
            System.Collections.Generic.IEnumerable<GsGrant> aclItems = permissions == null
                ? Enumerable.Empty<GsGrant>()
                : permissions.Where(x => x.IsSelected).Select(x => new GsGrant(grantee) { Permission = x.Permission });

            GsAccessControlPolicy oldAcl = Controller.Model.Acl;
            // A new policy object is built rather than editing the old one, and the owner is
            // carried over unchanged.
            var newAcl = new GsAccessControlPolicy(oldAcl.Owner);
            newAcl.Grants.AddRange(oldAcl.Grants.Where(x => !grantee.Equals(x.Grantee)));

            // At most one grant is stored per grantee. FullControl wins when checked; Read plus
            // Write is merged into FullControl; otherwise the single checked one is kept. For
            // example, Read and Write checked with FullControl unchecked yields one FullControl
            // grant. If nothing is checked, the grantee ends with no grants.
            if (aclItems.Any())
            {
                GsGrant fullControl =
                    aclItems.FirstOrDefault(x => x.Permission == GsPermission.FullControl);
                if (fullControl == null)
                {
                    GsGrant read = aclItems.FirstOrDefault(x => x.Permission == GsPermission.Read);
                    GsGrant write = aclItems.FirstOrDefault(x => x.Permission == GsPermission.Write);
                    if (read != null && write != null)
                    {
                        newAcl.Grants.Add(
                            new GsGrant(read.Grantee)
                                     {
                                         Permission = GsPermission.FullControl
                                     });
                    }
                    else
                    {
                        // Exactly one of read and write is non-null here, because aclItems has
                        // items, none of them FullControl, and not both of the other two.
                        newAcl.Grants.Add(read ?? write);
                    }
                }
                else
                {
                    newAcl.Grants.Add(fullControl);
                }
            }

            // Assigning the new policy is how the edit reaches the model; the old policy object is
            // left untouched.
            Controller.Model.Acl = newAcl;
        }

        /// <summary>
        /// Binds the three permission rows (FullControl, Read, Write) for one grantee and wires
        /// them so their check boxes stay consistent with each other.
        /// </summary>
        private void BindPermissions(System.Collections.Generic.IEnumerable<GsGrant> grants)
        {
            var permissions =
                new BindingList<GsAclItem>
                    {
                        new GsAclItem(GsPermission.FullControl)
                            {
                                // Read and Write show as checked when the grantee has them
                                // directly or when it has FullControl, which is how a stored
                                // FullControl grant appears in the grid.
                                IsSelected =
                                    grants.Any(
                                        x =>
                                        x.Permission == GsPermission.FullControl)
                            },
                        new GsAclItem(GsPermission.Read)
                            {
                                IsSelected =
                                    grants.Any(
                                        x =>
                                        x.Permission == GsPermission.Read) ||
                                    grants.Any(
                                        x =>
                                        x.Permission == GsPermission.FullControl)
                            },
                        new GsAclItem(GsPermission.Write)
                            {
                                IsSelected =
                                    grants.Any(
                                        x =>
                                        x.Permission == GsPermission.Write) ||
                                    grants.Any(
                                        x =>
                                        x.Permission == GsPermission.FullControl)
                            }
                    };
            // Each row's change handler keeps the rows consistent. Checking FullControl checks all
            // three, and unchecking Read or Write unchecks FullControl. Changes made by the
            // handler match neither branch, so the cascade stops after one level.
            foreach (GsAclItem perm in permissions)
            {
                perm.SelectedChanged += (s, _) =>
                                            {
                                                var item = (GsAclItem) s;

                                                if (item.IsSelected &&
                                                    item.Permission == GsPermission.FullControl)
                                                {
                                                    for (int i = 0; i < permissions.Count; i++)
                                                    {
                                                        permissions[i].IsSelected = true;
                                                        // ResetItem raises a ListChanged event for that row,
                                                        // so the bound grid repaints the check box it did
                                                        // not change itself.
                                                        permissions.ResetItem(i);
                                                    }
                                                }
                                                else if (
                                                    !item.IsSelected &&
                                                    item.Permission != GsPermission.FullControl)
                                                {
                                                    // Finds the FullControl row by searching for a newly
                                                    // built item, so the match depends on GsAclItem's
                                                    // Equals.
                                                    int index =
                                                        permissions.IndexOf(new GsAclItem(GsPermission.FullControl));

                                                    permissions[index].IsSelected = false;
                                                    permissions.ResetItem(index);
                                                }
                                            };
            }
            // The grid uses the two designer columns (Description and IsSelected) because
            // AutoGenerateColumns is turned off in the Load handler.
            permissionsDataGridView.DataSource = permissions;
        }

        /// <summary>
        /// Copies pending edits from the controls into the model just before a save; sections whose
        /// dirty marker is null are skipped, so untouched data is not rewritten.
        /// </summary>
        private void CommitData()
        {
            ObjectPropertiesModel model = Controller.Model;

            // A non-null Tag means a metadata cell was edited or a row deleted since the last load
            // or apply.
            if (metaDataGridView.Tag != null)
            {
                var metadata = new System.Collections.Specialized.NameValueCollection();
                // The whole set is rebuilt from the grid, so a deleted row simply drops out of the
                // result.
                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    var key = (string) row.Cells[0].Value;
                    var value = (string) row.Cells[1].Value;

                    // Rows with an empty key or value are dropped, including the grid's empty
                    // new-row placeholder, whose cells are null.
                    if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                    {
                        // Spaces in keys become underscores, so "my key" is saved as "my_key".
                        metadata.Add(key.Replace(' ', '_'), value);
                    }
                }
                model.Metadata = metadata;
            }
            // Only the grantee currently bound to the permission grid can have uncommitted edits,
            // because switching grantees commits the previous one first.
            if (permissionsDataGridView.Tag != null)
            {
                var grantee = (GsGrantee) granteesListView.Tag;
                if (grantee != null)
                {
                    CommitPermissions(
                        grantee,
                        (System.Collections.Generic.IEnumerable<GsAclItem>) permissionsDataGridView.DataSource);
                }
            }
        }

        /// <summary>
        /// Sets the version buttons from the current selection and the read-only flag, or turns
        /// them all off while an operation runs.
        /// </summary>
        private void EnableVersionButtons(bool enable)
        {
            if (enable)
            {
                bool isReadOnly = Controller.Model.IsReadOnly;

                // Download and copy need at least one selected version and are allowed on
                // read-only objects.
                downloadVersionButton.Enabled = copyVersionButton.Enabled =
                                                versionsListView.SelectedIndices.Count > 0;
                deleteVersionButton.Enabled = !isReadOnly && versionsListView.SelectedIndices.Count > 0;
                // Restore acts on exactly one version, so it is enabled only for a single
                // selection.
                restoreButton.Enabled = !isReadOnly && versionsListView.SelectedIndices.Count == 1;
            }
            else
            {
                downloadVersionButton.Enabled = deleteVersionButton.Enabled = copyVersionButton.Enabled =
                                                restoreButton.Enabled = false;
            }
        }

        /// <summary>
        /// Appends one row for a version, showing local time and formatted size, and puts it into
        /// the Today, Yesterday or Older group.
        /// </summary>
        private void AddVersionItem(ObjectProperties version)
        {
            var item = new ListViewItem
                           {
                               Text = version.LastModified.HasValue
                                          ? version.LastModified.Value.ToLocalTime().ToString("G")
                                          : string.Empty,
                               ImageIndex = 0
                           };

            if (version.LastModified.HasValue)
            {
                // The day is found by comparing the timestamp's date with the current UTC date.
                // Equal dates go to Today, one day earlier goes to Yesterday, and anything else
                // goes to Older. The groups are looked up by those resource strings as keys.
                item.Group = versionsListView.Groups[(version.LastModified.Value.Date == DateTime.UtcNow.Date
                                                          ? Resources.Today
                                                          : (version.LastModified.Value.Date ==
                                                             DateTime.UtcNow.Date.AddDays(-1)
                                                                 ? Resources.Yesterday
                                                                 : Resources.Older))];
            }

            // A version without a length is shown as size 0.
            item.SubItems.AddRange(new[] { FormatHelper.FormatSizeEx(version.Length.GetValueOrDefault()) });

            versionsListView.Items.Add(item);
        }

        /// <summary>
        /// Only the metadata grid is switched. Its Enabled flag also makes the metadata change
        /// handlers ignore events raised while a save runs.
        /// </summary>
        private void EnableControls(bool enable)
        {
            metaDataGridView.Enabled = enable;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private async void PropertiesForm_Load(object sender, EventArgs e)
        {
            // For several items only the General tab remains. A single item gets themed lists, a
            // lazily loaded Security and Versions tab, and the Metadata tab.
            ObjectPropertiesModel model = Controller.Model;

            if (model.Items.Length > 1)
            {
                tabControl.TabPages.Remove(securityTabPage);
                tabControl.TabPages.Remove(versionsTabPage);
                tabControl.TabPages.Remove(metaDataTabPage);
            }
            else
            {
                granteesListView.SetupTheme();
                // Keeps the permission grid to its two designer columns when BindPermissions sets
                // a DataSource.
                permissionsDataGridView.AutoGenerateColumns = false;
                versionsListView.SetupTheme();
            }

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            ownerTextBox.Text = model.Owner;
            deletedTimeTextBox.Text = model.DeletedTime;
            modifiedTextBox.Text = model.LastModified;
            genTextBox.Text = model.Generation;
            etagTextBox.Text = model.ETag;

            System.Drawing.Icon icon = model.Icon;
            if (icon != null)
            {
                pictureBox.Image = icon.ToBitmap();
            }

            // Enables Apply once the model reports a modification; nothing here disables it again,
            // and the Apply handler does that after a successful save.
            model.PropertyChanged += (s, args) =>
                                         {
                                             if (model.IsModified)
                                             {
                                                 applyButton.Enabled = true;
                                             }
                                         };

            // Appends the object name to the caption, for example "Properties - photo.jpg".
            Text = string.Join(" - ", Text, model.Name);

            // BeginInvoke posts the size calculation to run after Load returns, so the dialog
            // appears before the length is known. The callbacks skip the text box update once the
            // form is disposed and give the controller a way to see that it was.
            BeginInvoke(
                (MethodInvoker) async delegate
                                    {
                                        await Controller.CalcLength(
                                            () =>
                                            {
                                                if (!IsDisposed)
                                                {
                                                    sizeTextBox.Text = model.Length;
                                                }
                                            },
                                            () => IsDisposed);
                                    });

            if (model.Items.Length == 1)
            {
                GsObject item = model.Items[0];
                // An item whose IsLive is explicitly false gets only the General tab, with headers
                // editing off and a property refresh whose errors are ignored.
                if ((item.Properties.IsLive.HasValue && !item.Properties.IsLive.Value))
                {
                    headersButton.Enabled = false;

                    tabControl.TabPages.Remove(securityTabPage);
                    tabControl.TabPages.Remove(versionsTabPage);
                    tabControl.TabPages.Remove(metaDataTabPage);

                    try
                    {
                        await Controller.LoadPropertiesAsync(item);
                        // The form may have been closed while awaiting; every await below is
                        // followed by the same check before touching controls.
                        if (IsDisposed)
                        {
                            return;
                        }

                        modifiedTextBox.Text = model.LastModified;
                        genTextBox.Text = model.Generation;
                        etagTextBox.Text = model.ETag;
                    }
                    catch (Exception) { }
                    return;
                }

                // Read-only objects keep the metadata visible but not editable or deletable.
                if (model.IsReadOnly)
                {
                    metaDataGridView.ReadOnly = true;
                    metaDataGridView.AllowUserToDeleteRows = false;
                }

                try
                {
                    await Controller.LoadPropertiesAsync(item);
                    if (IsDisposed)
                    {
                        return;
                    }

                    modifiedTextBox.Text = model.LastModified;
                    genTextBox.Text = model.Generation;
                    etagTextBox.Text = model.ETag;

                    System.Collections.Specialized.NameValueCollection metadata = model.Metadata;
                    if (metadata != null)
                    {
                        // Each key becomes one editable row; a NameValueCollection indexer joins
                        // several values of one key into a single string.
                        foreach (string key in metadata.Keys)
                        {
                            metaDataGridView.Rows.Add(key, metadata[key]);
                        }
                    }
                }
                catch (Exception)
                {
                    // Without the stored metadata an edit here would replace it, so the tab is not
                    // offered.
                    if (!IsDisposed)
                    {
                        tabControl.TabPages.Remove(metaDataTabPage);
                    }
                }

                // Mirrors model.Versions into the list view. Added items are appended, deleted
                // items are removed at the same index, and Reset rebuilds the whole list. Other
                // change kinds are ignored. This is wired only for a single live item, and the
                // Versions tab load fills the list through it.
                model.Versions.ListChanged += (s, ex) =>
                                                  {
                                                      switch (ex.ListChangedType)
                                                      {
                                                          case ListChangedType.ItemAdded:
                                                              AddVersionItem(model.Versions[ex.NewIndex]);
                                                              break;
                                                          case ListChangedType.ItemDeleted:
                                                              versionsListView.Items.RemoveAt(ex.NewIndex);
                                                              break;
                                                          case ListChangedType.Reset:
                                                              // BeginUpdate and EndUpdate suppress repainting
                                                              // during the rebuild, and finally guarantees
                                                              // painting resumes if AddVersionItem throws.
                                                              versionsListView.BeginUpdate();
                                                              try
                                                              {
                                                                  versionsListView.Items.Clear();
                                                                  foreach (ObjectProperties version in
                                                                      model.Versions)
                                                                  {
                                                                      AddVersionItem(version);
                                                                  }
                                                              }
                                                              finally
                                                              {
                                                                  versionsListView.EndUpdate();
                                                              }
                                                              break;
                                                      }
                                                  };
            }
        }

        /// <summary>
        /// Ignored while a save runs, so the form cannot close under an awaiting save.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private async void okButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;
                EnableControls(false);

                Common.Storage.ICloudItem parent = Controller.Model.Parent;
                using (
                    var dialog = new OperationsProgressDialog
                                     {
                                         Action = OperationAction.ApplyingAttributes,
                                         Mode = OperationMode.Preflight,
                                         ShowsTimeRemaining = false,
                                         DisplaysTargetPath = false,
                                         SourcePath = string.Format(
                                             "{0}:{1}",
                                             parent.StorageAccount.AccountInfo,
                                             IoC.Resolve<Common.Storage.IStorageManager>
                                                 (Common.Storage.StorageAccountType.GoogleStorage).GetAbsolutePath(
                                                     parent))
                                     })
                {
                    dialog.ResetTimer();
                    dialog.ShowDialog(this);

                    // Grid edits live only in the controls until this call copies them into the
                    // model for SaveModel.
                    CommitData();
                    try
                    {
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            // A true result, or a form disposed during the await, leaves without
                            // closing. Reaching the end of the using block closes the form.
                            if (await Controller.SaveModel(dialog, parent) || IsDisposed)
                            {
                                return;
                            }
                        }
                        finally
                        {
                            // The save flag is cleared before the outer catch runs, so after an
                            // error the user can retry.
                            if (!IsDisposed)
                            {
                                m_savingInProgress = false;
                                EnableControls(true);
                                Cursor = Cursors.Default;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (IsDisposed)
                        {
                            return;
                        }
                        // Cancellations are not reported; any other error is shown over the
                        // progress dialog, and the form stays open.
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
                        // Runs on every path out of the try, including the early returns.
                        dialog.CloseDialog();
                    }
                }

                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// KeyPreview lets the form see Escape before any child control, and routing it through the
        /// Cancel handler keeps the save guard.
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
        /// The picture box image is the bitmap the Load handler made from the icon, so the form
        /// releases it on close.
        /// </summary>
        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;
                EnableControls(false);

                Common.Storage.ICloudItem parent = Controller.Model.Parent;
                using (
                    var dialog = new OperationsProgressDialog
                                     {
                                         Action = OperationAction.ApplyingAttributes,
                                         Mode = OperationMode.Preflight,
                                         ShowsTimeRemaining = false,
                                         DisplaysTargetPath = false,
                                         SourcePath = string.Format(
                                             "{0}:{1}",
                                             parent.StorageAccount.AccountInfo,
                                             IoC.Resolve<Common.Storage.IStorageManager>
                                                 (Common.Storage.StorageAccountType.GoogleStorage).GetAbsolutePath(
                                                     parent))
                                     })
                {
                    dialog.ResetTimer();
                    dialog.ShowDialog(this);

                    CommitData();
                    try
                    {
                        try
                        {
                            Cursor = Cursors.WaitCursor;
                            // A false result means the save went through, the same result on which
                            // OK closes the form.
                            if (!await Controller.SaveModel(dialog, parent) && !IsDisposed)
                            {
                                applyButton.Enabled = false;

                                modifiedTextBox.Text = Controller.Model.LastModified;
                                etagTextBox.Text = Controller.Model.ETag;

                                metaDataGridView.Tag = null;
                                permissionsDataGridView.Tag = null;
                            }
                        }
                        finally
                        {
                            if (!IsDisposed)
                            {
                                m_savingInProgress = false;
                                EnableControls(true);
                                Cursor = Cursors.Default;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (IsDisposed)
                        {
                            return;
                        }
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
                        dialog.CloseDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the Security or Versions tab the first time it is selected. A non-null TabPage.Tag
        /// marks a tab as loading or loaded, so selecting it again does nothing, and a failure
        /// resets the Tag so the next selection retries.
        /// </summary>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            ObjectPropertiesModel model = Controller.Model;
            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }
            GsObject item = model.Items[0];

            if (ReferenceEquals(e.TabPage, securityTabPage))
            {
                e.TabPage.Tag = new object();

                // The tab's controls stay disabled while the permissions load, so no edit can
                // start before data is bound.
                granteesListView.Enabled = permissionsDataGridView.Enabled = false;
                addGranteeButton.Enabled = removeGranteeButton.Enabled = false;
                try
                {
                    try
                    {
                        Cursor = Cursors.AppStarting;
                        await Controller.LoadPermissionsAsync(item);
                        if (IsDisposed)
                        {
                            return;
                        }

                        GsAccessControlPolicy acl = Controller.Model.Acl;
                        if (acl != null)
                        {
                            var grants = new System.Collections.Generic.List<GsGrant>();
                            // Three fixed entries are always listed: the owner (shown as "name
                            // (Owner)", or the owner Id when no name is known), all authenticated
                            // users, and all users.
                            GsGrantee[] grantees = new[]
                                                       {
                                                           new GsGrantee
                                                               {
                                                                   Id = acl.Owner.Id,
                                                                   IsGroup = true,
                                                                   DisplayName =
                                                                       string.Format(
                                                                           "{0} ({1})",
                                                                           acl.Owner.DisplayName ??
                                                                           acl.Owner.Id,
                                                                           Resources.Owner)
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
                            foreach (GsGrantee grantee in grantees)
                            {
                                // Their stored grants are readdressed to these display grantees.
                                // One without a grant gets a placeholder None grant so it still
                                // shows in the list.
                                System.Collections.Generic.IEnumerable<GsGrant> aclItems = acl.Grants.Where(x => grantee.Equals(x.Grantee));
                                if (aclItems.Any())
                                {
                                    grants.AddRange(
                                        aclItems.Select(x => new GsGrant(grantee) { Permission = x.Permission }));
                                }
                                else
                                {
                                    grants.Add(new GsGrant(grantee) { Permission = GsPermission.None });
                                }
                            }

                            // Every other grantee is appended with its grants unchanged, matched
                            // against the fixed entries by equality.
                            foreach (GsGrant grant in acl.Grants)
                            {
                                if (Array.IndexOf(grantees, grant.Grantee) < 0)
                                {
                                    grants.Add(grant);
                                }
                            }

                            AddGrantees(grants);

                            // The owner entry is added first, so selecting item 0 binds the
                            // owner's permissions; this happens only if the user is still on this
                            // tab.
                            if (ReferenceEquals(tabControl.SelectedTab, securityTabPage))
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
                            // Read-only objects can be browsed but not edited. Remove stays off
                            // until a removable grantee is selected.
                            if (Controller.Model.IsReadOnly)
                            {
                                addGranteeButton.Enabled = false;
                                permissionsDataGridView.ReadOnly = true;
                            }
                            else
                            {
                                addGranteeButton.Enabled = true;
                            }
                            removeGranteeButton.Enabled = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrievePermissions, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (ReferenceEquals(e.TabPage, versionsTabPage))
            {
                // The version list itself is filled through the ListChanged handler wired in the
                // Load handler, not here.
                e.TabPage.Tag = new object();
                versionsListView.Enabled = false;
                EnableVersionButtons(false);
                try
                {
                    try
                    {
                        Cursor = Cursors.AppStarting;
                        await Controller.LoadVersionsAsync(item);
                        if (IsDisposed)
                        {
                            return;
                        }

                        versionsListView.Enabled = true;
                        EnableVersionButtons(true);
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRetrieveVersions, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// RowIndex &gt;= 0 skips header cells. The Enabled check ignores changes while a save has
        /// the grid disabled.
        /// </summary>
        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// versionsListView.Tag is set while a delete runs, so selection changes caused by removing
        /// rows do not re-enable buttons mid-operation.
        /// </summary>
        private void versionsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (versionsListView.Tag == null)
            {
                EnableVersionButtons(true);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private async void deleteVersionButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(
                this,
                Resources.DeleteObjectVersions,
                Resources.CloudXplorer,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // The indices are sorted highest first. The last element is therefore the lowest
                // deleted index, which is used below to choose the new selection.
                int[] indices =
                    versionsListView.SelectedIndices.Cast<int>().OrderByDescending(i => i).ToArray();

                EnableVersionButtons(false);
                versionsListView.Tag = new object();
                Cursor = Cursors.AppStarting;

                try
                {
                    try
                    {
                        await Controller.DeleteVersionsAsync(indices);
                        if (IsDisposed)
                        {
                            return;
                        }

                        // Selects the row just above the first deleted one. Deleting rows 5 and 2
                        // gives the array [5, 2] and selects row 1, while deleting row 0 leaves
                        // nothing selected.
                        if (indices[indices.Length - 1] > 0)
                        {
                            versionsListView.Items[--indices[indices.Length - 1]].Selected = true;
                        }
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                            versionsListView.Tag = null;
                            EnableVersionButtons(true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotDeleteVersions, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Delete goes through the Delete button's handler, and only when that button is enabled.
        /// F2 starts label editing only when the list allows it. Other keys get normal handling.
        /// </summary>
        private void versionsListView_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Delete:
                    if (deleteVersionButton.Enabled)
                    {
                        deleteVersionButton_Click(sender, EventArgs.Empty);
                    }
                    break;
                case Keys.F2:
                    if (versionsListView.FocusedItem != null && versionsListView.LabelEdit)
                    {
                        versionsListView.FocusedItem.BeginEdit();
                    }
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Opens the headers dialog with the current values. On OK only non-null results are copied
        /// back, so a value returned as null leaves the model value unchanged.
        /// </summary>
        private void headersButton_Click(object sender, EventArgs e)
        {
            ObjectPropertiesModel model = Controller.Model;

            using (
                var dialog = new ObjectHeadersForm(
                    model.ContentType,
                    model.ContentEncoding,
                    model.ContentLanguage,
                    model.CacheControl,
                    model.ContentDisposition,
                    model.IsReadOnly))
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
        /// Passes this window's handle and the selected indices to the controller and does not
        /// await the returned task, so the handler returns at once.
        /// </summary>
        private void downloadVersionButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new Common.UI.FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.DownloadVersionsAsync(
                        new HandleRef(this, Handle),
                        versionsListView.SelectedIndices.Cast<int>().ToArray(),
                        dialog.SelectedPath);
                }
            }
        }

        private void copyVersionButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new BrowseFolderForm(null))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.CopyVersionsAsync(
                        new HandleRef(this, Handle),
                        versionsListView.SelectedIndices.Cast<int>().ToArray(),
                        dialog.Controller.Model.Target);
                }
            }
        }

        /// <summary>
        /// Restores the first selected version; the Restore button is enabled only when exactly one
        /// is selected.
        /// </summary>
        private async void restoreButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(
                this,
                Resources.RestoreObjectVersions,
                Resources.CloudXplorer,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Cursor = Cursors.WaitCursor;
                EnableVersionButtons(false);
                try
                {
                    try
                    {
                        await Controller.RestoreVersionAsync(
                            new HandleRef(this, Handle),
                            versionsListView.SelectedIndices.Cast<int>().First());
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                            EnableVersionButtons(true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (IsDisposed)
                    {
                        return;
                    }
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Error.CannotRestoreVersions, ex.GetExceptionMessage()),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects the whole URL in the read-only text box; other keys keep their normal
        /// handling.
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

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void signaturesButton_Click(object sender, EventArgs e)
        {
            // The wait cursor covers building the signatures dialog, and finally restores it
            // however the dialog ends.
            Cursor = Cursors.WaitCursor;
            try
            {
                using (var dialog = new SignaturesForm(Controller.Model.Items))
                {
                    dialog.ShowDialog(this);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void permissionsDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Removes the focus rectangle from the permission rows' painting.
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
        }

        /// <summary>
        /// Space toggles the current row through its bound item. The event is marked handled even
        /// on read-only objects, so the grid's own check-box toggle never runs as well.
        /// </summary>
        private void permissionsDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space)
            {
                if (!Controller.Model.IsReadOnly && permissionsDataGridView.CurrentCell != null &&
                    permissionsDataGridView.CurrentRow != null)
                {
                    ((GsAclItem) permissionsDataGridView.CurrentRow.DataBoundItem).IsSelected =
                        !((GsAclItem) permissionsDataGridView.CurrentRow.DataBoundItem).IsSelected;

                    permissionsDataGridView.Tag = new object();
                    permissionsDataGridView.EndEdit();
                    // EndEdit and InvalidateRow make the grid show the new IsSelected value,
                    // because it was changed on the bound item, not in the cell.
                    permissionsDataGridView.InvalidateRow(permissionsDataGridView.CurrentRow.Index);
                    Controller.Model.IsModified = true;
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// EndEdit pushes a check-box click into the bound item at once instead of leaving the cell
        /// in edit mode.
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
        /// Switching grantees first commits unsaved permission edits for the previously bound
        /// grantee, whose object is kept in granteesListView.Tag, and then rebinds the grid for the
        /// new selection. Otherwise rebinding would discard the edits.
        /// </summary>
        private void granteesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!Controller.Model.IsReadOnly && permissionsDataGridView.Tag != null)
            {
                var grantee = (GsGrantee) granteesListView.Tag;
                if (grantee != null)
                {
                    CommitPermissions(
                        grantee,
                        (System.Collections.Generic.IEnumerable<GsAclItem>) permissionsDataGridView.DataSource);
                }
                permissionsDataGridView.Tag = null;
            }

            if (granteesListView.SelectedItems.Count > 0)
            {
                var grantee = (GsGrantee) granteesListView.SelectedItems[0].Tag;

                GsAccessControlPolicy acl = Controller.Model.Acl;

                // A grantee with no grants, such as one just added, binds with every row
                // unchecked.
                BindPermissions(acl.Grants.Where(x => grantee.Equals(x.Grantee)));

                granteesListView.Tag = grantee;

                // The all-users, authenticated-users and owner entries cannot be removed. The
                // owner is matched by Id, ignoring case.
                removeGranteeButton.Enabled = !Controller.Model.IsReadOnly && !grantee.IsAllUsers &&
                                              !grantee.IsAuthenticatedUsers &&
                                              !string.Equals(grantee.Id, acl.Owner.Id, StringComparison.InvariantCultureIgnoreCase);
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
                using (var dialog = new AddGranteeForm())
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        string grantee = dialog.Controller.Model.Grantee;
                        // Input containing '@' becomes an email-address grantee; anything else is
                        // taken as an Id.
                        GsGrantee gsGrantee = grantee.Contains('@') ? (new GsGrantee { EmailAddress = grantee, DisplayName = grantee }) : (new GsGrantee() { Id = grantee, DisplayName = grantee });

                        granteesListView.Items.Add(
                            new ListViewItem(gsGrantee.DisplayName) { ImageIndex = 0, Tag = gsGrantee });
                        // Selecting the new row binds it through the selection handler. It enters
                        // the ACL only once a permission is checked and committed.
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
                if (grantee != null &&
                    TaskDialogMessageBox.Show(
                        this,
                        string.Format(Resources.RemoveGrantee, grantee),
                        Resources.CloudXplorer,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // Removing the selected row raises the selection handler, which may commit
                    // pending edits for this grantee. The call below then drops all of its grants,
                    // so the removal wins.
                    granteesListView.Items.Remove(granteesListView.SelectedItems[0]);
                    CommitPermissions(grantee, null);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The form owns the model from its controller and disposes it with the form.
                Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls from the form's resources and wires every event handler used above.
        /// Tabs are added in the order General, Security, Metadata, Versions. The three version
        /// groups loaded here are the ones AddVersionItem finds by key. The permission columns bind
        /// to the Description and IsSelected properties of GsAclItem, and KeyPreview lets the
        /// form's KeyDown handler see Escape first.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ObjectPropertiesForm));
            var permissionNameCellStyle = new DataGridViewCellStyle();
            var metaDataRowsCellStyle = new DataGridViewCellStyle();
            ownerTextBox = new TextBox();
            etagTextBox = new TextBox();
            modifiedTextBox = new TextBox();
            typeTextBox = new TextBox();
            urlTextBox = new TextBox();
            genTextBox = new TextBox();
            deletedTimeTextBox = new TextBox();
            sizeTextBox = new TextBox();
            tabControl = new TabControl();
            generalTabPage = new TabPage();
            signaturesButton = new Button();
            headersButton = new Button();
            nameTextBox = new TextBox();
            pictureBox = new PictureBox();
            securityTabPage = new TabPage();
            permissionsDataGridView = new DataGridView();
            permissionNameColumn = new DataGridViewTextBoxColumn();
            permissionEnabledColumn = new DataGridViewCheckBoxColumn();
            removeGranteeButton = new Button();
            addGranteeButton = new Button();
            granteesListView = new ListView();
            metaDataTabPage = new TabPage();
            metaDataGridView = new DataGridView();
            propertyColumn = new DataGridViewTextBoxColumn();
            valueColumn = new DataGridViewTextBoxColumn();
            versionsTabPage = new TabPage();
            restoreButton = new Button();
            downloadVersionButton = new Button();
            copyVersionButton = new Button();
            deleteVersionButton = new Button();
            versionsListView = new ListView();
            applyButton = new Button();
            var okButton = new Button();
            var cancelButton = new Button();
            var typeLabel = new Label();
            var urlLabel = new Label();
            var sizeLabel = new Label();
            var modifiedLabel = new Label();
            var eTagLabel = new Label();
            var ownerLabel = new Label();
            var dateColumn = new ColumnHeader();
            var sizeColumn = new ColumnHeader();
            var versionsImageList = new ImageList(components);
            var permissionsLabel = new Label();
            var granteeColumnHeader = new ColumnHeader();
            var imageList = new ImageList(components);
            var genLabel = new Label();
            var deletedTimeLabel = new Label();
            tabControl.SuspendLayout();
            generalTabPage.SuspendLayout();
            ((ISupportInitialize) pictureBox).BeginInit();
            securityTabPage.SuspendLayout();
            ((ISupportInitialize) permissionsDataGridView).BeginInit();
            metaDataTabPage.SuspendLayout();
            ((ISupportInitialize) metaDataGridView).BeginInit();
            versionsTabPage.SuspendLayout();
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
            // labels and columns
            // 
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";
            resources.ApplyResources(urlLabel, "urlLabel");
            urlLabel.Name = "urlLabel";
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";
            resources.ApplyResources(modifiedLabel, "modifiedLabel");
            modifiedLabel.Name = "modifiedLabel";
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            resources.ApplyResources(ownerLabel, "ownerLabel");
            ownerLabel.Name = "ownerLabel";
            resources.ApplyResources(dateColumn, "dateColumn");
            resources.ApplyResources(sizeColumn, "sizeColumn");
            // 
            // versionsImageList
            // 
            versionsImageList.ImageStream = (ImageListStreamer) resources.GetObject("versionsImageList.ImageStream");
            versionsImageList.TransparentColor = System.Drawing.Color.Transparent;
            versionsImageList.Images.SetKeyName(0, "");
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";
            resources.ApplyResources(granteeColumnHeader, "granteeColumnHeader");
            // 
            // imageList
            // 
            imageList.ImageStream = (ImageListStreamer) resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "");
            imageList.Images.SetKeyName(1, "");
            resources.ApplyResources(genLabel, "genLabel");
            genLabel.Name = "genLabel";
            resources.ApplyResources(deletedTimeLabel, "deletedTimeLabel");
            deletedTimeLabel.Name = "deletedTimeLabel";
            // 
            // ownerTextBox
            // 
            ownerTextBox.BackColor = System.Drawing.SystemColors.Window;
            ownerTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(ownerTextBox, "ownerTextBox");
            ownerTextBox.Name = "ownerTextBox";
            ownerTextBox.ReadOnly = true;
            // 
            // etagTextBox
            // 
            etagTextBox.BackColor = System.Drawing.SystemColors.Window;
            etagTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(etagTextBox, "etagTextBox");
            etagTextBox.Name = "etagTextBox";
            etagTextBox.ReadOnly = true;
            // 
            // modifiedTextBox
            // 
            modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            modifiedTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(modifiedTextBox, "modifiedTextBox");
            modifiedTextBox.Name = "modifiedTextBox";
            modifiedTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            typeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(typeTextBox, "typeTextBox");
            typeTextBox.Name = "typeTextBox";
            typeTextBox.ReadOnly = true;
            // 
            // urlTextBox
            // 
            resources.ApplyResources(urlTextBox, "urlTextBox");
            urlTextBox.BackColor = System.Drawing.SystemColors.Window;
            urlTextBox.BorderStyle = BorderStyle.None;
            urlTextBox.Name = "urlTextBox";
            urlTextBox.ReadOnly = true;
            urlTextBox.KeyDown += urlTextBox_KeyDown;
            // 
            // genTextBox
            // 
            genTextBox.BackColor = System.Drawing.SystemColors.Window;
            genTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(genTextBox, "genTextBox");
            genTextBox.Name = "genTextBox";
            genTextBox.ReadOnly = true;
            // 
            // deletedTimeTextBox
            // 
            deletedTimeTextBox.BackColor = System.Drawing.SystemColors.Window;
            deletedTimeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(deletedTimeTextBox, "deletedTimeTextBox");
            deletedTimeTextBox.Name = "deletedTimeTextBox";
            deletedTimeTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            sizeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(sizeTextBox, "sizeTextBox");
            sizeTextBox.Name = "sizeTextBox";
            sizeTextBox.ReadOnly = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Controls.Add(generalTabPage);
            tabControl.Controls.Add(securityTabPage);
            tabControl.Controls.Add(metaDataTabPage);
            tabControl.Controls.Add(versionsTabPage);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Selected += tabControl_Selected;
            // 
            // generalTabPage
            // 
            generalTabPage.Controls.Add(deletedTimeTextBox);
            generalTabPage.Controls.Add(deletedTimeLabel);
            generalTabPage.Controls.Add(genTextBox);
            generalTabPage.Controls.Add(genLabel);
            generalTabPage.Controls.Add(ownerTextBox);
            generalTabPage.Controls.Add(etagTextBox);
            generalTabPage.Controls.Add(modifiedTextBox);
            generalTabPage.Controls.Add(sizeTextBox);
            generalTabPage.Controls.Add(typeTextBox);
            generalTabPage.Controls.Add(urlTextBox);
            generalTabPage.Controls.Add(ownerLabel);
            generalTabPage.Controls.Add(signaturesButton);
            generalTabPage.Controls.Add(headersButton);
            generalTabPage.Controls.Add(eTagLabel);
            generalTabPage.Controls.Add(modifiedLabel);
            generalTabPage.Controls.Add(sizeLabel);
            generalTabPage.Controls.Add(urlLabel);
            generalTabPage.Controls.Add(typeLabel);
            generalTabPage.Controls.Add(nameTextBox);
            generalTabPage.Controls.Add(pictureBox);
            resources.ApplyResources(generalTabPage, "generalTabPage");
            generalTabPage.Name = "generalTabPage";
            generalTabPage.UseVisualStyleBackColor = true;
            // 
            // signaturesButton
            // 
            resources.ApplyResources(signaturesButton, "signaturesButton");
            signaturesButton.Name = "signaturesButton";
            signaturesButton.UseVisualStyleBackColor = true;
            signaturesButton.Click += signaturesButton_Click;
            // 
            // headersButton
            // 
            resources.ApplyResources(headersButton, "headersButton");
            headersButton.Name = "headersButton";
            headersButton.UseVisualStyleBackColor = true;
            headersButton.Click += headersButton_Click;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.BackColor = System.Drawing.SystemColors.Window;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(pictureBox, "pictureBox");
            pictureBox.Name = "pictureBox";
            pictureBox.TabStop = false;
            // 
            // securityTabPage
            // 
            securityTabPage.Controls.Add(permissionsDataGridView);
            securityTabPage.Controls.Add(permissionsLabel);
            securityTabPage.Controls.Add(removeGranteeButton);
            securityTabPage.Controls.Add(addGranteeButton);
            securityTabPage.Controls.Add(granteesListView);
            resources.ApplyResources(securityTabPage, "securityTabPage");
            securityTabPage.Name = "securityTabPage";
            securityTabPage.UseVisualStyleBackColor = true;
            // 
            // permissionsDataGridView
            // 
            permissionsDataGridView.AllowUserToAddRows = false;
            permissionsDataGridView.AllowUserToDeleteRows = false;
            permissionsDataGridView.AllowUserToOrderColumns = true;
            permissionsDataGridView.AllowUserToResizeColumns = false;
            permissionsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(permissionsDataGridView, "permissionsDataGridView");
            permissionsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            permissionsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            permissionsDataGridView.BorderStyle = BorderStyle.Fixed3D;
            permissionsDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            permissionsDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            permissionsDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            permissionsDataGridView.ColumnHeadersVisible = false;
            permissionsDataGridView.Columns.AddRange(new DataGridViewColumn[] { permissionNameColumn, permissionEnabledColumn });
            permissionsDataGridView.MultiSelect = false;
            permissionsDataGridView.Name = "permissionsDataGridView";
            permissionsDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            permissionsDataGridView.RowHeadersVisible = false;
            permissionsDataGridView.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            permissionsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            permissionsDataGridView.ShowCellErrors = false;
            permissionsDataGridView.ShowEditingIcon = false;
            permissionsDataGridView.ShowRowErrors = false;
            permissionsDataGridView.StandardTab = true;
            permissionsDataGridView.CellContentClick += permissionsDataGridView_CellContentClick;
            permissionsDataGridView.RowPrePaint += permissionsDataGridView_RowPrePaint;
            permissionsDataGridView.KeyDown += permissionsDataGridView_KeyDown;
            // 
            // permissionNameColumn
            // 
            permissionNameColumn.DataPropertyName = "Description";
            permissionNameCellStyle.Padding = new Padding(10, 0, 0, 0);
            permissionNameColumn.DefaultCellStyle = permissionNameCellStyle;
            resources.ApplyResources(permissionNameColumn, "permissionNameColumn");
            permissionNameColumn.Name = "permissionNameColumn";
            permissionNameColumn.ReadOnly = true;
            // 
            // permissionEnabledColumn
            // 
            permissionEnabledColumn.DataPropertyName = "IsSelected";
            permissionEnabledColumn.FillWeight = 20F;
            resources.ApplyResources(permissionEnabledColumn, "permissionEnabledColumn");
            permissionEnabledColumn.Name = "permissionEnabledColumn";
            // 
            // removeGranteeButton
            // 
            resources.ApplyResources(removeGranteeButton, "removeGranteeButton");
            removeGranteeButton.Name = "removeGranteeButton";
            removeGranteeButton.UseVisualStyleBackColor = true;
            removeGranteeButton.Click += removeGranteeButton_Click;
            // 
            // addGranteeButton
            // 
            resources.ApplyResources(addGranteeButton, "addGranteeButton");
            addGranteeButton.Name = "addGranteeButton";
            addGranteeButton.UseVisualStyleBackColor = true;
            addGranteeButton.Click += addGranteeButton_Click;
            // 
            // granteesListView
            // 
            resources.ApplyResources(granteesListView, "granteesListView");
            granteesListView.Columns.AddRange(new[] { granteeColumnHeader });
            granteesListView.FullRowSelect = true;
            granteesListView.HeaderStyle = ColumnHeaderStyle.None;
            granteesListView.HideSelection = false;
            granteesListView.MultiSelect = false;
            granteesListView.Name = "granteesListView";
            granteesListView.ShowItemToolTips = true;
            granteesListView.SmallImageList = imageList;
            granteesListView.UseCompatibleStateImageBehavior = false;
            granteesListView.View = View.Details;
            granteesListView.SelectedIndexChanged += granteesListView_SelectedIndexChanged;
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
            metaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            metaDataGridView.BorderStyle = BorderStyle.Fixed3D;
            metaDataGridView.CellBorderStyle = DataGridViewCellBorderStyle.None;
            metaDataGridView.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            metaDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            metaDataGridView.Columns.AddRange(new DataGridViewColumn[] { propertyColumn, valueColumn });
            metaDataGridView.MultiSelect = false;
            metaDataGridView.Name = "metaDataGridView";
            metaDataGridView.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            metaDataRowsCellStyle.WrapMode = DataGridViewTriState.True;
            metaDataGridView.RowsDefaultCellStyle = metaDataRowsCellStyle;
            metaDataGridView.RowTemplate.Height = 24;
            metaDataGridView.RowTemplate.Resizable = DataGridViewTriState.True;
            metaDataGridView.CellValueChanged += metaDataGridView_CellValueChanged;
            metaDataGridView.UserDeletedRow += metaDataGridView_UserDeletedRow;
            // 
            // propertyColumn
            // 
            resources.ApplyResources(propertyColumn, "propertyColumn");
            propertyColumn.Name = "propertyColumn";
            // 
            // valueColumn
            // 
            resources.ApplyResources(valueColumn, "valueColumn");
            valueColumn.Name = "valueColumn";
            // 
            // versionsTabPage
            // 
            versionsTabPage.Controls.Add(restoreButton);
            versionsTabPage.Controls.Add(downloadVersionButton);
            versionsTabPage.Controls.Add(copyVersionButton);
            versionsTabPage.Controls.Add(deleteVersionButton);
            versionsTabPage.Controls.Add(versionsListView);
            resources.ApplyResources(versionsTabPage, "versionsTabPage");
            versionsTabPage.Name = "versionsTabPage";
            versionsTabPage.UseVisualStyleBackColor = true;
            // 
            // restoreButton
            // 
            resources.ApplyResources(restoreButton, "restoreButton");
            restoreButton.Name = "restoreButton";
            restoreButton.UseVisualStyleBackColor = true;
            restoreButton.Click += restoreButton_Click;
            // 
            // downloadVersionButton
            // 
            resources.ApplyResources(downloadVersionButton, "downloadVersionButton");
            downloadVersionButton.Name = "downloadVersionButton";
            downloadVersionButton.UseVisualStyleBackColor = true;
            downloadVersionButton.Click += downloadVersionButton_Click;
            // 
            // copyVersionButton
            // 
            resources.ApplyResources(copyVersionButton, "copyVersionButton");
            copyVersionButton.Name = "copyVersionButton";
            copyVersionButton.UseVisualStyleBackColor = true;
            copyVersionButton.Click += copyVersionButton_Click;
            // 
            // deleteVersionButton
            // 
            resources.ApplyResources(deleteVersionButton, "deleteVersionButton");
            deleteVersionButton.Name = "deleteVersionButton";
            deleteVersionButton.UseVisualStyleBackColor = true;
            deleteVersionButton.Click += deleteVersionButton_Click;
            // 
            // versionsListView
            // 
            resources.ApplyResources(versionsListView, "versionsListView");
            versionsListView.Columns.AddRange(new[] { dateColumn, sizeColumn });
            versionsListView.FullRowSelect = true;
            versionsListView.Groups.AddRange(
                new[]
                    {
                        (ListViewGroup) resources.GetObject("versionsListView.Groups"),
                        (ListViewGroup) resources.GetObject("versionsListView.Groups1"),
                        (ListViewGroup) resources.GetObject("versionsListView.Groups2")
                    });
            versionsListView.HideSelection = false;
            versionsListView.Name = "versionsListView";
            versionsListView.ShowItemToolTips = true;
            versionsListView.SmallImageList = versionsImageList;
            versionsListView.UseCompatibleStateImageBehavior = false;
            versionsListView.View = View.Details;
            versionsListView.SelectedIndexChanged += versionsListView_SelectedIndexChanged;
            versionsListView.KeyDown += versionsListView_KeyDown;
            // 
            // applyButton
            // 
            resources.ApplyResources(applyButton, "applyButton");
            applyButton.Name = "applyButton";
            applyButton.UseVisualStyleBackColor = true;
            applyButton.Click += applyButton_Click;
            // 
            // ObjectPropertiesForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(applyButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(tabControl);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            KeyPreview = true;
            MaximizeBox = false;
            Name = "ObjectPropertiesForm";
            ShowIcon = false;
            FormClosed += PropertiesForm_FormClosed;
            Load += PropertiesForm_Load;
            KeyDown += PropertiesForm_KeyDown;
            tabControl.ResumeLayout(false);
            generalTabPage.ResumeLayout(false);
            generalTabPage.PerformLayout();
            ((ISupportInitialize) pictureBox).EndInit();
            securityTabPage.ResumeLayout(false);
            securityTabPage.PerformLayout();
            ((ISupportInitialize) permissionsDataGridView).EndInit();
            metaDataTabPage.ResumeLayout(false);
            ((ISupportInitialize) metaDataGridView).EndInit();
            versionsTabPage.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
