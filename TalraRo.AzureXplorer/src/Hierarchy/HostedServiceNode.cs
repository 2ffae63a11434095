/*
 * Tree node for one hosted service that opens a tool window for it on double-click. It
 * force-closes that window when either this node or the hierarchy root is removed. The window
 * reference is cached in a field and cleared when the window closes, so repeated double-clicks
 * reuse the open window.
 */
using System;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Hierarchy;
using VSXtra.Package;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("HostedService")]
    public sealed class HostedServiceNode : AzureHierarchyNode
    {
        #region ctor

        /// <summary>
        /// Shared by all nodes; each newly opened window takes the next value as its instance id,
        /// so two nodes do not ask for the same window instance.
        /// </summary>
        private static int _InstanceCount;
        private HostedServiceToolWindow _ToolWindow;

        public HostedServiceNode(IHierarchyManager manager, HostedService hostedService)
            : base(manager, GetCaption(hostedService))
        {
            this.HostedService = hostedService;

            this.ManagerNode.HierarchyRoot.Removed += this.NodeRemoved;
        }

        #endregion

        private static string GetCaption(HostedService hostedService)
        {
            if (hostedService == null)
                throw new ArgumentNullException("hostedService");

            return hostedService.Name;
        }

        public HostedService HostedService { get; private set; }

        #region HierarchyNode

        protected internal override void OnDoubleClick()
        {
            if (_ToolWindow == null)
            {
                var package = AzureXplorerPackage.GetPackageInstance<AzureXplorerPackage>();
                _ToolWindow = package.FindToolWindow<HostedServiceToolWindow>(_InstanceCount++, true);
                // Requires ManagerNode to be a SubscriptionHierarchyManager; the cast throws
                // otherwise.
                _ToolWindow.Init(((SubscriptionHierarchyManager)ManagerNode).Subscription, this.HostedService);
                _ToolWindow.Closed += (sender, e) => _ToolWindow = null;
            }
            _ToolWindow.Frame.Show();
        }

        private void NodeRemoved(object sender, EventArgs e)
        {
            if (_ToolWindow != null)
                _ToolWindow.Frame.CloseFrame(VSXtra.Windows.FrameCloseOption.ForceClose | VSXtra.Windows.FrameCloseOption.WriteCloseKeyToRegistry);
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();

            NodeRemoved(this, EventArgs.Empty);
            // Detaches from the root so the root's Removed event stops referencing this removed
            // node.
            this.ManagerNode.HierarchyRoot.Removed -= this.NodeRemoved;
        }

        #endregion
    }
}
