/*
 * A dialog that creates or edits a TableEntity through an EditEntityController. When
 * Controller.Model.Entity is null, the dialog is adding a new entity. On load it fills the name
 * box and adds one EntityPropertyTemplate row for each property, sorted by name. On save,
 * GetEntity builds a new entity from the rows and records any original properties that no longer
 * appear as removed. The controller saves that entity, and if the item name changed, the old item
 * is deleted after the save succeeds.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal class EditEntityForm : DpiAwareForm
    {
        public EditEntityController Controller { get; private set; }

        public EditEntityForm(IStorageAccount account, string tableName, TableEntity entity)
        {
            InitializeComponent();

            Controller = new EditEntityController(account, tableName, entity);

            Font = System.Drawing.SystemFonts.DialogFont;
        }

        #region Implementation

        /// <summary>
        /// Builds the entity from what is on screen. The name is trimmed but values are not. Rows
        /// with an empty name are skipped. Each row sharing a name adds its own property, so one
        /// name can carry several values.
        /// </summary>
        private TableEntity GetEntity()
        {
            var entity = new TableEntity();
            entity.ItemName = nameTextBox.Text.Trim();
            foreach (EntityPropertyTemplate item in
                flowLayoutPanel.Controls.Cast<Control>().OfType<EntityPropertyTemplate>())
            {
                string name = item.PropName;
                string value = item.PropValue;

                if (!string.IsNullOrEmpty(item.PropName))
                {
                    var prop = new TableEntityProperty
                    {
                        Name = name,
                        Value = value
                    };

                    entity.Properties.Add(prop);
                }
            }

            // Marks removals by comparing names with the original. For example, original {a, b}
            // and rows {a, c} give Properties a and c, and RemovedProperties b, with only the name
            // filled in.
            TableEntity origEntity = Controller.Model.Entity;
            if (origEntity != null)
            {
                foreach (TableEntityProperty prop in origEntity.Properties)
                {
                    if (!entity.GetProperties(prop.Name).Any())
                    {
                        entity.RemovedProperties.Add(new TableEntityProperty {Name = prop.Name});
                    }
                }
            }

            return entity;
        }

        private void AddEntityProperty(TableEntityProperty property)
        {
            // The panel starts with just the add button, so it can hold at most 256 rows plus the
            // button. Any further request returns silently.
            if (flowLayoutPanel.Controls.Count > 256)
            {
                return;
            }

            // Layout is suspended so that adding the row and reordering the panel cause a single
            // layout pass. The finally block resumes layout even if filling the row throws.
            flowLayoutPanel.SuspendLayout();
            try
            {
                var control = new EntityPropertyTemplate
                {
                    TabIndex = 1000 + flowLayoutPanel.Controls.Count
                };
                flowLayoutPanel.Controls.Add(control);
                // Moves the add button back to the last position so it always stays below the
                // newest row.
                flowLayoutPanel.Controls.SetChildIndex(
                    addPropertyButton,
                    flowLayoutPanel.Controls.Count - 1);

                if (property != null)
                {
                    control.PropName = property.Name;

                    object value = property.Value;
                    // A null value leaves the value box empty. Any other value is shown through
                    // ToString.
                    if (value != null)
                    {
                        control.PropValue = value.ToString();
                    }
                }

                control._Focus();
            }
            finally
            {
                flowLayoutPanel.ResumeLayout();
            }
        }

        private void EnableSaveButton()
        {
            // A name made only of whitespace counts as empty and keeps Save disabled.
            saveButton.Enabled = nameTextBox.Text.Trim().Length > 0;
        }

        #endregion

        #region Event Handlers

        private void addPropertyButton_Click(object sender, EventArgs e)
        {
            AddEntityProperty(null);

            flowLayoutPanel.ScrollControlIntoView(addPropertyButton);
        }

        private void EditEntityForm_Load(object sender, EventArgs e)
        {
            TableEntity entity = Controller.Model.Entity;
            if (entity != null)
            {
                nameTextBox.Text = entity.ItemName;
                // Sorting by name gives a stable display order no matter how the properties are
                // stored.
                foreach (TableEntityProperty property in entity.Properties.OrderBy(x => x.Name))
                {
                    AddEntityProperty(property);
                }
            }

            EnableSaveButton();
        }

        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableSaveButton();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.AppStarting;
            // The inputs stay disabled while the save runs, so the entity built below cannot
            // change under it.
            nameTextBox.Enabled = flowLayoutPanel.Enabled = saveButton.Enabled = false;

            EditEntityModel model = Controller.Model;
            TableEntity origEntity = model.Entity;
            TableEntity newEntity = GetEntity();
            // The old name is captured before saving so the item can be deleted after a rename.
            string prevName = origEntity != null ? origEntity.ItemName : null;
            // The flag passed here is true for a new entity or a renamed one. The callback gets
            // null on success or the exception on failure.
            Controller.Save(
                newEntity,
                (model.Entity == null) || (origEntity.ItemName != newEntity.ItemName),
                exc =>
                    {
                        // The callback can arrive after the dialog has been closed, so it does
                        // nothing once the form is disposed.
                        if (IsDisposed)
                        {
                            return;
                        }

                        Cursor = Cursors.Default;

                        if (exc == null)
                        {
                            // Deleting the old item only after the new one is saved means the data
                            // always exists under one of the two names.
                            if ((origEntity != null) && (origEntity.ItemName != newEntity.ItemName))
                            {
                                try
                                {
                                    Controller.Delete(prevName);
                                }
                                catch (AggregateException ae)
                                {
                                    // A failed delete is reported, but the dialog still closes
                                    // with OK because the new item was saved.
                                    TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ae), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }

                            // Setting DialogResult closes a modal dialog.
                            DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            // The inputs are re-enabled, but Save's state comes from the name rule
                            // again rather than being forced on.
                            nameTextBox.Enabled = flowLayoutPanel.Enabled = true;
                            EnableSaveButton();

                            TaskDialogMessageBox.Show(
                                this,
                                string.Format(
                                    Error.CannotSaveEntity,
                                    ExceptionHelper.GetExceptionMessage(exc)),
                                Resources.TableXplorer,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                    });
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button addPropertyButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.Label label1;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditEntityForm));
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.addPropertyButton = new System.Windows.Forms.Button();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            nameLabel = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // flowLayoutPanel
            // 
            resources.ApplyResources(this.flowLayoutPanel, "flowLayoutPanel");
            this.flowLayoutPanel.Controls.Add(this.addPropertyButton);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            // 
            // addPropertyButton
            // 
            resources.ApplyResources(this.addPropertyButton, "addPropertyButton");
            this.addPropertyButton.Name = "addPropertyButton";
            this.addPropertyButton.UseVisualStyleBackColor = true;
            this.addPropertyButton.Click += new System.EventHandler(this.addPropertyButton_Click);
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.TextChanged += new System.EventHandler(this.nameTextBox_TextChanged);
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // EditEntityForm
            // 
            this.AcceptButton = this.saveButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(label1);
            this.Controls.Add(this.flowLayoutPanel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditEntityForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.EditEntityForm_Load);
            this.flowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
