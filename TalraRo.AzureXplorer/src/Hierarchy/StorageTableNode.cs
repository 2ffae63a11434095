/*
 * Tree node for one storage table that opens TableToolWindow instances on it. A double-click
 * reuses one window, while each OpenQuery call adds another. Every window takes a fresh id from a
 * counter shared by all table nodes, and each window's Closed handler detaches it from this node.
 * When this node or the hierarchy root is removed, every window still open is closed without
 * saving.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using TalraRo.AzureXplorer.Helpers;
using VSXtra.Package;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyBitmap("Table")]
    public sealed class StorageTableNode : AzureHierarchyNode
    {
        TableToolWindow _ToolWindow;
        List<TableToolWindow> _QueryWindows;

        /// <summary>
        /// Static, so window ids stay distinct across all table nodes. Each new window takes the
        /// current value, then the counter increments.
        /// </summary>
        static int _InstanceCount;

        public StorageTableNode(IHierarchyManager manager, string caption) : base(manager, caption)
        {
            ManagerNode.HierarchyRoot.Removed += NodeRemoved;
        }

        public void OpenQuery()
        {
            if (_QueryWindows == null)
            {
                _QueryWindows = new List<TableToolWindow>();
            }
            var window = PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<TableToolWindow>(_InstanceCount++, true);
            _QueryWindows.Add(window);
            // Passes false as the last argument, where the double-click window passes true. The
            // window joins the list before Init and leaves it again through its Closed handler.
            window.Init(((StorageAccountHierarchyManager)ManagerNode).Connection.ToStorageAccount(), Caption, false);
            window.Closed += (sender, e) => 
                {
                    _QueryWindows.Remove(window);
                    StatusBarHelper.Clear();
                };
            window.Frame.Show();
        }

        protected internal override void OnDoubleClick()
        {
            if (_ToolWindow == null)
            {
                _ToolWindow = PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<TableToolWindow>(_InstanceCount++, true);
                _ToolWindow.Init(((StorageAccountHierarchyManager)ManagerNode).Connection.ToStorageAccount(), Caption, true);
                // Clearing the field on close makes the next double-click create a new window
                // instead of showing a closed one.
                _ToolWindow.Closed += (sender, e) => 
                    { 
                        _ToolWindow = null; 
                        StatusBarHelper.Clear();
                    };
            }
            _ToolWindow.Frame.Show();
        }

        void NodeRemoved(object sender, EventArgs e)
        {
            if (_ToolWindow != null)
            {
                _ToolWindow.Frame.CloseFrame(VSXtra.Windows.FrameCloseOption.CloseNoSave);
            }
            if (_QueryWindows != null)
            {
                // Walks backwards because closing a frame can fire Closed, which removes that
                // entry from the list during the loop.
                for (var i = _QueryWindows.Count - 1; i >= 0; i--)
                {
                    _QueryWindows[i].Frame.CloseFrame(VSXtra.Windows.FrameCloseOption.CloseNoSave);
                }
                _QueryWindows.Clear();
            }
        }

        protected override void OnRemoved()
        {
            base.OnRemoved();
            // Closes the windows directly, then unsubscribes so the root's Removed event no longer
            // refers to this node.
            NodeRemoved(this, EventArgs.Empty);
            ManagerNode.HierarchyRoot.Removed -= NodeRemoved;
        }
    }
}
