/*
 * Shows and edits the properties of one or more S3 objects in a tabbed dialog with four areas:
 * general fields, an ACL editor, user metadata and object versions, all backed by
 * Controller.Model. Load fills the general tab. For a single live object it also loads metadata
 * and hooks the version list, while the security and versions tabs load only when first selected.
 * Edits stay in the controls, and each grid's Tag marks whether it is dirty. CommitData copies the
 * dirty edits into the model just before OK or Apply awaits SaveModel. With several items
 * selected, only the general tab remains.
 */
namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Interop;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.UI;
    using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
    using TalraRo.CloudXplorer.AmazonS3.Properties;
    using TalraRo.CloudXplorer.AmazonS3.Helpers;
    using FolderBrowserDialog = TalraRo.CloudXplorer.Common.UI.FolderBrowserDialog;

    /// <summary>
    /// The form owns the model through Controller and disposes it in Dispose, and every handler
    /// reads and writes that one model instance.
    /// </summary>
    internal class ObjectPropertiesForm : Form
    {
        /// <summary>
        /// Set while OK or Apply awaits SaveModel, and checked by both save handlers and by cancel,
        /// so a second save or a close cannot start mid-save even though async void handlers let
        /// clicks arrive during the await. It is cleared only in the save's finally block, and only
        /// if the form still exists.
        /// </summary>
        private bool m_savingInProgress;

        public ObjectPropertiesController Controller { get; private set; }

        /// <summary>
        /// Builds the controller from the selected items; its Model is what Load, the editors and
        /// both save paths read and write.
        /// </summary>
        public ObjectPropertiesForm(ICloudItem[] items)
        {
            InitializeComponent();

            Controller = new ObjectPropertiesController(items);

            FormHelper.Init(this);
        }

        /// <summary>
        /// Fills the grantee list with one row per distinct grantee, in first-seen order, so a
        /// grantee holding several permissions still gets one row. Distinct relies on S3Grantee
        /// equality, the same Equals used to match grants elsewhere in the form. Rows whose grantee
        /// has a Uri (groups) get image 1, the rest image 0, and each row's Tag keeps the S3Grantee
        /// for the selection handler.
        /// </summary>
        private void AddGrantees(IEnumerable<S3Grant> grants)
        {
            // BeginUpdate and EndUpdate batch the redraws, and the finally block makes sure
            // EndUpdate runs even if an add throws, so the list is not left frozen.
            granteesListView.BeginUpdate();

            try
            {
                foreach (var grantee in
                    grants.Select(x => x.Grantee)
                          .Distinct()
                          .ToList())
                {
                    granteesListView.Items.Add(new ListViewItem(grantee.DisplayName)
                    {
                        ImageIndex =
                            (string.IsNullOrEmpty(grantee.Uri) ? 0 : 1),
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
        /// Replaces every grant of one grantee in the model's ACL with the checked rows of the
        /// permission grid. A new policy is built with the old owner, the other grantees' grants
        /// are copied across in order, and the grantee's new grants are appended at the end.
        /// Passing null permissions removes the grantee altogether. Example: an ACL of A:Read,
        /// B:Read, B:Write, committed for B with only Read checked, becomes A:Read, B:Read.
        /// </summary>
        private void CommitPermissions(S3Grantee grantee,
                                       IEnumerable<S3AclItem> permissions)
        {
            // Each checked row becomes a separate grant. Because checking FullControl also checks
            // every other row, a grantee with FullControl checked yields five grants, one per row.
            var newGrants
                    = (permissions == null
                            ? Enumerable.Empty<S3Grant>()
                            : permissions.Where(x => x.IsSelected)
                                         .Select(x => new S3Grant(grantee)
                                         {
                                             Permission = x.Permission
                                         }));

            // The old ACL object is not modified in place; a fresh policy is assigned to Model.Acl
            // below.
            var oldAcl = Controller.Model.Acl;
            var newAcl = new S3AccessControlPolicy(oldAcl.Owner);
            newAcl.Grants.AddRange(
                    oldAcl.Grants.Where(x => !grantee.Equals(x.Grantee)));
            newAcl.Grants.AddRange(newGrants);

            Controller.Model.Acl = newAcl;
        }

        /// <summary>
        /// Builds the five-row permission grid for one grantee from its grants. If FullControl
        /// appears among the grants, every row is checked; otherwise a row is checked only when a
        /// grant with exactly that permission exists. Example: grants Read and WriteACP check those
        /// two rows and leave FullControl, Write and ReadACP clear. An empty sequence, as for a
        /// known group listed with a None placeholder, leaves every row unchecked.
        /// </summary>
        private void BindPermissions(
                IEnumerable<S3Grant> grants)
        {
            var permissions = new BindingList<S3AclItem>
            {
                new S3AclItem(S3Permission.FullControl)
                {
                    IsSelected =
                        grants.Any(x => x.Permission
                                        == S3Permission.FullControl)
                },
                new S3AclItem(S3Permission.Read)
                {
                    IsSelected =
                        grants.Any(x => x.Permission == S3Permission.Read)
                        || grants.Any(x => x.Permission
                                           == S3Permission.FullControl)
                },
                new S3AclItem(S3Permission.Write)
                {
                    IsSelected =
                        grants.Any(x => x.Permission == S3Permission.Write)
                        || grants.Any(x => x.Permission
                                           == S3Permission.FullControl)
                },
                new S3AclItem(S3Permission.ReadACP)
                {
                    IsSelected =
                        grants.Any(x => x.Permission == S3Permission.ReadACP)
                        || grants.Any(x => x.Permission
                                           == S3Permission.FullControl)
                },
                new S3AclItem(S3Permission.WriteACP)
                {
                    IsSelected =
                        grants.Any(x => x.Permission
                                        == S3Permission.WriteACP)
                        || grants.Any(x => x.Permission
                                           == S3Permission.FullControl)
                },
            };

            // Keeps the FullControl row consistent with the others while the user clicks: checking
            // FullControl checks every row, and clearing any other row clears FullControl.
            // Clearing FullControl itself leaves the other rows alone, and checking all four
            // lesser rows does not turn FullControl on.
            foreach (var item in permissions)
            {
                item.SelectedChanged += (s, _) =>
                {
                    var selected = (S3AclItem)s;
                    if (selected.IsSelected
                        && selected.Permission == S3Permission.FullControl)
                    {
                        for (int i = 0; i < permissions.Count; i++)
                        {
                            permissions[i].IsSelected = true;
                            // ResetItem raises ListChanged for that index so the bound grid
                            // redraws the row with its new value.
                            permissions.ResetItem(i);
                        }
                    }
                    else if (!selected.IsSelected
                             && selected.Permission
                                != S3Permission.FullControl)
                    {
                        // The FullControl row is found by probing with a new S3AclItem, so this
                        // lookup depends on how S3AclItem defines Equals.
                        var full = permissions.IndexOf(
                            new S3AclItem(S3Permission.FullControl));
                        permissions[full].IsSelected = false;
                        permissions.ResetItem(full);
                    }
                };
            }

            // Binding replaces whatever list the previous grantee had. The grid uses the
            // designer's columns, bound to Description and IsSelected, because Load turns
            // AutoGenerateColumns off.
            permissionsDataGridView.DataSource = permissions;
        }

        /// <summary>
        /// Moves pending edits from the controls into the model; OK and Apply call it after showing
        /// the progress dialog and before SaveModel. Each grid is copied only when its Tag marks it
        /// dirty, so an untouched metadata grid never replaces the stored metadata and an untouched
        /// permission grid never rewrites the ACL.
        /// </summary>
        private void CommitData()
        {
            var model = Controller.Model;

            if (metaDataGridView.Tag != null)
            {
                // The metadata is rebuilt into a fresh collection rather than patched, so rows the
                // user deleted simply disappear from the model.
                var metadata =
                        new System.Collections.Specialized.NameValueCollection();
                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    var key = (string)row.Cells[0].Value;
                    var value = (string)row.Cells[1].Value;
                    // Rows with an empty key or value are dropped; this also skips the grid's
                    // blank new-row placeholder, whose cells are null.
                    if (!string.IsNullOrEmpty(key)
                        && !string.IsNullOrEmpty(value))
                    {
                        // Spaces in keys become underscores, so "Cost Center" is stored as
                        // "Cost_Center". NameValueCollection.Add appends to an existing key, so
                        // two rows with the same key end up as one key holding both values.
                        metadata.Add(key.Replace(' ', '_'), value);
                    }
                }

                model.Metadata = metadata;
            }

            // Only the grantee currently bound to the grid is committed here. Earlier grantees
            // were committed when the user moved the selection away from them.
            if (permissionsDataGridView.Tag != null)
            {
                var grantee = (S3Grantee)granteesListView.Tag;
                if (grantee != null)
                {
                    CommitPermissions(grantee,
                        (IEnumerable<S3AclItem>)
                            permissionsDataGridView.DataSource);
                }
            }
        }

        /// <summary>
        /// Sets the four version buttons from the current selection and the model's read-only flag.
        /// Passing false turns all four off while a load, delete or restore runs. Download and copy
        /// need at least one selected version. Delete needs a writable object and at least one
        /// selection. Restore needs a writable object and exactly one selection, since
        /// RestoreVersionAsync receives a single index.
        /// </summary>
        private void EnableVersionButtons(
                bool enable)
        {
            if (enable)
            {
                var readOnly = Controller.Model.IsReadOnly;

                downloadVersionButton.Enabled
                = copyVersionButton.Enabled
                  = (versionsListView.SelectedIndices.Count > 0);

                deleteVersionButton.Enabled
                        = (!readOnly
                           && (versionsListView.SelectedIndices.Count > 0));
                restoreButton.Enabled
                        = (!readOnly
                           && (versionsListView.SelectedIndices.Count == 1));
            }
            else
            {
                deleteVersionButton.Enabled
                = downloadVersionButton.Enabled
                = copyVersionButton.Enabled
                  = restoreButton.Enabled
                            = false;
            }
        }

        /// <summary>
        /// Appends one list row per version, with the last-modified text in local time and the
        /// formatted size. A version without LastModified gets empty text and no group, and a
        /// missing Length is shown as zero.
        /// </summary>
        private void AddVersionItem(ObjectProperties version)
        {
            // The group is looked up by name among the designer's three groups: a date equal to
            // today's UTC date picks Today, the day before picks Yesterday, and anything else
            // picks Older. Example: when UtcNow falls one day after the version's date, the row
            // goes to Yesterday; two or more days after, it goes to Older. The comparison uses the
            // stored value's own Date, while the displayed text is converted to local time.
            var item = new ListViewItem
            {
                Text =
                    (version.LastModified.HasValue
                         ? version.LastModified.Value.ToLocalTime().ToString(
                             "G")
                         : string.Empty),
                ImageIndex = 0,
                Group =
                    !version.LastModified.HasValue
                        ? null
                        : versionsListView.Groups[
                                version.LastModified.Value.Date
                                == DateTime.UtcNow.Date
                                    ? Resources.Today
                                    : version.LastModified.Value.Date
                                      == DateTime.UtcNow.Date.AddDays(-1)
                                          ? Resources.Yesterday
                                          : Resources.Older],
            };
            item.SubItems.AddRange(new[]
            {
                FormatHelper.FormatSizeEx(version.Length.GetValueOrDefault())
            });

            versionsListView.Items.Add(item);
        }

        /// <summary>
        /// Only the metadata grid is toggled during a save. While it is disabled, its change
        /// handlers do not mark it dirty.
        /// </summary>
        private void EnableControls(bool enable)
        {
            metaDataGridView.Enabled = enable;
        }

        /// <summary>
        /// Fills the dialog when the form loads. With several items, the per-object tabs are
        /// removed and only shared fields and the size remain. For one item, it loads full
        /// properties and metadata asynchronously and subscribes to version list changes. For a
        /// non-live object (IsLive false), it refreshes the general fields and stops, leaving only
        /// the general tab. The method is async void, so every await is followed by an IsDisposed
        /// check, because the form may be closed while a request is running.
        /// </summary>
        private async void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            // The tabs are removed before any lazy loader can fire for them; tabControl_Selected
            // also returns early when there are several items.
            if (model.Items.Length > 1)
            {
                tabControl.TabPages.Remove(securityTabPage);
                tabControl.TabPages.Remove(versionsTabPage);
                tabControl.TabPages.Remove(metaDataTabPage);
            }
            else
            {
                ListViewHelper.SetupTheme(granteesListView);
                permissionsDataGridView.AutoGenerateColumns = false;

                ListViewHelper.SetupTheme(versionsListView);
            }

            // These are the model's values before LoadPropertiesAsync runs. The single-item paths
            // below overwrite the date, ETag, storage class, encryption and expiry fields once the
            // load completes.
            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            ownerTextBox.Text = model.Owner;
            modifiedTextBox.Text = model.LastModified;
            etagTextBox.Text = model.ETag;
            storageClassTextBox.Text = model.StorageClass;
            encryptionTextBox.Text = model.Encryption;
            expiresTextBox.Text = model.Expires;

            var icon = model.Icon;
            if (icon != null)
            {
                // The bitmap created here is disposed in PropertiesForm_FormClosed.
                pictureBox.Image = icon.ToBitmap();
            }

            // Apply is enabled by the first model property change that leaves IsModified set. It
            // is disabled again only after a successful Apply.
            model.PropertyChanged += (s, args) =>
            {
                if (Controller.Model.IsModified)
                {
                    applyButton.Enabled = true;
                }
            };

            // Joins the designer caption and the object name with " - ".
            this.Text = string.Join(" - ", new[] { Text, model.Name });

            // The size calculation is posted with BeginInvoke, so it starts after Load returns.
            // CalcLength receives a callback that writes model.Length into the size box and a
            // predicate that reports IsDisposed.
            this.BeginInvoke((MethodInvoker)(async () =>
            {
                await
                        Controller.CalcLength(
                                () => sizeTextBox.Text = model.Length,
                                () => this.IsDisposed);
            }));

            // Only a single selection gets detailed properties, metadata and versions.
            if (model.Items.Length == 1)
            {
                var item = model.Items[0];

                // A null IsLive skips this branch, and the object is handled like a live one.
                if (item.Properties.IsLive.HasValue)
                {
                    // For a non-live object, the headers editor and the three editable tabs are
                    // removed and only the general fields are refreshed. The method then returns
                    // before any metadata or version handling.
                    if (!item.Properties.IsLive.Value)
                    {
                        headersButton.Enabled = false;

                        tabControl.TabPages.Remove(versionsTabPage);
                        tabControl.TabPages.Remove(securityTabPage);
                        tabControl.TabPages.Remove(metaDataTabPage);

                        try
                        {
                            await
                                Controller.LoadPropertiesAsync(item);

                            if (this.IsDisposed)
                            {
                                return;
                            }

                            modifiedTextBox.Text = model.LastModified;
                            etagTextBox.Text = model.ETag;
                            storageClassTextBox.Text = model.StorageClass;
                            encryptionTextBox.Text = model.Encryption;
                            expiresTextBox.Text = model.Expires;
                        }
                        catch (Exception)
                        {
                            // A failed load leaves the general fields as they were first filled,
                            // and nothing is shown to the user.
                            ;
                        }

                        return;
                    }
                }

                // A read-only object keeps the metadata tab for viewing but blocks editing and row
                // deletion.
                if (model.IsReadOnly)
                {
                    metaDataGridView.ReadOnly = true;
                    metaDataGridView.AllowUserToDeleteRows = false;
                }

                try
                {
                    // The same load as the non-live path, followed by filling the metadata rows.
                    // On success, the grid holds the stored metadata with one row per key.
                    await Controller.LoadPropertiesAsync(item);

                    if (this.IsDisposed)
                    {
                        return;
                    }

                    modifiedTextBox.Text = model.LastModified;
                    etagTextBox.Text = model.ETag;
                    storageClassTextBox.Text = model.StorageClass;
                    encryptionTextBox.Text = model.Encryption;
                    expiresTextBox.Text = model.Expires;

                    var metadata = model.Metadata;
                    if (metadata != null)
                    {
                        // The NameValueCollection indexer joins a key's multiple values with
                        // commas, so such a key appears as a single row.
                        foreach (string key in metadata.Keys)
                        {
                            metaDataGridView.Rows.Add(new object[]
                            {
                                key, metadata[key]
                            });
                        }
                    }
                }
                catch (Exception)
                {
                    // Without the stored metadata, saving the grid would replace it, so the
                    // metadata tab is withdrawn.
                    if (!IsDisposed)
                    {
                        // Clearing the Tag also makes CommitData skip the grid, even if some rows
                        // were added before the failure.
                        metaDataGridView.Tag = null;
                        tabControl.TabPages.Remove(metaDataTabPage);
                    }
                }

                // Keeps the version list view in step with Model.Versions. Single adds and deletes
                // are mirrored by NewIndex, and a Reset rebuilds the whole list inside BeginUpdate
                // and EndUpdate. List rows and model versions must therefore stay in the same
                // order. This handler is subscribed only for a single live object, and other
                // change types are ignored.
                model.Versions.ListChanged +=
                        (s, ee) =>
                        {
                            switch (ee.ListChangedType)
                            {
                                case ListChangedType.ItemAdded:
                                    AddVersionItem(
                                            Controller.Model.Versions[
                                                    ee.NewIndex]);
                                    break;
                                case ListChangedType.ItemDeleted:
                                    versionsListView.Items.RemoveAt(
                                            ee.NewIndex);
                                    break;
                                case ListChangedType.Reset:
                                    versionsListView.BeginUpdate();
                                    try
                                    {
                                        versionsListView.Items.Clear();

                                        foreach (var version in
                                            Controller.Model.Versions)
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
        /// Ignored while a save is in progress, so neither this button nor Escape can close the
        /// form under a running save.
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
        /// Saves and then closes. The order is: mark busy, show the progress dialog, run
        /// CommitData, then await SaveModel. The inner finally restores the busy flag and the
        /// cursor, the catch reports failures while the dialog is still open, and the outer finally
        /// closes and disposes the dialog. A true result from SaveModel keeps the form open; a
        /// false result closes it with DialogResult.Cancel.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;

                EnableControls(false);

                // The parent is used both for the progress dialog's source path and as the target
                // passed to SaveModel.
                var parent = Controller.Model.Parent;

                // The source path has the form "account:absolute path", built from the parent's
                // account info and the S3 storage manager resolved through IoC.
                var dialog = new OperationsProgressDialog
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode =
                        OperationMode
                        .Run,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format("{0}:{1}",
                                               parent.StorageAccount.
                                                      AccountInfo,
                                               IoC.
                                                       Resolve
                                                       <IStorageManager>(
                                                               StorageAccountType
                                                               .
                                                               AmazonS3).
                                                   GetAbsolutePath(
                                                           parent)),
                };
                dialog.ResetTimer();
                dialog.ShowDialog(this);

                // The commit runs after the dialog is up and before the save, so SaveModel sees
                // the latest grid edits.
                CommitData();

                try
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        try
                        {
                            // A disposed form also returns here, so nothing below touches its
                            // controls.
                            if (await Controller.SaveModel(dialog, parent)
                                || IsDisposed)
                            {
                                return;
                            }
                        }
                        finally
                        {
                            // The form's state is reset only while the form still exists.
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

                        // A cancellation from the progress dialog ends quietly. Other errors are
                        // shown with the progress dialog as owner, since the outer finally has not
                        // closed it yet.
                        if (!ExceptionHelper.IsCanceled(ex))
                        {
                            TaskDialogMessageBox.Show(dialog.Handle,
                                string.Format(
                                    Error.CannotSaveProperties,
                                    ExceptionHelper.GetExceptionMessage(ex)),
                                Resources.CloudXplorer,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }

                        // After an error the form stays open, so the user can retry or cancel.
                        return;
                    }
                }
                finally
                {
                    dialog.CloseDialog();
                    dialog.Dispose();
                }

                // Reached only when SaveModel returned false and the form still exists.
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// KeyPreview is on, so Escape reaches the form from any control and goes through the
        /// cancel handler's saving check.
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
        /// Frees the icon bitmap created in PropertiesForm_Load.
        /// </summary>
        private void PropertiesForm_FormClosed(object sender,
                                               FormClosedEventArgs e)
        {
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        /// <summary>
        /// Follows the same sequence as OK but keeps the form open. A false SaveModel result counts
        /// as saved: Apply is disabled, the date and ETag are refreshed from the model, and both
        /// dirty markers are cleared, so the next CommitData sends only later edits. A true result
        /// leaves the markers set, so the same edits go out again on the next save. Errors are
        /// reported and the form stays open.
        /// </summary>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;

                EnableControls(false);

                var parent = Controller.Model.Parent;

                var dialog = new OperationsProgressDialog
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode =
                        OperationMode
                        .Run,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format("{0}:{1}",
                                               parent.StorageAccount.
                                                      AccountInfo,
                                               IoC.
                                                       Resolve
                                                       <IStorageManager>(
                                                               StorageAccountType
                                                               .
                                                               AmazonS3).
                                                   GetAbsolutePath(
                                                           parent)),
                };
                dialog.ResetTimer();
                dialog.ShowDialog(this);

                CommitData();

                try
                {
                    try
                    {
                        Cursor = Cursors.WaitCursor;

                        try
                        {
                            if (!await Controller.SaveModel(dialog, parent)
                                && !IsDisposed)
                            {
                                // Apply is enabled again by the model's PropertyChanged handler as
                                // soon as IsModified is set again.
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

                        if (!ExceptionHelper.IsCanceled(ex))
                        {
                            TaskDialogMessageBox.Show(dialog.Handle,
                                string.Format(
                                    Error.CannotSaveProperties,
                                    ExceptionHelper.GetExceptionMessage(ex)),
                                Resources.CloudXplorer,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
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
        /// Loads the security or versions tab the first time it is selected for a single object.
        /// The page Tag is set before the first await, so reselecting the tab while its load runs
        /// does nothing. On failure the Tag is cleared, so selecting the tab again retries. The
        /// general and metadata tabs need no work here.
        /// </summary>
        private async void tabControl_Selected(
                object sender, TabControlEventArgs e)
        {
            var model = Controller.Model;

            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }

            var item = model.Items[0];

            if (e.TabPage == securityTabPage)
            {
                e.TabPage.Tag = new object();

                // The grantee list, the permission grid and both grantee buttons stay disabled
                // until the ACL has loaded.
                granteesListView.Enabled
                        = permissionsDataGridView.Enabled
                          = false;

                addGranteeButton.Enabled = removeGranteeButton.Enabled = false;

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // Loads into Controller.Model.Acl, which the rest of this branch and every
                        // later permission edit read.
                        await Controller.LoadPermissionsAsync(item);

                        if (this.IsDisposed)
                        {
                            return;
                        }

                        var acl = Controller.Model.Acl;
                        if (acl != null)
                        {
                            // The list handed to AddGrantees holds the known grantees first, each
                            // with its grants or one None placeholder, then every other grantee's
                            // grants.
                            var grants = new List<S3Grant>();

                            // The owner and three predefined S3 groups always appear, in this
                            // order, even when they have no grants. The owner's row carries the
                            // owner suffix in its display name and is identified by its canonical
                            // id.
                            var knowns = new[]
                            {
                                new S3Grantee
                                {
                                    CanonicalUser = acl.Owner.Id,
                                    DisplayName =
                                        string.Format("{0} ({1})",
                                                      acl.Owner.DisplayName,
                                                      Resources.Owner)
                                },
                                new S3Grantee
                                {
                                    Uri =
                                        "http://acs.amazonaws.com/groups/global/AuthenticatedUsers",
                                    DisplayName =
                                        Resources.AuthenticatedUsers
                                },
                                new S3Grantee
                                {
                                    Uri =
                                        "http://acs.amazonaws.com/groups/global/AllUsers",
                                    DisplayName = Resources.AllUsers
                                },
                                new S3Grantee
                                {
                                    Uri =
                                        "http://acs.amazonaws.com/groups/s3/LogDelivery",
                                    DisplayName = Resources.LogDelivery
                                },
                            };

                            foreach (var grantee in knowns)
                            {
                                var match =
                                        acl.Grants.Where(x => grantee.Equals(x.Grantee));
                                // Matching grants are copied onto the known grantee object, so the
                                // list shows its display name here rather than the one stored in
                                // the ACL.
                                if (match.Any())
                                {
                                    grants.AddRange(
                                            match.Select(x => new S3Grant(grantee)
                                            {
                                                Permission = x.Permission
                                            }));
                                }
                                else
                                {
                                    // The None grant exists only to give the grantee a row. It is
                                    // never written to the model's ACL, and BindPermissions shows
                                    // no boxes checked for it.
                                    grants.Add(new S3Grant(grantee)
                                    {
                                        Permission = S3Permission.None
                                    });
                                }
                            }

                            // Array.IndexOf compares with Equals, so grants of a known grantee are
                            // not added a second time. AddGrantees then folds several grants of
                            // any other grantee into one row.
                            foreach (var grant in acl.Grants)
                            {
                                if (Array.IndexOf(knowns, grant.Grantee) < 0)
                                {
                                    grants.Add(grant);
                                }
                            }

                            AddGrantees(grants);

                            // The owner comes first, so index 0 selects it, which binds its
                            // permissions through the selection handler. This happens only if the
                            // security tab is still selected.
                            if (tabControl.SelectedTab == securityTabPage)
                            {
                                granteesListView.Items[0].Selected = true;
                                granteesListView.Focus();
                            }
                        }
                    }
                    finally
                    {
                        // Runs on success and failure alike. Read-only objects get a view-only
                        // grid and no add button. The remove button stays off until a removable
                        // grantee is selected.
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;

                            granteesListView.Enabled
                                    = permissionsDataGridView.Enabled
                                      = true;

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

                    // Clearing the marker lets the user retry by selecting the tab again; the
                    // finally block has already re-enabled the controls.
                    e.TabPage.Tag = null;
                    TaskDialogMessageBox.Show(this,
                        string.Format(Error.CannotRetrievePermissions,
                                      ExceptionHelper.GetExceptionMessage(ex)),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (e.TabPage == versionsTabPage)
            {
                e.TabPage.Tag = new object();

                versionsListView.Enabled = false;

                EnableVersionButtons(false);

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // Loading fills Model.Versions, and the ListChanged handler hooked in Load
                        // populates the list view from it.
                        await Controller.LoadVersionsAsync(item);

                        if (this.IsDisposed)
                        {
                            return;
                        }

                        // After a failure the list and buttons stay disabled until a retry through
                        // reselecting the tab succeeds.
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
                    TaskDialogMessageBox.Show(this,
                        string.Format(Error.CannotRetrieveVersions,
                                      ExceptionHelper.GetExceptionMessage(ex)),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Any edit to a data row marks the metadata dirty and flags the model as modified, which
        /// also enables Apply. RowIndex -1 is the header row. While the grid is disabled during a
        /// save, changes are ignored.
        /// </summary>
        private void metaDataGridView_CellValueChanged(
                object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Deleting a row counts as an edit. Without the marker, CommitData would skip the grid and
        /// the deleted key would survive the save.
        /// </summary>
        private void metaDataGridView_UserDeletedRow(
                object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// The list's Tag is set while a delete runs, so selection changes caused by rows leaving
        /// the list do not re-enable the buttons early.
        /// </summary>
        private void versionsListView_SelectedIndexChanged(object sender,
                                                           EventArgs e)
        {
            if (versionsListView.Tag == null)
            {
                EnableVersionButtons(true);
            }
        }

        /// <summary>
        /// After confirmation, deletes the selected versions and then selects the row just above
        /// the lowest deleted one.
        /// </summary>
        private async void deleteVersionButton_Click(object sender,
                                                     EventArgs e)
        {
            if (TaskDialogMessageBox.Show(this,
                Resources.DeleteObjectVersions,
                Resources.CloudXplorer,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Ordered highest first, so the last element is the lowest selected index.
                // Example: rows 1 and 4 selected give [4, 1], and after the delete row 0 is
                // selected. If row 0 was among those deleted, nothing is selected.
                var indices =
                    versionsListView.SelectedIndices.Cast<int>()
                                    .OrderByDescending(i => i)
                                    .ToArray();

                EnableVersionButtons(false);

                versionsListView.Tag = new object();
                Cursor = Cursors.AppStarting;

                try
                {
                    try
                    {
                        await
                            Controller.DeleteVersionsAsync(indices);

                        if (this.IsDisposed)
                        {
                            return;
                        }

                        if (indices[indices.Length - 1] > 0)
                        {
                            // The decrement changes the array element itself, which is not read
                            // again.
                            versionsListView.Items[
                                --indices[indices.Length - 1]
                                    ].Selected = true;
                        }
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;

                            // The busy marker is cleared before the buttons are re-enabled, so the
                            // next selection change is handled normally.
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

                    TaskDialogMessageBox.Show(this,
                        string.Format(Error.CannotDeleteVersions,
                                      ExceptionHelper.GetExceptionMessage(ex)),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Delete goes through the button, so the button's enabled state (read-only flag and
        /// selection) also gates the key. F2 starts label editing only when LabelEdit is set on the
        /// list. Every other key is left unhandled.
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
                    if (versionsListView.FocusedItem != null
                        && versionsListView.LabelEdit)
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
        /// Opens the headers editor with the model's five content headers and the read-only flag.
        /// After OK, every value the editor returns that is not null is written back to the model.
        /// A null leaves the model's value untouched, while an empty string overwrites it.
        /// </summary>
        private void headersButton_Click(object sender, EventArgs e)
        {
            var model = Controller.Model;

            using (var form =
                    new ObjectHeadersForm(model.ContentType,
                                          model.ContentEncoding,
                                          model.ContentLanguage,
                                          model.CacheControl,
                                          model.ContentDisposition,
                                          model.IsReadOnly))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    if (form.Controller.Model.ContentType != null)
                    {
                        model.ContentType =
                                form.Controller.Model.ContentType;
                    }
                    if (form.Controller.Model.ContentEncoding != null)
                    {
                        model.ContentEncoding =
                                form.Controller.Model.ContentEncoding;
                    }
                    if (form.Controller.Model.ContentLanguage != null)
                    {
                        model.ContentLanguage =
                                form.Controller.Model.ContentLanguage;
                    }
                    if (form.Controller.Model.CacheControl != null)
                    {
                        model.CacheControl =
                                form.Controller.Model.CacheControl;
                    }
                    if (form.Controller.Model.ContentDisposition != null)
                    {
                        model.ContentDisposition =
                                form.Controller.Model.ContentDisposition;
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the selected versions into a chosen folder. The controller receives the form's
        /// handle wrapped in a HandleRef, the selected row indices, which match Model.Versions
        /// indices, and the chosen path.
        /// </summary>
        private void downloadVersionButton_Click(object sender, EventArgs e)
        {
            using (var form = new FolderBrowserDialog())
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.DownloadVersionsAsync(new HandleRef(this,
                                                                   Handle),
                                                     versionsListView.
                                                             SelectedIndices
                                                             .Cast<int>()
                                                             .ToArray(),
                                                     form.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Works like the download, but the target is picked in BrowseFolderForm, which is
        /// constructed with null.
        /// </summary>
        private void copyVersionButton_Click(object sender, EventArgs e)
        {
            using (var form = new BrowseFolderForm(null))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.CopyVersionsAsync(new HandleRef(this, Handle),
                                                 versionsListView.
                                                         SelectedIndices
                                                         .Cast<int>()
                                                         .ToArray(),
                                                 form.Controller.Model.Target);
                }
            }
        }

        /// <summary>
        /// After confirmation, restores one version, using only the first selected index. The
        /// restore button is enabled only when exactly one version is selected and the object is
        /// writable.
        /// </summary>
        private async void restoreButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(this,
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
                        await
                            Controller.RestoreVersionAsync(new HandleRef(this,
                                                                         Handle),
                                                           versionsListView.
                                                                   SelectedIndices
                                                                   .Cast<int>().
                                                                   First());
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

                    TaskDialogMessageBox.Show(this,
                        string.Format(Error.CannotRestoreVersions,
                                      ExceptionHelper.GetExceptionMessage(
                                              ex)),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects the whole URL, and every other key is passed on unhandled.
        /// </summary>
        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.A | Keys.Control:
                    ((TextBox)sender).SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// The wait cursor covers building and showing the signatures form, which receives every
        /// selected item. The finally block restores the cursor once the modal form closes.
        /// </summary>
        private void signaturesButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            try
            {
                using (
                        var form =
                                new SignaturesForm(
                                        Controller.Model.Items))
                {
                    form.ShowDialog(this);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Removes the focus rectangle from every row of the permission grid.
        /// </summary>
        private void permissionsDataGridView_RowPrePaint(
                object sender, DataGridViewRowPrePaintEventArgs e)
        {
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
        }

        /// <summary>
        /// Space toggles the current row directly on the bound S3AclItem and marks the grid dirty.
        /// The key is marked handled in every case, so on a read-only object Space does nothing
        /// instead of reaching the grid's own checkbox handling.
        /// </summary>
        private void permissionsDataGridView_KeyDown(object sender,
                                                     KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space)
            {
                if (!Controller.Model.IsReadOnly
                    && permissionsDataGridView.CurrentCell != null
                    && permissionsDataGridView.CurrentRow != null)
                {
                    ((S3AclItem)permissionsDataGridView.CurrentRow.DataBoundItem)
                            .IsSelected
                            = !((S3AclItem)permissionsDataGridView.CurrentRow.
                                                                   DataBoundItem).
                                      IsSelected;

                    permissionsDataGridView.Tag = new object();
                    // EndEdit and InvalidateRow make the grid show the bound item's new value.
                    permissionsDataGridView.EndEdit();

                    permissionsDataGridView.InvalidateRow(
                            permissionsDataGridView.CurrentRow.Index);

                    Controller.Model.IsModified = true;
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// A click on cell content commits the pending checkbox edit to the bound S3AclItem and
        /// marks the permissions dirty. Read-only objects skip all of this.
        /// </summary>
        private void permissionsDataGridView_CellContentClick(
                object sender, DataGridViewCellEventArgs e)
        {
            if (!Controller.Model.IsReadOnly)
            {
                permissionsDataGridView.EndEdit();

                permissionsDataGridView.Tag = new object();
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Moving the selection first commits the edits of the grantee that was bound, then binds
        /// the newly selected one. WinForms raises this event once with nothing selected when the
        /// selection moves, so the commit happens on that pass and the next pass only binds.
        /// Read-only objects skip the commit, so their ACL is never changed here.
        /// </summary>
        private void granteesListView_SelectedIndexChanged(object sender,
                                                           EventArgs e)
        {
            if (!Controller.Model.IsReadOnly
                && permissionsDataGridView.Tag != null)
            {
                var oldgrantee = (S3Grantee)granteesListView.Tag;
                if (oldgrantee != null)
                {
                    CommitPermissions(oldgrantee,
                        (IEnumerable<S3AclItem>)
                            permissionsDataGridView.DataSource);
                }

                permissionsDataGridView.Tag = null;
            }

            if (granteesListView.SelectedItems.Count > 0)
            {
                var grantee =
                    (S3Grantee)granteesListView.SelectedItems[0].Tag;

                var model = Controller.Model;

                var acl = model.Acl;
                // Permissions are read from the model's ACL, which includes any commits made for
                // this grantee earlier in the session.
                BindPermissions(
                        acl.Grants.Where(x => grantee.Equals(x.Grantee)));

                // The list's Tag records the grantee now bound to the grid, for the next commit
                // here and for CommitData.
                granteesListView.Tag = grantee;

                // Only individual grantees can be removed. Group rows (with a Uri) and the owner,
                // matched by canonical id ignoring case, keep the button disabled.
                removeGranteeButton.Enabled
                        = (!model.IsReadOnly
                           && string.IsNullOrEmpty(grantee.Uri)
                           && !string.Equals(grantee.CanonicalUser,
                                             acl.Owner.Id,
                                             StringComparison
                                                     .InvariantCultureIgnoreCase));
            }
            else
            {
                granteesListView.Tag = null;
                removeGranteeButton.Enabled = false;
                // With no selection the grid is unbound and the Tag is null, so CommitData has no
                // grantee to commit.
                permissionsDataGridView.DataSource = null;
            }
        }

        /// <summary>
        /// Adds a grantee typed into AddGranteeForm. Text containing '@' is taken as an email
        /// address and anything else as a canonical user id; either way, the text is also the
        /// display name. The new row is appended and selected, which binds an all-clear permission
        /// grid. The grantee enters the ACL only when checked permissions are committed for it.
        /// </summary>
        private void addGranteeButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;

            try
            {
                using (var form = new AddGranteeForm())
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        string grantee = form.Controller.Model.Grantee;

                        var newgrantee = !grantee.Contains('@')
                                                 ? new S3Grantee
                                                 {
                                                     CanonicalUser =
                                                         grantee,
                                                     DisplayName =
                                                         grantee
                                                 }
                                                 : new S3Grantee
                                                 {
                                                     EmailAddress =
                                                         grantee,
                                                     DisplayName =
                                                         grantee
                                                 };

                        granteesListView.Items.Add(new ListViewItem(
                                                           newgrantee.
                                                                   DisplayName)
                        {
                            ImageIndex = 0,
                            Tag = newgrantee
                        });
                        granteesListView.Items[
                                granteesListView.Items.Count - 1].Selected
                                = true;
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
                var grantee =
                        (S3Grantee)granteesListView.SelectedItems[0].Tag;
                // The confirmation text is built by formatting the grantee object itself.
                if (grantee != null
                    && TaskDialogMessageBox.Show(this,
                        string.Format(Resources.RemoveGrantee, grantee),
                        Resources.CloudXplorer,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    granteesListView.Items.Remove(
                            granteesListView.SelectedItems[0]);
                    // Null permissions drop every grant for this grantee from the model's ACL.
                    CommitPermissions(grantee, null);
                }
            }
        }

        /// <summary>
        /// Disposes the designer components and, on explicit disposal only, the model held by the
        /// controller.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                Controller.Model.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectPropertiesForm));
            System.Windows.Forms.Button okButton;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label typeLabel;
            System.Windows.Forms.Label urlLabel;
            System.Windows.Forms.Label sizeLabel;
            System.Windows.Forms.Label modifiedLabel;
            System.Windows.Forms.Label eTagLabel;
            System.Windows.Forms.Label ownerLabel;
            System.Windows.Forms.Label storageClassLabel;
            System.Windows.Forms.Label encryptionLabel;
            System.Windows.Forms.ColumnHeader dateColumn;
            System.Windows.Forms.ColumnHeader sizeColumn;
            System.Windows.Forms.ImageList versionsImageList;
            System.Windows.Forms.Label expiresLabel;
            System.Windows.Forms.Label permissionsLabel;
            System.Windows.Forms.ColumnHeader granteeColumnHeader;
            System.Windows.Forms.ImageList imageList;
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.expiresTextBox = new System.Windows.Forms.TextBox();
            this.encryptionTextBox = new System.Windows.Forms.TextBox();
            this.storageClassTextBox = new System.Windows.Forms.TextBox();
            this.ownerTextBox = new System.Windows.Forms.TextBox();
            this.etagTextBox = new System.Windows.Forms.TextBox();
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.signaturesButton = new System.Windows.Forms.Button();
            this.headersButton = new System.Windows.Forms.Button();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.securityTabPage = new System.Windows.Forms.TabPage();
            this.permissionsDataGridView = new System.Windows.Forms.DataGridView();
            this.permissionNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.permissionEnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.removeGranteeButton = new System.Windows.Forms.Button();
            this.addGranteeButton = new System.Windows.Forms.Button();
            this.granteesListView = new System.Windows.Forms.ListView();
            this.metaDataTabPage = new System.Windows.Forms.TabPage();
            this.metaDataGridView = new System.Windows.Forms.DataGridView();
            this.propertyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.versionsTabPage = new System.Windows.Forms.TabPage();
            this.restoreButton = new System.Windows.Forms.Button();
            this.downloadVersionButton = new System.Windows.Forms.Button();
            this.copyVersionButton = new System.Windows.Forms.Button();
            this.deleteVersionButton = new System.Windows.Forms.Button();
            this.versionsListView = new System.Windows.Forms.ListView();
            this.applyButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            typeLabel = new System.Windows.Forms.Label();
            urlLabel = new System.Windows.Forms.Label();
            sizeLabel = new System.Windows.Forms.Label();
            modifiedLabel = new System.Windows.Forms.Label();
            eTagLabel = new System.Windows.Forms.Label();
            ownerLabel = new System.Windows.Forms.Label();
            storageClassLabel = new System.Windows.Forms.Label();
            encryptionLabel = new System.Windows.Forms.Label();
            dateColumn = new System.Windows.Forms.ColumnHeader();
            sizeColumn = new System.Windows.Forms.ColumnHeader();
            versionsImageList = new System.Windows.Forms.ImageList(this.components);
            expiresLabel = new System.Windows.Forms.Label();
            permissionsLabel = new System.Windows.Forms.Label();
            granteeColumnHeader = new System.Windows.Forms.ColumnHeader();
            imageList = new System.Windows.Forms.ImageList(this.components);
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.securityTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).BeginInit();
            this.metaDataTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
            this.versionsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // typeLabel
            // 
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";
            // 
            // urlLabel
            // 
            resources.ApplyResources(urlLabel, "urlLabel");
            urlLabel.Name = "urlLabel";
            // 
            // sizeLabel
            // 
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";
            // 
            // modifiedLabel
            // 
            resources.ApplyResources(modifiedLabel, "modifiedLabel");
            modifiedLabel.Name = "modifiedLabel";
            // 
            // eTagLabel
            // 
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            // 
            // ownerLabel
            // 
            resources.ApplyResources(ownerLabel, "ownerLabel");
            ownerLabel.Name = "ownerLabel";
            // 
            // storageClassLabel
            // 
            resources.ApplyResources(storageClassLabel, "storageClassLabel");
            storageClassLabel.Name = "storageClassLabel";
            // 
            // encryptionLabel
            // 
            resources.ApplyResources(encryptionLabel, "encryptionLabel");
            encryptionLabel.Name = "encryptionLabel";
            // 
            // dateColumn
            // 
            resources.ApplyResources(dateColumn, "dateColumn");
            // 
            // sizeColumn
            // 
            resources.ApplyResources(sizeColumn, "sizeColumn");
            // 
            // versionsImageList
            // 
            versionsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("versionsImageList.ImageStream")));
            versionsImageList.TransparentColor = System.Drawing.Color.Transparent;
            versionsImageList.Images.SetKeyName(0, "");
            // 
            // expiresLabel
            // 
            resources.ApplyResources(expiresLabel, "expiresLabel");
            expiresLabel.Name = "expiresLabel";
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";
            // 
            // granteeColumnHeader
            // 
            resources.ApplyResources(granteeColumnHeader, "granteeColumnHeader");
            // 
            // imageList
            // 
            imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "");
            imageList.Images.SetKeyName(1, "");
            // 
            // expiresTextBox
            // 
            this.expiresTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.expiresTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.expiresTextBox, "expiresTextBox");
            this.expiresTextBox.Name = "expiresTextBox";
            this.expiresTextBox.ReadOnly = true;
            // 
            // encryptionTextBox
            // 
            this.encryptionTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.encryptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.encryptionTextBox, "encryptionTextBox");
            this.encryptionTextBox.Name = "encryptionTextBox";
            this.encryptionTextBox.ReadOnly = true;
            // 
            // storageClassTextBox
            // 
            this.storageClassTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.storageClassTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.storageClassTextBox, "storageClassTextBox");
            this.storageClassTextBox.Name = "storageClassTextBox";
            this.storageClassTextBox.ReadOnly = true;
            // 
            // ownerTextBox
            // 
            this.ownerTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.ownerTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.ownerTextBox, "ownerTextBox");
            this.ownerTextBox.Name = "ownerTextBox";
            this.ownerTextBox.ReadOnly = true;
            // 
            // etagTextBox
            // 
            this.etagTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.etagTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.etagTextBox, "etagTextBox");
            this.etagTextBox.Name = "etagTextBox";
            this.etagTextBox.ReadOnly = true;
            // 
            // modifiedTextBox
            // 
            this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // urlTextBox
            // 
            resources.ApplyResources(this.urlTextBox, "urlTextBox");
            this.urlTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.urlTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.ReadOnly = true;
            this.urlTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.urlTextBox_KeyDown);
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.securityTabPage);
            this.tabControl.Controls.Add(this.metaDataTabPage);
            this.tabControl.Controls.Add(this.versionsTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.expiresTextBox);
            this.generalTabPage.Controls.Add(expiresLabel);
            this.generalTabPage.Controls.Add(this.encryptionTextBox);
            this.generalTabPage.Controls.Add(encryptionLabel);
            this.generalTabPage.Controls.Add(this.storageClassTextBox);
            this.generalTabPage.Controls.Add(storageClassLabel);
            this.generalTabPage.Controls.Add(this.ownerTextBox);
            this.generalTabPage.Controls.Add(this.etagTextBox);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
            this.generalTabPage.Controls.Add(ownerLabel);
            this.generalTabPage.Controls.Add(this.signaturesButton);
            this.generalTabPage.Controls.Add(this.headersButton);
            this.generalTabPage.Controls.Add(eTagLabel);
            this.generalTabPage.Controls.Add(modifiedLabel);
            this.generalTabPage.Controls.Add(sizeLabel);
            this.generalTabPage.Controls.Add(urlLabel);
            this.generalTabPage.Controls.Add(typeLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // signaturesButton
            // 
            resources.ApplyResources(this.signaturesButton, "signaturesButton");
            this.signaturesButton.Name = "signaturesButton";
            this.signaturesButton.UseVisualStyleBackColor = true;
            this.signaturesButton.Click += new System.EventHandler(this.signaturesButton_Click);
            // 
            // headersButton
            // 
            resources.ApplyResources(this.headersButton, "headersButton");
            this.headersButton.Name = "headersButton";
            this.headersButton.UseVisualStyleBackColor = true;
            this.headersButton.Click += new System.EventHandler(this.headersButton_Click);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // securityTabPage
            // 
            this.securityTabPage.Controls.Add(this.permissionsDataGridView);
            this.securityTabPage.Controls.Add(permissionsLabel);
            this.securityTabPage.Controls.Add(this.removeGranteeButton);
            this.securityTabPage.Controls.Add(this.addGranteeButton);
            this.securityTabPage.Controls.Add(this.granteesListView);
            resources.ApplyResources(this.securityTabPage, "securityTabPage");
            this.securityTabPage.Name = "securityTabPage";
            this.securityTabPage.UseVisualStyleBackColor = true;
            // 
            // permissionsDataGridView
            // 
            this.permissionsDataGridView.AllowUserToAddRows = false;
            this.permissionsDataGridView.AllowUserToDeleteRows = false;
            this.permissionsDataGridView.AllowUserToOrderColumns = true;
            this.permissionsDataGridView.AllowUserToResizeColumns = false;
            this.permissionsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(this.permissionsDataGridView, "permissionsDataGridView");
            this.permissionsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.permissionsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.permissionsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.permissionsDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.permissionsDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.permissionsDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.permissionsDataGridView.ColumnHeadersVisible = false;
            this.permissionsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.permissionNameColumn,
            this.permissionEnabledColumn});
            this.permissionsDataGridView.MultiSelect = false;
            this.permissionsDataGridView.Name = "permissionsDataGridView";
            this.permissionsDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.permissionsDataGridView.RowHeadersVisible = false;
            this.permissionsDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.permissionsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.permissionsDataGridView.ShowCellErrors = false;
            this.permissionsDataGridView.ShowEditingIcon = false;
            this.permissionsDataGridView.ShowRowErrors = false;
            this.permissionsDataGridView.StandardTab = true;
            this.permissionsDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.permissionsDataGridView_CellContentClick);
            this.permissionsDataGridView.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.permissionsDataGridView_RowPrePaint);
            this.permissionsDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.permissionsDataGridView_KeyDown);
            // 
            // permissionNameColumn
            // 
            this.permissionNameColumn.DataPropertyName = "Description";
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.permissionNameColumn.DefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.permissionNameColumn, "permissionNameColumn");
            this.permissionNameColumn.Name = "permissionNameColumn";
            this.permissionNameColumn.ReadOnly = true;
            // 
            // permissionEnabledColumn
            // 
            this.permissionEnabledColumn.DataPropertyName = "IsSelected";
            this.permissionEnabledColumn.FillWeight = 20F;
            resources.ApplyResources(this.permissionEnabledColumn, "permissionEnabledColumn");
            this.permissionEnabledColumn.Name = "permissionEnabledColumn";
            // 
            // removeGranteeButton
            // 
            resources.ApplyResources(this.removeGranteeButton, "removeGranteeButton");
            this.removeGranteeButton.Name = "removeGranteeButton";
            this.removeGranteeButton.UseVisualStyleBackColor = true;
            this.removeGranteeButton.Click += new System.EventHandler(this.removeGranteeButton_Click);
            // 
            // addGranteeButton
            // 
            resources.ApplyResources(this.addGranteeButton, "addGranteeButton");
            this.addGranteeButton.Name = "addGranteeButton";
            this.addGranteeButton.UseVisualStyleBackColor = true;
            this.addGranteeButton.Click += new System.EventHandler(this.addGranteeButton_Click);
            // 
            // granteesListView
            // 
            resources.ApplyResources(this.granteesListView, "granteesListView");
            this.granteesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            granteeColumnHeader});
            this.granteesListView.FullRowSelect = true;
            this.granteesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.granteesListView.HideSelection = false;
            this.granteesListView.MultiSelect = false;
            this.granteesListView.Name = "granteesListView";
            this.granteesListView.ShowItemToolTips = true;
            this.granteesListView.SmallImageList = imageList;
            this.granteesListView.UseCompatibleStateImageBehavior = false;
            this.granteesListView.View = System.Windows.Forms.View.Details;
            this.granteesListView.SelectedIndexChanged += new System.EventHandler(this.granteesListView_SelectedIndexChanged);
            // 
            // metaDataTabPage
            // 
            this.metaDataTabPage.Controls.Add(this.metaDataGridView);
            resources.ApplyResources(this.metaDataTabPage, "metaDataTabPage");
            this.metaDataTabPage.Name = "metaDataTabPage";
            this.metaDataTabPage.UseVisualStyleBackColor = true;
            // 
            // metaDataGridView
            // 
            resources.ApplyResources(this.metaDataGridView, "metaDataGridView");
            this.metaDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.metaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.metaDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.metaDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.metaDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.metaDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.metaDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.propertyColumn,
            this.valueColumn});
            this.metaDataGridView.MultiSelect = false;
            this.metaDataGridView.Name = "metaDataGridView";
            this.metaDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.metaDataGridView.RowTemplate.Height = 24;
            this.metaDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.metaDataGridView_CellValueChanged);
            this.metaDataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.metaDataGridView_UserDeletedRow);
            // 
            // propertyColumn
            // 
            resources.ApplyResources(this.propertyColumn, "propertyColumn");
            this.propertyColumn.Name = "propertyColumn";
            // 
            // valueColumn
            // 
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            // 
            // versionsTabPage
            // 
            this.versionsTabPage.Controls.Add(this.restoreButton);
            this.versionsTabPage.Controls.Add(this.downloadVersionButton);
            this.versionsTabPage.Controls.Add(this.copyVersionButton);
            this.versionsTabPage.Controls.Add(this.deleteVersionButton);
            this.versionsTabPage.Controls.Add(this.versionsListView);
            resources.ApplyResources(this.versionsTabPage, "versionsTabPage");
            this.versionsTabPage.Name = "versionsTabPage";
            this.versionsTabPage.UseVisualStyleBackColor = true;
            // 
            // restoreButton
            // 
            resources.ApplyResources(this.restoreButton, "restoreButton");
            this.restoreButton.Name = "restoreButton";
            this.restoreButton.UseVisualStyleBackColor = true;
            this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
            // 
            // downloadVersionButton
            // 
            resources.ApplyResources(this.downloadVersionButton, "downloadVersionButton");
            this.downloadVersionButton.Name = "downloadVersionButton";
            this.downloadVersionButton.UseVisualStyleBackColor = true;
            this.downloadVersionButton.Click += new System.EventHandler(this.downloadVersionButton_Click);
            // 
            // copyVersionButton
            // 
            resources.ApplyResources(this.copyVersionButton, "copyVersionButton");
            this.copyVersionButton.Name = "copyVersionButton";
            this.copyVersionButton.UseVisualStyleBackColor = true;
            this.copyVersionButton.Click += new System.EventHandler(this.copyVersionButton_Click);
            // 
            // deleteVersionButton
            // 
            resources.ApplyResources(this.deleteVersionButton, "deleteVersionButton");
            this.deleteVersionButton.Name = "deleteVersionButton";
            this.deleteVersionButton.UseVisualStyleBackColor = true;
            this.deleteVersionButton.Click += new System.EventHandler(this.deleteVersionButton_Click);
            // 
            // versionsListView
            // 
            resources.ApplyResources(this.versionsListView, "versionsListView");
            this.versionsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            dateColumn,
            sizeColumn});
            this.versionsListView.FullRowSelect = true;
            this.versionsListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("versionsListView.Groups"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("versionsListView.Groups1"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("versionsListView.Groups2")))});
            this.versionsListView.HideSelection = false;
            this.versionsListView.Name = "versionsListView";
            this.versionsListView.ShowItemToolTips = true;
            this.versionsListView.SmallImageList = versionsImageList;
            this.versionsListView.UseCompatibleStateImageBehavior = false;
            this.versionsListView.View = System.Windows.Forms.View.Details;
            this.versionsListView.SelectedIndexChanged += new System.EventHandler(this.versionsListView_SelectedIndexChanged);
            this.versionsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.versionsListView_KeyDown);
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // ObjectPropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.applyButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "ObjectPropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.securityTabPage.ResumeLayout(false);
            this.securityTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).EndInit();
            this.metaDataTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
            this.versionsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Holds the two image lists created by the designer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage metaDataTabPage;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        /// <summary>
        /// A non-null Tag marks the metadata grid dirty, and CommitData copies the grid only then.
        /// </summary>
        private System.Windows.Forms.DataGridView metaDataGridView;
        /// <summary>
        /// A non-null Tag on this page and on the security page marks it as loaded or loading for
        /// tabControl_Selected.
        /// </summary>
        private System.Windows.Forms.TabPage versionsTabPage;
        /// <summary>
        /// A non-null Tag while a delete runs blocks selection-driven button updates.
        /// </summary>
        private System.Windows.Forms.ListView versionsListView;
        private System.Windows.Forms.Button deleteVersionButton;
        private System.Windows.Forms.Button headersButton;
        private System.Windows.Forms.Button signaturesButton;
        private System.Windows.Forms.Button downloadVersionButton;
        private System.Windows.Forms.Button copyVersionButton;
        private System.Windows.Forms.Button restoreButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
        private System.Windows.Forms.TabPage securityTabPage;
        /// <summary>
        /// A non-null Tag marks unsaved permission edits for the bound grantee; DataSource is the
        /// BindingList built in BindPermissions.
        /// </summary>
        private System.Windows.Forms.DataGridView permissionsDataGridView;
        private System.Windows.Forms.Button removeGranteeButton;
        private System.Windows.Forms.Button addGranteeButton;
        /// <summary>
        /// The Tag holds the S3Grantee currently bound to the permission grid, or null when none is
        /// bound.
        /// </summary>
        private System.Windows.Forms.ListView granteesListView;
        private System.Windows.Forms.DataGridViewTextBoxColumn permissionNameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn permissionEnabledColumn;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox expiresTextBox;
        private System.Windows.Forms.TextBox encryptionTextBox;
        private System.Windows.Forms.TextBox storageClassTextBox;
        private System.Windows.Forms.TextBox ownerTextBox;
        private System.Windows.Forms.TextBox etagTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox urlTextBox;
    }
}
