namespace TalraRo.AzureXplorer
{
    using System;
    using System.ComponentModel.Design;
    using System.Resources;
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using VSXtra.Package;

    /// <summary>
    /// The AzureXplorer package: registers the explorer tool window, the multi-instance blob,
    /// table, queue, hosted service and log viewer windows, the command table, and the command
    /// that shows the explorer.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideMenuResource("Menus.ctmenu", 1)]
    [ProvideToolWindow(typeof(AzureXplorerToolWindow))]
    [ProvideToolWindow(typeof(BlobToolWindow), MultiInstances = true, Transient = true)]
    [ProvideToolWindow(typeof(TableToolWindow), MultiInstances = true, Transient = true)]
    [ProvideToolWindow(typeof(QueueToolWindow), MultiInstances = true, Transient = true)]
    [ProvideToolWindow(typeof(HostedServiceToolWindow), MultiInstances = true, Transient = true)]
    [ProvideToolWindow(typeof(LogViewerToolWindow), MultiInstances = true, Transient = true)]
    [Guid(GuidList.guidAzureXplorerPkgString)]
    public sealed class AzureXplorerPackage : PackageBase
    {
        public override ResourceManager ResourceManager
        {
            get { return Resources.ResourceManager; }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // The View menu command that opens the explorer.
            var id = new CommandID(GuidList.guidAzureXplorerCmdSet, PkgCmdIDList.cmdidAzureXplorerToolWindow);
            MenuCommandService.AddCommand(new OleMenuCommand((sender, e) => ShowToolWindow(), id));
        }

        /// <summary>
        /// Shows the explorer, creating it the first time.
        /// </summary>
        public AzureXplorerToolWindow ShowToolWindow()
        {
            var window = FindToolWindow<AzureXplorerToolWindow>(0, true);
            if (window == null || window.Frame == null)
            {
                throw new NotSupportedException(Resources.CannotCreateWindow);
            }
            window.Frame.Show();
            return window;
        }
    }
}
