/*
 * Holds numeric command identifiers as constants, grouped under comments into the main explorer
 * window and the queue, log viewer, blob and table tool windows. The same numbers recur across
 * groups, such as 0x101 for every main toolbar and 0x200 for the first queue, blob and table
 * command. A bare number therefore does not tell which window a command belongs to.
 */
namespace TalraRo.AzureXplorer
{
	/// <summary>
	/// Static, so it holds only constants and cannot be instantiated.
	/// </summary>
	static class PkgCmdIDList
	{
		// Main
		public const int cmdidMyCommand = 0x100;
		public const int cmdidAzureXplorerToolWindow = 0x101;
		public const int cmdidAzureXplorerMainToolbar = 0x102;
		/// <summary>
		/// The context menu sits at 0x1500, apart from its own commands, which lie in the 0x11xx
		/// range starting at 0x1102.
		/// </summary>
		public const int cmdidAzureXplorerContextMenu = 0x1500;
		/// <summary>
		/// From here the context menu and main toolbar commands are uint rather than int; 0x1102 is
		/// 4354 in decimal.
		/// </summary>
		public const uint cmdidAzureXplorerContextMenuRefresh = 0x1102;
		public const uint cmdidAzureXplorerContextMenuProperties = 0x1103;
		public const uint cmdidAzureXplorerContextMenuAddAccount = 0x1104;
		public const uint cmdidAzureXplorerContextMenuModifyAccount = 0x1105;
		public const uint cmdidAzureXplorerContextMenuAddContainer = 0x1106;
		public const uint cmdidAzureXplorerContextMenuAddTable = 0x1107;
		public const uint cmdidAzureXplorerContextMenuAddQueue = 0x1108;
		public const uint cmdidAzureXplorerContextMenuAddDevAccount = 0x1109;
		/// <summary>
		/// Numbering is hex: after 0x110a the list skips 0x110b to 0x110f and resumes at 0x1110.
		/// </summary>
		public const uint cmdidAzureXplorerContextMenuAddAffinityGroup = 0x110a;
		public const uint cmdidAzureXplorerContextMenuAddSubscription = 0x1110;
		public const uint cmdidAzureXplorerContextMenuModifySubscription = 0x1111;
		public const uint cmdidAzureXplorerContextMenuOpenQuery = 0x1112;
		public const uint cmdidAzureXplorerContextMenuManageCertificates = 0x1113;
		public const uint cmdidAzureXplorerContextMenuDeleteAll = 0x1114;
		public const uint cmdidAzureXplorerContextMenuAddHostedService = 0x1115;
		public const uint cmdidAzureXplorerContextMenuClearTableData = 0x1116;
		public const uint cmdidAzureXplorerContextMenuAddServer = 0x1117;
		public const uint cmdidAzureXplorerContextMenuResetAdministratorPassword = 0x1118;
		public const uint cmdidAzureXplorerContextMenuFirewallRules = 0x1119;
		public const uint cmdidAzureXplorerContextMenuLogViewerProduction = 0x111a;
		public const uint cmdidAzureXplorerContextMenuLogViewerStaging = 0x111b;
		public const uint cmdidAzureXplorerContextMenuAddStorageAccount = 0x111c;
		/// <summary>
		/// 0x111d is followed by 0x1120, so 0x111e and 0x111f are not assigned here.
		/// </summary>
		public const uint cmdidAzureXplorerContextMenuImportSubscriptions = 0x111d;
		public const uint cmdidAzureXplorerContextMenuAddServiceNamespace = 0x1120;
		public const uint cmdidAzureXplorerContextMenuModifyServiceNamespace = 0x1121;
		public const uint cmdidAzureXplorerContextMenuAddServiceBusQueue = 0x1122;
		public const uint cmdidAzureXplorerContextMenuAddServiceBusTopic = 0x1123;
		public const uint cmdidAzureXplorerContextMenuAddServiceBusSubscription = 0x1124;
		public const uint cmdidAzureXplorerContextMenuAddServiceBusRule = 0x1125;
		public const uint cmdidAzureXplorerContextMenuAddTrafficProfile = 0x1126;
		public const uint cmdidAzureXplorerContextMenuAddToStorageServices = 0x1127;
		/// <summary>
		/// Explorer toolbar commands use the separate 0x2000 range, so they do not collide with the
		/// 0x11xx context menu values.
		/// </summary>
		public const uint cmdidAzureXplorerMainToolbarProperties = 0x2000;
		public const uint cmdidAzureXplorerMainToolbarRefresh = 0x2001;
		public const uint cmdidAzureXplorerMainToolbarAbout = 0x2002;

		// QueueToolWindow
		public const int cmdidQueueToolWindowMainToolbar = 0x101;
		/// <summary>
		/// Queue commands start at 0x200, the same value as cmdidBlobGoBack and
		/// cmdidTableAddEntity.
		/// </summary>
		public const int cmdidQueueNewMessage = 0x200;
		public const int cmdidQueueClearAll = 0x201;
		public const int cmdidQueueRefresh = 0x202;
		public const int cmdidQueueProperties = 0x203;
		public const int cmdidQueueSAS = 0x204;

