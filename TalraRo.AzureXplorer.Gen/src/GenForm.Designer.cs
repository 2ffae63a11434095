using TalraRo.AzureXplorer.Gen.Properties;
namespace TalraRo.AzureXplorer.Gen
{
    partial class GenForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GenForm));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.propsListView = new TalraRo.AzureXplorer.Gen.DoubleBufferedListView();
            System.Windows.Forms.ColumnHeader nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ImageList propsImageList = new System.Windows.Forms.ImageList();
            System.Windows.Forms.Panel toolbarPanel = new System.Windows.Forms.Panel();
            this.toolBar = new System.Windows.Forms.ToolBar();
            System.Windows.Forms.ToolBarButton newPropertyToolBarButton = new System.Windows.Forms.ToolBarButton();
            this.removePropertyToolBarButton = new System.Windows.Forms.ToolBarButton();
            System.Windows.Forms.ImageList toolbarImageList = new System.Windows.Forms.ImageList();
            this.rightSplitContainer = new System.Windows.Forms.SplitContainer();
            System.Windows.Forms.Panel settingsPanel = new System.Windows.Forms.Panel();
            this.designerPanel = new System.Windows.Forms.Panel();
            this.validationPanel = new System.Windows.Forms.Panel();
            System.Windows.Forms.PictureBox validationPictureBox = new System.Windows.Forms.PictureBox();
            this.validationLabel = new System.Windows.Forms.Label();
            this.propTypePanel = new System.Windows.Forms.Panel();
            this.propGenComboBox = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label generatorLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label propTypeLabel = new System.Windows.Forms.Label();
            this.propTypeComboBox = new System.Windows.Forms.ComboBox();
            this.previewListView = new TalraRo.AzureXplorer.Gen.DoubleBufferedListView();
            System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button genButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            toolbarPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rightSplitContainer)).BeginInit();
            this.rightSplitContainer.Panel1.SuspendLayout();
            this.rightSplitContainer.Panel2.SuspendLayout();
            this.rightSplitContainer.SuspendLayout();
            settingsPanel.SuspendLayout();
            this.validationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(validationPictureBox)).BeginInit();
            this.propTypePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.propsListView);
            this.splitContainer.Panel1.Controls.Add(toolbarPanel);
            resources.ApplyResources(this.splitContainer.Panel1, "splitContainer.Panel1");
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.rightSplitContainer);
            resources.ApplyResources(this.splitContainer.Panel2, "splitContainer.Panel2");
            // 
            // propsListView
            // 
            this.propsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            nameColumnHeader});
            resources.ApplyResources(this.propsListView, "propsListView");
            this.propsListView.FullRowSelect = true;
            this.propsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.propsListView.LabelEdit = true;
            this.propsListView.LargeImageList = propsImageList;
            this.propsListView.MultiSelect = false;
            this.propsListView.Name = "propsListView";
            this.propsListView.ShowItemToolTips = true;
            this.propsListView.TileSize = new System.Drawing.Size(125, 30);
            this.propsListView.UseCompatibleStateImageBehavior = false;
            this.propsListView.View = System.Windows.Forms.View.Tile;
            this.propsListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.propsListView_AfterLabelEdit);
            this.propsListView.BeforeLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.propsListView_BeforeLabelEdit);
            this.propsListView.SelectedIndexChanged += new System.EventHandler(this.propsListView_SelectedIndexChanged);
            this.propsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.propsListView_KeyDown);
            this.propsListView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.propsListView_MouseDown);
            // 
            // nameColumnHeader
            // 
            resources.ApplyResources(nameColumnHeader, "nameColumnHeader");
            // 
            // propsImageList
            // 
            propsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("propsImageList.ImageStream")));
            propsImageList.TransparentColor = System.Drawing.Color.Transparent;
            propsImageList.Images.SetKeyName(0, "column");
            propsImageList.Images.SetKeyName(1, "error.png");
            propsImageList.Images.SetKeyName(2, "table");
            // 
            // toolbarPanel
            // 
            resources.ApplyResources(toolbarPanel, "toolbarPanel");
            toolbarPanel.Controls.Add(this.toolBar);
            toolbarPanel.Name = "toolbarPanel";
            // 
            // toolBar
            // 
            this.toolBar.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            newPropertyToolBarButton,
            this.removePropertyToolBarButton});
            this.toolBar.Divider = false;
            resources.ApplyResources(this.toolBar, "toolBar");
            this.toolBar.ImageList = toolbarImageList;
            this.toolBar.Name = "toolBar";
            this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
            // 
            // newPropertyToolBarButton
            // 
            resources.ApplyResources(newPropertyToolBarButton, "newPropertyToolBarButton");
            newPropertyToolBarButton.Name = "newPropertyToolBarButton";
            newPropertyToolBarButton.Tag = "NewProperty";
            // 
            // removePropertyToolBarButton
            // 
            resources.ApplyResources(this.removePropertyToolBarButton, "removePropertyToolBarButton");
            this.removePropertyToolBarButton.Name = "removePropertyToolBarButton";
            this.removePropertyToolBarButton.Tag = "RemoveProperty";
            // 
            // toolbarImageList
            // 
            toolbarImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("toolbarImageList.ImageStream")));
            toolbarImageList.TransparentColor = System.Drawing.Color.Transparent;
            toolbarImageList.Images.SetKeyName(0, "element_add.png");
            toolbarImageList.Images.SetKeyName(1, "element_delete.png");
            // 
            // rightSplitContainer
            // 
            resources.ApplyResources(this.rightSplitContainer, "rightSplitContainer");
            this.rightSplitContainer.Name = "rightSplitContainer";
            // 
            // rightSplitContainer.Panel1
            // 
            this.rightSplitContainer.Panel1.Controls.Add(settingsPanel);
            this.rightSplitContainer.Panel1.Controls.Add(this.propTypePanel);
            // 
            // rightSplitContainer.Panel2
            // 
            this.rightSplitContainer.Panel2.Controls.Add(this.previewListView);
            // 
            // settingsPanel
            // 
            resources.ApplyResources(settingsPanel, "settingsPanel");
            settingsPanel.Controls.Add(this.designerPanel);
            settingsPanel.Controls.Add(this.validationPanel);
            settingsPanel.Name = "settingsPanel";
            // 
            // designerPanel
            // 
            resources.ApplyResources(this.designerPanel, "designerPanel");
            this.designerPanel.Name = "designerPanel";
            // 
            // validationPanel
            // 
            this.validationPanel.Controls.Add(validationPictureBox);
            this.validationPanel.Controls.Add(this.validationLabel);
            resources.ApplyResources(this.validationPanel, "validationPanel");
            this.validationPanel.MaximumSize = new System.Drawing.Size(0, 24);
            this.validationPanel.Name = "validationPanel";
            // 
            // validationPictureBox
            // 
            resources.ApplyResources(validationPictureBox, "validationPictureBox");
            validationPictureBox.Name = "validationPictureBox";
            validationPictureBox.TabStop = false;
            // 
            // validationLabel
            // 
            resources.ApplyResources(this.validationLabel, "validationLabel");
            this.validationLabel.Name = "validationLabel";
            // 
            // propTypePanel
            // 
            this.propTypePanel.Controls.Add(this.propGenComboBox);
            this.propTypePanel.Controls.Add(generatorLabel);
            this.propTypePanel.Controls.Add(propTypeLabel);
            this.propTypePanel.Controls.Add(this.propTypeComboBox);
            resources.ApplyResources(this.propTypePanel, "propTypePanel");
            this.propTypePanel.Name = "propTypePanel";
            // 
            // propGenComboBox
            // 
            this.propGenComboBox.DisplayMember = "GeneratorName";
            this.propGenComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.propGenComboBox, "propGenComboBox");
            this.propGenComboBox.Name = "propGenComboBox";
            this.propGenComboBox.ValueMember = "Guid";
            this.propGenComboBox.SelectedIndexChanged += new System.EventHandler(this.propGenComboBox_SelectedIndexChanged);
            // 
            // generatorLabel
            // 
            resources.ApplyResources(generatorLabel, "generatorLabel");
            generatorLabel.Name = "generatorLabel";
            // 
            // propTypeLabel
            // 
            resources.ApplyResources(propTypeLabel, "propTypeLabel");
            propTypeLabel.Name = "propTypeLabel";
            // 
            // propTypeComboBox
            // 
            this.propTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.propTypeComboBox.FormattingEnabled = true;
            this.propTypeComboBox.Items.AddRange(new object[] {
            resources.GetString("propTypeComboBox.Items"),
            resources.GetString("propTypeComboBox.Items1"),
            resources.GetString("propTypeComboBox.Items2"),
            resources.GetString("propTypeComboBox.Items3"),
            resources.GetString("propTypeComboBox.Items4"),
            resources.GetString("propTypeComboBox.Items5"),
            resources.GetString("propTypeComboBox.Items6"),
            resources.GetString("propTypeComboBox.Items7")});
            resources.ApplyResources(this.propTypeComboBox, "propTypeComboBox");
            this.propTypeComboBox.Name = "propTypeComboBox";
            this.propTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.propTypeComboBox_SelectedIndexChanged);
            // 
            // previewListView
            // 
            resources.ApplyResources(this.previewListView, "previewListView");
            this.previewListView.FullRowSelect = true;
            this.previewListView.MultiSelect = false;
            this.previewListView.Name = "previewListView";
            this.previewListView.ShowItemToolTips = true;
            this.previewListView.UseCompatibleStateImageBehavior = false;
            this.previewListView.View = System.Windows.Forms.View.Details;
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // genButton
            // 
            resources.ApplyResources(genButton, "genButton");
            genButton.Name = "genButton";
            genButton.UseVisualStyleBackColor = true;
            genButton.Click += new System.EventHandler(this.genButton_Click);
            // 
            // GenForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(closeButton);
            this.Controls.Add(genButton);
            this.Controls.Add(this.splitContainer);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GenForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.GenForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel1.PerformLayout();
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            toolbarPanel.ResumeLayout(false);
            toolbarPanel.PerformLayout();
            this.rightSplitContainer.Panel1.ResumeLayout(false);
            this.rightSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rightSplitContainer)).EndInit();
            this.rightSplitContainer.ResumeLayout(false);
            settingsPanel.ResumeLayout(false);
            this.validationPanel.ResumeLayout(false);
            this.validationPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(validationPictureBox)).EndInit();
            this.propTypePanel.ResumeLayout(false);
            this.propTypePanel.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.ToolBar toolBar;
        private System.Windows.Forms.SplitContainer rightSplitContainer;
        private System.Windows.Forms.ToolBarButton removePropertyToolBarButton;
        private DoubleBufferedListView propsListView;
        private DoubleBufferedListView previewListView;
        private System.Windows.Forms.Panel validationPanel;
        private System.Windows.Forms.Panel designerPanel;
        private System.Windows.Forms.ComboBox propGenComboBox;
        private System.Windows.Forms.ComboBox propTypeComboBox;
        private System.Windows.Forms.Label validationLabel;
        private System.Windows.Forms.Panel propTypePanel;

    }
}
