/*
 * Shows a queue's properties in a dialog and saves changes to its metadata and shared access
 * policies. The constructor creates a QueuePropertiesController, and Load binds the controller's
 * model to the controls, then asks the controller for the queue data through a callback that fills
 * the metadata grid. Grid edits rebuild the model's metadata, and Apply and OK both call SaveModel
 * with a callback. The SavingInProgress flag is shared by both buttons so that only one save runs
 * at a time. Shared access policies are edited in a child dialog and copied back into the model.
 */
namespace TalraRo.AzureXplorer.UI {
    using System;
    
    using System.Collections.Generic;
    
    using System.ComponentModel;
    
    
    using System.Linq;
    
    
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Services.QueueService;
    using System.Collections.Specialized;
    using Helpers = AzureXplorer.Helpers;
    using VSXtra.Shell;
    using System.Drawing;
    
    /// <summary>
    /// Dialog showing a queue's name and message count, editing its metadata and opening its shared
    /// access policies.
    /// </summary>
    class QueuePropertiesForm : Form
    {
        /// <summary>
        /// Controller must be set here, because the Load handler reads Controller.Model as soon as
        /// the form is shown.
        /// </summary>
        public QueuePropertiesForm(Queue queue)
        {
            InitializeComponent();

            // Before Vista the dialog is kept off the taskbar; later systems keep the designer
            // setting.
            if (!Common.OSVersionHelper.IsWindowsVistaOrLater)
            {
                ShowInTaskbar = false;
            }

            Controller = new QueuePropertiesController(queue);
            // If the shell returns no font, the form falls back to the system icon title font.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Set once in the constructor; callers can reach the same model the dialog edits.
        /// </summary>
        public QueuePropertiesController Controller { get; private set; }

        protected override void Dispose(bool disposing)
        {
            // components owns the bindingSource, which was created with this container in
            // InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void EnableControls(bool enable)
        {
            // Only the grid is toggled; the buttons stay clickable during a save, so
            // SavingInProgress is what blocks a second save.
            metaDataGridView.Enabled = enable;
        }

        private void QueuePropertiesForm_Load(object sender, EventArgs e)
        {
            // Replaces the designer's type-only DataSource with the live model instance, so the
            // bound Name and NumOfMessages controls show real values.
            bindingSource.DataSource = Controller.Model;
            
            // Apply is only ever enabled here, on the first modification, and disabled again after
            // a successful save.
            Controller.Model.PropertyChanged += delegate
            {
                if (Controller.Model.Modified)
                {
                    applyButton.Enabled = true;
                }
            };

            // The callback gets a null exception on success; otherwise it shows the error and
            // leaves the grid empty.
            Controller.LoadQueueData(
                delegate(Exception exc)
                {
                    // The load callback may run after the dialog closed; controls must not be
                    // touched then.
                    if (IsDisposed)
                    {
                        return;
                    }

                    if (exc != null)
                    {
                        Helpers.MessageBoxHelper.ShowErrorMessage(this, "{0}", exc);
                        return;
                    }

                    NameValueCollection metadata = Controller.Model.Metadata;
                    if (metadata != null)
                    {
                        // Filling the grid raises CellValueChanged, which rebuilds Model.Metadata
                        // from the rows just added.
                        foreach (string key in metadata.Keys)
                        {
                            metaDataGridView.Rows.Add(key, metadata[key]);
                        }
                    }

                    // Refreshes name and message count after the model was filled outside the
                    // binding source.
                    bindingSource.ResetBindings(false);
                });
        }

        /// <summary>
        /// Saves without closing, unlike OK.
        /// </summary>
        private void applyButton_Click(object sender, EventArgs e)
        {
            // Guards against a second save while one is still running.
            if (SavingInProgress)
            {
                return;
            }

            SavingInProgress = true;

            EnableControls(false);
            Cursor = Cursors.AppStarting;

            Controller.SaveModel(
                delegate(Exception exc)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    // Cleared before any other UI work so a failed save can be retried.
                    SavingInProgress = false;

                    Cursor = Cursors.Default;
                    EnableControls(true);

                    if (exc == null)
                    {
                        // Apply stays disabled until the model's PropertyChanged handler sees
                        // Modified again.
                        applyButton.Enabled = false;
                        bindingSource.ResetBindings(false);
                    }
                    else
                    {
                        Helpers.MessageBoxHelper.ShowErrorMessage(this, Resources.CannotSaveMetadata, exc);
                    }
                });
        }

        private void metaDataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            // A deleted row fires no cell change, so the metadata is rebuilt the same way; null
            // marks it as not coming from a cell.
            metaDataGridView_CellValueChanged(sender, null);
        }

        private void metaDataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Negative row indexes come from header cells and carry no metadata.
            if ((e != null) && e.RowIndex < 0) return;

