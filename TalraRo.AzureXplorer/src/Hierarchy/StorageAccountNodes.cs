/*
 * Hierarchy nodes for a storage queue and a blob container, both following one pattern. A
 * double-click opens a tool window for the node on first use and shows the same window on later
 * clicks until it closes. When the node or the hierarchy root is removed, any open window's frame
 * is closed with a save prompt.
 */
using System;
using VSXtra.Hierarchy;
using VSXtra.Package;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer.Hierarchy
{
    // ToolWindowPane instances are not systematically deleted. This class ensures that an instance is deleted when the node is removed.
    // Equality of ToolWindowPane instance checked before creating a new one.

    [HierarchyIcon("Queue")]
    public sealed class StorageQueueNode : AzureHierarchyNode
    {
        /// <summary>
        /// Set while this node's window is open; reset by the window's Closed event.
        /// </summary>
        private QueueToolWindow _ToolWindow;        

        public Queue Queue { get; private set; }

        public StorageQueueNode(IHierarchyManager manager, Queue queue)
            : base(manager, GetCaption(queue))
        {
            Queue = queue;            
            // Also listening on the root means the window closes when the whole hierarchy is
            // removed, not only this node.
            this.ManagerNode.HierarchyRoot.Removed += NodeRemoved;
        }

        /// <summary>
        /// Static because it runs inside the base constructor call, before Queue is assigned; a
        /// null queue fails here instead of giving the base a null caption.
        /// </summary>
        private static string GetCaption(Queue queue)
        {
            if (queue == null)
            {
                throw new ArgumentNullException("queue");
            }
            return queue.Name;
        }

        /// <summary>
        /// Shared by all queue nodes and incremented on each new window, so every FindToolWindow
        /// call gets an unused id: the first opened window uses 0, the next 1, even after earlier
        /// ones close.
        /// </summary>
        private static Int32 _InstanceCount;

        protected internal override void OnDoubleClick()
        {
            if (_ToolWindow == null)
            {
                _ToolWindow = PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<QueueToolWindow>(_InstanceCount++, true);
                _ToolWindow.Init(((StorageAccountHierarchyManager)this.ManagerNode).Connection.ToStorageAccount(), Queue);
                // Clearing the field lets the next double-click create a fresh window instead of
                // showing a closed one.
                _ToolWindow.Closed += (sender, e) => _ToolWindow = null;
            }
            _ToolWindow.Frame.Show();            
        }        

        private void NodeRemoved(object sender, EventArgs e)
        {
            if (_ToolWindow != null)
            {
                _ToolWindow.Frame.CloseFrame(VSXtra.Windows.FrameCloseOption.PromptSave | VSXtra.Windows.FrameCloseOption.SaveIfDirty);
            }
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            // Closes the window through the same handler, then detaches it from the root so it is
            // not called again.
            this.NodeRemoved(this, EventArgs.Empty);
            this.ManagerNode.HierarchyRoot.Removed -= NodeRemoved;
        }
    }

    /// <summary>
    /// Same lifecycle as the queue node, opening a BlobToolWindow with its own instance counter.
    /// </summary>
    [HierarchyIcon("Drive")]
    public sealed class StorageContainerNode : AzureHierarchyNode
    {
        private BlobToolWindow _ToolWindow;        

        public Container Container { get; private set; }

        public StorageContainerNode(IHierarchyManager manager, Container container)
            : base(manager, GetCaption(container))
        {
            Container = container;
            this.ManagerNode.HierarchyRoot.Removed += NodeRemoved;
        }

        private static string GetCaption(Container container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }
            return container.Name;
        }

        private static Int32 _InstanceCount;

        protected internal override void OnDoubleClick()
        {
            if (_ToolWindow == null)
            {
                _ToolWindow = PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<BlobToolWindow>(_InstanceCount++, true);
                _ToolWindow.Init(((StorageAccountHierarchyManager)this.ManagerNode).Connection.ToStorageAccount(), Container);
                _ToolWindow.Closed += (sender, e) => _ToolWindow = null;
            }
            _ToolWindow.Frame.Show();            
        }        

        private void NodeRemoved(object sender, EventArgs e)
        {
            if (_ToolWindow != null)
            {
                _ToolWindow.Frame.CloseFrame(VSXtra.Windows.FrameCloseOption.PromptSave | VSXtra.Windows.FrameCloseOption.SaveIfDirty);
            }
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            this.NodeRemoved(this, EventArgs.Empty);
            this.ManagerNode.HierarchyRoot.Removed -= NodeRemoved;
        }
    }
}