		// LogViewerToolWindow
		public const int cmdidLogViewerToolWindowMainToolbar = 0x101;
		/// <summary>
		/// Log viewer buttons begin at 0x201; 0x200 is not used in this group.
		/// </summary>
		public const int cmdidLogViewerRefresh = 0x201;
		public const int cmdidLogViewerAbort = 0x202;
		public const int cmdidLogViewerProperties = 0x203;
		public const int cmdidLogViewerSearchFilter = 0x204;
		/// <summary>
		/// Each combo control comes as a pair of consecutive values, the control and then its list,
		/// e.g. Source 0x110 and SourceList 0x111.
		/// </summary>
		public const int cmdidLogViewerSource = 0x110;
		public const int cmdidLogViewerSourceList = 0x111;
		public const int cmdidLogViewerLogType = 0x112;
		public const int cmdidLogViewerLogTypeList = 0x113;
		public const int cmdidLogViewerFrom = 0x114;
		public const int cmdidLogViewerFromList = 0x115;
		public const int cmdidLogViewerTo = 0x116;
		public const int cmdidLogViewerToList = 0x117;
		public const int cmdidLogViewerSearch = 0x118;
		public const int cmdidLogViewerSearchList = 0x119;
		/// <summary>
		/// After 0x119 the next pair starts at 0x120, leaving 0x11a to 0x11f free; 0x120 is also
		/// cmdidBlobTreeViewContextMenu.
		/// </summary>
		public const int cmdidLogViewerLogLevel = 0x120;
		public const int cmdidLogViewerLogLevelList = 0x121;

		// BlobToolWindow
		public const int cmdidBlobToolWindowMainToolbar = 0x101;
		/// <summary>
		/// Blob context menus are spaced 0x20 apart: 0x120, 0x140 and 0x160.
		/// </summary>
		public const int cmdidBlobTreeViewContextMenu = 0x120;
		public const int cmdidBlobListViewFolderContextMenu = 0x140;
		public const int cmdidBlobListViewItemsContextMenu = 0x160;
		public const int cmdidBlobGoBack = 0x200;
		public const int cmdidBlobGoForward = 0x201;
		public const int cmdidBlobGoUp = 0x202;
		public const int cmdidBlobRefresh = 0x203;
		public const int cmdidBlobProperties = 0x204;
		/// <summary>
		/// Upload, download, content type and preview commands run from 0x250 upward.
		/// </summary>
		public const int cmdidBlobUploadBlockBlob = 0x250;
		public const int cmdidBlobUploadPageBlob = 0x251;
		public const int cmdidBlobDownload = 0x252;
		public const int cmdidBlobContentTypes = 0x253;
		public const int cmdidBlobPreview = 0x254;
		/// <summary>
		/// The three preview variants follow Preview at 0x254 in Text, Image, Hex order, which
		/// differs from the member order of PreviewMode.
		/// </summary>
		public const int cmdidBlobPreviewText = 0x255;
		public const int cmdidBlobPreviewImage = 0x256;
		public const int cmdidBlobPreviewHex = 0x257;
		public const int cmdidBlobReport = 0x258;
		public const int cmdidBlobSearch = 0x259;
		/// <summary>
		/// In hex 0x259 would be followed by 0x25a, yet Copy jumps to 0x260.
		/// </summary>
		public const int cmdidBlobCopy = 0x260;
		public const int cmdidBlobMove = 0x261;
		/// <summary>
		/// Item context menu commands occupy 0x270 to 0x278.
		/// </summary>
		public const int cmdidBlobContextMenuProperties = 0x270;
		public const int cmdidBlobContextMenuRename = 0x271;
		public const int cmdidBlobContextMenuDownload = 0x272;
		public const int cmdidBlobContextMenuUpload = 0x273;
		public const int cmdidBlobContextMenuNewFolder = 0x274;
		public const int cmdidBlobContextMenuRefresh = 0x275;
		public const int cmdidBlobContextMenuEditDefault = 0x276;
		public const int cmdidBlobContextMenuEditText = 0x277;
		public const int cmdidBlobContextMenuEditHex = 0x278;
		/// <summary>
		/// View mode commands take 0x301 to 0x304; 0x300 is left out of this group.
		/// </summary>
		public const int cmdidBlobViewDetails = 0x301;
		public const int cmdidBlobViewList = 0x302;
		public const int cmdidBlobViewLargeIcons = 0x303;
		public const int cmdidBlobViewSmallIcons = 0x304;

		// TableToolWindow
		public const int cmdidTableToolWindowMainToolbar = 0x101;
		/// <summary>
		/// The table context menu uses 0x150, distinct from the blob context menus at 0x120, 0x140
		/// and 0x160.
		/// </summary>
		public const int cmdidTableContextMenu = 0x150;
		public const int cmdidTableAddEntity = 0x200;
		public const int cmdidTableEditEntity = 0x201;
		public const int cmdidTableRefresh = 0x202;
		public const int cmdidTableToggleFilter = 0x203;
		public const int cmdidTableExecuteQuery = 0x204;
		public const int cmdidTableDeleteEntity = 0x205;
		public const int cmdidTableAbortQuery = 0x206;
		public const int cmdidTableToggleReadonly = 0x207;
		public const int cmdidTableTogglePreview = 0x208;
		public const int cmdidTableSAS = 0x209;
		/// <summary>
		/// Export, import and data generation reuse 0x250 to 0x253, the same values as the blob
		/// upload, download and content type commands.
		/// </summary>
		public const int cmdidTableExportFile = 0x250;
		public const int cmdidTableImportFile = 0x251;
		public const int cmdidTableImportSQL = 0x252;
		public const int cmdidTableGenerateData = 0x253;
		/// <summary>
		/// Fetch commands use 0x300 and 0x301; 0x301 is also cmdidBlobViewDetails.
		/// </summary>
		public const int cmdidTableFetchMore = 0x300;
		public const int cmdidTableFetchAll = 0x301;
		/// <summary>
		/// Search and its list form a control-and-list pair like the log viewer's, at 0x400 and
		/// 0x401.
		/// </summary>
		public const int cmdidTableSearch = 0x400;
		public const int cmdidTableSearchList = 0x401;
	}
}
