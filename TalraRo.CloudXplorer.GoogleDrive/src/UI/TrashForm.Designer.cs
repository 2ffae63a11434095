using TalraRo.CloudXplorer.Common;
namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    partial class TrashForm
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
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrashForm));
            this.cancelButton = new System.Windows.Forms.Button();
            this.itemsListView = new System.Windows.Forms.ListView();
            System.Windows.Forms.ColumnHeader nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader ownerColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader lastModifiedColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.Label activityLabel = new System.Windows.Forms.Label();
            this.refreshButton = new System.Windows.Forms.Button();
            this.emptyButton = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            System.Windows.Forms.MenuItem restoreMenuItem = new System.Windows.Forms.MenuItem();
            System.Windows.Forms.MenuItem deleteMenuItem = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // itemsListView
            // 
            resources.ApplyResources(this.itemsListView, "itemsListView");
            this.itemsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            nameColumnHeader,
            ownerColumnHeader,
            this.sizeColumnHeader,
            lastModifiedColumnHeader});
            this.itemsListView.FullRowSelect = true;
            this.itemsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.itemsListView.HideSelection = false;
            this.itemsListView.Name = "itemsListView";
            this.itemsListView.ShowGroups = false;
            this.itemsListView.ShowItemToolTips = true;
            this.itemsListView.UseCompatibleStateImageBehavior = false;
            this.itemsListView.View = System.Windows.Forms.View.Details;
            this.itemsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.itemsListView_KeyDown);
            this.itemsListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.itemsListView_MouseUp);
            // 
            // nameColumnHeader
            // 
            resources.ApplyResources(nameColumnHeader, "nameColumnHeader");
            // 
            // ownerColumnHeader
            // 
            resources.ApplyResources(ownerColumnHeader, "ownerColumnHeader");
            // 
            // sizeColumnHeader
            // 
            resources.ApplyResources(this.sizeColumnHeader, "sizeColumnHeader");
            // 
            // lastModifiedColumnHeader
            // 
            resources.ApplyResources(lastModifiedColumnHeader, "lastModifiedColumnHeader");
            // 
            // activityLabel
            // 
            resources.ApplyResources(activityLabel, "activityLabel");
            activityLabel.Name = "activityLabel";
            // 
            // refreshButton
            // 
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
            // 
            // emptyButton
            // 
            resources.ApplyResources(this.emptyButton, "emptyButton");
            this.emptyButton.Name = "emptyButton";
            this.emptyButton.UseVisualStyleBackColor = true;
            this.emptyButton.Click += new System.EventHandler(this.emptyButton_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            restoreMenuItem,
            deleteMenuItem});
            // 
            // restoreMenuItem
            // 
            restoreMenuItem.Index = 0;
            resources.ApplyResources(restoreMenuItem, "restoreMenuItem");
            restoreMenuItem.Click += new System.EventHandler(this.restoreMenuItem_Click);
            // 
            // deleteMenuItem
            // 
            deleteMenuItem.Index = 1;
            resources.ApplyResources(deleteMenuItem, "deleteMenuItem");
            deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            // 
            // TrashForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.emptyButton);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.itemsListView);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(activityLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrashForm";
            this.Load += new System.EventHandler(this.TrashForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ListView itemsListView;
        private System.Windows.Forms.Button refreshButton;
        private System.Windows.Forms.Button emptyButton;
        private System.Windows.Forms.ColumnHeader sizeColumnHeader;
        private System.Windows.Forms.ContextMenu contextMenu;
    }
}
