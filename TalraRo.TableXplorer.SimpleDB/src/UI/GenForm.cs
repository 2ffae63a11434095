/*
 * Lets the user design generated data for one table and preview it before running the generation.
 * The property list, GenController.Model.Properties and the preview columns share one index
 * scheme: list entry i is model property i, and for i ≥ 1 it is also preview column i − 1. Entry 0
 * holds the domain (table) settings, and entries 1 onward hold the item name and any added
 * columns. Every add, remove and rename updates all three together, and each generator parameter
 * object raises PropertyChanged, which regenerates that property's preview column. Generate
 * validates the model and runs GenController.GenerateData inside a modal progress dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Gen;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI {
    internal class GenForm : DpiAwareForm {
        /// <summary>
        /// Tag strings set on the toolbar buttons; toolBar_ButtonClick switches on them to pick the
        /// action.
        /// </summary>
        private static class Tags {
            public const string NewProperty = "NewProperty";
            public const string RemoveProperty = "RemoveProperty";
        }

        /// <summary>
        /// Number of empty preview rows created at load; each generator is asked for this many
        /// values per preview column.
        /// </summary>
        private const int DefaultPreviewCount = 100;
        private const int DefaultPreviewColumnWidth = 75;

        private IContainer components;
        private SplitContainer splitContainer;
        private ToolBar toolBar;
        private SplitContainer rightSplitContainer;
        private ToolBarButton removePropertyToolBarButton;
        private DoubleBufferedListView propsListView;
        private DoubleBufferedListView previewListView;
        private Panel validationPanel;
        private Panel designerPanel;
        private ComboBox propGenComboBox;
        private Label validationLabel;
        private Panel propertyPanel;

        /// <summary>
        /// Controller is created here, before Load fires, because GenForm_Load immediately reads
        /// its model.
        /// </summary>
        public GenForm(IStorageAccount account, string table) {
            InitializeComponent();
            Controller = new GenController(account, table);
            Font = SystemFonts.DialogFont;
        }

        public GenController Controller { get; private set; }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. The left side holds the property list and its toolbar. The right side
        /// holds the generator picker, designer and validation panels above the preview list. The
        /// propsImageList keys column, error and table are the ImageIndex values 0, 1 and 2 used
        /// elsewhere.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(GenForm));
            splitContainer = new SplitContainer();
            propsListView = new DoubleBufferedListView();
            toolBar = new ToolBar();
            removePropertyToolBarButton = new ToolBarButton();
            rightSplitContainer = new SplitContainer();
            designerPanel = new Panel();
            validationPanel = new Panel();
            validationLabel = new Label();
            propertyPanel = new Panel();
            propGenComboBox = new ComboBox();
            previewListView = new DoubleBufferedListView();
            var nameColumnHeader = new ColumnHeader();
            var propsImageList = new ImageList();
            var toolbarPanel = new Panel();
            var newPropertyToolBarButton = new ToolBarButton();
            var toolbarImageList = new ImageList();
            var settingsPanel = new Panel();
            var validationPictureBox = new PictureBox();
            var generatorLabel = new Label();
            var closeButton = new Button();
            var genButton = new Button();
            ((ISupportInitialize)splitContainer).BeginInit();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            toolbarPanel.SuspendLayout();
            ((ISupportInitialize)rightSplitContainer).BeginInit();
            rightSplitContainer.Panel1.SuspendLayout();
            rightSplitContainer.Panel2.SuspendLayout();
            rightSplitContainer.SuspendLayout();
            settingsPanel.SuspendLayout();
            validationPanel.SuspendLayout();
            ((ISupportInitialize)validationPictureBox).BeginInit();
            propertyPanel.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(splitContainer, "splitContainer");
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(propsListView);
            splitContainer.Panel1.Controls.Add(toolbarPanel);
            resources.ApplyResources(splitContainer.Panel1, "splitContainer.Panel1");
            splitContainer.Panel2.Controls.Add(rightSplitContainer);
            resources.ApplyResources(splitContainer.Panel2, "splitContainer.Panel2");
            // 
            // propsListView
            // 
            propsListView.Columns.AddRange(new ColumnHeader[] { nameColumnHeader });
            resources.ApplyResources(propsListView, "propsListView");
            propsListView.FullRowSelect = true;
            propsListView.HeaderStyle = ColumnHeaderStyle.None;
            propsListView.LabelEdit = true;
            propsListView.MultiSelect = false;
            propsListView.Name = "propsListView";
            propsListView.ShowItemToolTips = true;
            propsListView.SmallImageList = propsImageList;
            propsListView.TileSize = new Size(125, 30);
            propsListView.UseCompatibleStateImageBehavior = false;
            propsListView.View = View.Details;
            propsListView.AfterLabelEdit += new LabelEditEventHandler(propsListView_AfterLabelEdit);
            propsListView.BeforeLabelEdit += new LabelEditEventHandler(propsListView_BeforeLabelEdit);
            propsListView.SelectedIndexChanged += new EventHandler(propsListView_SelectedIndexChanged);
            propsListView.KeyDown += new KeyEventHandler(propsListView_KeyDown);
            // 
            // nameColumnHeader
            // 
            resources.ApplyResources(nameColumnHeader, "nameColumnHeader");
            // 
            // propsImageList
            // 
            propsImageList.ImageStream = (ImageListStreamer)resources.GetObject("propsImageList.ImageStream");
            propsImageList.TransparentColor = Color.Transparent;
            propsImageList.Images.SetKeyName(0, "column");
            propsImageList.Images.SetKeyName(1, "error");
            propsImageList.Images.SetKeyName(2, "table");
            // 
            // toolbarPanel
            // 
            resources.ApplyResources(toolbarPanel, "toolbarPanel");
            toolbarPanel.Controls.Add(toolBar);
            toolbarPanel.Name = "toolbarPanel";
            // 
            // toolBar
            // 
            toolBar.Buttons.AddRange(new ToolBarButton[] { newPropertyToolBarButton, removePropertyToolBarButton });
            toolBar.Divider = false;
            resources.ApplyResources(toolBar, "toolBar");
            toolBar.ImageList = toolbarImageList;
            toolBar.Name = "toolBar";
            toolBar.ButtonClick += new ToolBarButtonClickEventHandler(toolBar_ButtonClick);
            // 
            // newPropertyToolBarButton
            // 
            resources.ApplyResources(newPropertyToolBarButton, "newPropertyToolBarButton");
            newPropertyToolBarButton.Name = "newPropertyToolBarButton";
            newPropertyToolBarButton.Tag = Tags.NewProperty;
            // 
            // removePropertyToolBarButton
            // 
            resources.ApplyResources(removePropertyToolBarButton, "removePropertyToolBarButton");
            removePropertyToolBarButton.Name = "removePropertyToolBarButton";
            removePropertyToolBarButton.Tag = Tags.RemoveProperty;
            // 
            // toolbarImageList
            // 
            toolbarImageList.ImageStream = (ImageListStreamer)resources.GetObject("toolbarImageList.ImageStream");
            toolbarImageList.TransparentColor = Color.Transparent;
            toolbarImageList.Images.SetKeyName(0, "");
            toolbarImageList.Images.SetKeyName(1, "");
            // 
            // rightSplitContainer
            // 
            resources.ApplyResources(rightSplitContainer, "rightSplitContainer");
            rightSplitContainer.Name = "rightSplitContainer";
            rightSplitContainer.Panel1.Controls.Add(settingsPanel);
            rightSplitContainer.Panel1.Controls.Add(propertyPanel);
            rightSplitContainer.Panel2.Controls.Add(previewListView);
            // 
            // settingsPanel
            // 
            resources.ApplyResources(settingsPanel, "settingsPanel");
            settingsPanel.Controls.Add(designerPanel);
            settingsPanel.Controls.Add(validationPanel);
            settingsPanel.Name = "settingsPanel";
            // 
            // designerPanel
            // 
            resources.ApplyResources(designerPanel, "designerPanel");
            designerPanel.Name = "designerPanel";
            // 
            // validationPanel
            // 
            validationPanel.Controls.Add(validationPictureBox);
            validationPanel.Controls.Add(validationLabel);
            resources.ApplyResources(validationPanel, "validationPanel");
            validationPanel.Name = "validationPanel";
            // 
            // validationPictureBox
            // 
            resources.ApplyResources(validationPictureBox, "validationPictureBox");
            validationPictureBox.Name = "validationPictureBox";
            validationPictureBox.TabStop = false;
            // 
            // validationLabel
            // 
            resources.ApplyResources(validationLabel, "validationLabel");
            validationLabel.Name = "validationLabel";
            // 
            // propertyPanel
            // 
            propertyPanel.Controls.Add(propGenComboBox);
            propertyPanel.Controls.Add(generatorLabel);
            resources.ApplyResources(propertyPanel, "propertyPanel");
            propertyPanel.Name = "propertyPanel";
            // 
            // propGenComboBox
            // 
            propGenComboBox.DisplayMember = "GeneratorName";
            propGenComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            resources.ApplyResources(propGenComboBox, "propGenComboBox");
            propGenComboBox.Name = "propGenComboBox";
            propGenComboBox.ValueMember = "Guid";
            propGenComboBox.SelectedIndexChanged += new EventHandler(propGenComboBox_SelectedIndexChanged);
            // 
            // generatorLabel
            // 
            resources.ApplyResources(generatorLabel, "generatorLabel");
            generatorLabel.Name = "generatorLabel";
            // 
            // previewListView
            // 
            resources.ApplyResources(previewListView, "previewListView");
            previewListView.FullRowSelect = true;
            previewListView.MultiSelect = false;
            previewListView.Name = "previewListView";
            previewListView.ShowItemToolTips = true;
            previewListView.UseCompatibleStateImageBehavior = false;
            previewListView.View = View.Details;
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new EventHandler(closeButton_Click);
            // 
            // genButton
            // 
            resources.ApplyResources(genButton, "genButton");
            genButton.Name = "genButton";
            genButton.UseVisualStyleBackColor = true;
            genButton.Click += new EventHandler(genButton_Click);
            // 
            // GenForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = closeButton;
            Controls.Add(closeButton);
            Controls.Add(genButton);
            Controls.Add(splitContainer);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "GenForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new EventHandler(GenForm_Load);
            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel1.PerformLayout();
            splitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            toolbarPanel.ResumeLayout(false);
            toolbarPanel.PerformLayout();
            rightSplitContainer.Panel1.ResumeLayout(false);
            rightSplitContainer.Panel2.ResumeLayout(false);
            ((ISupportInitialize)rightSplitContainer).EndInit();
            rightSplitContainer.ResumeLayout(false);
            settingsPanel.ResumeLayout(false);
            validationPanel.ResumeLayout(false);
            validationPanel.PerformLayout();
            ((ISupportInitialize)validationPictureBox).EndInit();
            propertyPanel.ResumeLayout(false);
            propertyPanel.PerformLayout();
            ResumeLayout(false);
        }

        /// <summary>
        /// Removes the selected property from the model, the preview and the list. Its handler is
        /// detached first, while index still refers to it. The preview column and each row's
        /// subitem sit at index − 1. For example, removing property 3 drops preview column 2.
        /// </summary>
        private void RemoveProperty() {
            int index = GetSelectedPropertyIndex();
            Controller.Model.Properties[index].Parameters.PropertyChanged -= PropertyChangedHandler;
            Controller.RemoveProperty(index);
            previewListView.BeginUpdate();
            try {
                previewListView.Columns.RemoveAt(index - 1);
                for (int i = 0; i < previewListView.Items.Count; i++) {
                    previewListView.Items[i].SubItems.RemoveAt(index - 1);
                }
            } finally {
                previewListView.EndUpdate();
            }
            propsListView.Items.RemoveAt(index);
        }

        /// <summary>
        /// Appends a property and gives it a new preview column at the end. Its subitems are
        /// inserted by GeneratePreview, so every row gains a cell. Label editing then starts so the
        /// user can name it right away.
        /// </summary>
        private void AddProperty() {
            int index = Controller.AddProperty();
            Controller.Model.Properties[index].Parameters.PropertyChanged += PropertyChangedHandler;
            var item = new ListViewItem { Text = Resources.NewProperty, ImageIndex = 0 };
            propsListView.Items.Add(item);
            previewListView.BeginUpdate();
            try {
                InsertPreviewColumn(Resources.NewProperty, -1);
                GeneratePreview(index, true);
            } finally {
                previewListView.EndUpdate();
            }
            item.BeginEdit();
        }

        private int GetSelectedPropertyIndex() {
            // Throws when nothing is selected; callers rely on the remove button, the F2 check or
            // the selection handler to guarantee a selection.
            return propsListView.SelectedIndices[0];
        }

        private GenProperty GetSelectedProperty() {
            return Controller.Model.Properties[GetSelectedPropertyIndex()];
        }

        /// <summary>
        /// Fills the list with the fixed domain and item-name entries and subscribes to parameter
        /// changes from index 1 on. Index 0 (the table settings) does not feed the preview. It then
        /// creates the empty preview rows, which must exist before GeneratePreview inserts cells
        /// into them.
        /// </summary>
        private void AddStandardProperties() {
            propsListView.Items.Add(new ListViewItem(Resources.Domain, "table"));
            propsListView.Items.Add(new ListViewItem(Resources.ItemName, imageIndex: 0));
            for (int i = 1; i < Controller.Model.Properties.Count; i++) {
                Controller.Model.Properties[i].Parameters.PropertyChanged += PropertyChangedHandler;
            }
            previewListView.BeginUpdate();
            try {
                InsertPreviewColumn(Resources.ItemName, -1);
                for (int i = 0; i < DefaultPreviewCount; i++) {
                    previewListView.Items.Add(new ListViewItem());
                }
                for (int i = 1; i < propsListView.Items.Count; i++) {
                    GeneratePreview(i, true);
                }
            } finally {
                previewListView.EndUpdate();
            }
        }

        /// <summary>
        /// Finds the property whose Parameters object raised the event by reference. It regenerates
        /// that column in place and sets the icon to 0 (valid) or 1 (error).
        /// </summary>
        private void PropertyChangedHandler(object sender, EventArgs e) {
            int index = Controller.Model.Properties.FindIndex(p => ReferenceEquals(p.Parameters, sender));
            propsListView.Items[index].ImageIndex = GeneratePreview(index, false) ? 0 : 1;
        }

        private void InsertPreviewColumn(string name, int index) {
            var column = new ColumnHeader {
                Text = name,
                Width = DefaultPreviewColumnWidth,
                TextAlign = HorizontalAlignment.Right,
            };
            // A negative index appends the column at the end; any other value inserts it at that
            // position.
            if (index < 0) {
                previewListView.Columns.Add(column);
            } else {
                previewListView.Columns.Insert(index, column);
            }
        }

        /// <summary>
        /// Builds the generator for model property index and fills preview column index − 1 with
        /// one value per row. Invalid parameters show the generator's error and leave the column
        /// blank. With insertSubItem true, a new cell is inserted at that position first, which is
        /// needed when the column is new. It returns whether the generator was valid.
        /// </summary>
        private bool GeneratePreview(int index, bool insertSubItem) {
            Cursor = Cursors.WaitCursor;
            previewListView.BeginUpdate();
            try {
                BaseGenerator generator = Controller.CreateGenerator(index);
                var isValid = generator.IsValid();
                if (!isValid) {
                    validationLabel.Text = generator.Error;
                }
                validationPanel.Visible = !isValid;
                for (int i = 0; i < previewListView.Items.Count; i++) {
                    string value = isValid ? generator.Next() : null;
                    ListViewItem item = previewListView.Items[i];
                    if (insertSubItem) {
                        item.SubItems.Insert(index - 1, new ListViewItem.ListViewSubItem());
                    }
                    item.SubItems[index - 1].Text = value ?? string.Empty;
                }
                return isValid;
            } finally {
                previewListView.EndUpdate();
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Entry 0 is selected so the domain designer is shown at start.
        /// </summary>
        private void GenForm_Load(object sender, EventArgs e) {
            ListViewHelper.Setup(propsListView);
            ListViewHelper.Setup(previewListView);
            AddStandardProperties();

            // getting funny focus behaviour otherwise!?
            propsListView.Items[0].Selected = true;
        }

        private void propsListView_SelectedIndexChanged(object sender, EventArgs e) {
            bool hasSelection = propsListView.SelectedItems.Count > 0;
            int index = hasSelection ? propsListView.SelectedIndices[0] : -1;

            // work-around for possible bug when instantly changing selection after modifying properties
            if (index >= Controller.Model.Properties.Count) {
                return;
            }

            // The generator picker is off for the domain entry, and removal is off for both domain
            // and item name, so only added properties (index ≥ 2) can be deleted.
            propertyPanel.Enabled = hasSelection && index > 0;
            removePropertyToolBarButton.Enabled = hasSelection && index > 1;
            if (hasSelection) {
                if (index == 0) {
                    // Clearing the combo raises its SelectedIndexChanged, which disposes any open
                    // designer before the table designer is added.
                    propGenComboBox.SelectedIndex = -1;
                    designerPanel.Controls.Add(new TableDesigner(GetSelectedProperty().Parameters));
                } else {
                    GeneratorDescriptionAttribute[] descriptors = Controller.GetDescriptors();
                    // Descriptors are loaded into the combo once and reused for every property.
                    if (propGenComboBox.Items.Count == 0) {
                        propGenComboBox.Items.AddRange(descriptors);
                    }
                    GenProperty prop = GetSelectedProperty();
                    GeneratorDescriptionAttribute descriptor = descriptors.FirstOrDefault(x => string.Equals(x.Guid, prop.GeneratorGuid, StringComparison.OrdinalIgnoreCase));
                    // The GUID match ignores case; a property with no matching descriptor falls
                    // back to the first entry. Setting SelectedIndex raises the combo handler,
                    // which builds the designer.
                    propGenComboBox.SelectedIndex = (descriptor == null) ? 0 : propGenComboBox.Items.IndexOf(descriptor);
                }
            } else {
                propGenComboBox.SelectedIndex = -1;
                if (designerPanel.Controls.Count > 0) {
                    // Disposing the designer control also removes it from designerPanel.
                    designerPanel.Controls[0].Dispose();
                }
            }
        }

        /// <summary>
        /// Switches the selected property's generator or redisplays its current one, then shows
        /// that generator's designer. The old designer is always disposed first so designerPanel
        /// holds at most one control.
        /// </summary>
        private void propGenComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            if (designerPanel.Controls.Count > 0) {
                designerPanel.Controls[0].Dispose();
            }
            if (propGenComboBox.SelectedIndex >= 0) {
                GenProperty prop = GetSelectedProperty();
                var descriptor = (GeneratorDescriptionAttribute)propGenComboBox.Items[propGenComboBox.SelectedIndex];
                // Only an actual change of generator replaces the parameters. A reselection of the
                // same generator just re-checks validity.
                if (!string.Equals(descriptor.Guid, prop.GeneratorGuid, StringComparison.OrdinalIgnoreCase)) {
                    if (prop.Parameters != null) {
                        prop.Parameters.PropertyChanged -= PropertyChangedHandler;
                    }
                    // The GUID and new parameters are stored before GeneratePreview, which builds
                    // its generator from the model by index. Events are re-subscribed on the new
                    // parameters object, since the old one was detached.
                    prop.GeneratorGuid = descriptor.Guid;
                    prop.Parameters = (GeneratorParameters)Activator.CreateInstance(descriptor.ParametersType);
                    int index = Controller.Model.Properties.IndexOf(prop);
                    propsListView.Items[index].ImageIndex = GeneratePreview(index, false) ? 0 : 1;
                    prop.Parameters.PropertyChanged += PropertyChangedHandler;
                } else {
                    BaseGenerator generator = Controller.CreateGenerator(prop.Parameters);
                    var isValid = generator.IsValid();
                    if (!isValid) {
                        validationLabel.Text = generator.Error;
                    }
                    validationPanel.Visible = !isValid;
                }
                designerPanel.Controls.Add(Controller.CreateDesigner(prop.Parameters));
            } else {
                validationPanel.Hide();
            }
        }

        private void toolBar_ButtonClick(object sender, ToolBarButtonClickEventArgs e) {
            switch ((string)e.Button.Tag) {
                case Tags.NewProperty:
                    AddProperty();
                    break;
                case Tags.RemoveProperty:
                    RemoveProperty();
                    break;
            }
        }

        private void propsListView_KeyDown(object sender, KeyEventArgs e) {
            // Key presses are marked handled by default; any key outside the three shortcuts is
            // passed back to the list view.
            e.Handled = true;
            switch (e.KeyData) {
                case Keys.Insert:
                    AddProperty();
                    break;
                case Keys.Delete:
                    // Delete follows the same rule as the remove button, so the domain and
                    // item-name entries cannot be removed.
                    if (removePropertyToolBarButton.Enabled) {
                        RemoveProperty();
                    }
                    break;
                case Keys.F2:
                    if (propsListView.SelectedIndices.Count > 0) {
                        propsListView.Items[GetSelectedPropertyIndex()].BeginEdit();
                    }
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void propsListView_AfterLabelEdit(object sender, LabelEditEventArgs e) {
            // Cancelled or empty labels leave the model and preview header unchanged; otherwise
            // the rename goes to the model and to preview column e.Item − 1.
            if (!e.CancelEdit && !string.IsNullOrEmpty(e.Label)) {
                Controller.RenameProperty(e.Item, e.Label);
                previewListView.Columns[e.Item - 1].Text = e.Label;
            }
        }

        private void propsListView_BeforeLabelEdit(object sender, LabelEditEventArgs e) {
            // Only the domain entry is locked; the item-name entry and added properties can be
            // renamed.
            if (e.Item <= 0) {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// Stops with an error box when the model fails validation. Otherwise it runs the
        /// generation in a modal progress dialog and reports the outcome.
        /// </summary>
        private void genButton_Click(object sender, EventArgs e) {
            string error;
            if (!Controller.ValidateModel(out error)) {
                TaskDialogMessageBox.Show(this, error, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // extract gen params
            var account = Controller.Model.Account;
            // Property 0 carries the table-level settings (destination, row count, deleting
            // existing data), and properties 1 onward are the columns to generate.
            var tableParams = Controller.Model.Properties[0].Parameters.As<TableGeneratorParameters>();
            var props = Controller.Model.Properties.Skip(1).ToList();

            Cursor = Cursors.WaitCursor;
            HourGlassWithLogForm dialog;
            try {
                dialog = new HourGlassWithLogForm {
                    Text = string.Format("{0}:{1}", Controller.Model.Account, Controller.Model.Table),
                    WorkCallback = (token, progressCallback, logCallback) => Controller.GenerateData(account,
                        tableParams.Destination, tableParams.RowCount, props, tableParams.DeleteExistingData,
                        true, token, logCallback, progressCallback),
                };
                dialog.RunModal(this);
                dialog.Dispose();
            } finally {
                Cursor = Cursors.Default;
            }
            // OK reports dialog.Result in the success text and Abort shows the captured error's
            // message; any other result shows nothing.
            switch (dialog.DialogResult) {
                case DialogResult.OK:
                    TaskDialogMessageBox.Show(this,
                        string.Format(Resources.GenSuccess, dialog.Result),
                        Resources.TableXplorer,
                        MessageBoxButtons.OK, MessageBoxIcon.Information);
                    break;
                case DialogResult.Abort:
                    TaskDialogMessageBox.Show(this,
                        string.Format(Resources.GenAborted, dialog.Error.Message),
                        Resources.TableXplorer,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }

        /// <summary>
        /// Also reached through Esc, because closeButton is the form's CancelButton.
        /// </summary>
        private void closeButton_Click(object sender, EventArgs e) {
            Close();
        }
    }
}
