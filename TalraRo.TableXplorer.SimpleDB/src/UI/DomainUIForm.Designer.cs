namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal partial class DomainUIForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DomainUIForm));
            this.queriesBarSubItem = new DevExpress.XtraBars.BarSubItem();
            this.manageQueriesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.executeQueryBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.abortQueryBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.fetchMoreBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.fetchAllBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.addEntityBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.editEntityBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.deleteEntitiesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.backupBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.exportBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.importBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.importSqlBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.generateDataBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.truncateBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.toggleReadOnlyBarCheckItem = new DevExpress.XtraBars.BarCheckItem();
            this.togglePreviewBarCheckItem = new DevExpress.XtraBars.BarCheckItem();
            this.ribbon = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.barMessageItem = new DevExpress.XtraBars.BarStaticItem();
            this.barProgressItem = new DevExpress.XtraBars.BarEditItem();
            this.repositoryItemProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemProgressBar();
            this.ribbonStatusBar1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.panel = new DevExpress.XtraEditors.PanelControl();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu();
            this.insertQueryBarSubItem = new DevExpress.XtraBars.BarSubItem();
            DevExpress.XtraBars.Ribbon.RibbonPage ribbonTablePage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageQueryGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageEntitiesGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageDataGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageViewGroup = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.Utils.ImageCollection smallImages = new DevExpress.Utils.ImageCollection(this.components);
            DevExpress.Utils.ImageCollection largeImages = new DevExpress.Utils.ImageCollection(this.components);
            DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar repositoryItemMarqueeProgressBar1 = new DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar();
            DevExpress.XtraBars.BarAndDockingController barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
            ((System.ComponentModel.ISupportInitialize)(smallImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(largeImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemMarqueeProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(barAndDockingController1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // queriesBarSubItem
            // 
            resources.ApplyResources(this.queriesBarSubItem, "queriesBarSubItem");
            this.queriesBarSubItem.Id = 85;
            this.queriesBarSubItem.ImageIndex = 20;
            this.queriesBarSubItem.LargeImageIndex = 16;
            this.queriesBarSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.manageQueriesBarButtonItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.insertQueryBarSubItem, true)});
            this.queriesBarSubItem.Name = "queriesBarSubItem";
            // 
            // manageQueriesBarButtonItem
            // 
            resources.ApplyResources(this.manageQueriesBarButtonItem, "manageQueriesBarButtonItem");
            this.manageQueriesBarButtonItem.Id = 86;
            this.manageQueriesBarButtonItem.Name = "manageQueriesBarButtonItem";
            // 
            // executeQueryBarButtonItem
            // 
            resources.ApplyResources(this.executeQueryBarButtonItem, "executeQueryBarButtonItem");
            this.executeQueryBarButtonItem.Id = 63;
            this.executeQueryBarButtonItem.ImageIndex = 13;
            this.executeQueryBarButtonItem.LargeImageIndex = 0;
            this.executeQueryBarButtonItem.Name = "executeQueryBarButtonItem";
            this.executeQueryBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            // 
            // abortQueryBarButtonItem
            // 
            resources.ApplyResources(this.abortQueryBarButtonItem, "abortQueryBarButtonItem");
            this.abortQueryBarButtonItem.Id = 64;
            this.abortQueryBarButtonItem.ImageIndex = 3;
            this.abortQueryBarButtonItem.LargeImageIndex = 1;
            this.abortQueryBarButtonItem.Name = "abortQueryBarButtonItem";
            // 
            // fetchMoreBarButtonItem
            // 
            resources.ApplyResources(this.fetchMoreBarButtonItem, "fetchMoreBarButtonItem");
            this.fetchMoreBarButtonItem.Id = 65;
            this.fetchMoreBarButtonItem.ImageIndex = 11;
            this.fetchMoreBarButtonItem.LargeImageIndex = 2;
            this.fetchMoreBarButtonItem.Name = "fetchMoreBarButtonItem";
            // 
            // fetchAllBarButtonItem
            // 
            resources.ApplyResources(this.fetchAllBarButtonItem, "fetchAllBarButtonItem");
            this.fetchAllBarButtonItem.Id = 66;
            this.fetchAllBarButtonItem.ImageIndex = 10;
            this.fetchAllBarButtonItem.LargeImageIndex = 3;
            this.fetchAllBarButtonItem.Name = "fetchAllBarButtonItem";
            // 
            // addEntityBarButtonItem
            // 
            resources.ApplyResources(this.addEntityBarButtonItem, "addEntityBarButtonItem");
            this.addEntityBarButtonItem.Id = 67;
            this.addEntityBarButtonItem.ImageIndex = 0;
            this.addEntityBarButtonItem.LargeImageIndex = 4;
            this.addEntityBarButtonItem.Name = "addEntityBarButtonItem";
            // 
            // editEntityBarButtonItem
            // 
            resources.ApplyResources(this.editEntityBarButtonItem, "editEntityBarButtonItem");
            this.editEntityBarButtonItem.Id = 68;
            this.editEntityBarButtonItem.ImageIndex = 2;
            this.editEntityBarButtonItem.LargeImageIndex = 5;
            this.editEntityBarButtonItem.Name = "editEntityBarButtonItem";
            // 
            // deleteEntitiesBarButtonItem
            // 
            resources.ApplyResources(this.deleteEntitiesBarButtonItem, "deleteEntitiesBarButtonItem");
            this.deleteEntitiesBarButtonItem.Id = 69;
            this.deleteEntitiesBarButtonItem.ImageIndex = 1;
            this.deleteEntitiesBarButtonItem.LargeImageIndex = 6;
            this.deleteEntitiesBarButtonItem.Name = "deleteEntitiesBarButtonItem";
            // 
            // backupBarButtonItem
            // 
            resources.ApplyResources(this.backupBarButtonItem, "backupBarButtonItem");
            this.backupBarButtonItem.Id = 84;
            this.backupBarButtonItem.ImageIndex = 19;
            this.backupBarButtonItem.LargeImageIndex = 15;
            this.backupBarButtonItem.Name = "backupBarButtonItem";
            // 
            // exportBarButtonItem
            // 
            resources.ApplyResources(this.exportBarButtonItem, "exportBarButtonItem");
            this.exportBarButtonItem.Id = 74;
            this.exportBarButtonItem.ImageIndex = 15;
            this.exportBarButtonItem.LargeImageIndex = 8;
            this.exportBarButtonItem.Name = "exportBarButtonItem";
            this.exportBarButtonItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            // 
            // importBarButtonItem
            // 
            resources.ApplyResources(this.importBarButtonItem, "importBarButtonItem");
            this.importBarButtonItem.Id = 75;
            this.importBarButtonItem.ImageIndex = 4;
            this.importBarButtonItem.LargeImageIndex = 9;
            this.importBarButtonItem.Name = "importBarButtonItem";
            // 
            // importSqlBarButtonItem
            // 
            resources.ApplyResources(this.importSqlBarButtonItem, "importSqlBarButtonItem");
            this.importSqlBarButtonItem.Id = 76;
            this.importSqlBarButtonItem.ImageIndex = 5;
            this.importSqlBarButtonItem.LargeImageIndex = 10;
            this.importSqlBarButtonItem.Name = "importSqlBarButtonItem";
            // 
            // generateDataBarButtonItem
            // 
            resources.ApplyResources(this.generateDataBarButtonItem, "generateDataBarButtonItem");
            this.generateDataBarButtonItem.Id = 77;
            this.generateDataBarButtonItem.ImageIndex = 6;
            this.generateDataBarButtonItem.LargeImageIndex = 11;
            this.generateDataBarButtonItem.Name = "generateDataBarButtonItem";
            // 
            // truncateBarButtonItem
            // 
            resources.ApplyResources(this.truncateBarButtonItem, "truncateBarButtonItem");
            this.truncateBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.truncateBarButtonItem.Id = 83;
            this.truncateBarButtonItem.ImageIndex = 18;
            this.truncateBarButtonItem.LargeImageIndex = 14;
            this.truncateBarButtonItem.Name = "truncateBarButtonItem";
            // 
            // toggleReadOnlyBarCheckItem
            // 
            resources.ApplyResources(this.toggleReadOnlyBarCheckItem, "toggleReadOnlyBarCheckItem");
            this.toggleReadOnlyBarCheckItem.Id = 71;
            this.toggleReadOnlyBarCheckItem.ImageIndex = 16;
            this.toggleReadOnlyBarCheckItem.LargeImageIndex = 12;
            this.toggleReadOnlyBarCheckItem.Name = "toggleReadOnlyBarCheckItem";
            this.toggleReadOnlyBarCheckItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            // 
            // togglePreviewBarCheckItem
            // 
            resources.ApplyResources(this.togglePreviewBarCheckItem, "togglePreviewBarCheckItem");
            this.togglePreviewBarCheckItem.Id = 73;
            this.togglePreviewBarCheckItem.ImageIndex = 17;
            this.togglePreviewBarCheckItem.LargeImageIndex = 13;
            this.togglePreviewBarCheckItem.Name = "togglePreviewBarCheckItem";
            this.togglePreviewBarCheckItem.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            // 
            // ribbon
            // 
            this.ribbon.Controller = barAndDockingController1;
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.Images = smallImages;
            this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.executeQueryBarButtonItem,
            this.abortQueryBarButtonItem,
            this.fetchMoreBarButtonItem,
            this.fetchAllBarButtonItem,
            this.addEntityBarButtonItem,
            this.editEntityBarButtonItem,
            this.deleteEntitiesBarButtonItem,
            this.toggleReadOnlyBarCheckItem,
            this.togglePreviewBarCheckItem,
            this.exportBarButtonItem,
            this.importBarButtonItem,
            this.importSqlBarButtonItem,
            this.generateDataBarButtonItem,
            this.barMessageItem,
            this.barProgressItem,
            this.truncateBarButtonItem,
            this.backupBarButtonItem,
            this.queriesBarSubItem,
            this.manageQueriesBarButtonItem,
            this.insertQueryBarSubItem});
            this.ribbon.LargeImages = largeImages;
            resources.ApplyResources(this.ribbon, "ribbon");
            this.ribbon.MaxItemId = 88;
            this.ribbon.Name = "ribbon";
            this.ribbon.OptionsTouch.ShowTouchUISelectorInQAT = true;
            this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            ribbonTablePage});
            this.ribbon.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemProgressBar1,
            repositoryItemMarqueeProgressBar1});
            this.ribbon.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.MacOffice;
            this.ribbon.ShowApplicationButton = DevExpress.Utils.DefaultBoolean.False;
            this.ribbon.ShowToolbarCustomizeItem = false;
            this.ribbon.StatusBar = this.ribbonStatusBar1;
            this.ribbon.Toolbar.ShowCustomizeItem = false;
            this.ribbon.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            // 
            // barMessageItem
            // 
            this.barMessageItem.Id = 79;
            this.barMessageItem.Name = "barMessageItem";
            this.barMessageItem.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // barProgressItem
            // 
            this.barProgressItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barProgressItem.Edit = repositoryItemMarqueeProgressBar1;
            this.barProgressItem.Id = 81;
            this.barProgressItem.Name = "barProgressItem";
            this.barProgressItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // repositoryItemProgressBar1
            // 
            this.repositoryItemProgressBar1.Name = "repositoryItemProgressBar1";
            // 
            // ribbonStatusBar1
            // 
            this.ribbonStatusBar1.ItemLinks.Add(this.barMessageItem);
            this.ribbonStatusBar1.ItemLinks.Add(this.barProgressItem);
            resources.ApplyResources(this.ribbonStatusBar1, "ribbonStatusBar1");
            this.ribbonStatusBar1.Name = "ribbonStatusBar1";
            this.ribbonStatusBar1.Ribbon = this.ribbon;
            // 
            // panel
            // 
            this.panel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            resources.ApplyResources(this.panel, "panel");
            this.panel.Name = "panel";
            // 
            // popupMenu
            // 
            this.popupMenu.ItemLinks.Add(this.abortQueryBarButtonItem);
            this.popupMenu.ItemLinks.Add(this.fetchMoreBarButtonItem, true);
            this.popupMenu.ItemLinks.Add(this.fetchAllBarButtonItem);
            this.popupMenu.ItemLinks.Add(this.editEntityBarButtonItem, true);
            this.popupMenu.ItemLinks.Add(this.addEntityBarButtonItem);
            this.popupMenu.ItemLinks.Add(this.deleteEntitiesBarButtonItem);
            this.popupMenu.ItemLinks.Add(this.toggleReadOnlyBarCheckItem, true);
            this.popupMenu.ItemLinks.Add(this.togglePreviewBarCheckItem);
            this.popupMenu.Name = "popupMenu";
            this.popupMenu.Ribbon = this.ribbon;
            // 
            // insertQueryBarSubItem
            // 
            resources.ApplyResources(this.insertQueryBarSubItem, "insertQueryBarSubItem");
            this.insertQueryBarSubItem.Id = 87;
            this.insertQueryBarSubItem.Name = "insertQueryBarSubItem";
            // 
            // ribbonTablePage
            // 
            ribbonTablePage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            ribbonPageQueryGroup,
            ribbonPageEntitiesGroup,
            ribbonPageDataGroup,
            ribbonPageViewGroup});
            ribbonTablePage.Name = "ribbonTablePage";
            resources.ApplyResources(ribbonTablePage, "ribbonTablePage");
            // 
            // ribbonPageQueryGroup
            // 
            ribbonPageQueryGroup.AllowTextClipping = false;
            ribbonPageQueryGroup.ImageIndex = 12;
            ribbonPageQueryGroup.ItemLinks.Add(this.queriesBarSubItem);
            ribbonPageQueryGroup.ItemLinks.Add(this.executeQueryBarButtonItem, true, "X");
            ribbonPageQueryGroup.ItemLinks.Add(this.abortQueryBarButtonItem, "B");
            ribbonPageQueryGroup.ItemLinks.Add(this.fetchMoreBarButtonItem, "M");
            ribbonPageQueryGroup.ItemLinks.Add(this.fetchAllBarButtonItem, "F");
            ribbonPageQueryGroup.KeyTip = "Q";
            ribbonPageQueryGroup.Name = "ribbonPageQueryGroup";
            ribbonPageQueryGroup.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageQueryGroup, "ribbonPageQueryGroup");
            // 
            // ribbonPageEntitiesGroup
            // 
            ribbonPageEntitiesGroup.AllowTextClipping = false;
            ribbonPageEntitiesGroup.ImageIndex = 9;
            ribbonPageEntitiesGroup.ItemLinks.Add(this.addEntityBarButtonItem);
            ribbonPageEntitiesGroup.ItemLinks.Add(this.editEntityBarButtonItem);
            ribbonPageEntitiesGroup.ItemLinks.Add(this.deleteEntitiesBarButtonItem);
            ribbonPageEntitiesGroup.KeyTip = "E";
            ribbonPageEntitiesGroup.Name = "ribbonPageEntitiesGroup";
            ribbonPageEntitiesGroup.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageEntitiesGroup, "ribbonPageEntitiesGroup");
            // 
            // ribbonPageDataGroup
            // 
            ribbonPageDataGroup.AllowTextClipping = false;
            ribbonPageDataGroup.ImageIndex = 8;
            ribbonPageDataGroup.ItemLinks.Add(this.backupBarButtonItem);
            ribbonPageDataGroup.ItemLinks.Add(this.exportBarButtonItem);
            ribbonPageDataGroup.ItemLinks.Add(this.importBarButtonItem);
            ribbonPageDataGroup.ItemLinks.Add(this.importSqlBarButtonItem);
            ribbonPageDataGroup.ItemLinks.Add(this.generateDataBarButtonItem);
            ribbonPageDataGroup.ItemLinks.Add(this.truncateBarButtonItem);
            ribbonPageDataGroup.KeyTip = "D";
            ribbonPageDataGroup.Name = "ribbonPageDataGroup";
            ribbonPageDataGroup.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageDataGroup, "ribbonPageDataGroup");
            // 
            // ribbonPageViewGroup
            // 
            ribbonPageViewGroup.AllowTextClipping = false;
            ribbonPageViewGroup.ImageIndex = 7;
            ribbonPageViewGroup.ItemLinks.Add(this.toggleReadOnlyBarCheckItem);
            ribbonPageViewGroup.ItemLinks.Add(this.togglePreviewBarCheckItem);    
            ribbonPageViewGroup.KeyTip = "V";
            ribbonPageViewGroup.Name = "ribbonPageViewGroup";
            ribbonPageViewGroup.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageViewGroup, "ribbonPageViewGroup");
            // 
            // smallImages
            // 
            smallImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallImages.ImageStream")));
            // 
            // largeImages
            // 
            resources.ApplyResources(largeImages, "largeImages");
            largeImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("largeImages.ImageStream")));
            // 
            // repositoryItemMarqueeProgressBar1
            // 
            repositoryItemMarqueeProgressBar1.Name = "repositoryItemMarqueeProgressBar";
            // 
            // barAndDockingController1
            // 
            barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
            barAndDockingController1.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
            barAndDockingController1.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
            barAndDockingController1.PropertiesRibbon.ScaleIcons = true;
            // 
            // DomainUIForm
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panel);
            this.Controls.Add(this.ribbonStatusBar1);
            this.Controls.Add(this.ribbon);
            this.KeyPreview = true;
            this.Name = "DomainUIForm";
            this.Ribbon = this.ribbon;
            this.StatusBar = this.ribbonStatusBar1;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DomainUIForm_FormClosed);
            this.Load += new System.EventHandler(this.DomainUIForm_Load);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.DomainUIForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.DomainUIForm_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.DomainUIForm_DragOver);
            this.DragLeave += new System.EventHandler(this.DomainUIForm_DragLeave);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.DomainUIForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(smallImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(largeImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemMarqueeProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(barAndDockingController1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemProgressBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraBars.Ribbon.RibbonControl ribbon;
        private DevExpress.XtraBars.BarButtonItem executeQueryBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem abortQueryBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem fetchMoreBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem fetchAllBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem addEntityBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem editEntityBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem deleteEntitiesBarButtonItem;
        private DevExpress.XtraBars.BarCheckItem toggleReadOnlyBarCheckItem;
        private DevExpress.XtraBars.BarCheckItem togglePreviewBarCheckItem;
        private DevExpress.XtraBars.BarButtonItem exportBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem importBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem importSqlBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem generateDataBarButtonItem;
        private DevExpress.XtraBars.BarStaticItem barMessageItem;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar1;
        private DevExpress.XtraEditors.PanelControl panel;
        private DevExpress.XtraBars.BarEditItem barProgressItem;
        private DevExpress.XtraEditors.Repository.RepositoryItemProgressBar repositoryItemProgressBar1;
        private DevExpress.XtraBars.PopupMenu popupMenu;
        private DevExpress.XtraBars.BarButtonItem truncateBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem backupBarButtonItem;
        private DevExpress.XtraBars.BarSubItem queriesBarSubItem;
        private DevExpress.XtraBars.BarButtonItem manageQueriesBarButtonItem;
        private DevExpress.XtraBars.BarSubItem insertQueryBarSubItem;
    }
}
