namespace TalraRo.TableXplorer.UI {
    partial class MainForm {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbon;
        private DevExpress.XtraBars.BarMdiChildrenListItem windowsBarMdiChildrenListItem;
        private DevExpress.XtraBars.BarButtonItem exitBarButtonItem;
        private DevExpress.XtraBars.RibbonGalleryBarItem skinRibbonGalleryBarItem;
        private DevExpress.XtraBars.BarEditItem progressBarItem;
        private DevExpress.XtraEditors.SplitterControl splitter;
        private DevExpress.XtraNavBar.NavBarControl navBar;
        private DevExpress.XtraNavBar.NavBarGroup navBarGroupAll;
        private DevExpress.Utils.ToolTipController toolTipController;
        private DevExpress.XtraBars.BarStaticItem barMessageItem;
        private DevExpress.XtraBars.BarButtonItem accountsBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem importConfigBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem exportConfigBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem createBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem deleteBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem queryBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem propsBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem helpBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem checkUpdatesBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem preferencesBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem sendFeedbackBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem aboutBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem requestLogBarButtonItem;
        private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel;
        private DevExpress.XtraBars.PopupMenu treeViewPopupMenu;
        private DevExpress.XtraBars.BarButtonItem refreshBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem selectTopTableBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem newTableBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem deleteTableBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem propertiesBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem newQueryBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem newDomainBarButtonItem;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManager;
        private DevExpress.XtraBars.BarButtonItem deleteDomainBarButtonItem;
        private DevExpress.XtraBars.BarButtonItem signaturesBarButtonItem;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraBars.BarAndDockingController barAndDockingController;
            DevExpress.XtraBars.Ribbon.ApplicationMenu applicationMenu;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.helpBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.checkUpdatesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.preferencesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.requestLogBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.sendFeedbackBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.aboutBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.exitBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.ribbon = new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.windowsBarMdiChildrenListItem = new DevExpress.XtraBars.BarMdiChildrenListItem();
            this.skinRibbonGalleryBarItem = new DevExpress.XtraBars.RibbonGalleryBarItem();
            this.progressBarItem = new DevExpress.XtraBars.BarEditItem();
            this.barMessageItem = new DevExpress.XtraBars.BarStaticItem();
            this.accountsBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.importConfigBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.exportConfigBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.createBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.deleteBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.queryBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.propsBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.refreshBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.selectTopTableBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.newTableBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.deleteTableBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.propertiesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.newQueryBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.newDomainBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.deleteDomainBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.signaturesBarButtonItem = new DevExpress.XtraBars.BarButtonItem();
            this.toolTipController = new DevExpress.Utils.ToolTipController(this.components);
            this.defaultLookAndFeel = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
            this.splashScreenManager = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(MdiWaitForm), true, true);
            this.navBar = new DevExpress.XtraNavBar.NavBarControl();
            this.navBarGroupAll = new DevExpress.XtraNavBar.NavBarGroup();
            this.splitter = new DevExpress.XtraEditors.SplitterControl();
            this.treeViewPopupMenu = new DevExpress.XtraBars.PopupMenu(this.components);
            barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
            applicationMenu = new DevExpress.XtraBars.Ribbon.ApplicationMenu(this.components);
            DevExpress.Utils.ImageCollection smallImages = new DevExpress.Utils.ImageCollection(this.components);
            DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar repositoryItemMarqueeProgressBar = new DevExpress.XtraEditors.Repository.RepositoryItemMarqueeProgressBar();
            DevExpress.XtraBars.BarSubItem configBarSubItem = new DevExpress.XtraBars.BarSubItem();
            DevExpress.Utils.ImageCollection largeImages = new DevExpress.Utils.ImageCollection(this.components);
            DevExpress.XtraBars.Ribbon.RibbonPage ribbonPage = new DevExpress.XtraBars.Ribbon.RibbonPage();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupTables = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupManage = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupAppearance = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupApplication = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
            DevExpress.XtraNavBar.NavBarGroupControlContainer navBarGroupContainer = new DevExpress.XtraNavBar.NavBarGroupControlContainer();
            ((System.ComponentModel.ISupportInitialize)(barAndDockingController)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(applicationMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(smallImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemMarqueeProgressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(largeImages)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tabbedView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.navBar)).BeginInit();
            this.navBar.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.treeViewPopupMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // barAndDockingController
            // 
            barAndDockingController.PropertiesBar.AllowLinkLighting = false;
            barAndDockingController.PropertiesBar.DefaultGlyphSize = new System.Drawing.Size(16, 16);
            barAndDockingController.PropertiesBar.DefaultLargeGlyphSize = new System.Drawing.Size(32, 32);
            barAndDockingController.PropertiesRibbon.ScaleIcons = true;
            // 
            // applicationMenu
            // 
            applicationMenu.AllowRibbonQATMenu = false;
            applicationMenu.ItemLinks.Add(this.helpBarButtonItem);
            applicationMenu.ItemLinks.Add(this.checkUpdatesBarButtonItem);
            applicationMenu.ItemLinks.Add(this.preferencesBarButtonItem, true);
            applicationMenu.ItemLinks.Add(this.requestLogBarButtonItem);
            applicationMenu.ItemLinks.Add(this.sendFeedbackBarButtonItem, true);
            applicationMenu.ItemLinks.Add(this.aboutBarButtonItem);
            applicationMenu.ItemLinks.Add(this.exitBarButtonItem, true);
            applicationMenu.MenuDrawMode = DevExpress.XtraBars.MenuDrawMode.SmallImagesText;
            applicationMenu.Name = "applicationMenu";
            applicationMenu.Ribbon = this.ribbon;
            applicationMenu.ShowNavigationHeader = DevExpress.Utils.DefaultBoolean.False;
            // 
            // helpBarButtonItem
            // 
            resources.ApplyResources(this.helpBarButtonItem, "helpBarButtonItem");
            this.helpBarButtonItem.Id = 17;
            this.helpBarButtonItem.ImageIndex = 12;
            this.helpBarButtonItem.LargeImageIndex = 8;
            this.helpBarButtonItem.Name = "helpBarButtonItem";
            // 
            // checkUpdatesBarButtonItem
            // 
            resources.ApplyResources(this.checkUpdatesBarButtonItem, "checkUpdatesBarButtonItem");
            this.checkUpdatesBarButtonItem.Id = 18;
            this.checkUpdatesBarButtonItem.ImageIndex = 13;
            this.checkUpdatesBarButtonItem.LargeImageIndex = 9;
            this.checkUpdatesBarButtonItem.Name = "checkUpdatesBarButtonItem";
            // 
            // preferencesBarButtonItem
            // 
            resources.ApplyResources(this.preferencesBarButtonItem, "preferencesBarButtonItem");
            this.preferencesBarButtonItem.Id = 19;
            this.preferencesBarButtonItem.ImageIndex = 14;
            this.preferencesBarButtonItem.LargeImageIndex = 10;
            this.preferencesBarButtonItem.Name = "preferencesBarButtonItem";
            // 
            // requestLogBarButtonItem
            // 
            resources.ApplyResources(this.requestLogBarButtonItem, "requestLogBarButtonItem");
            this.requestLogBarButtonItem.Id = 23;
            this.requestLogBarButtonItem.ImageIndex = 15;
            this.requestLogBarButtonItem.LargeImageIndex = 13;
            this.requestLogBarButtonItem.Name = "requestLogBarButtonItem";
            // 
            // sendFeedbackBarButtonItem
            // 
            resources.ApplyResources(this.sendFeedbackBarButtonItem, "sendFeedbackBarButtonItem");
            this.sendFeedbackBarButtonItem.Id = 20;
            this.sendFeedbackBarButtonItem.ImageIndex = 16;
            this.sendFeedbackBarButtonItem.LargeImageIndex = 11;
            this.sendFeedbackBarButtonItem.Name = "sendFeedbackBarButtonItem";
            // 
            // aboutBarButtonItem
            // 
            resources.ApplyResources(this.aboutBarButtonItem, "aboutBarButtonItem");
            this.aboutBarButtonItem.Id = 21;
            this.aboutBarButtonItem.ImageIndex = 17;
            this.aboutBarButtonItem.LargeImageIndex = 12;
            this.aboutBarButtonItem.Name = "aboutBarButtonItem";
            // 
            // exitBarButtonItem
            // 
            resources.ApplyResources(this.exitBarButtonItem, "exitBarButtonItem");
            this.exitBarButtonItem.Id = 2;
            this.exitBarButtonItem.ImageIndex = 1;
            this.exitBarButtonItem.LargeImageIndex = 1;
            this.exitBarButtonItem.Name = "exitBarButtonItem";
            // 
            // ribbon
            // 
            this.ribbon.ApplicationButtonDropDownControl = applicationMenu;
            resources.ApplyResources(this.ribbon, "ribbon");
            this.ribbon.Controller = barAndDockingController;
            this.ribbon.ExpandCollapseItem.Id = 0;
            this.ribbon.Images = smallImages;
            this.ribbon.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbon.ExpandCollapseItem,
            this.windowsBarMdiChildrenListItem,
            this.exitBarButtonItem,
            this.skinRibbonGalleryBarItem,
            this.progressBarItem,
            this.barMessageItem,
            this.accountsBarButtonItem,
            configBarSubItem,
            this.importConfigBarButtonItem,
            this.exportConfigBarButtonItem,
            this.createBarButtonItem,
            this.deleteBarButtonItem,
            this.queryBarButtonItem,
            this.propsBarButtonItem,
            this.helpBarButtonItem,
            this.checkUpdatesBarButtonItem,
            this.preferencesBarButtonItem,
            this.sendFeedbackBarButtonItem,
            this.aboutBarButtonItem,
            this.requestLogBarButtonItem,
            this.refreshBarButtonItem,
            this.selectTopTableBarButtonItem,
            this.newTableBarButtonItem,
            this.deleteTableBarButtonItem,
            this.propertiesBarButtonItem,
            this.newQueryBarButtonItem,
            this.newDomainBarButtonItem,
            this.deleteDomainBarButtonItem,
            this.signaturesBarButtonItem});
            this.ribbon.LargeImages = largeImages;
            this.ribbon.MaxItemId = 33;
            this.ribbon.MdiMergeStyle = DevExpress.XtraBars.Ribbon.RibbonMdiMergeStyle.Always;
            this.ribbon.Name = "ribbon";
            this.ribbon.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            ribbonPage});
            this.ribbon.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            repositoryItemMarqueeProgressBar});
            this.ribbon.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2013;
            this.ribbon.ShowToolbarCustomizeItem = false;
            this.ribbon.StatusBar = ribbonStatusBar;
            this.ribbon.Toolbar.ShowCustomizeItem = false;
            this.ribbon.ToolTipController = this.toolTipController;
            this.ribbon.ApplicationButtonDoubleClick += new System.EventHandler(this.ribbon_ApplicationButtonDoubleClick);
            this.ribbon.Merge += new DevExpress.XtraBars.Ribbon.RibbonMergeEventHandler(this.ribbon_Merge);
            this.ribbon.UnMerge += new DevExpress.XtraBars.Ribbon.RibbonMergeEventHandler(this.ribbon_UnMerge);
            // 
            // smallImages
            // 
            smallImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("smallImages.ImageStream")));
            // 
            // windowsBarMdiChildrenListItem
            // 
            resources.ApplyResources(this.windowsBarMdiChildrenListItem, "windowsBarMdiChildrenListItem");
            this.windowsBarMdiChildrenListItem.Id = 1;
            this.windowsBarMdiChildrenListItem.ImageIndex = 0;
            this.windowsBarMdiChildrenListItem.LargeImageIndex = 0;
            this.windowsBarMdiChildrenListItem.Name = "windowsBarMdiChildrenListItem";
            this.windowsBarMdiChildrenListItem.ShowChecks = false;
            // 
            // skinRibbonGalleryBarItem
            // 
            resources.ApplyResources(this.skinRibbonGalleryBarItem, "skinRibbonGalleryBarItem");
            this.skinRibbonGalleryBarItem.Id = 4;
            this.skinRibbonGalleryBarItem.Name = "skinRibbonGalleryBarItem";
            // 
            // progressBarItem
            // 
            this.progressBarItem.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.progressBarItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.progressBarItem.Edit = repositoryItemMarqueeProgressBar;
            this.progressBarItem.Id = 6;
            this.progressBarItem.Name = "progressBarItem";
            this.progressBarItem.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // repositoryItemMarqueeProgressBar
            // 
            repositoryItemMarqueeProgressBar.Name = "repositoryItemMarqueeProgressBar";
            // 
            // barMessageItem
            // 
            this.barMessageItem.Id = 7;
            this.barMessageItem.Name = "barMessageItem";
            this.barMessageItem.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // accountsBarButtonItem
            // 
            resources.ApplyResources(this.accountsBarButtonItem, "accountsBarButtonItem");
            this.accountsBarButtonItem.Enabled = false;
            this.accountsBarButtonItem.Id = 8;
            this.accountsBarButtonItem.ImageIndex = 3;
            this.accountsBarButtonItem.LargeImageIndex = 3;
            this.accountsBarButtonItem.Name = "accountsBarButtonItem";
            // 
            // configBarSubItem
            // 
            resources.ApplyResources(configBarSubItem, "configBarSubItem");
            configBarSubItem.Id = 9;
            configBarSubItem.ImageIndex = 4;
            configBarSubItem.LargeImageIndex = 4;
            configBarSubItem.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.importConfigBarButtonItem),
            new DevExpress.XtraBars.LinkPersistInfo(this.exportConfigBarButtonItem)});
            configBarSubItem.Name = "configBarSubItem";
            // 
            // importConfigBarButtonItem
            // 
            this.importConfigBarButtonItem.AllowRightClickInMenu = false;
            resources.ApplyResources(this.importConfigBarButtonItem, "importConfigBarButtonItem");
            this.importConfigBarButtonItem.Enabled = false;
            this.importConfigBarButtonItem.Id = 10;
            this.importConfigBarButtonItem.Name = "importConfigBarButtonItem";
            // 
            // exportConfigBarButtonItem
            // 
            this.exportConfigBarButtonItem.AllowRightClickInMenu = false;
            resources.ApplyResources(this.exportConfigBarButtonItem, "exportConfigBarButtonItem");
            this.exportConfigBarButtonItem.Enabled = false;
            this.exportConfigBarButtonItem.Id = 11;
            this.exportConfigBarButtonItem.Name = "exportConfigBarButtonItem";
            // 
            // createBarButtonItem
            // 
            resources.ApplyResources(this.createBarButtonItem, "createBarButtonItem");
            this.createBarButtonItem.Enabled = false;
            this.createBarButtonItem.Id = 12;
            this.createBarButtonItem.ImageIndex = 5;
            this.createBarButtonItem.LargeImageIndex = 5;
            this.createBarButtonItem.Name = "createBarButtonItem";
            // 
            // deleteBarButtonItem
            // 
            resources.ApplyResources(this.deleteBarButtonItem, "deleteBarButtonItem");
            this.deleteBarButtonItem.Enabled = false;
            this.deleteBarButtonItem.Id = 13;
            this.deleteBarButtonItem.ImageIndex = 6;
            this.deleteBarButtonItem.LargeImageIndex = 6;
            this.deleteBarButtonItem.Name = "deleteBarButtonItem";
            // 
            // queryBarButtonItem
            // 
            resources.ApplyResources(this.queryBarButtonItem, "queryBarButtonItem");
            this.queryBarButtonItem.Enabled = false;
            this.queryBarButtonItem.Id = 14;
            this.queryBarButtonItem.ImageIndex = 2;
            this.queryBarButtonItem.LargeImageIndex = 2;
            this.queryBarButtonItem.Name = "queryBarButtonItem";
            // 
            // propsBarButtonItem
            // 
            resources.ApplyResources(this.propsBarButtonItem, "propsBarButtonItem");
            this.propsBarButtonItem.Enabled = false;
            this.propsBarButtonItem.Id = 16;
            this.propsBarButtonItem.ImageIndex = 7;
            this.propsBarButtonItem.LargeImageIndex = 7;
            this.propsBarButtonItem.Name = "propsBarButtonItem";
            // 
            // refreshBarButtonItem
            // 
            resources.ApplyResources(this.refreshBarButtonItem, "refreshBarButtonItem");
            this.refreshBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.refreshBarButtonItem.Id = 24;
            this.refreshBarButtonItem.Name = "refreshBarButtonItem";
            // 
            // selectTopTableBarButtonItem
            // 
            resources.ApplyResources(this.selectTopTableBarButtonItem, "selectTopTableBarButtonItem");
            this.selectTopTableBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.selectTopTableBarButtonItem.Id = 25;
            this.selectTopTableBarButtonItem.Name = "selectTopTableBarButtonItem";
            // 
            // newTableBarButtonItem
            // 
            resources.ApplyResources(this.newTableBarButtonItem, "newTableBarButtonItem");
            this.newTableBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.newTableBarButtonItem.Id = 26;
            this.newTableBarButtonItem.Name = "newTableBarButtonItem";
            // 
            // deleteTableBarButtonItem
            // 
            resources.ApplyResources(this.deleteTableBarButtonItem, "deleteTableBarButtonItem");
            this.deleteTableBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.deleteTableBarButtonItem.Id = 27;
            this.deleteTableBarButtonItem.Name = "deleteTableBarButtonItem";
            // 
            // propertiesBarButtonItem
            // 
            resources.ApplyResources(this.propertiesBarButtonItem, "propertiesBarButtonItem");
            this.propertiesBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.propertiesBarButtonItem.Id = 28;
            this.propertiesBarButtonItem.Name = "propertiesBarButtonItem";
            this.propertiesBarButtonItem.Tag = 1;
            // 
            // newQueryBarButtonItem
            // 
            resources.ApplyResources(this.newQueryBarButtonItem, "newQueryBarButtonItem");
            this.newQueryBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.newQueryBarButtonItem.Id = 29;
            this.newQueryBarButtonItem.Name = "newQueryBarButtonItem";
            // 
            // newDomainBarButtonItem
            // 
            resources.ApplyResources(this.newDomainBarButtonItem, "newDomainBarButtonItem");
            this.newDomainBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.newDomainBarButtonItem.Id = 30;
            this.newDomainBarButtonItem.Name = "newDomainBarButtonItem";
            // 
            // deleteDomainBarButtonItem
            // 
            resources.ApplyResources(this.deleteDomainBarButtonItem, "deleteDomainBarButtonItem");
            this.deleteDomainBarButtonItem.CategoryGuid = new System.Guid("6ffddb2b-9015-4d97-a4c1-91613e0ef537");
            this.deleteDomainBarButtonItem.Id = 31;
            this.deleteDomainBarButtonItem.Name = "deleteDomainBarButtonItem";
            // 
            // signaturesBarButtonItem
            // 
            resources.ApplyResources(this.signaturesBarButtonItem, "signaturesBarButtonItem");
            this.signaturesBarButtonItem.Id = 32;
            this.signaturesBarButtonItem.Name = "signaturesBarButtonItem";
            // 
            // largeImages
            // 
            resources.ApplyResources(largeImages, "largeImages");
            largeImages.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("largeImages.ImageStream")));
            // 
            // ribbonPage
            // 
            ribbonPage.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            ribbonPageGroupTables,
            ribbonPageGroupManage,
            ribbonPageGroupAppearance,
            ribbonPageGroupApplication});
            ribbonPage.KeyTip = "H";
            ribbonPage.Name = "ribbonPage";
            resources.ApplyResources(ribbonPage, "ribbonPage");
            // 
            // ribbonPageGroupTables
            // 
            ribbonPageGroupTables.ImageIndex = 11;
            ribbonPageGroupTables.ItemLinks.Add(this.queryBarButtonItem);
            ribbonPageGroupTables.ItemLinks.Add(this.createBarButtonItem, true);
            ribbonPageGroupTables.ItemLinks.Add(this.deleteBarButtonItem);
            ribbonPageGroupTables.ItemLinks.Add(this.propsBarButtonItem);
            ribbonPageGroupTables.KeyTip = "T";
            ribbonPageGroupTables.Name = "ribbonPageGroupTables";
            ribbonPageGroupTables.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageGroupTables, "ribbonPageGroupTables");
            // 
            // ribbonPageGroupManage
            // 
            ribbonPageGroupManage.ImageIndex = 10;
            ribbonPageGroupManage.ItemLinks.Add(this.accountsBarButtonItem);
            ribbonPageGroupManage.ItemLinks.Add(configBarSubItem);
            ribbonPageGroupManage.KeyTip = "M";
            ribbonPageGroupManage.Name = "ribbonPageGroupManage";
            ribbonPageGroupManage.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageGroupManage, "ribbonPageGroupManage");
            // 
            // ribbonPageGroupAppearance
            // 
            ribbonPageGroupAppearance.ImageIndex = 8;
            ribbonPageGroupAppearance.ItemLinks.Add(this.skinRibbonGalleryBarItem);
            ribbonPageGroupAppearance.KeyTip = "A";
            ribbonPageGroupAppearance.Name = "ribbonPageGroupAppearance";
            ribbonPageGroupAppearance.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageGroupAppearance, "ribbonPageGroupAppearance");
            // 
            // ribbonPageGroupApplication
            // 
            ribbonPageGroupApplication.ImageIndex = 9;
            ribbonPageGroupApplication.ItemLinks.Add(this.windowsBarMdiChildrenListItem);
            ribbonPageGroupApplication.ItemLinks.Add(this.exitBarButtonItem);
            ribbonPageGroupApplication.KeyTip = "G";
            ribbonPageGroupApplication.Name = "ribbonPageGroupApplication";
            ribbonPageGroupApplication.ShowCaptionButton = false;
            resources.ApplyResources(ribbonPageGroupApplication, "ribbonPageGroupApplication");
            // 
            // ribbonStatusBar
            // 
            ribbonStatusBar.ItemLinks.Add(this.progressBarItem);
            ribbonStatusBar.ItemLinks.Add(this.barMessageItem);
            resources.ApplyResources(ribbonStatusBar, "ribbonStatusBar");
            ribbonStatusBar.Name = "ribbonStatusBar";
            ribbonStatusBar.Ribbon = this.ribbon;
            ribbonStatusBar.ToolTipController = this.toolTipController;
            // 
            // tabbedView
            // 
            tabbedView.DocumentProperties.UseFormIconAsDocumentImage = true;
            // 
            // navBarGroupContainer
            // 
            navBarGroupContainer.Name = "navBarGroupContainer";
            resources.ApplyResources(navBarGroupContainer, "navBarGroupContainer");
            // 
            // defaultLookAndFeel
            // 
            this.defaultLookAndFeel.LookAndFeel.SkinName = "Office 2013";
            // 
            // documentManager
            // 
            this.documentManager.BarAndDockingController = barAndDockingController;
            this.documentManager.DocumentActivationScope = DevExpress.XtraBars.Docking2010.Views.DocumentActivationScope.DocumentsHost;
            this.documentManager.MdiParent = this;
            this.documentManager.MenuManager = this.ribbon;
            this.documentManager.ToolTipController = this.toolTipController;
            this.documentManager.View = tabbedView;
            this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            tabbedView});
            // 
            // navBar
            // 
            this.navBar.ActiveGroup = this.navBarGroupAll;
            this.navBar.Controls.Add(navBarGroupContainer);
            resources.ApplyResources(this.navBar, "navBar");
            this.navBar.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
            this.navBarGroupAll});
            this.navBar.Name = "navBar";
            this.navBar.OptionsNavPane.ExpandedWidth = ((int)(resources.GetObject("resource.ExpandedWidth")));
            this.navBar.PaintStyleKind = DevExpress.XtraNavBar.NavBarViewKind.NavigationPane;
            this.navBar.SmallImages = largeImages;
            this.navBar.ToolTipController = this.toolTipController;
            this.navBar.NavPaneStateChanged += new System.EventHandler(this.navBar_NavPaneStateChanged);
            this.navBar.ActiveGroupChanged += new DevExpress.XtraNavBar.NavBarGroupEventHandler(this.navBar_ActiveGroupChanged);
            this.navBar.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.navBar.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.navBar.DragOver += new System.Windows.Forms.DragEventHandler(this.MainForm_DragOver);
            this.navBar.DragLeave += new System.EventHandler(this.MainForm_DragLeave);
            // 
            // navBarGroupAll
            // 
            resources.ApplyResources(this.navBarGroupAll, "navBarGroupAll");
            this.navBarGroupAll.ControlContainer = navBarGroupContainer;
            this.navBarGroupAll.Expanded = true;
            this.navBarGroupAll.GroupClientHeight = 80;
            this.navBarGroupAll.GroupStyle = DevExpress.XtraNavBar.NavBarGroupStyle.ControlContainer;
            this.navBarGroupAll.Name = "navBarGroupAll";
            // 
            // splitter
            // 
            this.splitter.Cursor = System.Windows.Forms.Cursors.SizeWE;
            resources.ApplyResources(this.splitter, "splitter");
            this.splitter.Name = "splitter";
            this.splitter.TabStop = false;
            // 
            // treeViewPopupMenu
            // 
            this.treeViewPopupMenu.ItemLinks.Add(this.refreshBarButtonItem);
            this.treeViewPopupMenu.ItemLinks.Add(this.newQueryBarButtonItem, true);
            this.treeViewPopupMenu.ItemLinks.Add(this.selectTopTableBarButtonItem);
            this.treeViewPopupMenu.ItemLinks.Add(this.newTableBarButtonItem, true);
            this.treeViewPopupMenu.ItemLinks.Add(this.newDomainBarButtonItem);
            this.treeViewPopupMenu.ItemLinks.Add(this.deleteTableBarButtonItem);
            this.treeViewPopupMenu.ItemLinks.Add(this.deleteDomainBarButtonItem);
            this.treeViewPopupMenu.ItemLinks.Add(this.signaturesBarButtonItem, true);
            this.treeViewPopupMenu.ItemLinks.Add(this.propertiesBarButtonItem, true);
            this.treeViewPopupMenu.Name = "treeViewPopupMenu";
            this.treeViewPopupMenu.Ribbon = this.ribbon;
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AllowMdiBar = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.navBar);
            this.Controls.Add(ribbonStatusBar);
            this.Controls.Add(this.ribbon);
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "MainForm";
            this.Ribbon = this.ribbon;
            this.StatusBar = ribbonStatusBar;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.MdiChildActivate += new System.EventHandler(this.MainForm_MdiChildActivate);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.MainForm_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.MainForm_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.MainForm_DragOver);
            this.DragLeave += new System.EventHandler(this.MainForm_DragLeave);
            ((System.ComponentModel.ISupportInitialize)(barAndDockingController)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(applicationMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ribbon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(smallImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(repositoryItemMarqueeProgressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(largeImages)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tabbedView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.navBar)).EndInit();
            this.navBar.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.treeViewPopupMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
