/*
 * Shows a modal properties dialog for one or more blob storage items, keeping all values in the
 * model of a BlobPropertiesController. Load fills the General tab from the model, removes the tabs
 * the controller says to hide, ties the snapshot list view to model.Snapshots, and starts the size
 * calculation and the default-attribute lookup in the background. The policies, metadata and
 * snapshot tabs load on first selection, and TabPage.Tag records that a load has started. Edits
 * reach the model through event handlers and CommitData. OK and Apply then call
 * Controller.SaveModel, guarded by m_savingInProgress. After each await, handlers check IsDisposed
 * before touching controls, because the dialog can close while remote calls are still running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Mount;
using TalraRo.CloudXplorer.WindowsAzure;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// Each form creates its own controller in the constructor and disposes that controller's model
    /// in Dispose, so one instance serves a single set of items for its whole life.
    /// </summary>
    internal class BlobPropertiesForm : Form
    {
        /// <summary>
        /// Set at the start of an OK or Apply save and cleared in that save's finally block, but
        /// only if the form is still alive. okButton_Click, applyButton_Click and
        /// cancelButton_Click all read it.
        /// </summary>
        private bool m_savingInProgress;

        /// <summary>
        /// Owns designer components that are not controls, such as snapshotsImageList. Dispose
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage policiesTabPage;
        private System.Windows.Forms.TabPage metaDataTabPage;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.DataGridView metaDataGridView;
        /// <summary>
        /// Metadata keys column. CommitData reads it as Cells[0].
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Property;
        /// <summary>
        /// Metadata values column. CommitData reads it as Cells[1].
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
        /// <summary>
        /// Its three items are in ContainerAccessControl order, so the selected index converts
        /// directly to and from the model's ACL value.
        /// </summary>
        private System.Windows.Forms.ComboBox aclComboBox;
        private System.Windows.Forms.Button policiesButton;
        private System.Windows.Forms.TabPage snapshotsTabPage;
        /// <summary>
        /// Rows stay in the same order as Controller.Model.Snapshots. Its Tag is a flag that is set
        /// only while snapshots are being deleted.
        /// </summary>
        private System.Windows.Forms.ListView snapshotsListView;
        private System.Windows.Forms.Button deleteSnapshotButton;
        private System.Windows.Forms.Button createSnapshotButton;
        private System.Windows.Forms.Button signaturesButton;
        private System.Windows.Forms.Button advancedButton;
        /// <summary>
        /// Holds image 0, which every snapshot row uses.
        /// </summary>
        private System.Windows.Forms.ImageList snapshotsImageList;
        private System.Windows.Forms.Button promoteSnapshotButton;
        private System.Windows.Forms.TextBox urlTextBox;
        private System.Windows.Forms.TabPage defaultAttrsTabPage;
        private System.Windows.Forms.TextBox defaultAttrCacheControlTextBox;
        private System.Windows.Forms.TextBox defaultAttrContentLanguageTextBox;
        private System.Windows.Forms.TextBox defaultAttrContentEncodingTextBox;
        private System.Windows.Forms.TextBox defaultAttrContentTypeTextBox;
        /// <summary>
        /// Opened below moreSnapshotButton. It holds the copy and download items, which
        /// EnableSnapshotButtons turns on and off.
        /// </summary>
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.Button moreSnapshotButton;
        private System.Windows.Forms.MenuItem downloadSnapshotMenuItem;
        private System.Windows.Forms.MenuItem copySnapshotMenuItem;
        /// <summary>
        /// These read-only boxes are filled from the model in Load. modifiedTextBox and etagTextBox
        /// are refreshed after Apply and after a promote, and sizeTextBox is filled by the
        /// background length calculation.
        /// </summary>
        private System.Windows.Forms.TextBox blobTextBox;
        private System.Windows.Forms.TextBox etagTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox leaseStateTextBox;
        private System.Windows.Forms.TextBox leaseStatusTextBox;
        private System.Windows.Forms.TextBox defaultAttrContentDispositionTextBox;
        private System.Windows.Forms.TextBox encryptionTextBox;

        /// <summary>
        /// Set once in the constructor. Its Model is the state that every handler in the form reads
        /// and writes.
        /// </summary>
        public BlobPropertiesController Controller { get; private set; }

        /// <summary>
        /// Later handlers read Controller.Model.Items[0], so the model must hold at least one item.
        /// </summary>
        public BlobPropertiesForm(ICloudItem[] items)
        {
            // InitializeComponent must run before FormHelper.Init so that the controls exist.
            InitializeComponent();
            FormHelper.Init(this);
            // The controller is created after the controls, so no code in InitializeComponent can
            // use it. The Load handler is the first code that reads it.
            Controller = new BlobPropertiesController(items);
        }

        // Conditionally enables/disables controls related to managing snapshots
        private void EnableSnapshotButtons(bool enable)
        {
            // Passing false turns off every snapshot action while a remote call runs. Passing true
            // works out each action from IsReadOnly and the current selection.
            bool isReadOnly = Controller.Model.IsReadOnly;

            // Label editing follows the read-only state regardless of the enable argument.
            snapshotsListView.LabelEdit = !isReadOnly;

            if (enable)
            {
                // For example, a writable model with two rows selected gets create, delete, copy
                // and download on and promote off. A read-only model with one row selected gets
                // only copy and download.
                createSnapshotButton.Enabled = !isReadOnly;
                // Copy and download only read snapshots, so they ignore IsReadOnly and need just
                // one or more selected items.
                downloadSnapshotMenuItem.Enabled = copySnapshotMenuItem.Enabled = snapshotsListView.SelectedIndices.Count > 0;
                deleteSnapshotButton.Enabled = !isReadOnly && snapshotsListView.SelectedIndices.Count > 0;
                // Promote works on a single snapshot. promoteButton_Click reads SelectedIndices[0]
                // and relies on this rule.
                promoteSnapshotButton.Enabled = !isReadOnly && snapshotsListView.SelectedIndices.Count == 1;
            }
            else
            {
                // moreSnapshotButton is not disabled here. It still opens the menu, but both of
                // its items are off.
                createSnapshotButton.Enabled = deleteSnapshotButton.Enabled = promoteSnapshotButton.Enabled = false;
                downloadSnapshotMenuItem.Enabled = copySnapshotMenuItem.Enabled = false;
            }
        }

        /// <summary>
        /// Always appends the new row at the end of the list. snapshot.Snapshot.Value is read
        /// without a null check, so every snapshot passed in must carry a snapshot time.
        /// </summary>
        private void AddSnapshotListViewItem(BlobProperties snapshot)
        {
            // Snapshots are grouped by their UTC date against today's UTC date. The resource
            // strings Today, Yesterday and Older are the keys of the groups InitializeComponent
            // builds.
            string groupKey = snapshot.Snapshot.Value.Date == DateTime.UtcNow.Date ? Properties.Resources.Today :
                    (snapshot.Snapshot.Value.Date == DateTime.UtcNow.Date.AddDays(-1) ? Properties.Resources.Yesterday : Properties.Resources.Older);

            // Suppose today's UTC date is D. A snapshot dated D goes to Today and one dated D
            // minus one day goes to Yesterday. Every other date, earlier or later, goes to Older.
            var item = new ListViewItem
            {
                Text = snapshot.ToString(),
                Group = snapshotsListView.Groups[groupKey],
                ImageIndex = 0
            };

            snapshotsListView.Items.Add(item);
        }

        // Conditionally enables/disables controls
        private void EnableControls(bool enable)
        {
            // Called with false before a save and with true after it. The ACL box, the grid and
            // the policies button follow enable directly, whatever the controller allows.
            if (enable)
            {
                // Both buttons depend on what the controller allows. They are not simply switched
                // on by enable.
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

        // Commits data from window into model properties
        private void CommitData()
        {
            // Only the grid and the attribute tab are read here. The ACL and the policies already
            // reach the model through their own handlers.
            BlobPropertiesModel model = Controller.Model;

            // A non-null Tag means the user edited or deleted a metadata row. Only then is the
            // model's metadata replaced. Otherwise the loaded values are left as they were,
            // including when the tab was never opened.
            if (metaDataGridView.Tag != null)
            {
                // A new collection replaces the whole metadata set, so rows removed from the grid
                // also disappear from the model.
                var metadata = new NameValueCollection();

                foreach (DataGridViewRow row in metaDataGridView.Rows)
                {
                    // The cells hold strings, either typed into the grid or added by the metadata
                    // load, and the cast expects no other type.
                    var key = (string)row.Cells[0].Value;
                    var val = (string)row.Cells[1].Value;

                    // A row is skipped when its key or its value is empty, so clearing either cell
                    // removes that entry. The new-row placeholder has null cells and is skipped
                    // the same way.
                    if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(val))
                    {
                        // Spaces in keys become underscores, so "my key" is stored as "my_key".
                        // NameValueCollection.Add merges duplicate keys: keys "a"=1 and "a"=2
                        // become a single "a" with "1,2".
                        metadata.Add(key.Replace(' ', '_'), val);
                    }
                }

                model.Metadata = metadata;
            }

            // Default attributes are committed only when their tab is shown. A hidden tab's text
            // boxes must not overwrite the model.
            if (tabControl.TabPages.Contains(defaultAttrsTabPage))
            {
                // Trim strips surrounding spaces, so a box holding only spaces commits an empty
                // string.
                model.DefAttrContentType = defaultAttrContentTypeTextBox.Text.Trim();
                model.DefAttrContentEncoding = defaultAttrContentEncodingTextBox.Text.Trim();
                model.DefAttrContentLanguage = defaultAttrContentLanguageTextBox.Text.Trim();
                model.DefAttrCacheControl = defaultAttrCacheControlTextBox.Text.Trim();
                model.DefAttrContentDisposition = defaultAttrContentDispositionTextBox.Text.Trim();
            }
        }

        /// <summary>
        /// Everything before the first await runs during Load itself. The rest of the method
        /// resumes later on the UI thread, after the default-attribute lookup finishes.
        /// </summary>
        private async void PropertiesForm_Load(object sender, EventArgs e)
        {
            BlobPropertiesModel model = Controller.Model;

            // The item name is added after the designer caption, giving "caption - name".
            Text += " - " + model.Name;
            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            modifiedTextBox.Text = model.LastModified;
            etagTextBox.Text = model.ETag;
            blobTextBox.Text = model.BlobType;
            leaseStatusTextBox.Text = model.LeaseStatus;
            leaseStateTextBox.Text = model.LeaseState;
            encryptionTextBox.Text = model.Encryption;

            // Tabs are removed rather than hidden. tabControl_Selected never fires for a removed
            // page, and CommitData uses TabPages.Contains to tell whether the attribute tab is
            // still there.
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

            // The ListChanged handler is attached only when the snapshot tab remains, so
            // snapshotsListView is never updated for a hidden tab.
            if (Controller.ShouldHideSnapshotTab())
            {
                tabControl.TabPages.Remove(snapshotsTabPage);
            }
            else
            {
                // Hook events

                ListViewHelper.SetupTheme(snapshotsListView);

                // The list view mirrors model.Snapshots position for position. Add, delete and
                // reset events are applied at the same index, which the delete and label edit
                // handlers rely on.
                model.Snapshots.ListChanged += (s, ee) =>
                {
                    // Other change kinds, such as ItemChanged or ItemMoved, are ignored and leave
                    // the list view unchanged.
                    switch (ee.ListChangedType)
                    {
                        case ListChangedType.ItemAdded:
                            // The snapshot is read from position NewIndex, and its row is added at
                            // the end of the list.
                            AddSnapshotListViewItem(Controller.Model.Snapshots[ee.NewIndex]);
                            break;

                        case ListChangedType.ItemDeleted:
                            // For ItemDeleted, NewIndex holds the position the item was removed
                            // from.
                            snapshotsListView.Items.RemoveAt(ee.NewIndex);
                            break;

                        case ListChangedType.Reset:
                            // BeginUpdate and EndUpdate stop the list redrawing for every item
                            // during the rebuild. The finally block makes sure drawing resumes
                            // even if adding an item throws.
                            snapshotsListView.BeginUpdate();

                            try
                            {
                                snapshotsListView.Items.Clear();

                                // Rows are rebuilt in model order, which restores the
                                // position-for-position match with model.Snapshots.
                                foreach (BlobProperties snap in model.Snapshots)
                                {
                                    AddSnapshotListViewItem(snap);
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

            // These two match what EnableControls(true) would set, without touching the ACL box,
            // the grid or the policies button, which keep their current state until their tabs
            // load.
            advancedButton.Enabled = Controller.CanChangeProperties();
            signaturesButton.Enabled = Controller.CanBuildSharedAccessSignature();

            // The icon is turned into a new Bitmap here, and PropertiesForm_FormClosed disposes
            // it.
            var icon = model.Icon;

            if (icon != null)
            {
                pictureBox.Image = icon.ToBitmap();
            }

            // Apply becomes enabled the first time the model reports a change. Only a successful
            // Apply disables it again.
            model.PropertyChanged += delegate(object s, EventArgs args)
            {
                if (model.IsModified)
                {
                    applyButton.Enabled = true;
                }
            };

            // BeginInvoke runs the size calculation after Load returns, so the dialog appears
            // first. The second delegate lets the controller check whether the form has closed.
            // The first delegate checks IsDisposed again before touching the text box.
            this.BeginInvoke((MethodInvoker)(async () =>
            {
                // Load does not await this posted lambda, so the default-attribute lookup below is
                // not held up by the size calculation.
                await Controller.CalcLength(() =>
                {
                    if (!IsDisposed)
                        sizeTextBox.Text = model.Length;
                },
                () => IsDisposed);
            }));

            // Default attributes are read for the first item only, even when several items are
            // selected.
            var item = model.Items[0];

            // Task.Run moves the item creation and the attribute lookup onto a thread-pool thread.
            // The await resumes on the UI thread, so the control writes below run on the correct
            // thread.
            var attrs = await Task.Run(() =>
                IoC.Resolve<DefaultAttributesManager>().Get(
                    IoC.Resolve<ICloudItemFactory>(StorageAccountType.AzureBlobs).CreateItem(item)));

            // The form can be closed while the background lookup runs. Every await in this class
            // is followed by an IsDisposed check before any control is touched.
            if (IsDisposed)
                return;

            // When no attributes come back, the text boxes keep their designer defaults.
            if (attrs != null)
            {
                // The values are loaded into the model first, and the text boxes are then filled
                // from the model rather than from attrs, so they show exactly what the model
                // holds.
                model.SetDefAttrContentType(attrs.ContentType);
                model.SetDefAttrContentEncoding(attrs.ContentEncoding);
                model.SetDefAttrContentLanguage(attrs.ContentLanguage);
                model.SetDefAttrCacheControl(attrs.CacheControl);
                model.SetDefAttrContentDisposition(attrs.ContentDisposition);

                defaultAttrContentTypeTextBox.Text = model.DefAttrContentType;
                defaultAttrContentEncodingTextBox.Text = model.DefAttrContentEncoding;
                defaultAttrContentLanguageTextBox.Text = model.DefAttrContentLanguage;
                defaultAttrCacheControlTextBox.Text = model.DefAttrCacheControl;
                defaultAttrContentDispositionTextBox.Text = model.DefAttrContentDisposition;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel and Escape are ignored while a save is in progress, so the dialog cannot
            // close mid-save.
            if (!m_savingInProgress)
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Runs the same guarded save as applyButton_Click and then closes the dialog. If the save
        /// fails, it shows the error and the dialog stays open.
        /// </summary>
        private async void okButton_Click(object sender, EventArgs e)
        {
            // The flag stops a second OK or Apply from starting another save while one is pending.
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;
                // Disabling first stops the user from changing the ACL, the grid or the policies
                // while the save is awaited.
                EnableControls(false);

                // Send data from form into model
                CommitData();

                try
                {
                    // The cursor is set inside the outer try, so the inner finally restores it
                    // whether the save succeeds or fails.
                    Cursor = Cursors.WaitCursor;

                    try
                    {
                        await Controller.SaveModel();

                        // Returning here still runs the finally block, which then skips its work
                        // because the form is disposed.
                        if (IsDisposed)
                            return;
                    }
                    finally
                    {
                        // State is restored only on a live form. After disposal, the controls can
                        // no longer be used.
                        if (!IsDisposed)
                        {
                            m_savingInProgress = false;
                            EnableControls(true);
                            Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // The inner finally has already run at this point, so on a live form the
                    // controls are enabled again before the error box appears.
                    if (IsDisposed)
                        return;

                    TaskDialogMessageBox.Show(
                        this, 
                        String.Format(Properties.Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(exc)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    return;
                }

                DialogResult = System.Windows.Forms.DialogResult.Cancel;
                Close();
            }
        }

        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set on the form, so Escape reaches this handler even when a child
            // control has focus.
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                // Marking the key handled stops Escape from reaching the focused control.
                // cancelButton_Click decides whether the form closes.
                e.Handled = true;
            }
        }

        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Picture box image

            if (pictureBox.Image != null)
            {
                // The bitmap was created from the model icon in Load, so this form is responsible
                // for disposing it.
                pictureBox.Image.Dispose();
            }
        }

        /// <summary>
        /// Runs the same guarded save as okButton_Click, but the dialog stays open. The modified
        /// time and ETag are refreshed from the model after the save.
        /// </summary>
        private async void applyButton_Click(object sender, EventArgs e)
        {
            if (!m_savingInProgress)
            {
                m_savingInProgress = true;
                EnableControls(false);

                // Send data from form into model
                CommitData();

                try
                {
                    Cursor = Cursors.WaitCursor;

                    try
                    {
                        await Controller.SaveModel();

                        if (IsDisposed)
                            return;

                        // Apply is turned off after a successful save. The PropertyChanged
                        // delegate from Load turns it back on at the next change that leaves
                        // IsModified true.
                        applyButton.Enabled = false;
                        modifiedTextBox.Text = Controller.Model.LastModified;
                        etagTextBox.Text = Controller.Model.ETag;

                        // Clearing the flag lets the next Apply leave the metadata alone unless
                        // the grid is edited again.
                        metaDataGridView.Tag = null;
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
                catch (Exception exc)
                {
                    if (IsDisposed)
                        return;

                    TaskDialogMessageBox.Show(
                        this,
                        String.Format(Properties.Error.CannotSaveProperties, ExceptionHelper.GetExceptionMessage(exc)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        private void aclComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // An index of -1 means no item is selected, and in that case the model is left alone.
            if (aclComboBox.SelectedIndex >= 0)
            {
                // The combo box index is cast directly to ContainerAccessControl. The order of the
                // three resource items must match the enum values. The reverse cast is at the ACL
                // load below.
                Controller.Model.ContainerAcl = (ContainerAccessControl)aclComboBox.SelectedIndex;
            }
        }

        /// <summary>
        /// All three lazily loaded tabs follow one pattern. Return if Tag is set, otherwise set
        /// Tag, disable the tab's controls, await the controller load for Items[0], then re-enable
        /// the controls after an IsDisposed check. Other tabs need no load here.
        /// </summary>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage == policiesTabPage)
            {
                if (e.TabPage.Tag != null) // If lookup has been done, exit
                {
                    return;
                }

                // The Tag is set before the await, so selecting the tab again during the load does
                // not start a second load. Each catch block resets it to null, so the next
                // selection retries after a failure.
                e.TabPage.Tag = new Object();

                aclComboBox.Enabled = policiesButton.Enabled = false;
                try
                {
                    // The AppStarting cursor signals background work while the rest of the form
                    // stays usable.
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // The first item is cast to Container. If it is not one, the cast throws
                        // inside the try, and the catch resets Tag and reports the error.
                        await Controller.LoadPermissionsAsync((Container)Controller.Model.Items[0]);

                        if (IsDisposed)
                            return;

                        // Setting SelectedIndex raises aclComboBox_SelectedIndexChanged. That
                        // writes the same value back into the model.
                        aclComboBox.SelectedIndex = (int)Controller.Model.ContainerAcl;
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            Cursor = Cursors.Default;
                            policiesButton.Enabled = true;
                            // The ACL stays disabled for read-only models. The policies button is
                            // still enabled because the policy dialog receives IsReadOnly itself.
                            aclComboBox.Enabled = !Controller.Model.IsReadOnly;
                        }
                    }
                }
                catch (Exception exc)
                {
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(
                        this,
                        String.Format(Properties.Error.CannotRetrieveContainerPermissions, ExceptionHelper.GetExceptionMessage(exc)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (e.TabPage == metaDataTabPage)
            {
                if (e.TabPage.Tag != null) // If lookup has been done, exit
                {
                    return;
                }

                e.TabPage.Tag = new Object();

                metaDataGridView.Enabled = false;

                // For read-only models, the grid allows neither edits nor row deletion, so neither
                // change handler can mark the model as modified.
                if (Controller.Model.IsReadOnly)
                {
                    metaDataGridView.ReadOnly = true;
                    metaDataGridView.AllowUserToDeleteRows = false;
                }

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // Metadata is loaded for the first item only and stored in
                        // Controller.Model.Metadata. CommitData replaces it later only if the grid
                        // was edited.
                        await Controller.LoadMetadataAsync(Controller.Model.Items[0]);

                        if (IsDisposed)
                            return;

                        metaDataGridView.Enabled = true;

                        var metaData = Controller.Model.Metadata;

                        if (metaData != null)
                        {
                            // There is one row per key. NameValueCollection's indexer joins
                            // multiple values for a key with commas, so such a key shows as a
                            // single row.
                            foreach (string key in metaData.Keys)
                            {
                                metaDataGridView.Rows.Add(key, metaData[key]);
                            }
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
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(
                        this,
                        String.Format(Properties.Error.CannotRetrieveMetadata, ExceptionHelper.GetExceptionMessage(exc)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            else if (e.TabPage == snapshotsTabPage)
            {
                if (e.TabPage.Tag != null) // If lookup has been done, exit
                {
                    return;
                }

                e.TabPage.Tag = new Object();

                snapshotsListView.Enabled = false;
                EnableSnapshotButtons(false);

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        // No rows are added here. They appear through the ListChanged handler from
                        // Load as model.Snapshots changes. This method only enables the view and
                        // its buttons.
                        await Controller.LoadSnapshotsAsync((Blob)Controller.Model.Items[0]);

                        if (IsDisposed)
                            return;

                        snapshotsListView.Enabled = true;
                        EnableSnapshotButtons(true);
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
                    if (IsDisposed)
                        return;

                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(
                        this,
                        String.Format(Properties.Error.CannotRetrieveSnapshots, ExceptionHelper.GetExceptionMessage(exc)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Only edits made while the grid is enabled count as changes. The grid stays disabled
            // while metadata is loading. RowIndex -1 is the header row and is ignored.
            if (e.RowIndex >= 0 && metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new Object();
                // Both steps are needed. Tag makes CommitData rebuild the metadata, and IsModified
                // is the flag the Load handler's PropertyChanged delegate checks before enabling
                // Apply.
                Controller.Model.IsModified = true;
            }
        }

        /// <summary>
        /// Deleting a row counts as an edit, just like changing a cell. A grid emptied by deletions
        /// therefore commits an empty metadata set.
        /// </summary>
        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            if (metaDataGridView.Enabled)
            {
                metaDataGridView.Tag = new Object();
                Controller.Model.IsModified = true;
            }
        }

        private void policiesButton_Click(object sender, EventArgs e)
        {
            // The policy dialog receives the current policies and the read-only flag. If it is
            // cancelled, the model keeps its policies.
            using (var dlg = new SharedAccessPolicyForm(Controller.Model.ContainerPolicies, Controller.Model.IsReadOnly))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // ToList copies the dialog's policies into a new list, so the model does not
                    // keep a reference to the dialog's collection.
                    Controller.Model.ContainerPolicies = dlg.Controller.Model.Policies.ToList();
                }
            }
        }

        private void snapshotsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Tag is non-null only while deleteSnapshotButton_Click is running. Each removed row
            // raises this event, so skipping it avoids refreshing the buttons once per row.
            if (snapshotsListView.Tag == null) // Prevent doing this twice when deleting snapshots
            {
                EnableSnapshotButtons(true);
            }
        }

        /// <summary>
        /// Also reached from the Insert key in snapshotsListView_KeyDown. Any row for the new
        /// snapshot arrives through the ListChanged handler, not from this method.
        /// </summary>
        private async void createSnapshotButton_Click(object sender, EventArgs e)
        {
            EnableSnapshotButtons(false);

            try
            {
                Cursor = Cursors.AppStarting;

                try
                {
                    await Controller.CreateSnapshotAsync((Blob)Controller.Model.Items[0]);
                }
                finally
                {
                    if (!IsDisposed)
                    {
                        EnableSnapshotButtons(true);
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception exc)
            {
                if (IsDisposed)
                    return;

                TaskDialogMessageBox.Show(
                    this,
                    String.Format(Properties.Error.CannotCreateSnapshot, ExceptionHelper.GetExceptionMessage(exc)),
                    Properties.Resources.CloudXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Also reached from the Delete key. The user must confirm before anything is removed.
        /// </summary>
        private async void deleteSnapshotButton_Click(object sender, EventArgs e)
        {
            if (TaskDialogMessageBox.Show(
                this,
                Properties.Resources.ReallyDeleteSnapshots,
                Properties.Resources.CloudXplorer,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // Sorting the indices in descending order means each removal leaves the positions
                // of the ones still to be removed unchanged. The last element is therefore the
                // lowest selected index. For example, selecting rows 2, 5 and 3 gives [5, 3, 2].
                var indices = snapshotsListView.SelectedIndices.Cast<int>().OrderByDescending(i => i).ToArray();

                EnableSnapshotButtons(false);
                // A non-null Tag acts as a flag that makes snapshotsListView_SelectedIndexChanged
                // skip its button refresh while the rows are being removed. The finally block
                // clears it and refreshes the buttons once at the end.
                snapshotsListView.Tag = new Object();
                this.Cursor = Cursors.AppStarting;

                try
                {
                    try
                    {
                        // The indices are list view positions. They match model.Snapshots because
                        // the ListChanged handler keeps the two aligned.
                        await Controller.DeleteSnapshotsAsync((Blob)Controller.Model.Items[0], indices);

                        if (IsDisposed)
                            return;

                        // Set selection (does not happen automatically)

                        if (indices[indices.Length - 1] > 0)
                        {
                            // Selection moves to the row just above the lowest deleted one.
                            // Deleting [5, 3, 2] selects row 1. If row 0 was deleted, no row is
                            // selected.
                            snapshotsListView.Items[indices[indices.Length - 1] - 1].Selected = true;
                        }
                    }
                    finally
                    {
                        if (!IsDisposed)
                        {
                            // Tag is cleared before the buttons are refreshed, so later selection
                            // changes update the buttons again.
                            snapshotsListView.Tag = null;
                            EnableSnapshotButtons(true);
                            Cursor = Cursors.Default;
                        }
                    }
                }
                catch (Exception exc)
                {
                    if (IsDisposed)
                        return;

                    TaskDialogMessageBox.Show(
                        this,
                        String.Format(Properties.Error.CannotDeleteSnapshots, ExceptionHelper.GetExceptionMessage(exc)),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        private void moreSnapshotButton_Click(object sender, EventArgs e)
        {
            // The menu opens at the button's lower-left corner, just below it.
            contextMenu.Show(moreSnapshotButton, new Point(0, moreSnapshotButton.Height));
        }

        private void snapshotsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled starts as true and is reset only in the default branch, so just the listed
            // keys are consumed.
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.Insert:
                    // The key shortcuts call the click handlers directly, so they follow the same
                    // Enabled rules as the buttons.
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

                case Keys.F2:
                    // F2 renaming follows LabelEdit, which is off for read-only models.
                    if ((snapshotsListView.FocusedItem != null) &&
                        (snapshotsListView.LabelEdit))
                    {
                        snapshotsListView.FocusedItem.BeginEdit();
                    }

                    break;

                default:
                    e.Handled = false;
                    break;
            }

        }

        private void advancedButton_Click(object sender, EventArgs e)
        {
            // The advanced dialog starts with the model's current content headers and the
            // read-only flag. If it is cancelled, the model is left as it was.
            BlobPropertiesModel model = Controller.Model;

            using (var dlg = new AdvancedBlobPropertiesForm(
                model.ContentType, model.ContentEncoding, model.ContentLanguage, model.CacheControl, model.ContentDisposition, model.IsReadOnly))
            {
                if (dlg.ShowDialog(this) == DialogResult.OK)
                {
                    // The advanced dialog hands back null for any field it leaves unset. Only
                    // non-null values overwrite the model.
                    if (dlg.Controller.Model.ContentType != null)
                    {
                        model.ContentType = dlg.Controller.Model.ContentType;
                    }

                    if (dlg.Controller.Model.ContentEncoding != null)
                    {
                        model.ContentEncoding = dlg.Controller.Model.ContentEncoding;
                    }

                    if (dlg.Controller.Model.ContentLanguage != null)
                    {
                        model.ContentLanguage = dlg.Controller.Model.ContentLanguage;
                    }

                    if (dlg.Controller.Model.CacheControl != null)
                    {
                        model.CacheControl = dlg.Controller.Model.CacheControl;
                    }

                    if (dlg.Controller.Model.ContentDisposition != null)
                    {
                        model.ContentDisposition = dlg.Controller.Model.ContentDisposition;
                    }
                }
            }
        }

        private void signaturesButton_Click(object sender, EventArgs e)
        {
            // The Container signature type is used only when every item is a container. A mixed
            // selection is treated as blobs.
            using (var dlg = new ServiceSharedAccessSignatureForm(Controller.Model.Items, Controller.Model.Items.All(x => x is Container) ? ServiceSharedAccessSignatureObjectType.Container : ServiceSharedAccessSignatureObjectType.Blob))
            {
                dlg.ShowDialog(this);
            }
        }

        private async void promoteButton_Click(object sender, EventArgs e)
        {
            // The index is read before the confirmation box, so the snapshot promoted is the one
            // selected when the button was clicked.
            var index = snapshotsListView.SelectedIndices[0];

            if (TaskDialogMessageBox.Show(
                this,
                Properties.Resources.PromoteSnapshot,
                Properties.Resources.CloudXplorer,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            EnableSnapshotButtons(false);

            try
            {
                Cursor = Cursors.AppStarting;

                try
                {
                    await Controller.PromoteSnapshotAsync((Blob)Controller.Model.Items[0], index);

                    if (IsDisposed)
                        return;

                    // After the promote, the modified time and ETag are refreshed from the model,
                    // as they are after Apply.
                    modifiedTextBox.Text = Controller.Model.LastModified;
                    etagTextBox.Text = Controller.Model.ETag;
                }
                finally
                {
                    if (!IsDisposed)
                    {
                        EnableSnapshotButtons(true);
                        Cursor = Cursors.Default;
                    }
                }
            }
            catch (Exception exc)
            {
                if (IsDisposed)
                    return;

                TaskDialogMessageBox.Show(
                    this,
                    String.Format(Properties.Error.CannotPromoteSnapshot, ExceptionHelper.GetExceptionMessage(exc)),
                    Properties.Resources.CloudXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private async void copySnapshotMenuItem_Click(object sender, EventArgs e)
        {
            // The user picks a target with BrowseFolderForm. The controller then gets the window
            // handle, the first item, the selected row indices and the chosen target, and does the
            // copy itself.
            using (var dialog = new BrowseFolderForm())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Copy and download use the list view's current selection. Their indices line
                    // up with model.Snapshots.
                    await Controller.CopySnapshotsAsync(new HandleRef(this, this.Handle), (Blob)Controller.Model.Items[0], snapshotsListView.SelectedIndices.Cast<int>().ToArray(), dialog.Controller.Model.Target);
                }
            }
        }

        private async void downloadSnapshotMenuItem_Click(object sender, EventArgs e)
        {
            // Works like the copy handler, except that the target is the folder path returned by
            // FolderBrowserDialog.SelectedPath.
            using (var dialog = new Common.UI.FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    await Controller.DownloadSnapshotsAsync(new HandleRef(this, this.Handle), (Blob)Controller.Model.Items[0], snapshotsListView.SelectedIndices.Cast<int>().ToArray(), dialog.SelectedPath);
                }
            }
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A is handled here so it selects the whole URL in the read-only box. All other
            // keys pass through.
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.A | Keys.Control:
                    urlTextBox.SelectAll();
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void snapshotsListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // A null Label means the edit was cancelled. The bounds check guards against the list
            // changing during the edit.
            if ((e.Label != null) &&
                (e.Item >= 0) &&
                (e.Item < Controller.Model.Snapshots.Count))
            {
                // The edited row's index is also used as the model index, which depends on the
                // list view and model.Snapshots staying aligned.
                var properties = Controller.Model.Snapshots[e.Item];

                // A blank or whitespace-only label clears the snapshot name.
                properties.SnapshotName = String.IsNullOrWhiteSpace(e.Label) ? null : e.Label;

                // For an empty label, the edit is cancelled and the item shows the snapshot's
                // default text from ToString, so it is not left blank.
                if (e.Label.Length == 0)
                {
                    snapshotsListView.FocusedItem.Text = properties.ToString();
                    e.CancelEdit = true;
                }

                // Snapshot names are saved right away, separately from OK and Apply.
                Controller.SaveSnapshotsMetadata((Blob)Controller.Model.Items[0]);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components holds snapshotsImageList, so disposing it also releases the image
                // list.
                if (components != null)
                {
                    components.Dispose();
                }

                // The form disposes the controller's model, which is created in the constructor.
                Controller.Model.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. It creates each control, applies text and positions from the form's
        /// resources, and connects the event handlers above. KeyPreview lets PropertiesForm_KeyDown
        /// see Escape. The snapshot groups use the Today, Yesterday and Older resource strings as
        /// their keys, and the ACL box gets three resource items whose order matches
        /// ContainerAccessControl. okButton and cancelButton are local variables, reachable
        /// afterwards only as AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Button okButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlobPropertiesForm));
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label typeLabel;
            System.Windows.Forms.Label urlLabel;
            System.Windows.Forms.Label sizeLabel;
            System.Windows.Forms.Label modifiedLabel;
            System.Windows.Forms.Label eTagLabel;
            System.Windows.Forms.Label aclLabel;
            System.Windows.Forms.Label policiesLabel;
            System.Windows.Forms.ColumnHeader columnName;
            System.Windows.Forms.Label blobDescLabel;
            System.Windows.Forms.GroupBox defaultAttrsGroupBox;
            System.Windows.Forms.Label defaultAttrContentDispositionLabel;
            System.Windows.Forms.Label defaultAttrCacheControlLabel;
            System.Windows.Forms.Label defaultAttrContentLanguageLabel;
            System.Windows.Forms.Label defaultAttrContentEncodingLabel;
            System.Windows.Forms.Label defaultAttrContentTypeLabel;
            System.Windows.Forms.Label leaseStatusLabel;
            System.Windows.Forms.Label leaseStateLabel;
            System.Windows.Forms.Label encryptionLabel;
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.defaultAttrContentDispositionTextBox = new System.Windows.Forms.TextBox();
            this.defaultAttrCacheControlTextBox = new System.Windows.Forms.TextBox();
            this.defaultAttrContentLanguageTextBox = new System.Windows.Forms.TextBox();
            this.defaultAttrContentEncodingTextBox = new System.Windows.Forms.TextBox();
            this.defaultAttrContentTypeTextBox = new System.Windows.Forms.TextBox();
            this.moreSnapshotButton = new System.Windows.Forms.Button();
            this.downloadSnapshotMenuItem = new System.Windows.Forms.MenuItem();
            this.copySnapshotMenuItem = new System.Windows.Forms.MenuItem();
            this.createSnapshotButton = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.encryptionTextBox = new System.Windows.Forms.TextBox();
            this.leaseStateTextBox = new System.Windows.Forms.TextBox();
            this.leaseStatusTextBox = new System.Windows.Forms.TextBox();
            this.blobTextBox = new System.Windows.Forms.TextBox();
            this.etagTextBox = new System.Windows.Forms.TextBox();
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.signaturesButton = new System.Windows.Forms.Button();
            this.advancedButton = new System.Windows.Forms.Button();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.policiesTabPage = new System.Windows.Forms.TabPage();
            this.policiesButton = new System.Windows.Forms.Button();
            this.aclComboBox = new System.Windows.Forms.ComboBox();
            this.metaDataTabPage = new System.Windows.Forms.TabPage();
            this.metaDataGridView = new System.Windows.Forms.DataGridView();
            this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.defaultAttrsTabPage = new System.Windows.Forms.TabPage();
            this.snapshotsTabPage = new System.Windows.Forms.TabPage();
            this.promoteSnapshotButton = new System.Windows.Forms.Button();
            this.deleteSnapshotButton = new System.Windows.Forms.Button();
            this.snapshotsListView = new System.Windows.Forms.ListView();
            this.snapshotsImageList = new System.Windows.Forms.ImageList(this.components);
            this.applyButton = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            typeLabel = new System.Windows.Forms.Label();
            urlLabel = new System.Windows.Forms.Label();
            sizeLabel = new System.Windows.Forms.Label();
            modifiedLabel = new System.Windows.Forms.Label();
            eTagLabel = new System.Windows.Forms.Label();
            aclLabel = new System.Windows.Forms.Label();
            policiesLabel = new System.Windows.Forms.Label();
            columnName = new System.Windows.Forms.ColumnHeader();
            blobDescLabel = new System.Windows.Forms.Label();
            defaultAttrsGroupBox = new System.Windows.Forms.GroupBox();
            defaultAttrContentDispositionLabel = new System.Windows.Forms.Label();
            defaultAttrCacheControlLabel = new System.Windows.Forms.Label();
            defaultAttrContentLanguageLabel = new System.Windows.Forms.Label();
            defaultAttrContentEncodingLabel = new System.Windows.Forms.Label();
            defaultAttrContentTypeLabel = new System.Windows.Forms.Label();
            leaseStatusLabel = new System.Windows.Forms.Label();
            leaseStateLabel = new System.Windows.Forms.Label();
            encryptionLabel = new System.Windows.Forms.Label();
            defaultAttrsGroupBox.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.policiesTabPage.SuspendLayout();
            this.metaDataTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
            this.defaultAttrsTabPage.SuspendLayout();
            this.snapshotsTabPage.SuspendLayout();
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
            // aclLabel
            // 
            resources.ApplyResources(aclLabel, "aclLabel");
            aclLabel.Name = "aclLabel";
            // 
            // policiesLabel
            // 
            resources.ApplyResources(policiesLabel, "policiesLabel");
            policiesLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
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
            defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentDispositionTextBox);
            defaultAttrsGroupBox.Controls.Add(defaultAttrContentDispositionLabel);
            defaultAttrsGroupBox.Controls.Add(this.defaultAttrCacheControlTextBox);
            defaultAttrsGroupBox.Controls.Add(defaultAttrCacheControlLabel);
            defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentLanguageTextBox);
            defaultAttrsGroupBox.Controls.Add(defaultAttrContentLanguageLabel);
            defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentEncodingTextBox);
            defaultAttrsGroupBox.Controls.Add(defaultAttrContentEncodingLabel);
            defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentTypeTextBox);
            defaultAttrsGroupBox.Controls.Add(defaultAttrContentTypeLabel);
            resources.ApplyResources(defaultAttrsGroupBox, "defaultAttrsGroupBox");
            defaultAttrsGroupBox.Name = "defaultAttrsGroupBox";
            defaultAttrsGroupBox.TabStop = false;
            // 
            // defaultAttrContentDispositionTextBox
            // 
            resources.ApplyResources(this.defaultAttrContentDispositionTextBox, "defaultAttrContentDispositionTextBox");
            this.defaultAttrContentDispositionTextBox.Name = "defaultAttrContentDispositionTextBox";
            // 
            // defaultAttrContentDispositionLabel
            // 
            resources.ApplyResources(defaultAttrContentDispositionLabel, "defaultAttrContentDispositionLabel");
            defaultAttrContentDispositionLabel.Name = "defaultAttrContentDispositionLabel";
            // 
            // defaultAttrCacheControlTextBox
            // 
            resources.ApplyResources(this.defaultAttrCacheControlTextBox, "defaultAttrCacheControlTextBox");
            this.defaultAttrCacheControlTextBox.Name = "defaultAttrCacheControlTextBox";
            // 
            // defaultAttrCacheControlLabel
            // 
            resources.ApplyResources(defaultAttrCacheControlLabel, "defaultAttrCacheControlLabel");
            defaultAttrCacheControlLabel.Name = "defaultAttrCacheControlLabel";
            // 
            // defaultAttrContentLanguageTextBox
            // 
            resources.ApplyResources(this.defaultAttrContentLanguageTextBox, "defaultAttrContentLanguageTextBox");
            this.defaultAttrContentLanguageTextBox.Name = "defaultAttrContentLanguageTextBox";
            // 
            // defaultAttrContentLanguageLabel
            // 
            resources.ApplyResources(defaultAttrContentLanguageLabel, "defaultAttrContentLanguageLabel");
            defaultAttrContentLanguageLabel.Name = "defaultAttrContentLanguageLabel";
            // 
            // defaultAttrContentEncodingTextBox
            // 
            resources.ApplyResources(this.defaultAttrContentEncodingTextBox, "defaultAttrContentEncodingTextBox");
            this.defaultAttrContentEncodingTextBox.Name = "defaultAttrContentEncodingTextBox";
            // 
            // defaultAttrContentEncodingLabel
            // 
            resources.ApplyResources(defaultAttrContentEncodingLabel, "defaultAttrContentEncodingLabel");
            defaultAttrContentEncodingLabel.Name = "defaultAttrContentEncodingLabel";
            // 
            // defaultAttrContentTypeTextBox
            // 
            resources.ApplyResources(this.defaultAttrContentTypeTextBox, "defaultAttrContentTypeTextBox");
            this.defaultAttrContentTypeTextBox.Name = "defaultAttrContentTypeTextBox";
            // 
            // defaultAttrContentTypeLabel
            // 
            resources.ApplyResources(defaultAttrContentTypeLabel, "defaultAttrContentTypeLabel");
            defaultAttrContentTypeLabel.Name = "defaultAttrContentTypeLabel";
            // 
            // leaseStatusLabel
            // 
            resources.ApplyResources(leaseStatusLabel, "leaseStatusLabel");
            leaseStatusLabel.Name = "leaseStatusLabel";
            // 
            // leaseStateLabel
            // 
            resources.ApplyResources(leaseStateLabel, "leaseStateLabel");
            leaseStateLabel.Name = "leaseStateLabel";
            // 
            // encryptionLabel
            // 
            resources.ApplyResources(encryptionLabel, "encryptionLabel");
            encryptionLabel.Name = "encryptionLabel";
            // 
            // moreSnapshotButton
            // 
            resources.ApplyResources(this.moreSnapshotButton, "moreSnapshotButton");
            this.moreSnapshotButton.Name = "moreSnapshotButton";
            this.moreSnapshotButton.UseVisualStyleBackColor = true;
            this.moreSnapshotButton.Click += new System.EventHandler(this.moreSnapshotButton_Click);
            // 
            // downloadSnapshotMenuItem
            // 
            this.downloadSnapshotMenuItem.Index = 1;
            resources.ApplyResources(this.downloadSnapshotMenuItem, "downloadSnapshotMenuItem");
            this.downloadSnapshotMenuItem.Click += new System.EventHandler(this.downloadSnapshotMenuItem_Click);
            // 
            // copySnapshotMenuItem
            // 
            this.copySnapshotMenuItem.Index = 0;
            resources.ApplyResources(this.copySnapshotMenuItem, "copySnapshotMenuItem");
            this.copySnapshotMenuItem.Click += new System.EventHandler(this.copySnapshotMenuItem_Click);
            // 
            // createSnapshotButton
            // 
            resources.ApplyResources(this.createSnapshotButton, "createSnapshotButton");
            this.createSnapshotButton.Name = "createSnapshotButton";
            this.createSnapshotButton.UseVisualStyleBackColor = true;
            this.createSnapshotButton.Click += new System.EventHandler(this.createSnapshotButton_Click);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.policiesTabPage);
            this.tabControl.Controls.Add(this.metaDataTabPage);
            this.tabControl.Controls.Add(this.defaultAttrsTabPage);
            this.tabControl.Controls.Add(this.snapshotsTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.encryptionTextBox);
            this.generalTabPage.Controls.Add(encryptionLabel);
            this.generalTabPage.Controls.Add(this.leaseStateTextBox);
            this.generalTabPage.Controls.Add(leaseStateLabel);
            this.generalTabPage.Controls.Add(this.leaseStatusTextBox);
            this.generalTabPage.Controls.Add(leaseStatusLabel);
            this.generalTabPage.Controls.Add(this.blobTextBox);
            this.generalTabPage.Controls.Add(this.etagTextBox);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
            this.generalTabPage.Controls.Add(blobDescLabel);
            this.generalTabPage.Controls.Add(this.signaturesButton);
            this.generalTabPage.Controls.Add(this.advancedButton);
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
            // encryptionTextBox
            // 
            resources.ApplyResources(this.encryptionTextBox, "encryptionTextBox");
            this.encryptionTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.encryptionTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.encryptionTextBox.Name = "encryptionTextBox";
            this.encryptionTextBox.ReadOnly = true;
            // 
            // leaseStateTextBox
            // 
            resources.ApplyResources(this.leaseStateTextBox, "leaseStateTextBox");
            this.leaseStateTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.leaseStateTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.leaseStateTextBox.Name = "leaseStateTextBox";
            this.leaseStateTextBox.ReadOnly = true;
            // 
            // leaseStatusTextBox
            // 
            resources.ApplyResources(this.leaseStatusTextBox, "leaseStatusTextBox");
            this.leaseStatusTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.leaseStatusTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.leaseStatusTextBox.Name = "leaseStatusTextBox";
            this.leaseStatusTextBox.ReadOnly = true;
            // 
            // blobTextBox
            // 
            resources.ApplyResources(this.blobTextBox, "blobTextBox");
            this.blobTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.blobTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.blobTextBox.Name = "blobTextBox";
            this.blobTextBox.ReadOnly = true;
            // 
            // etagTextBox
            // 
            resources.ApplyResources(this.etagTextBox, "etagTextBox");
            this.etagTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.etagTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.etagTextBox.Name = "etagTextBox";
            this.etagTextBox.ReadOnly = true;
            // 
            // modifiedTextBox
            // 
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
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
            // signaturesButton
            // 
            resources.ApplyResources(this.signaturesButton, "signaturesButton");
            this.signaturesButton.Name = "signaturesButton";
            this.signaturesButton.UseVisualStyleBackColor = true;
            this.signaturesButton.Click += new System.EventHandler(this.signaturesButton_Click);
            // 
            // advancedButton
            // 
            resources.ApplyResources(this.advancedButton, "advancedButton");
            this.advancedButton.Name = "advancedButton";
            this.advancedButton.UseVisualStyleBackColor = true;
            this.advancedButton.Click += new System.EventHandler(this.advancedButton_Click);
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
            // policiesTabPage
            // 
            this.policiesTabPage.Controls.Add(policiesLabel);
            this.policiesTabPage.Controls.Add(this.policiesButton);
            this.policiesTabPage.Controls.Add(this.aclComboBox);
            this.policiesTabPage.Controls.Add(aclLabel);
            resources.ApplyResources(this.policiesTabPage, "policiesTabPage");
            this.policiesTabPage.Name = "policiesTabPage";
            this.policiesTabPage.UseVisualStyleBackColor = true;
            // 
            // policiesButton
            // 
            resources.ApplyResources(this.policiesButton, "policiesButton");
            this.policiesButton.Name = "policiesButton";
            this.policiesButton.UseVisualStyleBackColor = true;
            this.policiesButton.Click += new System.EventHandler(this.policiesButton_Click);
            // 
            // aclComboBox
            // 
            resources.ApplyResources(this.aclComboBox, "aclComboBox");
            this.aclComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.aclComboBox.FormattingEnabled = true;
            this.aclComboBox.Items.AddRange(new object[] {
            resources.GetString("aclComboBox.Items"),
            resources.GetString("aclComboBox.Items1"),
            resources.GetString("aclComboBox.Items2")});
            this.aclComboBox.Name = "aclComboBox";
            this.aclComboBox.SelectedIndexChanged += new System.EventHandler(this.aclComboBox_SelectedIndexChanged);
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
            this.Property,
            this.Value});
            this.metaDataGridView.MultiSelect = false;
            this.metaDataGridView.Name = "metaDataGridView";
            this.metaDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle1;
            this.metaDataGridView.RowTemplate.Height = 24;
            this.metaDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.StandardTab = true;
            this.metaDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.metaDataGridView_CellValueChanged);
            this.metaDataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.metaDataGridView_UserDeletedRow);
            // 
            // Property
            // 
            resources.ApplyResources(this.Property, "Property");
            this.Property.Name = "Property";
            // 
            // Value
            // 
            resources.ApplyResources(this.Value, "Value");
            this.Value.Name = "Value";
            // 
            // defaultAttrsTabPage
            // 
            this.defaultAttrsTabPage.Controls.Add(defaultAttrsGroupBox);
            resources.ApplyResources(this.defaultAttrsTabPage, "defaultAttrsTabPage");
            this.defaultAttrsTabPage.Name = "defaultAttrsTabPage";
            this.defaultAttrsTabPage.UseVisualStyleBackColor = true;
            // 
            // snapshotsTabPage
            // 
            this.snapshotsTabPage.Controls.Add(this.promoteSnapshotButton);
            this.snapshotsTabPage.Controls.Add(this.moreSnapshotButton);
            this.snapshotsTabPage.Controls.Add(this.deleteSnapshotButton);
            this.snapshotsTabPage.Controls.Add(this.createSnapshotButton);
            this.snapshotsTabPage.Controls.Add(this.snapshotsListView);
            resources.ApplyResources(this.snapshotsTabPage, "snapshotsTabPage");
            this.snapshotsTabPage.Name = "snapshotsTabPage";
            this.snapshotsTabPage.UseVisualStyleBackColor = true;
            // 
            // promoteSnapshotButton
            // 
            resources.ApplyResources(this.promoteSnapshotButton, "promoteSnapshotButton");
            this.promoteSnapshotButton.Name = "promoteSnapshotButton";
            this.promoteSnapshotButton.UseVisualStyleBackColor = true;
            this.promoteSnapshotButton.Click += new System.EventHandler(this.promoteButton_Click);
            // 
            // deleteSnapshotButton
            // 
            resources.ApplyResources(this.deleteSnapshotButton, "deleteSnapshotButton");
            this.deleteSnapshotButton.Name = "deleteSnapshotButton";
            this.deleteSnapshotButton.UseVisualStyleBackColor = true;
            this.deleteSnapshotButton.Click += new System.EventHandler(this.deleteSnapshotButton_Click);
            // 
            // snapshotsListView
            // 
            resources.ApplyResources(this.snapshotsListView, "snapshotsListView");
            this.snapshotsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnName});
            this.snapshotsListView.FullRowSelect = true;
            this.snapshotsListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            new System.Windows.Forms.ListViewGroup(Properties.Resources.Today, Properties.Resources.Today),
            new System.Windows.Forms.ListViewGroup(Properties.Resources.Yesterday, Properties.Resources.Yesterday),
            new System.Windows.Forms.ListViewGroup(Properties.Resources.Older, Properties.Resources.Older)});
            this.snapshotsListView.HideSelection = false;
            this.snapshotsListView.LabelEdit = true;
            this.snapshotsListView.Name = "snapshotsListView";
            this.snapshotsListView.ShowItemToolTips = true;
            this.snapshotsListView.SmallImageList = this.snapshotsImageList;
            this.snapshotsListView.UseCompatibleStateImageBehavior = false;
            this.snapshotsListView.View = System.Windows.Forms.View.Details;
            this.snapshotsListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.snapshotsListView_AfterLabelEdit);
            this.snapshotsListView.SelectedIndexChanged += new System.EventHandler(this.snapshotsListView_SelectedIndexChanged);
            this.snapshotsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.snapshotsListView_KeyDown);
            // 
            // snapshotsImageList
            // 
            this.snapshotsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("snapshotsImageList.ImageStream")));
            this.snapshotsImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.snapshotsImageList.Images.SetKeyName(0, "");
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.copySnapshotMenuItem,
            this.downloadSnapshotMenuItem});
            // 
            // BlobPropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.applyButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "BlobPropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            defaultAttrsGroupBox.ResumeLayout(false);
            defaultAttrsGroupBox.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.policiesTabPage.ResumeLayout(false);
            this.policiesTabPage.PerformLayout();
            this.metaDataTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
            this.defaultAttrsTabPage.ResumeLayout(false);
            this.snapshotsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
