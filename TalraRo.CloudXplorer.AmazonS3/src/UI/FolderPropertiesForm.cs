/*
 * Shows and edits the properties of one or more selected Amazon S3 folders in a tabbed dialog,
 * backed by a FolderPropertiesController whose model holds the values and the access control list.
 * On load the General tab is filled and a size calculation starts; for a single item the default
 * attributes are fetched, and for several items the Security and Default Attributes tabs are
 * removed. The Security tab loads the ACL the first time it is selected, lists the grantees, and
 * binds the selected grantee's permissions to a checkbox grid; edits go back into the model's ACL
 * when the selection changes or data is committed. Control Tag properties carry shared state: the
 * security page's Tag marks it as loaded, the grid's Tag marks unsaved permission edits, and the
 * list's Tag holds the grantee currently bound to the grid. OK and Apply both call CommitData and
 * then save through the controller behind a progress dialog, with a flag that blocks re-entry
 * while a save runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using S3Resources = TalraRo.CloudXplorer.AmazonS3.Properties.Error;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    /// <summary>
    /// The properties form
    /// </summary>
    internal class FolderPropertiesForm : Form
    {
        /// <summary>
        /// True if we are in the process saving the updates.
        /// </summary>
        private bool m_savingInProgress;

        /// <summary>
        /// Container owned by the form and disposed in Dispose; the grantee image list is created
        /// with it.
        /// </summary>
        private IContainer components;
        private TabPage generalTabPage;
        private Button applyButton;
        private TextBox nameTextBox;
        private TabControl tabControl;
        private PictureBox pictureBox;
        private Button headersButton;
        private TabPage defaultAttrsTabPage;
        private TextBox defaultAttrCacheControlTextBox;
        private TextBox defaultAttrContentLanguageTextBox;
        private TextBox defaultAttrContentEncodingTextBox;
        private TextBox defaultAttrContentTypeTextBox;
        private TextBox defaultAttrContentDispositionTextBox;
        /// <summary>
        /// Its Tag is set once the ACL has been loaded, so later selections of the tab skip the
        /// reload.
        /// </summary>
        private TabPage securityTabPage;
        /// <summary>
        /// Its Tag is non-null while the bound permission rows hold edits that have not yet been
        /// folded into the model's ACL.
        /// </summary>
        private DataGridView permissionsDataGridView;
        private Button removeGranteeButton;
        private Button addGranteeButton;
        /// <summary>
        /// Its Tag holds the grantee whose permissions are currently bound to the grid, so pending
        /// edits can be committed for that grantee before the grid is rebound.
        /// </summary>
        private ListView granteesListView;
        private DataGridViewTextBoxColumn permissionNameColumn;
        private DataGridViewCheckBoxColumn permissionEnabledColumn;
        private TextBox sizeTextBox;
        private TextBox typeTextBox;
        private TextBox urlTextBox;

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public FolderPropertiesController Controller { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderPropertiesForm"/> class.
        /// </summary>
        /// <param name="items">The items.</param>
        public FolderPropertiesForm(ICloudItem[] items)
        {
            // The designer setup must run before FormHelper.Init and before anything touches the
            // controls.
            InitializeComponent();
            FormHelper.Init(this);
            // The controller is created last; the Load handler reads Controller.Model, so this
            // must exist before the form is shown.
            Controller = new FolderPropertiesController(items);
        }

        /// <summary>
        /// Adds the grants.
        /// </summary>
        /// <param name="grants">The grants.</param>
        private void AddGrantees(IEnumerable<S3Grant> grants)
        {
            // BeginUpdate/EndUpdate suppress repainting while items are added; the finally block
            // ensures painting resumes even if adding throws.
            granteesListView.BeginUpdate();
            try
            {
                // Several grants usually share one grantee, one per permission, so Distinct
                // collapses them into one list row each, using the grantee's equality. Grantees
                // without a Uri get image 0 and URI-identified groups get image 1. The grantee
                // object is kept in Tag for later lookups.
                foreach (S3Grantee grantee in grants.Select(x => x.Grantee).Distinct().ToList())
                {
                    granteesListView.Items.Add(new ListViewItem(grantee.DisplayName)
                        {
                            ImageIndex = string.IsNullOrEmpty(grantee.Uri) ? 0 : 1,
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
        /// Commits the permissions.
        /// </summary>
        private void CommitPermissions(S3Grantee grantee, IEnumerable<S3AclItem> permissions)
        {
            // A null permissions list produces no grants, which removes the grantee from the ACL
            // entirely; removeGranteeButton_Click relies on this. Otherwise each checked row
            // becomes one grant for this grantee.
            IEnumerable<S3Grant> grants = (permissions == null) ? Enumerable.Empty<S3Grant>() :
                permissions.Where(x => x.IsSelected).Select(x => new S3Grant(grantee) { Permission = x.Permission });

            // The ACL is rebuilt instead of being edited in place. The result keeps the same owner
            // and every grant belonging to other grantees, then appends this grantee's new grants.
            // For example, if Owner has FullControl and X has Read and Write, then committing X
            // with only Read checked gives Owner FullControl and X Read.
            S3AccessControlPolicy acl = Controller.Model.Acl;
            var newAcl = new S3AccessControlPolicy(acl.Owner);
            newAcl.Grants.AddRange(acl.Grants.Where(x => !grantee.Equals(x.Grantee)));
            newAcl.Grants.AddRange(grants);
            // Assigning a new policy object to the model lets the model observe the change through
            // its setter.
            Controller.Model.Acl = newAcl;
        }

        /// <summary>
        /// Binds the permissiosn.
        /// </summary>
        /// <param name="grants">The grants.</param>
        private void BindPermissions(IEnumerable<S3Grant> grants)
        {
            // FullControl implies the other four permissions, so those rows show as checked when
            // either their own grant or a FullControl grant exists. If the grantee's only grant
            // has Permission None, which is the placeholder used for listed well-known grantees,
            // all five rows are unchecked.
            var permissions = new BindingList<S3AclItem>
                {
                    new S3AclItem(S3Permission.FullControl)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.Read)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.Read) ||
                                grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.Write)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.Write) ||
                                grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.ReadACP)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.ReadACP) ||
                                grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                    new S3AclItem(S3Permission.WriteACP)
                        {
                            IsSelected = grants.Any(x => x.Permission == S3Permission.WriteACP) ||
                                grants.Any(x => x.Permission == S3Permission.FullControl)
                        },
                };

            foreach (S3AclItem permission in permissions)
            {
                // Keeps the five rows consistent. Checking FullControl checks every row.
                // Unchecking any other row clears FullControl. Unchecking FullControl itself
                // matches neither branch, so the other rows stay checked. ResetItem makes the
                // bound grid repaint each changed row.
                permission.SelectedChanged += (s, _) =>
                    {
                        var item = (S3AclItem)s;

                        if (item.IsSelected && item.Permission == S3Permission.FullControl)
                        {
                            for (int i = 0; i < permissions.Count; i++)
                            {
                                permissions[i].IsSelected = true;
                                permissions.ResetItem(i);
                            }
                        }
                        else
                        {
                            if (!item.IsSelected && item.Permission != S3Permission.FullControl)
                            {
                                // The FullControl row is located with IndexOf and a freshly
                                // created item of that permission, so the lookup depends on how
                                // S3AclItem compares instances.
                                int index = permissions.IndexOf(new S3AclItem(S3Permission.FullControl));
                                permissions[index].IsSelected = false;
                                permissions.ResetItem(index);
                            }
                        }
                    };
            }

            // Columns are bound by DataPropertyName, with "Description" and "IsSelected" set in
            // InitializeComponent. AutoGenerateColumns is turned off in the Load handler.
            permissionsDataGridView.DataSource = permissions;
        }

        /// <summary>
        /// Commits the data.
        /// </summary>
        private void CommitData()
        {
            // Copies the default-attribute boxes into the model with surrounding whitespace
            // trimmed, so an all-space entry becomes an empty string.
            FolderPropertiesModel model = Controller.Model;

            model.DefAttrContentType = defaultAttrContentTypeTextBox.Text.Trim();
            model.DefAttrContentEncoding = defaultAttrContentEncodingTextBox.Text.Trim();
            model.DefAttrContentLanguage = defaultAttrContentLanguageTextBox.Text.Trim();
            model.DefAttrCacheControl = defaultAttrCacheControlTextBox.Text.Trim();
            model.DefAttrContentDisposition = defaultAttrContentDispositionTextBox.Text.Trim();

            // Permission edits are committed only if the grid is marked as edited and a grantee is
            // bound. Without this step, the last grantee's edits would be lost on OK or Apply,
            // because they are otherwise committed only when the selection changes.
            if (permissionsDataGridView.Tag != null)
            {
                var grantee = (S3Grantee)granteesListView.Tag;
                if (grantee != null)
                {
                    CommitPermissions(grantee, (IEnumerable<S3AclItem>)permissionsDataGridView.DataSource);
                }
            }
        }

        /// <summary>
        /// Handles the Load event of the PropertiesForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private async void PropertiesForm_Load(object sender, EventArgs e)
        {
            FolderPropertiesModel model = Controller.Model;
            // The Security and Default Attributes pages work on a single item, so with several
            // items they are removed. The grantee list is themed, and automatic grid columns are
            // disabled, only when those pages remain.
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

            // Appends the item name to the designer title, separated by " - ".
            Text = string.Join(" - ", Text, model.Name);
            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.Type;
            urlTextBox.Text = model.Url;
            sizeTextBox.Text = model.Length;

            // Enables Apply after any model property change once the model reports it is modified.
            // It never disables Apply; only a completed Apply does that.
            model.PropertyChanged += (s, args) =>
                {
                    if (model.IsModified)
                    {
                        applyButton.Enabled = true;
                    }
                };

            // The size calculation is queued with BeginInvoke so it starts after Load returns. The
            // first callback writes the recalculated length into the size box, and the second lets
            // the controller stop once the form is disposed.
            BeginInvoke(new MethodInvoker(async () =>
                {
                await Controller.CalcLength(() => sizeTextBox.Text = model.Length, () => IsDisposed);
            }));

            // With exactly one item, that item is cast to S3Folder, so a non-folder item would
            // throw here.
            if (model.Items.Length == 1)
            {
                var folder = (S3Folder)model.Items[0];

                try
                {
                    // The default attributes are read on a thread pool thread so the UI stays
                    // responsive. After the await, the IsDisposed check avoids touching controls
                    // if the dialog was closed while the read was running.
                    DefaultAttributes defaultAttributes = await Task.Run(() =>
                        IoC.Resolve<DefaultAttributesManager>().Get(IoC.Resolve<ICloudItemFactory>(StorageAccountType.AmazonS3).CreateItem(folder)));
                    if (IsDisposed)
                    {
                        return;
                    }

                    // The SetDefAttr* methods are used instead of the property setters for the
                    // loaded values, and the text boxes are then filled from the model. Any
                    // failure while loading is ignored, which leaves the boxes empty.
                    if (defaultAttributes != null)
                    {
                        model.SetDefAttrContentType(defaultAttributes.ContentType);
                        model.SetDefAttrContentEncoding(defaultAttributes.ContentEncoding);
                        model.SetDefAttrContentLanguage(defaultAttributes.ContentLanguage);
                        model.SetDefAttrCacheControl(defaultAttributes.CacheControl);
                        model.SetDefAttrContentDisposition(defaultAttributes.ContentDisposition);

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

        /// <summary>
        /// Handles the Click event of the cancelButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel and Escape are ignored while a save is running, so the form cannot close
            // under an active save.
            if (m_savingInProgress)
            {
                return;
            }

            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Handles the Click event of the okButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private async void okButton_Click(object sender, EventArgs e)
        {
            // The flag is set before the first await, so a second click on OK or Apply during the
            // save returns immediately.
            if (m_savingInProgress)
            {
                return;
            }

            m_savingInProgress = true;

            // The progress dialog's source path is shown as the account info and the parent's
            // absolute storage path, joined by a colon.
            ICloudItem parent = Controller.Model.Parent;

            var progressDialog = new OperationsProgressDialog
                {
                    Action = OperationAction.ApplyingAttributes,
                    SourcePath =
                        string.Format(
                            "{0}:{1}",
                            parent.StorageAccount.AccountInfo,
                            IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3)
                                .GetAbsolutePath(parent)),
                    Mode = OperationMode.Preflight,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                };

            progressDialog.ResetTimer();
            progressDialog.ShowDialog(this);

            // CommitData runs after the progress dialog is shown and before SaveModel, so the save
            // sees the current text boxes and any pending permission edits.
            CommitData();

            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    // A true result, or a disposed form, returns without closing, which leaves the
                    // form open. The outer finally still closes and disposes the progress dialog.
                    // A false result falls through and closes the form.
                    bool result = await Controller.SaveModel(progressDialog, parent);
                    if (result || IsDisposed)
                    {
                        return;
                    }
                }
                finally
                {
                    // Form state is reset only while the form still exists; after disposal the
                    // form is no longer used.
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
                {
                    return;
                }

                // Cancellation is silent. Other errors are shown with the progress dialog as
                // owner, and the form stays open so the user can retry.
                if (!ExceptionHelper.IsCanceled(ex))
                {
                    TaskDialogMessageBox.Show(
                        progressDialog.Handle,
                        string.Format(S3Resources.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                return;
            }
            finally
            {
                progressDialog.CloseDialog();
                progressDialog.Dispose();
            }

            // The form closes with DialogResult.Cancel even after a completed save.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Handles the KeyDown event of the PropertiesForm control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so Escape reaches this handler first and is routed
            // through the same saving guard as the Cancel button.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Click event of the applyButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            // Apply follows the same flow as OK, but keeps the form open afterwards.
            if (m_savingInProgress)
            {
                return;
            }

            m_savingInProgress = true;

            ICloudItem parent = Controller.Model.Parent;

            var progressDialog = new OperationsProgressDialog
                {
                    Action = OperationAction.ApplyingAttributes,
                    SourcePath =
                        string.Format(
                            "{0}:{1}",
                            parent.StorageAccount.AccountInfo,
                            IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3)
                                .GetAbsolutePath(parent)),
                    Mode = OperationMode.Preflight,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                };

            progressDialog.ResetTimer();
            progressDialog.ShowDialog(this);

            CommitData();

            try
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    bool result = await Controller.SaveModel(progressDialog, parent);
                    // A false result counts as applied. Apply is disabled again and the grid's
                    // dirty mark is cleared, so pending permission edits are not committed a
                    // second time.
                    if (!result && !IsDisposed)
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
                if (IsDisposed)
                {
                    return;
                }

                if (!ExceptionHelper.IsCanceled(ex))
                {
                    TaskDialogMessageBox.Show(
                        progressDialog.Handle,
                        string.Format(S3Resources.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(ex)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                return;
            }
            finally
            {
                progressDialog.CloseDialog();
                progressDialog.Dispose();
            }
        }

        /// <summary>
        /// Handles the KeyDown event of the urlTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Ctrl+A is handled, by selecting the whole URL; every other key keeps its
            // default handling.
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
        /// Handles the Click event of the headersButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void headersButton_Click(object sender, EventArgs e)
        {
            FolderPropertiesModel model = Controller.Model;
            // Opens the headers dialog with the model's current values and read-only state. Only
            // values the dialog returns as non-null are copied back, so null means "leave
            // unchanged".
            using (var form = new ObjectHeadersForm(model.ContentType, model.ContentEncoding, model.ContentLanguage, model.CacheControl, model.ContentDisposition, model.IsReadOnly))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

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

        /// <summary>
        /// Handles the Selected event of the tabControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TabControlEventArgs"/> instance containing the event data.</param>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            FolderPropertiesModel model = Controller.Model;

            // Only single-item forms load permissions. A non-null page Tag means the page has
            // already been loaded, or is loading now.
            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }

            var item = model.Items[0];

            if (e.TabPage == securityTabPage)
            {
                // The Tag is set before the await, so reselecting the tab during the load does not
                // start a second load. It is reset to null on failure so the next selection
                // retries.
                e.TabPage.Tag = new object();

                granteesListView.Enabled = permissionsDataGridView.Enabled = false;
                addGranteeButton.Enabled = removeGranteeButton.Enabled = false;

                try
                {
                    Cursor = Cursors.AppStarting;
                    try
                    {
                        // After the permissions load, the form may have been closed during the
                        // await; the IsDisposed check stops any further control access.
                        await Controller.LoadPermissionsAsync(item);
                        if (IsDisposed)
                        {
                            return;
                        }

                        S3AccessControlPolicy acl = Controller.Model.Acl;
                        if (acl != null)
                        {
                            var allGrants = new List<S3Grant>();
                            // These four grantees are always listed, in this order: the owner,
                            // with " (Owner)"-style text appended to the display name, then three
                            // predefined groups identified by URI. Every grant they hold is copied
                            // onto these objects so the list shows these display names. A grantee
                            // with no grants gets a placeholder grant with Permission None, so it
                            // still appears in the list without being added to the ACL.
                            S3Grantee[] wellKnownGrantees =
                                {
                                    new S3Grantee
                                        {
                                            CanonicalUser = acl.Owner.Id, 
                                            DisplayName = string.Format("{0} ({1})", acl.Owner.DisplayName, Properties.Resources.Owner),
                                        },
                                    new S3Grantee
                                        {
                                            Uri = "http://acs.amazonaws.com/groups/global/AuthenticatedUsers", 
                                            DisplayName = Properties.Resources.AuthenticatedUsers,
                                        },
                                    new S3Grantee
                                        {
                                            Uri = "http://acs.amazonaws.com/groups/global/AllUsers", 
                                            DisplayName = Properties.Resources.AllUsers,
                                        },
                                    new S3Grantee
                                        {
                                            Uri = "http://acs.amazonaws.com/groups/s3/LogDelivery", 
                                            DisplayName = Properties.Resources.LogDelivery,
                                        },
                                };

                            foreach (S3Grantee grantee in wellKnownGrantees)
                            {
                                IEnumerable<S3Grant> grants = acl.Grants.Where(x => grantee.Equals(x.Grantee));
                                if (grants.Any())
                                {
                                    allGrants.AddRange(grants.Select(x => new S3Grant(grantee) { Permission = x.Permission }));
                                }
                                else
                                {
                                    allGrants.Add(new S3Grant(grantee) { Permission = S3Permission.None });
                                }
                            }

                            // Grants for any other grantee are appended unchanged. Array.IndexOf
                            // compares through the grantee's equality, so a grant whose grantee
                            // matches a well-known grantee is not added twice.
                            foreach (S3Grant grant in acl.Grants)
                            {
                                if (Array.IndexOf(wellKnownGrantees, grant.Grantee) < 0)
                                {
                                    allGrants.Add(grant);
                                }
                            }

                            // Because the four well-known grantees are always present, Items[0]
                            // exists. The first item is selected only if the user is still on this
                            // tab when loading finishes.
                            AddGrantees(allGrants);

                            if (tabControl.SelectedTab == securityTabPage)
                            {
                                granteesListView.Items[0].Selected = true;
                                granteesListView.Focus();
                            }
                        }
                    }
                    finally
                    {
                        // Whether loading succeeded or failed, the controls are re-enabled. A
                        // read-only model keeps Add disabled and makes the grid read-only. Remove
                        // stays disabled until a removable grantee is selected.
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                            granteesListView.Enabled = permissionsDataGridView.Enabled = true;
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
                    TaskDialogMessageBox.Show(this, string.Format(S3Resources.CannotRetrievePermissions, ExceptionHelper.GetExceptionMessage(ex)), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void permissionsDataGridView_RowPrePaint(object sender, DataGridViewRowPrePaintEventArgs e)
        {
            // Stops the grid from drawing the focus rectangle on rows.
            e.PaintParts &= ~DataGridViewPaintParts.Focus;
        }

        private void permissionsDataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the current permission row. Setting IsSelected raises the row's
            // SelectedChanged, so the FullControl rules in BindPermissions apply. The grid is then
            // marked as edited, the row repainted, and the model flagged as modified. The key is
            // consumed even when the model is read-only, so the grid's own handling cannot toggle
            // the checkbox.
            if (e.KeyData == Keys.Space)
            {
                if (!Controller.Model.IsReadOnly && permissionsDataGridView.CurrentCell != null && permissionsDataGridView.CurrentRow != null)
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

        private void permissionsDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (!Controller.Model.IsReadOnly)
            {
                // EndEdit pushes the clicked checkbox value into the bound S3AclItem before the
                // grid is marked as edited and the model as modified.
                permissionsDataGridView.EndEdit();
                permissionsDataGridView.Tag = new object();

                Controller.Model.IsModified = true;
            }
        }

        private void granteesListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Before rebinding, pending edits are committed for the grantee stored in the list's
            // Tag, which is the previously bound grantee. The grid's dirty mark is then cleared.
            if (!Controller.Model.IsReadOnly && permissionsDataGridView.Tag != null)
            {
                var grantee = (S3Grantee)granteesListView.Tag;
                if (grantee != null)
                {
                    CommitPermissions(grantee, (IEnumerable<S3AclItem>)permissionsDataGridView.DataSource);
                }

                permissionsDataGridView.Tag = null;
            }

            if (granteesListView.SelectedItems.Count > 0)
            {
                var grantee = (S3Grantee)granteesListView.SelectedItems[0].Tag;

                S3AccessControlPolicy acl = Controller.Model.Acl;
                // The grid is rebound from the model's current ACL, so it reflects the edits just
                // committed. A grantee added through the Add button has no grants yet, so all its
                // rows start unchecked.
                BindPermissions(acl.Grants.Where(x => grantee.Equals(x.Grantee)));

                granteesListView.Tag = grantee;

                // Remove is enabled only in an editable model, for grantees identified without a
                // Uri, excluding the owner. The owner's id is compared case-insensitively with the
                // invariant culture.
                removeGranteeButton.Enabled = !Controller.Model.IsReadOnly && string.IsNullOrEmpty(grantee.Uri) &&
                    !string.Equals(grantee.CanonicalUser, acl.Owner.Id, StringComparison.InvariantCultureIgnoreCase);
            }
            else
            {
                // With nothing selected, the bound grantee and the grid data are cleared, so a
                // later commit has nothing to apply.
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
                        // taken as a canonical user id. The typed text is also used as the display
                        // name.
                        S3Grantee s3Grantee = grantee.Contains('@') ?
                            new S3Grantee
                                {
                                    EmailAddress = grantee,
                                    DisplayName = grantee,
                                } :
                            new S3Grantee
                                {
                                    CanonicalUser = grantee,
                                    DisplayName = grantee,
                                };

                        granteesListView.Items.Add(new ListViewItem(s3Grantee.DisplayName)
                            {
                                ImageIndex = 0,
                                Tag = s3Grantee,
                            });

                        // Selecting the new row triggers the selection handler, which commits
                        // edits for the previous grantee and binds empty permissions. The new
                        // grantee enters the ACL only once a permission is checked and committed.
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
                var grantee = (S3Grantee)granteesListView.SelectedItems[0].Tag;
                // The confirmation text formats the grantee object itself, so its string form
                // decides what the user sees.
                if (grantee != null &&
                    TaskDialogMessageBox.Show(
                            this,
                            string.Format(Properties.Resources.RemoveGrantee, grantee),
                            Properties.Resources.CloudXplorer,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    // The row is removed first. CommitPermissions is then called with null, which
                    // strips every grant this grantee holds from the model's ACL.
                    granteesListView.Items.Remove(granteesListView.SelectedItems[0]);
                    CommitPermissions(grantee, null);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the components container, and with it the image list, only on an explicit
            // Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-style layout. It wires every event handler used above, binds the grid columns
        /// to the S3AclItem properties "Description" and "IsSelected", and sets KeyPreview so the
        /// form sees Escape before child controls do.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(FolderPropertiesForm));
            var permissionNameCellStyle = new DataGridViewCellStyle();
            defaultAttrContentDispositionTextBox = new TextBox();
            defaultAttrCacheControlTextBox = new TextBox();
            defaultAttrContentLanguageTextBox = new TextBox();
            defaultAttrContentEncodingTextBox = new TextBox();
            defaultAttrContentTypeTextBox = new TextBox();
            typeTextBox = new TextBox();
            urlTextBox = new TextBox();
            sizeTextBox = new TextBox();
            tabControl = new TabControl();
            generalTabPage = new TabPage();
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
            defaultAttrsTabPage = new TabPage();
            applyButton = new Button();
            var okButton = new Button();
            var cancelButton = new Button();
            var typeLabel = new Label();
            var urlLabel = new Label();
            var sizeLabel = new Label();
            var defaultAttrsGroupBox = new GroupBox();
            var defaultAttrContentDispositionLabel = new Label();
            var defaultAttrCacheControlLabel = new Label();
            var defaultAttrContentLanguageLabel = new Label();
            var defaultAttrContentEncodingLabel = new Label();
            var defaultAttrContentTypeLabel = new Label();
            var permissionsLabel = new Label();
            var granteeColumnHeader = new ColumnHeader();
            var imageList = new ImageList(components);
            defaultAttrsGroupBox.SuspendLayout();
            tabControl.SuspendLayout();
            generalTabPage.SuspendLayout();
            ((ISupportInitialize)pictureBox).BeginInit();
            securityTabPage.SuspendLayout();
            ((ISupportInitialize)permissionsDataGridView).BeginInit();
            defaultAttrsTabPage.SuspendLayout();
            SuspendLayout();

            // okButton
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;

            // cancelButton
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;

            // typeLabel
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";

            // urlLabel
            resources.ApplyResources(urlLabel, "urlLabel");
            urlLabel.Name = "urlLabel";

            // sizeLabel
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";

            // defaultAttrsGroupBox
            defaultAttrsGroupBox.Controls.Add(defaultAttrContentDispositionTextBox);
            defaultAttrsGroupBox.Controls.Add(defaultAttrContentDispositionLabel);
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

            // defaultAttrContentDispositionTextBox
            resources.ApplyResources(defaultAttrContentDispositionTextBox, "defaultAttrContentDispositionTextBox");
            defaultAttrContentDispositionTextBox.Name = "defaultAttrContentDispositionTextBox";

            // defaultAttrContentDispositionLabel
            resources.ApplyResources(defaultAttrContentDispositionLabel, "defaultAttrContentDispositionLabel");
            defaultAttrContentDispositionLabel.Name = "defaultAttrContentDispositionLabel";

            // defaultAttrCacheControlTextBox
            resources.ApplyResources(defaultAttrCacheControlTextBox, "defaultAttrCacheControlTextBox");
            defaultAttrCacheControlTextBox.Name = "defaultAttrCacheControlTextBox";

            // defaultAttrCacheControlLabel
            resources.ApplyResources(defaultAttrCacheControlLabel, "defaultAttrCacheControlLabel");
            defaultAttrCacheControlLabel.Name = "defaultAttrCacheControlLabel";

            // defaultAttrContentLanguageTextBox
            resources.ApplyResources(defaultAttrContentLanguageTextBox, "defaultAttrContentLanguageTextBox");
            defaultAttrContentLanguageTextBox.Name = "defaultAttrContentLanguageTextBox";

            // defaultAttrContentLanguageLabel
            resources.ApplyResources(defaultAttrContentLanguageLabel, "defaultAttrContentLanguageLabel");
            defaultAttrContentLanguageLabel.Name = "defaultAttrContentLanguageLabel";

            // defaultAttrContentEncodingTextBox
            resources.ApplyResources(defaultAttrContentEncodingTextBox, "defaultAttrContentEncodingTextBox");
            defaultAttrContentEncodingTextBox.Name = "defaultAttrContentEncodingTextBox";

            // defaultAttrContentEncodingLabel
            resources.ApplyResources(defaultAttrContentEncodingLabel, "defaultAttrContentEncodingLabel");
            defaultAttrContentEncodingLabel.Name = "defaultAttrContentEncodingLabel";

            // defaultAttrContentTypeTextBox
            resources.ApplyResources(defaultAttrContentTypeTextBox, "defaultAttrContentTypeTextBox");
            defaultAttrContentTypeTextBox.Name = "defaultAttrContentTypeTextBox";

            // defaultAttrContentTypeLabel
            resources.ApplyResources(defaultAttrContentTypeLabel, "defaultAttrContentTypeLabel");
            defaultAttrContentTypeLabel.Name = "defaultAttrContentTypeLabel";

            // permissionsLabel
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";

            // granteeColumnHeader
            resources.ApplyResources(granteeColumnHeader, "granteeColumnHeader");

            // imageList
            imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "");
            imageList.Images.SetKeyName(1, "");

            // typeTextBox
            typeTextBox.BackColor = SystemColors.Window;
            typeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(typeTextBox, "typeTextBox");
            typeTextBox.Name = "typeTextBox";
            typeTextBox.ReadOnly = true;

            // urlTextBox
            resources.ApplyResources(urlTextBox, "urlTextBox");
            urlTextBox.BackColor = SystemColors.Window;
            urlTextBox.BorderStyle = BorderStyle.None;
            urlTextBox.Name = "urlTextBox";
            urlTextBox.ReadOnly = true;
            urlTextBox.KeyDown += urlTextBox_KeyDown;

            // sizeTextBox
            sizeTextBox.BackColor = SystemColors.Window;
            sizeTextBox.BorderStyle = BorderStyle.None;
            resources.ApplyResources(sizeTextBox, "sizeTextBox");
            sizeTextBox.Name = "sizeTextBox";
            sizeTextBox.ReadOnly = true;

            // tabControl
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Controls.Add(generalTabPage);
            tabControl.Controls.Add(securityTabPage);
            tabControl.Controls.Add(defaultAttrsTabPage);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Selected += tabControl_Selected;

            // generalTabPage
            generalTabPage.Controls.Add(sizeTextBox);
            generalTabPage.Controls.Add(typeTextBox);
            generalTabPage.Controls.Add(urlTextBox);
            generalTabPage.Controls.Add(headersButton);
            generalTabPage.Controls.Add(sizeLabel);
            generalTabPage.Controls.Add(urlLabel);
            generalTabPage.Controls.Add(typeLabel);
            generalTabPage.Controls.Add(nameTextBox);
            generalTabPage.Controls.Add(pictureBox);
            resources.ApplyResources(generalTabPage, "generalTabPage");
            generalTabPage.Name = "generalTabPage";
            generalTabPage.UseVisualStyleBackColor = true;

            // headersButton
            resources.ApplyResources(headersButton, "headersButton");
            headersButton.Name = "headersButton";
            headersButton.UseVisualStyleBackColor = true;
            headersButton.Click += headersButton_Click;

            // nameTextBox
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.BackColor = SystemColors.Window;
            nameTextBox.Name = "nameTextBox";
            nameTextBox.ReadOnly = true;

            // pictureBox
            resources.ApplyResources(pictureBox, "pictureBox");
            pictureBox.Name = "pictureBox";
            pictureBox.TabStop = false;

            // securityTabPage
            securityTabPage.Controls.Add(permissionsDataGridView);
            securityTabPage.Controls.Add(permissionsLabel);
            securityTabPage.Controls.Add(removeGranteeButton);
            securityTabPage.Controls.Add(addGranteeButton);
            securityTabPage.Controls.Add(granteesListView);
            resources.ApplyResources(securityTabPage, "securityTabPage");
            securityTabPage.Name = "securityTabPage";
            securityTabPage.UseVisualStyleBackColor = true;

            // permissionsDataGridView
            permissionsDataGridView.AllowUserToAddRows = false;
            permissionsDataGridView.AllowUserToDeleteRows = false;
            permissionsDataGridView.AllowUserToOrderColumns = true;
            permissionsDataGridView.AllowUserToResizeColumns = false;
            permissionsDataGridView.AllowUserToResizeRows = false;
            resources.ApplyResources(permissionsDataGridView, "permissionsDataGridView");
            permissionsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            permissionsDataGridView.BackgroundColor = SystemColors.Window;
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

            // permissionNameColumn
            permissionNameColumn.DataPropertyName = "Description";
            permissionNameCellStyle.Padding = new Padding(10, 0, 0, 0);
            permissionNameColumn.DefaultCellStyle = permissionNameCellStyle;
            resources.ApplyResources(permissionNameColumn, "permissionNameColumn");
            permissionNameColumn.Name = "permissionNameColumn";
            permissionNameColumn.ReadOnly = true;

            // permissionEnabledColumn
            permissionEnabledColumn.DataPropertyName = "IsSelected";
            permissionEnabledColumn.FillWeight = 20F;
            resources.ApplyResources(permissionEnabledColumn, "permissionEnabledColumn");
            permissionEnabledColumn.Name = "permissionEnabledColumn";

            // removeGranteeButton
            resources.ApplyResources(removeGranteeButton, "removeGranteeButton");
            removeGranteeButton.Name = "removeGranteeButton";
            removeGranteeButton.UseVisualStyleBackColor = true;
            removeGranteeButton.Click += removeGranteeButton_Click;

            // addGranteeButton
            resources.ApplyResources(addGranteeButton, "addGranteeButton");
            addGranteeButton.Name = "addGranteeButton";
            addGranteeButton.UseVisualStyleBackColor = true;
            addGranteeButton.Click += addGranteeButton_Click;

            // granteesListView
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

            // defaultAttrsTabPage
            defaultAttrsTabPage.Controls.Add(defaultAttrsGroupBox);
            resources.ApplyResources(defaultAttrsTabPage, "defaultAttrsTabPage");
            defaultAttrsTabPage.Name = "defaultAttrsTabPage";
            defaultAttrsTabPage.UseVisualStyleBackColor = true;

            // applyButton
            resources.ApplyResources(applyButton, "applyButton");
            applyButton.Name = "applyButton";
            applyButton.UseVisualStyleBackColor = true;
            applyButton.Click += applyButton_Click;

            // FolderPropertiesForm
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
            Name = "FolderPropertiesForm";
            ShowIcon = false;
            Load += PropertiesForm_Load;
            KeyDown += PropertiesForm_KeyDown;
            defaultAttrsGroupBox.ResumeLayout(false);
            defaultAttrsGroupBox.PerformLayout();
            tabControl.ResumeLayout(false);
            generalTabPage.ResumeLayout(false);
            generalTabPage.PerformLayout();
            ((ISupportInitialize)pictureBox).EndInit();
            securityTabPage.ResumeLayout(false);
            securityTabPage.PerformLayout();
            ((ISupportInitialize)permissionsDataGridView).EndInit();
            defaultAttrsTabPage.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
