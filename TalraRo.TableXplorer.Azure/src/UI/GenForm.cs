/*
 * Edits a data-generation model held by a GenController and previews it before writing rows to a
 * storage table. The model's property list and propsListView share indexes: item 0 holds the table
 * settings, items 1 and 2 the partition and row keys, and later items are added by the user.
 * previewListView has one column per property except the table, so a column index is always the
 * property index minus one. Each parameters object's PropertyChanged event regenerates that column
 * and sets the item's icon. Selecting a property sets the type combo, which refills the generator
 * combo, which swaps the designer control. The Generate button validates the model and runs the
 * generation inside a modal progress form.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;

using TalraRo.TableXplorer.Azure.Gen;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

using Properties = TalraRo.TableXplorer.Azure.Properties;

#endregion

namespace TalraRo.TableXplorer.Azure.UI
{
	internal partial class GenForm : DpiAwareForm
	{
		#region Constants

		/// <summary>
		/// Number of blank preview rows created once at load; every GeneratePreview call fills this
		/// many values from a fresh generator.
		/// </summary>
		private const int DefaultPreviewCount = 100;
		private const int DefaultPreviewColumnWidth = 75;

		#endregion

		#region Public Properties

		public GenController Controller { get; private set; }

		#endregion

		#region Constructor

		public GenForm(IStorageAccount account, string table)
		{
			InitializeComponent();

			Controller = new GenController(account, table);

			// Set after InitializeComponent, so this font replaces any font the designer resources
			// applied.
			Font = System.Drawing.SystemFonts.DialogFont;
		}

		#endregion

		#region Property Tools

		/// <summary>
		/// Callers allow this only for user-added properties (index 3 or more). The handler is
		/// detached first, so later changes to the removed parameters do not reach
		/// PropertyChangedHandler. Removing property 4, for example, removes preview column 3 and
		/// sub-item 3 from every row.
		/// </summary>
		private void RemoveProperty()
		{
			int index = GetSelectedPropertyIndex();

			Controller.Model.Properties[index].Parameters.PropertyChanged -= PropertyChangedHandler;
			Controller.RemoveProperty(index);

			// remove the column from the preview list
			previewListView.BeginUpdate();
			try
			{
				previewListView.Columns.RemoveAt(index - 1);
				for (int i = 0; i < previewListView.Items.Count; i++)
					previewListView.Items[i].SubItems.RemoveAt(index - 1);
			}
			finally { previewListView.EndUpdate(); }

			// remove the item from the property list
			propsListView.Items.RemoveAt(index);
		}

		/// <summary>
		/// The new list item and preview column are both appended, which matches the index returned
		/// by Controller.AddProperty only while that call appends to the end of the model's list.
		/// </summary>
		private void AddProperty()
		{
			// add a property, which also generates a default name
			int index = Controller.AddProperty();
			var property = Controller.Model.Properties[index];
			property.Parameters.PropertyChanged += PropertyChangedHandler;

			// add it to the property list and edit its name
			var item = new ListViewItem(Properties.Resources.NewProperty) { ImageIndex = 0 };
			propsListView.Items.Add(item);

			// add a column to the preview list
			previewListView.BeginUpdate();
			try
			{
				// New properties start with a left-aligned string column; GeneratePreview then
				// inserts a matching sub-item into every existing row.
				InsertPreviewColumn(
					Properties.Resources.NewProperty,
					EntityPropertyType.String,
					-1);

				// generate some preview for it
				GeneratePreview(index, true);
			}
			finally { previewListView.EndUpdate(); }

			// make the item editable
			item.BeginEdit();
		}

		/// <summary>
		/// Throws when nothing is selected, so callers check the selection or the enabled state
		/// first.
		/// </summary>
		private int GetSelectedPropertyIndex() { return propsListView.SelectedIndices[0]; }
		private GenProperty GetSelectedProperty() { return Controller.Model.Properties[GetSelectedPropertyIndex()]; }

		#endregion

		#region Preview

		/// <summary>
		/// The table item uses the "table" image key and the key items use image 0, the "column"
		/// image.
		/// </summary>
		private void AddStandardProperties()
		{
			// add the table and partition+row key properties
			propsListView.Items.Add(new ListViewItem(Properties.Resources.Table, "table"));
			propsListView.Items.Add(new ListViewItem(Properties.Resources.PartitionKey, 0));
			propsListView.Items.Add(new ListViewItem(Properties.Resources.RowKey, 0));

			// attach the handlers to the key properties
			for (int i = 1; i < Controller.Model.Properties.Count; i++)
				Controller.Model.Properties[i].Parameters.PropertyChanged += PropertyChangedHandler;

			// setup the preview view
			previewListView.BeginUpdate();
			try
			{
				InsertPreviewColumn(Properties.Resources.PartitionKey, EntityPropertyType.String, -1);
				InsertPreviewColumn(Properties.Resources.RowKey, EntityPropertyType.String, -1);

				// Rows must exist before GeneratePreview runs, because it fills only the rows
				// already in the view.
				for (int i = 0; i < DefaultPreviewCount; i++)
					previewListView.Items.Add(new ListViewItem());
				
				// Starts at 1 because the table item has no preview column.
				for (int i = 1; i < propsListView.Items.Count; i++)
					GeneratePreview(i, true);
			}
			finally { previewListView.EndUpdate(); }
		}

		private void PropertyChangedHandler(object sender, EventArgs e)
		{
			// Finds the property by comparing references to its parameters object, then shows
			// image 0 ("column") when valid or image 1 ("error") when not.
			int index = Controller.Model.Properties.FindIndex((p) => p.Parameters == sender);
			propsListView.Items[index].ImageIndex = GeneratePreview(index, false) ? 0 : 1;
		}

		/// <summary>
		/// Boolean and numeric columns are right-aligned. A negative index appends the column.
		/// </summary>
		private void InsertPreviewColumn(string name, EntityPropertyType type, int index)
		{
			var column = new ColumnHeader() { Text = name, Width = DefaultPreviewColumnWidth };
			switch (type)
			{
				case EntityPropertyType.Boolean:
				case EntityPropertyType.Int32:
				case EntityPropertyType.Int64:
				case EntityPropertyType.Double:
					column.TextAlign = HorizontalAlignment.Right;
					break;
			}

			if (index < 0) previewListView.Columns.Add(column);
			else previewListView.Columns.Insert(index, column);
		}

		/// <summary>
		/// Creates a new generator on each call, so a refreshed column starts its sequence again.
		/// When the generator is invalid, its error is shown and every cell in the column is
		/// blanked. Pass insertSubItem true only when the column has just been added, or the
		/// sub-items shift. Byte arrays are shown through EntityPropertyHelper; other values use
		/// ToString. Returns whether the generator was valid.
		/// </summary>
		private bool GeneratePreview(int index, bool insertSubItem)
		{
			this.Cursor = Cursors.WaitCursor;

			previewListView.BeginUpdate();
			try
			{
				var generator = Controller.CreateGenerator(index);
				bool isValid = generator.IsValid();
				if (!isValid)
				{
					validationLabel.Text = generator.Error;
				}
				validationPanel.Visible = !isValid;

				for (int i = 0; i < previewListView.Items.Count; i++)
				{
					object value = isValid ? generator.Next() : null;

					var item = previewListView.Items[i];
					if (insertSubItem)
					{
						// the table property has no column, so the sub items are shifted by one
						item.SubItems.Insert(index - 1, new ListViewItem.ListViewSubItem());
					}

					item.SubItems[index - 1].Text = value == null ? null : 
						value is byte[] ? EntityPropertyHelper.ByteBufferToString((byte[])value) : value.ToString();
				}

				return isValid;
			}
			finally
			{
				previewListView.EndUpdate();
				this.Cursor = Cursors.Default;
			}
		}
		
		#endregion

		#region Events

		#region Form

		private void GenForm_Load(object sender, EventArgs e)
		{
			ListViewHelper.Setup(propsListView);
			ListViewHelper.Setup(previewListView);

			AddStandardProperties();
			// Selecting the table item raises SelectedIndexChanged, which shows the table
			// designer.
			propsListView.Items[0].Selected = true;
		}

		#endregion

		#region Properties List

		private void propsListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			bool recognizedSelection = propsListView.SelectedItems.Count > 0;
			int index = recognizedSelection ? propsListView.SelectedIndices[0] : -1;
			// Returns without changes when the list index has no matching model property.
			if (index >= Controller.Model.Properties.Count)
				return;

			propTypePanel.Enabled = recognizedSelection && index > 0;
			// Only user-added properties (index 3 or more) can be removed; the table has no type,
			// and the key types cannot be changed.
			removePropertyToolBarButton.Enabled = recognizedSelection && index >= 3;

			if (recognizedSelection)
			{
				// dispose of the old control
				if (designerPanel.Controls.Count > 0)
					designerPanel.Controls[0].Dispose();

				if (index == 0)
				{
					var designer = new TableDesigner(GetSelectedProperty().Parameters);
					designerPanel.Controls.Add(designer);

					validationPanel.Hide();
				}
				else
				{
					// The cast assumes the combo's item order matches the EntityPropertyType
					// values; changing this index raises propTypeComboBox_SelectedIndexChanged.
					propTypeComboBox.SelectedIndex = (int)Controller.Model.Properties[index].Type;
					propTypeComboBox.Enabled = index > 2;
				}
			}
			else if (propTypeComboBox.SelectedIndex >= 0)
			{
				propTypeComboBox.SelectedIndex = -1;
			}
			else
			{
				// When the type combo is already at -1, setting it again would raise no event, so
				// the handler is called directly to clear the generators and the designer.
				propTypeComboBox_SelectedIndexChanged(sender, e);
			}
		}

		#endregion

		#region Generators

		private void propGenComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// dispose of the old control
			if (designerPanel.Controls.Count > 0)
				designerPanel.Controls[0].Dispose();

			if (propGenComboBox.SelectedIndex >= 0)
			{
				// create a new instance of the parameter class and instantiate it on the item
				var prop = GetSelectedProperty();

				var descriptor = (GeneratorDescriptionAttribute)propGenComboBox.Items[propGenComboBox.SelectedIndex];
				// The descriptor and the stored generator GUIDs are compared without regard to
				// case.
				if (!String.Equals(descriptor.Guid, prop.GeneratorGuid, StringComparison.OrdinalIgnoreCase))
				{
					// detach the old event handler
					if (prop.Parameters != null)
						prop.Parameters.PropertyChanged -= PropertyChangedHandler;

					prop.GeneratorGuid = descriptor.Guid;
					// Choosing a different generator discards the old parameters and creates a
					// fresh parameters object for it. The property takes the type the descriptor
					// applies to.
					prop.Parameters = (GeneratorParameters)Activator.CreateInstance(descriptor.ParametersType);
					prop.Type = descriptor.AppliesTo;

					int index = Controller.Model.Properties.IndexOf(prop);
					var item = propsListView.Items[index];
					item.ImageIndex = GeneratePreview(index, false) ? 0 : 1;

					// Attached after the preview has run, so the new parameters' events update the
					// preview from then on.
					prop.Parameters.PropertyChanged += PropertyChangedHandler;
				}
				else
				{
					// refresh validation, since selecting a different property type might result in a different validation error
					var generator = Controller.CreateGenerator(prop.Parameters);
					bool isValid = generator.IsValid();
					if (!isValid)
						validationLabel.Text = generator.Error;
					validationPanel.Visible = !isValid;
				}

				// if a new generator type was just selected, the preview would have been already updated
				designerPanel.Controls.Add(Controller.CreateDesigner(prop.Parameters));
			}
			else validationPanel.Hide();
		}

		/// <summary>
		/// Refills the generator list for the chosen type. It then selects the property's current
		/// generator if that generator is listed, or else the first one. Setting SelectedIndex
		/// raises propGenComboBox_SelectedIndexChanged, which builds the designer.
		/// </summary>
		private void propTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (propTypeComboBox.SelectedIndex < 0)
			{
				propGenComboBox.Items.Clear();
				propGenComboBox_SelectedIndexChanged(sender, e);
				return;
			}

			var type = (EntityPropertyType)propTypeComboBox.SelectedIndex;
			var descriptors = Controller.GetDescriptorsForType(type);
			propGenComboBox.Items.Clear();
			propGenComboBox.Items.AddRange(descriptors);

			var prop = GetSelectedProperty();
			var currentDesciptor = descriptors
				.Where((x) => String.Equals(x.Guid, prop.GeneratorGuid, StringComparison.OrdinalIgnoreCase))
				.FirstOrDefault();

			propGenComboBox.SelectedIndex = currentDesciptor == null ? 0 : propGenComboBox.Items.IndexOf(currentDesciptor);
		}
		#endregion

		#region ToolBar

		private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// These tags match the Tag strings set on the toolbar buttons in InitializeComponent.
			var tag = (string)e.Button.Tag;
			switch (tag)
			{
				case "RemoveProperty":
					RemoveProperty();
					break;

				case "NewProperty":
					AddProperty();
					break;
			}
		}

		#endregion

		private void propsListView_KeyDown(object sender, KeyEventArgs e)
		{
			// Marks the key as handled by default; the default case clears it so other keys keep
			// their normal list behavior.
			e.Handled = true;

			switch (e.KeyData)
			{
				case Keys.Insert:
					AddProperty();
					break;

				case Keys.Delete:
					// Follows the same rule as the toolbar button, so the table and key properties
					// cannot be deleted from the keyboard.
					if (removePropertyToolBarButton.Enabled)
						RemoveProperty();
					break;

				case Keys.F2:
					if (propsListView.SelectedIndices.Count > 0)
						propsListView.Items[GetSelectedPropertyIndex()].BeginEdit();
					break;

				default:
					e.Handled = false;
					break;
			}
		}

		private void propsListView_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			// Label is null when the text was left unchanged. Empty names are ignored, so the
			// model and the column header keep their old name.
			if (!e.CancelEdit && !String.IsNullOrEmpty(e.Label))
			{
				// the index of the column is always a 1 smaller than the index of the item since the first item is always the table name
				Controller.RenameProperty(e.Item, e.Label);
				previewListView.Columns[e.Item - 1].Text = e.Label;
			}
		}

		private void propsListView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
		{
			// don't allow editing the table name, PK or RK
			if (e.Item <= 2) e.CancelEdit = true;
		}

		private void genButton_Click(object sender, EventArgs e)
		{
			string error;
			if (!Controller.ValidateModel(out error))
			{
				TaskDialogMessageBox.Show(this, error, Properties.Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}

			// capture state
			var account = Controller.Model.Account;
			// Property 0 always holds TableGeneratorParameters; it supplies the destination, the
			// row count and the delete-existing flag, while Skip(1) passes the key and user
			// properties.
			var tableParams = ((TableGeneratorParameters)Controller.Model.Properties[0].Parameters);
			var props = Controller.Model.Properties.Skip(1).ToList();

			HourGlassWithLogForm form;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				using (form = new HourGlassWithLogForm { Text = String.Format("{0}:{1}", Controller.Model.Account, Controller.Model.Table) })
				{
					// only do the reads in the callback!
					// work with variables from above, so I don't need to marshal them
					form.WorkCallback = (token, progressCallback, logCallback) =>
						Controller.GenerateData(account, tableParams.Destination, tableParams.RowCount, props, tableParams.DeleteExistingData, true, token, logCallback, progressCallback);

					form.RunModal(this);
				}
			}
			finally { this.Cursor = Cursors.Default; }

			// Abort means the work threw an exception and its message is shown. OK shows the
			// result, and Cancel shows nothing.
			switch (form.DialogResult)
			{
				case DialogResult.Abort:
					// exception was thrown
					var exception = form.Error;
					TaskDialogMessageBox.Show(this, String.Format(Properties.Resources.GenAborted, exception.Message),
						Properties.Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					break;

				case DialogResult.OK:
					// done
					TaskDialogMessageBox.Show(this, String.Format(Properties.Resources.GenSuccess, form.Result),
						Properties.Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					break;

				case DialogResult.Cancel:
					break;
			}
		}

		private void closeButton_Click(object sender, EventArgs e)
		{
			// The close button is also the CancelButton, so Escape closes the form as well.
			this.Close();
		}
		#endregion
	}
}