            // Rebuilt from every row rather than patched, so edits, deletions and renames all
            // apply. Rows with an empty key or value are dropped, and spaces in keys become
            // underscores, e.g. "my key" becomes "my_key". Duplicate keys are appended to the same
            // entry by NameValueCollection.
            NameValueCollection metadata = new NameValueCollection();
            foreach (DataGridViewRow row in metaDataGridView.Rows)
            {
                // Column 0 is Property and column 1 is Value. The uncommitted new row holds null
                // cells, which IsNullOrEmpty drops, so it never reaches the metadata.
                string key = (string)row.Cells[0].Value;
                string value = (string)row.Cells[1].Value;
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                {
                    metadata.Add(key.Replace(' ', '_'), value);
                }
            }
            // The model's collection is replaced on every change rather than edited in place.
            Controller.Model.Metadata = metadata;
        }

        /// <summary>
        /// Set before SaveModel and cleared only inside a save callback, and only when the form is
        /// not disposed.
        /// </summary>
        private bool SavingInProgress;

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The same button is also the form's CancelButton and carries DialogResult.Cancel, so
            // Escape closes the dialog too.
            Close();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // On a save failure the grid is re-enabled and the dialog stays open for another try.
            if (!SavingInProgress)
            {
                SavingInProgress = true;

                EnableControls(false);
                Cursor = Cursors.AppStarting;

                // The dialog closes only after the save succeeds, so a save error is shown to the
                // user and the dialog stays open.
                Controller.SaveModel(
                    delegate(Exception exc)
                    {
                        if (IsDisposed)
                        {
                            return;
                        }

                        SavingInProgress = false;

                        Cursor = Cursors.Default;

                        if (exc != null)
                        {
                            EnableControls(true);
                            Helpers.MessageBoxHelper.ShowErrorMessage(this, Resources.CannotSaveMetadata, exc);
                        }
                        else
                        {
                            // Reuses the Cancel handler to close the dialog after a successful
                            // save.
                            cancelButton_Click(sender, e);
                        }
                    });
                return;
            }
            
            // Runs when a save was already running, so OK still closes the dialog.
            cancelButton_Click(sender, e);
        }

        private void policiesButton_Click(object sender, EventArgs e)
        {
            // Policies are edited on the child form's copy and only written back when the user
            // confirms with OK.
            using (SharedAccessPolicyForm form = new SharedAccessPolicyForm(
                Controller.Model.Policies, PolicyKind.Queue))
            {
                // If the child dialog is cancelled, the model keeps its old policies.
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    // ToList copies the edited policies so the model does not share the child
                    // form's collection after it is disposed.
                    Controller.Model.Policies = form.Controller.Model.Policies.ToList();
                }
            }
        }

        #region Designer
#region Initialization

        /// <summary>
        /// Binds typeLabel to NumOfMessages and nameTextBox to Name through bindingSource, and
        /// wires the grid's CellValueChanged and UserDeletedRow events. okButton and cancelButton
        /// are locals here, so they are reached only through AcceptButton, CancelButton and their
        /// Click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Button okButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueuePropertiesForm));
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label typeDescLabel;
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.Label policiesLabel;
            this.policiesButton = new System.Windows.Forms.Button();
            this.typeLabel = new System.Windows.Forms.Label();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.metaDataTabPage = new System.Windows.Forms.TabPage();
            this.metaDataGridView = new System.Windows.Forms.DataGridView();
            this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.applyButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            typeDescLabel = new System.Windows.Forms.Label();
            policiesLabel = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.metaDataTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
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
            // typeDescLabel
            // 
            resources.ApplyResources(typeDescLabel, "typeDescLabel");
            typeDescLabel.Name = "typeDescLabel";
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.metaDataTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(policiesLabel);
            this.generalTabPage.Controls.Add(this.policiesButton);
            this.generalTabPage.Controls.Add(this.typeLabel);
            this.generalTabPage.Controls.Add(typeDescLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // policiesLabel
            // 
            policiesLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(policiesLabel, "policiesLabel");
            policiesLabel.Name = "policiesLabel";
            // 
            // policiesButton
            // 
            resources.ApplyResources(this.policiesButton, "policiesButton");
            this.policiesButton.Name = "policiesButton";
            this.policiesButton.UseVisualStyleBackColor = true;
            this.policiesButton.Click += new System.EventHandler(this.policiesButton_Click);
            // 
            // typeLabel
            // 
            resources.ApplyResources(this.typeLabel, "typeLabel");
            this.typeLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "NumOfMessages", true));
            this.typeLabel.Name = "typeLabel";
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(TalraRo.AzureXplorer.UI.QueuePropertiesModel);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.nameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Name", true));
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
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
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // QueuePropertiesForm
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
            this.MinimizeBox = false;
            this.Name = "QueuePropertiesForm";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.QueuePropertiesForm_Load);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.metaDataTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Container disposed in Dispose; it holds the components created with it, such as
        /// bindingSource.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage metaDataTabPage;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Label typeLabel;
        private PictureBox pictureBox;
        /// <summary>
        /// The cell-change handler reads this grid's rows by column position, so the Property and
        /// Value column order must stay the same.
        /// </summary>
        private DataGridView metaDataGridView;
        private DataGridViewTextBoxColumn Property;
        private DataGridViewTextBoxColumn Value;
        private BindingSource bindingSource;
        private Button policiesButton;
#endregion
        #endregion
    }
}
