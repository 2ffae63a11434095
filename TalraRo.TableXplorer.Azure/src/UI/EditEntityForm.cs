/*
 * Edits or creates one table entity in a dialog. The load handler fills the key boxes and one
 * property row per existing property, and the save handler validates the rows, builds a new entity
 * from them and hands it to the controller asynchronously. Each save path disables the inputs
 * first and, in its callback, re-enables them unless it closes the dialog. Storage replies 404 and
 * 412 lead to prompts that resave, overwrite or merge, and merging redraws the rows from the
 * controller's model while keeping rows the user has edited.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    partial class EditEntityForm : DpiAwareForm
    {
        /// <summary>
        /// Holds the model whose Entity is the entity being edited, or null for a new one; every
        /// load, save, merge and delete in this form goes through it.
        /// </summary>
        public EditEntityController Controller { get; private set; }

        public EditEntityForm(IStorageAccount account, string tableName, TableEntity entity)
        {
            InitializeComponent();

            Controller = new EditEntityController(account, tableName, entity);

            // Assigned after InitializeComponent, so it overrides any font the resources applied.
            Font = SystemFonts.DialogFont;
        }

        /// <summary>
        /// Builds a fresh entity from the current inputs rather than editing the model's entity, so
        /// the original stays intact for the key comparison, merge and delete in the save path.
        /// </summary>
        private TableEntity GetEntity()
        {
            var entity = new TableEntity();
            if (Controller.Model.Entity != null)
            {
                // The original ETag goes with the new entity; a 412 reply to a save is handled
                // below as an update by another user.
                entity.ETag = Controller.Model.Entity.ETag;
            }

            // Keys are trimmed, so " a " and "a" count as the same key in the isNew test.
            entity.PartitionKey = partitionKeyTextBox.Text.Trim();
            entity.RowKey = rowKeyTextBox.Text.Trim();

            foreach (var propTemplate in flowLayoutPanel.Controls.Cast<Control>().OfType<EntityPropertyTemplate>())
            {
                var name = propTemplate.PropName;
                // Rows with an empty name are dropped silently instead of failing the save.
                if (!string.IsNullOrEmpty(name))
                {
                    var type = propTemplate.PropType;
                    // The row's text is converted according to the type chosen in that row.
                    var value = EntityPropertyHelper.GetConvertedValue(type, propTemplate.PropValue);

                    entity.AddProperty(new TableEntityProperty(name) { Type = type, Value = value });
                }
            }

            return entity;
        }

        /// <summary>
        /// Hands both entities to Controller.Merge. When save is true and the merge succeeds, the
        /// dialog closes; otherwise the rows are rebuilt from Controller.Model.Entity, which the
        /// callback reads as the merge result.
        /// </summary>
        private void MergeEntity(TableEntity origEntity, TableEntity newEntity, bool save)
        {
            Cursor = Cursors.AppStarting;

            partitionKeyTextBox.Enabled = rowKeyTextBox.Enabled = flowLayoutPanel.Enabled = saveButton.Enabled = false;

            Controller.Merge(origEntity, newEntity, save, exc =>
                {
                    // The callback can run after the dialog has closed, so it returns early and
                    // touches no disposed control.
                    if (IsDisposed) { return; }

                    Cursor = Cursors.Default;

                    if (save && (exc == null))
                    {
                        DialogResult = DialogResult.OK;
                        return;
                    }

                    partitionKeyTextBox.Enabled = rowKeyTextBox.Enabled = true;
                    flowLayoutPanel.Enabled = true;

                    EnableSaveButton();

                    if (exc == null)
                    {
                        var entity = Controller.Model.Entity;
                        // Layout is suspended while rows are removed and updated, so the panel
                        // lays out once, in the finally block.
                        flowLayoutPanel.SuspendLayout();
                        try
                        {
                            // remove non-dirty properties
                            for (var i = flowLayoutPanel.Controls.Count - 1; i >= 0; i--)
                            {
                                // The loop runs backward because disposing a control removes it
                                // from the panel's Controls, which would shift the later indexes;
                                // the add button fails the cast and is skipped.
                                var template = flowLayoutPanel.Controls[i] as EntityPropertyTemplate;
                                if ((template != null) && !template.IsDirty)
                                {
                                    // An unedited row goes when the merged entity lacks its name
                                    // or there is no entity at all; edited rows stay, so the
                                    // user's changes are not lost.
                                    if ((entity == null) || !entity.HasProperty(template.PropName))
                                    {
                                        template.Dispose();
                                    }
                                }
                            }

                            // update properties
                            if (entity != null)
                            {
                                foreach (var property in entity.GetProperties().OrderBy(x => x.Name))
                                {
                                    // Unedited rows take the merged values, and names not yet
                                    // shown get new rows appended in name order.
                                    UpdateEntityProperty(property);
                                }
                            }
                        }
                        finally
                        {
                            flowLayoutPanel.ResumeLayout();
                        }
                    }
                    else
                    {
                        TaskDialogMessageBox.Show(this, string.Format(Error.CannotSaveEntity, ExceptionHelper.GetExceptionMessage(exc)), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }

        /// <summary>
        /// Saves without the 404 and 412 prompts of the save button; the prompts call it with isNew
        /// true to recreate a deleted entity or with overwrite true to replace another user's
        /// version.
        /// </summary>
        private void SaveEntity(TableEntity entity, bool isNew, bool overwrite)
        {
            Cursor = Cursors.AppStarting;

            partitionKeyTextBox.Enabled = rowKeyTextBox.Enabled = flowLayoutPanel.Enabled = saveButton.Enabled = false;

            Controller.Save(entity, isNew, overwrite, exc =>
                {
                    if (IsDisposed) { return; }

                    Cursor = Cursors.Default;

                    if (exc == null)
                    {
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        partitionKeyTextBox.Enabled = rowKeyTextBox.Enabled = true;
                        flowLayoutPanel.Enabled = true;

                        EnableSaveButton();

                        TaskDialogMessageBox.Show(this, string.Format(Error.CannotSaveEntity, ExceptionHelper.GetExceptionMessage(exc)), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }

        private void UpdateEntityProperty(TableEntityProperty property)
        {
            var template = flowLayoutPanel.Controls
                .Cast<Control>()
                .OfType<EntityPropertyTemplate>()
                .FirstOrDefault(x => new TableEntityProperty(x.PropName).Equals(property));
            if (template != null)
            {
                if (!template.IsDirty)
                {
                    template.PropType = property.Type;

                    var value = property.Value;
                    if (value != null)
                    {
                        if (property.Type == EntityPropertyType.Binary)
                        {
                            // Binary values are shown as the text ByteBufferToString makes, the
                            // same form AddEntityProperty uses.
                            value = EntityPropertyHelper.ByteBufferToString((byte[])value);
                        }

                        template.PropValue = value.ToString();
                    }
                    else
                    {
                        // A null value clears the row, whereas AddEntityProperty leaves a new
                        // row's value untouched.
                        template.PropValue = string.Empty;
                    }
                }
            }
            else
            {
                AddEntityProperty(property, false);
            }
        }

        /// <summary>
        /// Appends a row for the property, or an empty row when property is null.
        /// </summary>
        private void AddEntityProperty(TableEntityProperty property, bool adjustFocus = true)
        {
            // The panel holds the add button plus the rows, so this caps rows at 256: with 256
            // rows Count is 257 and the call returns without any notice.
            if (flowLayoutPanel.Controls.Count > 256) { return; }

            flowLayoutPanel.SuspendLayout();
            try
            {
                // TabIndex is based on the child count at the time of adding, so a new row tabs
                // after the rows already there.
                var template = new EntityPropertyTemplate
                {
                    TabIndex = 1000 + flowLayoutPanel.Controls.Count
                };
                flowLayoutPanel.Controls.Add(template);
                // Moving the add button to the last index keeps it after the new row in the flow.
                flowLayoutPanel.Controls.SetChildIndex(addPropertyButton, flowLayoutPanel.Controls.Count - 1);

                if (property != null)
                {
                    template.PropName = property.Name;
                    template.PropType = property.Type;

                    var value = property.Value;
                    if (value != null)
                    {
                        if (property.Type == EntityPropertyType.Binary)
                        {
                            value = EntityPropertyHelper.ByteBufferToString((byte[])value);
                        }

                        template.PropValue = value.ToString();
                    }

                    // Cleared after filling, so loaded values count as unedited and a later merge
                    // may replace or remove this row.
                    template.IsDirty = false;
                }

                if (adjustFocus)
                {
                    // Load passes the default, so focus moves to each loaded row in turn and ends
                    // on the last one.
                    template._Focus();
                }
            }
            finally
            {
                flowLayoutPanel.ResumeLayout();
            }
        }

        /// <summary>
        /// Only the partition key is required; a blank row key still allows saving.
        /// </summary>
        private void EnableSaveButton()
        {
            saveButton.Enabled = partitionKeyTextBox.Text.Trim().Length > 0;
        }

        private void addPropertyButton_Click(object sender, EventArgs e)
        {
            AddEntityProperty(null);

            // The add button now sits just after the new row, so scrolling to it brings the row
            // into view.
            flowLayoutPanel.ScrollControlIntoView(addPropertyButton);
        }

        /// <summary>
        /// Shows the model entity's keys and properties sorted by name; for a new entity the inputs
        /// stay empty and Save starts disabled.
        /// </summary>
        private void EditEntityForm_Load(object sender, EventArgs e)
        {
            var entity = Controller.Model.Entity;

            if (entity != null)
            {
                partitionKeyTextBox.Text = entity.PartitionKey;
                rowKeyTextBox.Text = entity.RowKey;

                foreach (var property in entity.GetProperties().OrderBy(x => x.Name))
                {
                    AddEntityProperty(property);
                }
            }

            EnableSaveButton();
        }

        /// <summary>
        /// The designer wires both key boxes to this handler, so editing either one recomputes the
        /// save button.
        /// </summary>
        private void partitionKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableSaveButton();
        }

        /// <summary>
        /// Validation stops at the first invalid row: it scrolls there, shows the message, focuses
        /// the value and saves nothing.
        /// </summary>
        private void saveButton_Click(object sender, EventArgs e)
        {
            string errorMessage;
            foreach (var control in flowLayoutPanel.Controls.Cast<Control>().OfType<EntityPropertyTemplate>())
            {
                if (!EntityPropertyHelper.IsDataValid(control.PropName, control.PropType, control.PropValue, out errorMessage))
                {
                    flowLayoutPanel.ScrollControlIntoView(control);
                    control.SetError(errorMessage);
                    control.FocusValue();
                    return;
                }
            }

            Cursor = Cursors.AppStarting;

            partitionKeyTextBox.Enabled = rowKeyTextBox.Enabled = flowLayoutPanel.Enabled = saveButton.Enabled = false;

            var model = Controller.Model;

            var origEntity = model.Entity;
            var newEntity = GetEntity();
            // The old keys are read before the asynchronous save, so the later delete targets the
            // keys the entity was loaded with.
            var prevRowKey = (origEntity != null) ? origEntity.RowKey : null;
            var prevPartitionKey = (origEntity != null) ? origEntity.PartitionKey : null;

            // A changed key counts as a new entity: editing row key "1" to "2" saves a new entity
            // at "2" and, once that succeeds, deletes the one at "1".
            var isNew =
                (origEntity == null) ||
                (origEntity.PartitionKey != newEntity.PartitionKey) ||
                (origEntity.RowKey != newEntity.RowKey);

            Controller.Save(newEntity, isNew, false, exc =>
                {
                    if (IsDisposed) { return; }

                    Cursor = Cursors.Default;

                    if (exc == null)
                    {
                        if (origEntity != null)
                        {
                            if ((origEntity.PartitionKey != newEntity.PartitionKey) ||
                                (origEntity.RowKey != newEntity.RowKey))
                            {
                                try
                                {
                                    // Runs only after the new entity has been saved; an
                                    // AggregateException from the delete is shown, and the dialog
                                    // still closes with OK.
                                    Controller.Delete(prevPartitionKey, prevRowKey);
                                }
                                catch (AggregateException ae)
                                {
                                    TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ae), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }

                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        partitionKeyTextBox.Enabled = rowKeyTextBox.Enabled = true;
                        flowLayoutPanel.Enabled = true;

                        EnableSaveButton();

                        // The controller's error may wrap the storage error, so the inner
                        // exception is checked first.
                        var ex = exc.InnerException ?? exc;
                        var stex = ex as StorageException;
                        if (stex != null)
                        {
                            var requestInformation = stex.RequestInformation;
                            if (requestInformation != null)
                            {
                                switch (requestInformation.HttpStatusCode)
                                {
                                    // For 404, any answer other than Ignore or Retry returns with
                                    // the inputs enabled and no message.
                                    case 404:
                                        // entity has been deleted by another user. Determine what to do now:
                                        switch (TaskDialogHelper.RequestMissingEntity(this, newEntity))
                                        {
                                            case DialogResult.Ignore: // don't care
                                                // Ignore clears the model entity and closes as if
                                                // saved, without saving anything.
                                                Controller.Model.Entity = null;
                                                DialogResult = DialogResult.OK;
                                                break;
                                            case DialogResult.Retry: // save a new entity
                                                SaveEntity(newEntity, true, false);
                                                break;
                                        }
                                        return;
                                    // For 412, Abort merges into the rows without saving so the
                                    // user can review them, Retry merges and saves, and Ignore
                                    // saves over the other version; any other answer leaves the
                                    // form open.
                                    case 412:
                                        // entity has been updated by another user. Determine what to do now:
                                        switch (TaskDialogHelper.RequestOverwriteEntity(this, newEntity))
                                        {
                                            case DialogResult.Abort: // merge conflicts without saving
                                                MergeEntity(origEntity, newEntity, false);
                                                break;
                                            case DialogResult.Retry: // merge conflicts
                                                MergeEntity(origEntity, newEntity, true);
                                                break;
                                            case DialogResult.Ignore: // overwrite
                                                SaveEntity(newEntity, false, true);
                                                break;
                                        }
                                        return;
                                }
                            }
                        }

                        // Every other failure, whether another status code or a non-storage error,
                        // ends in the generic message.
                        TaskDialogMessageBox.Show(this, string.Format(Error.CannotSaveEntity, ExceptionHelper.GetExceptionMessage(exc)), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }
    }
}
