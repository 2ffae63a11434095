/*
 * Dialog that creates or edits a table entity held by the controller's model. On load, an existing
 * entity fills the key boxes and gets one EntityPropertyTemplate row per property, and its keys
 * are locked. Save first validates every row, then copies the boxes and rows into the model
 * entity, then calls the controller's asynchronous Save. The callback either closes the dialog
 * with OK or restores the inputs and shows the error.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services;
    using TalraRo.AzureXplorer.Services.TableService;
    using VSXtra.Shell;

    internal partial class EditEntityForm : Form
    {
        private EditEntityController _Controller;

        public EditEntityForm(EditEntityController controller)
        {
            this.InitializeComponent();
            this._Controller = controller;
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Rebuilds the model entity from the form, creating the entity first when the model has
        /// none. Keys are trimmed, rows with an empty name are skipped, and among rows with the
        /// same name only the first is kept. The name match uses case-sensitive current-culture
        /// comparison, so rows named "Age", "age" and "Age" keep "Age" and "age" and drop the
        /// second "Age".
        /// </summary>
        private void PushEntityProperties()
        {
            if (this._Controller.Model.Entity == null)
                this._Controller.Model.CreateEntity();

            var entity = this._Controller.Model.Entity;
            entity.PartitionKey = this.partitionKeyTextBox.Text.Trim();
            entity.RowKey = this.rowKeyTextBox.Text.Trim();
            // Clearing first means rows the user removed or renamed leave no stale properties
            // behind.
            entity.Properties.Clear();
            foreach (var propertyTemplate in this.flowLayoutPanel.Controls.Cast<Control>().OfType<EntityPropertyTemplate>())
            {
                var name = propertyTemplate.PropName;
                var type = propertyTemplate.PropType;
                var value = EntityPropertyHelper.GetConvertedValue(type, propertyTemplate.PropValue);
                if (!string.IsNullOrEmpty(propertyTemplate.PropName) && entity.Properties.FirstOrDefault(it => string.Compare(it.Name, name, StringComparison.CurrentCulture) == 0) == null)
                {
                    var property = new TableEntityProperty
                        {
                            Name = name,
                            Type = type,
                            Value = value
                        };
                    entity.Properties.Add(property);
                }
            }
        }

        private void AddEntityProperty(TableEntityProperty property)
        {
            // The count includes the add button, so adding stops once there are 257 controls, that
            // is 256 rows plus the button; further calls silently do nothing.
            if (this.flowLayoutPanel.Controls.Count > 256)
                return;

            this.flowLayoutPanel.SuspendLayout();
            try
            {
                var template = new EntityPropertyTemplate
                    {
                        TabIndex = 1000 + this.flowLayoutPanel.Controls.Count
                    };
                this.flowLayoutPanel.Controls.Add(template);
                // Moves the add button back to the last position so it always sits below the
                // newest row.
                this.flowLayoutPanel.Controls.SetChildIndex(this.addPropertyButton, this.flowLayoutPanel.Controls.Count - 1);

                if (property != null)
                {
                    template.PropName = property.Name;
                    template.PropType = property.Type;
                    var value = property.Value;
                    if (value != null)
                    {
                        // Binary values are byte arrays and are turned into text with
                        // ByteBufferToString; every other type uses ToString.
                        if (property.Type == EntityPropertyType.Binary)
                            value = Utils.ByteBufferToString((byte[]) value);
                        template.PropValue = value.ToString();
                    }
                }

                template._Focus();
            }
            finally
            {
                // Resuming in finally keeps the panel's layout from staying suspended if filling a
                // row throws.
                this.flowLayoutPanel.ResumeLayout();
            }
        }

        private void EnableSaveButton()
        {
            // Only the partition key is required, and whitespace-only text counts as empty; the
            // row key may be blank.
            this.saveButton.Enabled = this.partitionKeyTextBox.Text.Trim().Length > 0;
        }

        #region Events

        private void addPropertyButton_Click(object sender, EventArgs e)
        {
            this.AddEntityProperty(null);
            this.flowLayoutPanel.ScrollControlIntoView(this.addPropertyButton);
        }

        private void EditEntityForm_Load(object sender, EventArgs e)
        {
            if (!this._Controller.Model.IsNew)
            {
                var entity = this._Controller.Model.Entity;
                this.partitionKeyTextBox.Text = entity.PartitionKey;
                this.rowKeyTextBox.Text = entity.RowKey;

                foreach (var property in entity.Properties)
                {
                    this.AddEntityProperty(property);
                }
            }

            // Keys of an existing entity cannot be edited; resetting BackColor keeps the read-only
            // boxes from looking greyed out.
            if (!this._Controller.Model.IsNew)
            {
                this.partitionKeyTextBox.ReadOnly = this.rowKeyTextBox.ReadOnly = true;
                this.partitionKeyTextBox.BackColor = this.rowKeyTextBox.BackColor = System.Drawing.SystemColors.Window;
            }

            this.EnableSaveButton();
        }

        /// <summary>
        /// Both key text boxes raise this handler.
        /// </summary>
        private void partitionKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableSaveButton();
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            string errorMessage;
            // The first invalid row stops the save: it is scrolled into view, shows its error and
            // gets focus, and nothing is sent.
            foreach (var propertyTemplate in this.flowLayoutPanel.Controls.Cast<Control>().OfType<EntityPropertyTemplate>())
            {
                if (!EntityPropertyHelper.IsDataValid(propertyTemplate.PropName, propertyTemplate.PropType, propertyTemplate.PropValue, out errorMessage))
                {
                    this.flowLayoutPanel.ScrollControlIntoView(propertyTemplate);
                    propertyTemplate.SetError(errorMessage);
                    propertyTemplate.FocusValue();
                    return;
                }
            }

            this.Cursor = Cursors.AppStarting;
            this.partitionKeyTextBox.Enabled = this.rowKeyTextBox.Enabled = this.flowLayoutPanel.Enabled = this.saveButton.Enabled = false;
            // Must run before Save so the controller sees the values now on screen.
            this.PushEntityProperties();
            this._Controller.Save(exc =>
                {
                    // The save can finish after the dialog has been closed and disposed, so its
                    // controls must not be touched then.
                    if (this.IsDisposed)
                        return;

                    this.Cursor = Cursors.Default;
                    if (exc == null)
                    {
                        this.DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        // On failure the key boxes are re-enabled only for new entities, which
                        // keeps an existing entity's keys locked.
                        this.partitionKeyTextBox.Enabled = this.rowKeyTextBox.Enabled = this._Controller.Model.IsNew;
                        this.flowLayoutPanel.Enabled = true;
                        this.EnableSaveButton();
                        VsMessageBox.Show(string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CannotSaveEntity, exc.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }

        #endregion
    }
}
