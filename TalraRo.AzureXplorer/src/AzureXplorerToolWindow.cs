/*
 * A Visual Studio tool window that shows the Azure Xplorer tree through a hierarchy: the class
 * attributes set a right-side toolbar, lines at the root, single selection, delete routing and
 * unsorted root nodes. The base window asks CreateInitialHierarchy for its root content, and
 * Initialize sets the caption.
 */
namespace TalraRo.AzureXplorer
{
    using System.Runtime.InteropServices;
    using TalraRo.AzureXplorer.Hierarchy;
    using VSXtra.Hierarchy;
    using VSXtra.Windows;

    /// <summary>
    /// The Azure Xplorer tool window class.
    /// </summary>
    [Guid("5A7E431A-5291-4AED-ABF3-AB496B76F46E")]
    [ToolbarLocation(ToolbarLocation.Right)]
    [LinesAtRoot]
    [Toolbar(typeof(AzureXplorerToolWindowToolbarProvider))]
    [RouteCmdidDelete]
    [PropagateAltHierarchyItem]
    [ForceSingleSelect]
    [BitmapResourceId(10004, 0)]
    [DoNotSortRootNodes]
    public sealed class AzureXplorerToolWindow : UIHierarchyToolWindow<AzureXplorerPackage>
    {
        protected override HierarchyManager<AzureXplorerPackage> CreateInitialHierarchy()
        {
            // Builds a new hierarchy manager on each call. The base window shows whatever this
            // returns as its tree.
            return new AzureHierarchyManager();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // The caption is set only after base initialization has run, so the base step cannot
            // overwrite the resource text.
            this.Caption = Resources.AzureXplorer;
        }
    }
}
