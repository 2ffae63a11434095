using TalraRo.CloudXplorer.Common.Logging;
namespace TalraRo.CloudXplorer.UI
{
    partial class MainForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            System.Windows.Forms.Panel mainPanel;
            System.Windows.Forms.StatusBarPanel statusBarPanel;
            System.Windows.Forms.ColumnHeader nameColumn;
            System.Windows.Forms.ColumnHeader sizeColumn;
            System.Windows.Forms.ColumnHeader modifiedColumn;
            System.Windows.Forms.ColumnHeader typeColumn;
            this.shellListView = new TalraRo.CloudXplorer.UI.ShellListView();
            this.splitter = new System.Windows.Forms.Splitter();
            this.shellTreeView = new TalraRo.CloudXplorer.UI.ShellTreeView();
            this.ribbon = new RibbonLib.Ribbon();
            this.statusBar = new System.Windows.Forms.StatusBar();
            statusBarPanel = new System.Windows.Forms.StatusBarPanel();
            mainPanel = new System.Windows.Forms.Panel();
            nameColumn = new System.Windows.Forms.ColumnHeader();
            sizeColumn = new System.Windows.Forms.ColumnHeader();
            modifiedColumn = new System.Windows.Forms.ColumnHeader();
            typeColumn = new System.Windows.Forms.ColumnHeader();
            ((System.ComponentModel.ISupportInitialize)(statusBarPanel)).BeginInit();
            mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusBarPanel
            // 
            statusBarPanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
            resources.ApplyResources(statusBarPanel, "statusBarPanel");
            // 
            // mainPanel
            // 
            mainPanel.Controls.Add(this.shellListView);
            mainPanel.Controls.Add(this.splitter);
            mainPanel.Controls.Add(this.shellTreeView);
            resources.ApplyResources(mainPanel, "mainPanel");
            mainPanel.Name = "mainPanel";
            // 
            // shellListView
            // 
            this.shellListView.AllowDrop = true;
            this.shellListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.shellListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            nameColumn,
            sizeColumn,
            modifiedColumn,
            typeColumn});
            resources.ApplyResources(this.shellListView, "shellListView");
            this.shellListView.ErrorMessage = null;
            this.shellListView.FullRowSelect = true;
            this.shellListView.HideSelection = false;
            this.shellListView.IsLoading = false;
            this.shellListView.LabelEdit = true;
            this.shellListView.Name = "shellListView";
            this.shellListView.ShowItemToolTips = true;
            this.shellListView.UseCompatibleStateImageBehavior = false;
            this.shellListView.View = System.Windows.Forms.View.Details;
            this.shellListView.VirtualMode = true;
            // 
            // nameColumn
            // 
            resources.ApplyResources(nameColumn, "nameColumn");
            // 
            // sizeColumn
            // 
            resources.ApplyResources(sizeColumn, "sizeColumn");
            // 
            // modifiedColumn
            // 
            resources.ApplyResources(modifiedColumn, "modifiedColumn");
            // 
            // typeColumn
            // 
            resources.ApplyResources(typeColumn, "typeColumn");
            // 
            // splitter
            // 
            this.splitter.BackColor = System.Drawing.SystemColors.Control;
            this.splitter.Cursor = System.Windows.Forms.Cursors.SizeWE;
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            // 
            // shellTreeView
            // 
            this.shellTreeView.AllowDrop = true;
            this.shellTreeView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.shellTreeView, "shellTreeView");
            this.shellTreeView.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.shellTreeView.FullRowSelect = true;
            this.shellTreeView.HideSelection = false;
            this.shellTreeView.HotTracking = true;
            this.shellTreeView.LabelEdit = true;
            this.shellTreeView.Name = "shellTreeView";
            this.shellTreeView.ShowLines = false;
            // 
            // ribbon
            // 
            resources.ApplyResources(this.ribbon, "ribbon");
            this.ribbon.Minimized = false;
            this.ribbon.Name = "ribbon";
            this.ribbon.ResourceName = "TalraRo.CloudXplorer.UI.Ribbon.ribbon";
            this.ribbon.ShortcutTableResourceName = null;
            // 
            // statusBar
            // 
            resources.ApplyResources(this.statusBar, "statusBar");
            this.statusBar.Name = "statusBar";
            this.statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            statusBarPanel});
            this.statusBar.ShowPanels = true;
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(mainPanel);
            this.Controls.Add(this.ribbon);
            this.Controls.Add(this.statusBar);
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.MainForm_DragOver);
            this.DragLeave += new System.EventHandler(this.MainForm_DragLeave);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(statusBarPanel)).EndInit();
            mainPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.StatusBar statusBar;
        private RibbonLib.Ribbon ribbon;
        private ShellTreeView shellTreeView;
        private System.Windows.Forms.Splitter splitter;
        private ShellListView shellListView;
    }
}
