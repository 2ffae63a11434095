/*
 * Lets the user define the properties of a table to fill with generated data and see a sample of
 * each property's values before generating. The property list mirrors the controller's model by
 * index: row 0 is the table, rows 1 and 2 are the partition and row keys, and later rows are added
 * properties. The preview has no column for the table, so property i fills preview column and
 * subitem i - 1. Choosing a type fills the generator list, choosing a generator replaces the
 * property's parameters and hosts its designer, and every parameter change regenerates that
 * property's preview column and sets its icon to valid or error.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.TableService;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Gen.Properties;

namespace TalraRo.AzureXplorer.Gen
{
    partial class GenForm : Form
    {
        #region Constants

        /// <summary>
        /// Number of preview rows created once at load; every generator fills this many values per
        /// property.
        /// </summary>
        const int DefaultPreviewCount = 100;
        /// <summary>
        /// Width in pixels given to each new preview column.
        /// </summary>
        const int DefaultPreviewColumnWidth = 75;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Owns the model whose Properties list is indexed in step with propsListView items.
        /// </summary>
        GenController _Controller;

        #endregion Fields

        /// <summary>
        /// The controller is stored after InitializeComponent, so designer setup never touches it;
        /// the first use is in the Load handler.
        /// </summary>
        public GenForm(GenController controller)
        {
            InitializeComponent();

            _Controller = controller;

            // Uses the Visual Studio shell font when one is returned, otherwise the system icon
            // title font; child controls that set no font of their own take this one.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Needs a selected row, since GetSelectedPropertyIndex reads the first selected index;
        /// callers only reach here from the toolbar or Delete, and Delete checks that the remove
        /// button is enabled, which needs a row above index 2.
        /// </summary>
        private void RemoveProperty()
        {
            int index = GetSelectedPropertyIndex();

            // The model entry goes first, so while the list row still exists the list briefly
            // holds one more item than the model, which the guard in
            // propsListView_SelectedIndexChanged tolerates.
            _Controller.RemoveProperty(index);

            previewListView.BeginUpdate();
            try
            {
                // delete the entire column because only that can actually cause the
                // columns to no longer be visible
                previewListView.Columns.RemoveAt(index - 1);
                for (int itemIndex = 0; itemIndex < previewListView.Items.Count; ++itemIndex)
                {
                    previewListView.Items[itemIndex].SubItems.RemoveAt(index - 1);
                }
            }
            finally
            {
                previewListView.EndUpdate();
            }

            // The list row is removed last, after the preview no longer has its column.
            propsListView.Items.RemoveAt(index);
        }

        private void AddProperty()
        {
            // The controller adds the model entry and returns its index, which becomes the index
            // of the list row added below.
            int index = _Controller.AddProperty();
            // Hooking the new parameters lets later edits in its designer regenerate this
            // property's preview column.
            _Controller.Model.Properties[index].Parameters.PropertyChanged += PropertyChangedHandler;

            ListViewItem item = new ListViewItem()
            {
                Text = Resources.NewProperty,
                ImageIndex = 0
            };

            propsListView.Items.Add(item);

            previewListView.BeginUpdate();
            try
            {
                // Appended at the end, which matches the new property's position as the last list
                // row.
                InsertPreviewColumn(Resources.NewProperty, 
                    EntityPropertyType.String, // just a placeholder; let the generator decide
                    -1);

                // true inserts a new subitem per preview row rather than overwriting one.
                GeneratePreview(index, true);
            }
            finally
            {
                previewListView.EndUpdate();
            }

            // LabelEdit may have been switched off by the last mouse-down, so it is turned back on
            // before starting the rename.
            propsListView.LabelEdit = true;
            item.BeginEdit();
        }

        private int GetSelectedPropertyIndex()
        {
            // Throws if nothing is selected; callers check for a selection first.
            return propsListView.SelectedIndices[0];
        }

        private GenProperty GetSelectedProperty()
        {
            // Valid because list rows and model properties share indices.
            return _Controller.Model.Properties[GetSelectedPropertyIndex()];
        }

        private void AddStandardProperties()
        {
            // Uses the image key "table" while the key rows use image 0, the column icon.
            propsListView.Items.Add(new ListViewItem(Resources.Table, "table"));
            propsListView.Items.Add(new ListViewItem(Resources.PartitionKey, 0));
            propsListView.Items.Add(new ListViewItem(Resources.RowKey, 0));

            // Starts at 1 because the table entry at 0 has no preview column to regenerate.
            for (int index = 1; index < _Controller.Model.Properties.Count; ++index)
            {
                _Controller.Model.Properties[index].Parameters.PropertyChanged += PropertyChangedHandler;
            }

            previewListView.BeginUpdate();
            try
            {
                InsertPreviewColumn(Resources.PartitionKey, EntityPropertyType.String, -1);
                InsertPreviewColumn(Resources.RowKey, EntityPropertyType.String, -1);

                // Rows are added empty; GeneratePreview fills their subitems per property.
                for (int itemIndex = 0; itemIndex < DefaultPreviewCount; ++itemIndex)
                {
                    previewListView.Items.Add(new ListViewItem());
                }

                // Runs over list rows 1 and 2, filling the partition key and row key columns in
                // order so each insert lands at index - 1.
                for (int propertyIndex = 1; propertyIndex < propsListView.Items.Count; ++propertyIndex)
                {
                    GeneratePreview(propertyIndex, true);
                }
            }
            finally
            {
                previewListView.EndUpdate();
            }
        }

        /// <summary>
        /// Finds the property whose Parameters object raised the event by reference, then
        /// overwrites its column and sets image 0 (column) when valid or 1 (error) otherwise.
        /// </summary>
        private void PropertyChangedHandler(object sender, EventArgs e)
        {
            int index = _Controller.Model.Properties.FindIndex(p => p.Parameters == sender);

            propsListView.Items[index].ImageIndex = GeneratePreview(index, false) ? 0 : 1;
        }

        private void InsertPreviewColumn(string name, EntityPropertyType type, int index)
        {
            var columnHeader = new ColumnHeader() 
            { 
                Text = name, 
                Width = DefaultPreviewColumnWidth
            };

            // Numeric and Boolean columns are right-aligned; all other types stay left.
            if (type == EntityPropertyType.Int64 || type == EntityPropertyType.Int32 || 
                type == EntityPropertyType.Double || type == EntityPropertyType.Boolean)
            {
                columnHeader.TextAlign = HorizontalAlignment.Right;
            }

            // A negative index appends the column at the end.
            if (index < 0)
            {
                previewListView.Columns.Add(columnHeader);
            }
            else
            {
                previewListView.Columns.Insert(index, columnHeader);
            }
        }

        // note: this will call BeginUpdate() and EndUpdate() on the preview list view! optionally
        // insert new subitem at index - 1 per view item or overwrite existing subitem at index - 1
        private bool GeneratePreview(int index, bool insertSubItem)
        {
            Cursor = Cursors.WaitCursor;

            previewListView.BeginUpdate();
            try
            {
                // The controller builds a generator from the property at this index; an invalid
                // one leaves every preview cell null and shows its error.
                BaseGenerator generator = _Controller.CreateGenerator(index);

                bool isValid = generator.IsValid();
                if (!isValid)
                {
                    validationLabel.Text = generator.Error;
                }

                // Visibility follows the latest validation, so a valid property hides any earlier
                // error.
                validationPanel.Visible = !isValid;

                for (int itemIndex = 0; itemIndex < previewListView.Items.Count; ++itemIndex)
                {
                    // Next is called once per row, so each row gets the following generated value.
                    object value = isValid ? generator.Next() : null;

                    var item = previewListView.Items[itemIndex];
                    if (insertSubItem)
                    {
                        item.SubItems.Insert(index - 1, new ListViewItem.ListViewSubItem());
                    }

                    // Byte arrays are formatted by Utils.ByteBufferToString; other values use
                    // ToString, and null leaves the cell null.
                    item.SubItems[index - 1].Text = 
                        value == null ? 
                            null : 
                        value is byte[] ? 
                            Utils.ByteBufferToString((byte[])value) : 
                            value.ToString();
                }

                return isValid;
            }
            finally
            {
                // Cleanup runs even if a generator throws, so the preview never stays frozen and
                // the wait cursor is always reset.
                previewListView.EndUpdate();

                Cursor = Cursors.Default;
            }
        }

        private void GenForm_Load(object sender, EventArgs e)
        {
            AddStandardProperties();

            // Selecting the table row raises SelectedIndexChanged, which hosts the table designer.
            propsListView.Items[0].Selected = true;
        }

        private void propsListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool hasSelection = propsListView.SelectedItems.Count > 0;

            int selectedPropertyIndex =
                hasSelection ?
                    propsListView.SelectedIndices[0] :
                -1;

            // The list can hold one more row than the model while a property is being removed;
            // that stale index is ignored.
            if (selectedPropertyIndex >= _Controller.Model.Properties.Count)
            {
                return;
            }

            // The table row has no type or generator; the partition and row keys show theirs but
            // cannot be removed.
            propTypePanel.Enabled        = hasSelection && selectedPropertyIndex > 0;
            removePropertyToolBarButton.Enabled = hasSelection && selectedPropertyIndex > 2;
            
            if (hasSelection)
            {
                if (designerPanel.Controls.Count > 0)
                {
                    // Disposing the hosted designer also takes it out of designerPanel, so only
                    // one designer is ever present.
                    designerPanel.Controls[0].Dispose();
                }

                if (selectedPropertyIndex == 0)
                {
                    designerPanel.Controls.Add(new TableDesigner(GetSelectedProperty().Parameters));

                    validationPanel.Hide();
                    return;
                }

                // The combo items are in the same order as the EntityPropertyType values; a change
                // here raises propTypeComboBox_SelectedIndexChanged, which loads the generators.
                propTypeComboBox.SelectedIndex = 
                    (int)_Controller.Model.Properties[selectedPropertyIndex].Type;

                // The partition and row keys keep their type; only added properties may change it.
                propTypeComboBox.Enabled = selectedPropertyIndex > 2;
            }
            else
            {
                // Clearing the type selection means the next selected row sets a different index
                // and raises the combo's event; if it is already -1 the handler is called directly
                // to clear the generator list and designer.
                if (propTypeComboBox.SelectedIndex < 0)
                {
                    propTypeComboBox_SelectedIndexChanged(sender, e);
                }
                else
                {
                    propTypeComboBox.SelectedIndex = -1;
                }
            }
        }

        private void propGenComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (designerPanel.Controls.Count > 0)
            {
                designerPanel.Controls[0].Dispose();
            }

            if (propGenComboBox.SelectedIndex >= 0)
            {
                var property = GetSelectedProperty();

                var descriptor = (GeneratorDescriptionAttribute)propGenComboBox.Items[propGenComboBox.SelectedIndex];
                // Guids are compared ignoring case; a match means the property already uses this
                // generator.
                if (String.Compare(descriptor.Guid, property.GeneratorGuid, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (property.Parameters != null)
                    {
                        // The old parameters are unhooked so edits to the discarded object no
                        // longer reach PropertyChangedHandler.
                        property.Parameters.PropertyChanged -= PropertyChangedHandler;
                    }

                    property.GeneratorGuid = descriptor.Guid;
                    property.Parameters = (GeneratorParameters)Activator.CreateInstance(descriptor.ParametersType);
                    // The property's type becomes the generator's own, e.g. picking the first
                    // Int32 generator after a type change sets Type to Int32.
                    property.Type = descriptor.AppliesTo;

                    int index = _Controller.Model.Properties.IndexOf(property);

                    propsListView.Items[index].ImageIndex = GeneratePreview(index, false) ? 0 : 1;

                    // Hooked only after the preview is rebuilt, so building it raises no second
                    // regeneration.
                    property.Parameters.PropertyChanged += PropertyChangedHandler;
                }
                else
                {
                    // the parameters did not change type, just validate the current settings
                    var generator = _Controller.CreateGenerator(property.Parameters);

                    bool isValid = generator.IsValid();
                    if (!isValid)
                    {
                        validationLabel.Text = generator.Error;
                    }

                    validationPanel.Visible = !isValid;
                }

                // A designer is always hosted for the current parameters, whichever branch ran.
                designerPanel.Controls.Add(_Controller.CreateDesigner(property.Parameters));
            }
            else
            {
                validationPanel.Hide();
            }
        }

        private void propTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (propTypeComboBox.SelectedIndex < 0)
            {
                // With no type chosen the generator list is emptied and the generator handler is
                // run directly so it disposes the designer and hides validation.
                propGenComboBox.Items.Clear();

                propGenComboBox_SelectedIndexChanged(sender, e);
                return;
            }

            var type = (EntityPropertyType)propTypeComboBox.SelectedIndex;
            var generatorDescriptors = _Controller.GetDescriptorsForType(type);
            propGenComboBox.Items.Clear();
            propGenComboBox.Items.AddRange(generatorDescriptors);
            
            var prop = GetSelectedProperty();
            // Keeps the property's current generator when it serves the new type; otherwise index
            // 0 is chosen, whose different guid makes propGenComboBox_SelectedIndexChanged replace
            // the parameters.
            var defaultDescriptor = generatorDescriptors
                .Where(it => String.Compare(it.Guid, prop.GeneratorGuid, StringComparison.OrdinalIgnoreCase) == 0).FirstOrDefault();

            propGenComboBox.SelectedIndex = 
                defaultDescriptor == null ? 
                    0 : 
                    propGenComboBox.Items.IndexOf(defaultDescriptor);
        }

        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // Tags are the strings set on the toolbar buttons in InitializeComponent.
            switch ((string)e.Button.Tag)
            {
                case "RemoveProperty":
                    RemoveProperty();
                    break;

                case "NewProperty":
                    AddProperty();
                    break;
            }
        }

        private void propsListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Marked handled up front; only keys not listed below are passed on.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Insert:
                    AddProperty();
                    break;

                case Keys.Delete:
                    if (removePropertyToolBarButton.Enabled) // to prevent the bell on Table; no Enabled == Protected for partition/row keys
                    {
                        RemoveProperty();
                    }
                    break;

                case Keys.F2:
                    if (propsListView.SelectedIndices.Count > 0)
                    {
                        propsListView.LabelEdit = true;
                        // LabelEdit is turned on first because a mouse-down may have left it off.
                        propsListView.Items[GetSelectedPropertyIndex()].BeginEdit();
                    }
                    break;

                default:
                    e.Handled = false;
                    break;
            }
        }

        private void propsListView_MouseDown(object sender, MouseEventArgs e)
        {
            // Mono begins a label edit on any click of a selected row and ends one that is refused
            // with DoEvents, which runs this click's mouse-up inside its mouse-down, and fails. Only
            // a left click on a row that can be renamed edits it; F2 and a new property turn it on.
            var item = propsListView.GetItemAt(e.X, e.Y);
            propsListView.LabelEdit = e.Button == MouseButtons.Left && item != null && item.Index > 2;
        }

        private void propsListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (!e.CancelEdit && !String.IsNullOrEmpty(e.Label))
            {
                // Nothing is renamed when the edit is cancelled or the label is null or empty.
                _Controller.RenameProperty(e.Item, e.Label);
                // The preview column for list row n is n - 1, since the table row has none.
                previewListView.Columns[e.Item - 1].Text = e.Label;
            }
        }

        private void propsListView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Item <= 2) // cannot rename table and partition/row keys
            {
                e.CancelEdit = true;
            }
        }

        private void genButton_Click(object sender, EventArgs e)
        {
            string error;
            // Generation only starts when the whole model validates; otherwise the controller's
            // error text is shown and the form stays open.
            if (!_Controller.ValidateModel(out error))
            {
                VsMessageBox.Show(
                    error,
                    null,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            _Controller.GenerateData();
        }
    }
}
