/*
 * Shows a properties dialog for one or more B2 files: the General tab is filled from the
 * controller's model when the form loads, and the Versions tab is kept only for a single file and
 * loaded the first time it is selected. Every piece of display text comes from Controller.Model,
 * and the size is computed asynchronously after load and written back through a callback. Version
 * rows mirror model.Versions through its ListChanged event, so the controller's load and delete
 * calls only change the model and the list view follows. Tag fields on the Versions tab and on the
 * list view act as loaded and busy markers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.BackBlaze.Helpers;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal class FilePropertiesForm : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.TabPage versionsTabPage;
        private System.Windows.Forms.ListView versionsListView;
        private System.Windows.Forms.Button deleteVersionButton;
        private System.Windows.Forms.Button downloadVersionButton;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox urlTextBox;

        /// <summary>
        /// Set once in the constructor; its Model is disposed together with the form in Dispose.
        /// </summary>
        public FilePropertiesController Controller { get; private set; }

        public FilePropertiesForm(ICloudItem[] items)
        {
            this.InitializeComponent();
            FormHelper.Init(this);

            // Built after InitializeComponent, and before Load runs, because the Load handler and
            // every other handler reach the file data only through Controller.Model.
            Controller = new FilePropertiesController(items);
        }

        /// <summary>
        /// Passing false disables both version buttons unconditionally. Passing true recomputes
        /// them: download needs at least one selected row, and delete also needs the model not to
        /// be read-only.
        /// </summary>
        private void EnableVersionButtons(bool enable)
        {
            if (!enable)
            {
                deleteVersionButton.Enabled = downloadVersionButton.Enabled = false;
                return;
            }

            var isReadOnly = Controller.Model.IsReadOnly;
            downloadVersionButton.Enabled = versionsListView.SelectedIndices.Count > 0;
            deleteVersionButton.Enabled = !isReadOnly && versionsListView.SelectedIndices.Count > 0;
        }

        /// <summary>
        /// Appends one row for a version: the local modified time (empty when unknown), then a
        /// formatted size. Rows are added in model order, so row indices match indices in
        /// model.Versions, which the delete and download handlers rely on.
        /// </summary>
        private void AddVersionItem(B2File version)
        {
            var item = new ListViewItem()
                       {
                           Text = version.Properties.LastModified?.ToLocalTime().ToString("G") ?? string.Empty,
                           ImageIndex = 0,
                       };

            if (version.Properties.LastModified != null)
            {
                // The date part of the stored time is compared with today's UTC date. For example,
                // if today in UTC is the 10th, a version dated the 10th goes to Today, the 9th
                // goes to Yesterday, and anything else goes to Older.
                var key = version.Properties.LastModified.Value.Date == DateTime.UtcNow.Date
                                   ? Resources.Today
                                   : (version.Properties.LastModified.Value.Date == DateTime.UtcNow.Date.AddDays(-1)
                                          ? Resources.Yesterday
                                          : Resources.Older);
                // The group is found by name among the three groups loaded from resources; a
                // version without a modified time is left ungrouped.
                item.Group = versionsListView.Groups[key];
            }

            // A missing length is formatted as a size of 0.
            item.SubItems.AddRange(new[]
                                       {
                                           FormatHelper.FormatSizeEx(version.Properties.Length.GetValueOrDefault())
                                       });

            versionsListView.Items.Add(item);
        }

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            // Versions are shown only for a single file, so with several items the tab is removed
            // here, and tabControl_Selected also returns early in that case.
            if (model.Items.Length > 1)
            {
                tabControl.TabPages.Remove(versionsTabPage);
            }
            else
            {
                ListViewHelper.SetupTheme(versionsListView);
            }

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            urlTextBox.Text = model.Url;
            modifiedTextBox.Text = model.LastModified;

            var icon = model.Icon;
            if (icon != null)
            {
                pictureBox.Image = icon.ToBitmap();
            }

            // Appends the file name, or the multi-file label, to the title taken from resources,
            // joined with " - ".
            Text = string.Join(" - ", Text, model.Name);

            // BeginInvoke queues the size calculation to run after Load returns, so the dialog
            // appears without waiting. The first delegate writes the finished size unless the form
            // has been disposed by then; the second reports whether it has been disposed.
            BeginInvoke((MethodInvoker) (async () =>
                                         {
                                             await Controller.CalcLength(() =>
                                                                         {
                                                                             if (!IsDisposed)
                                                                             {
                                                                                 sizeTextBox.Text = model.Length;
                                                                             }
                                                                         },
                                                                         () => IsDisposed);
                                         }));

            if (model.Items.Length == 1)
            {
                var item = model.Items[0];

                // Keeps the list view in step with model.Versions. Single-item adds and removes
                // touch one row, and a Reset rebuilds every row inside BeginUpdate/EndUpdate.
                model.Versions.ListChanged += (s, ee) =>
                                              {
                                                  switch (ee.ListChangedType)
                                                  {
                                                      case ListChangedType.ItemAdded:
                                                          AddVersionItem(model.Versions[ee.NewIndex]);
                                                          break;
                                                      case ListChangedType.ItemDeleted:
                                                          // For a deletion, BindingList reports the removed
                                                          // position in NewIndex, which matches the row index
                                                          // because rows are added in model order.
                                                          versionsListView.Items.RemoveAt(ee.NewIndex);
                                                          break;
                                                      // SetVersions turns list events off while it fills
                                                      // the list and then calls ResetBindings, so a full
                                                      // load arrives here as a single Reset.
                                                      case ListChangedType.Reset:
                                                          versionsListView.BeginUpdate();
                                                          try
                                                          {
                                                              versionsListView.Items.Clear();
                                                              foreach (var version in model.Versions)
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

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// KeyPreview is on, so Escape reaches the form even while a child control has focus.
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
        /// The picture holds a bitmap made from the model's icon with ToBitmap. The form disposes
        /// that bitmap here; the icon itself is disposed by the model.
        /// </summary>
        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (pictureBox.Image != null)
            {
                pictureBox.Image.Dispose();
            }
        }

        /// <summary>
        /// Loads versions the first time the Versions tab is shown. The tab's Tag marks it as
        /// loaded, so selecting the tab again does nothing until a failed load clears the Tag.
        /// </summary>
        private async void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            var model = Controller.Model;
            if (model.Items.Length > 1 || e.TabPage.Tag != null)
            {
                return;
            }

            var item = model.Items[0];

            if (e.TabPage == versionsTabPage)
            {
                // The marker is set before the await, so selecting the tab again while the load is
                // still running does not start a second load.
                e.TabPage.Tag = new object();

                versionsListView.Enabled = false;
                EnableVersionButtons(false);

                try
                {
                    Cursor = Cursors.AppStarting;

                    try
                    {
                        await Controller.LoadVersionsAsync(item);

                        // The user may close the dialog during the await; after that no control
                        // may be touched.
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

                    // Clearing the marker after an error lets the next selection of the tab try
                    // the load again.
                    e.TabPage.Tag = null;

                    TaskDialogMessageBox.Show(this,
                                              string.Format(Error.CannotRetrieveVersions, ExceptionHelper.GetExceptionMessage(ex)),
                                              Resources.CloudXplorer,
                                              MessageBoxButtons.OK,
                                              MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// While a delete is in progress, versionsListView.Tag is set and the buttons stay disabled
        /// despite selection changes caused by removed rows.
        /// </summary>
        private void versionsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (versionsListView.Tag == null)
            {
                EnableVersionButtons(true);
            }
        }

        private async void deleteVersionButton_Click(object sender, EventArgs e)
        {
            var response = TaskDialogMessageBox.Show(this,
                                                     Resources.DeleteFileVersions,
                                                     Resources.CloudXplorer,
                                                     MessageBoxButtons.YesNo,
                                                     MessageBoxIcon.Question);

            if (response == DialogResult.Yes)
            {
                // The indices are sorted highest first, so the last element is the lowest index.
                // For example, selecting rows 2 and 5 gives [5, 2].
                var selectedIndices = versionsListView.SelectedIndices.Cast<int>().OrderByDescending(i => i).ToArray();

                EnableVersionButtons(false);

                // Marks the list as busy for versionsListView_SelectedIndexChanged; the finally
                // block clears the mark.
                versionsListView.Tag = new object();

                Cursor = Cursors.AppStarting;

                try
                {
                    try
                    {
                        await Controller.DeleteVersionsAsync(selectedIndices);

                        if (IsDisposed)
                        {
                            return;
                        }

                        // Selects the row just above the lowest deleted index. With [5, 2], row 1
                        // is selected; if row 0 was among the deleted rows, nothing is selected.
                        if (selectedIndices[selectedIndices.Length - 1] > 0)
                        {
                            versionsListView.Items[--selectedIndices[selectedIndices.Length - 1]].Selected = true;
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

                    TaskDialogMessageBox.Show(this,
                                              string.Format(Error.CannotDeleteVersions, ExceptionHelper.GetExceptionMessage(ex)),
                                              Resources.CloudXplorer,
                                              MessageBoxButtons.OK,
                                              MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Delete acts like the delete button only while that button is enabled. Any other key is
        /// passed on unhandled.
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
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Lets the user pick a target folder, then hands the selected row indices and the path to
        /// the controller. The form's window handle is passed wrapped in a HandleRef.
        /// </summary>
        private void downloadVersionButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new TalraRo.CloudXplorer.Common.UI.FolderBrowserDialog())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.DownloadVersionsAsync(new HandleRef(this, Handle),
                                                     versionsListView.SelectedIndices.Cast<int>().ToArray(),
                                                     dialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Ctrl+A selects the whole URL in the read-only text box; other keys are left unhandled.
        /// </summary>
        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.A | Keys.Control:
                    ((TextBox) sender).SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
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

                // Releases the shell icon that the model cached for the TypeName and Icon
                // properties.
                Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Button closeButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePropertiesForm));
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.versionsTabPage = new System.Windows.Forms.TabPage();
            this.downloadVersionButton = new System.Windows.Forms.Button();
            this.deleteVersionButton = new System.Windows.Forms.Button();
            this.versionsListView = new System.Windows.Forms.ListView();
            closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label typeLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label urlLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label sizeLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label modifiedLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.ColumnHeader dateColumn = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader sizeColumn = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ImageList versionsImageList = new System.Windows.Forms.ImageList(this.components);
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.versionsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(this.cancelButton_Click);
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
            this.tabControl.Controls.Add(this.versionsTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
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
            // versionsTabPage
            // 
            this.versionsTabPage.Controls.Add(this.downloadVersionButton);
            this.versionsTabPage.Controls.Add(this.deleteVersionButton);
            this.versionsTabPage.Controls.Add(this.versionsListView);
            resources.ApplyResources(this.versionsTabPage, "versionsTabPage");
            this.versionsTabPage.Name = "versionsTabPage";
            this.versionsTabPage.UseVisualStyleBackColor = true;
            // 
            // downloadVersionButton
            // 
            resources.ApplyResources(this.downloadVersionButton, "downloadVersionButton");
            this.downloadVersionButton.Name = "downloadVersionButton";
            this.downloadVersionButton.UseVisualStyleBackColor = true;
            this.downloadVersionButton.Click += new System.EventHandler(this.downloadVersionButton_Click);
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
            // FilePropertiesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(closeButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FilePropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.versionsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
