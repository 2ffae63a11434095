using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using TalraRo.AzureXplorer.Helpers;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    /// <summary>
    /// Base of the explorer's nodes: the explorer context menu, double-click handling, and lazy
    /// loading of the children the first time the node opens.
    /// </summary>
    public abstract class AzureHierarchyNode : HierarchyNode
    {
        protected AzureHierarchyNode(IHierarchyManager manager)
            : this(manager, null)
        {
        }

        protected AzureHierarchyNode(IHierarchyManager manager, string caption)
            : base(manager, caption)
        {
            ContextMenuCommandID = new CommandID(GuidList.guidAzureXplorerCmdSet, PkgCmdIDList.cmdidAzureXplorerContextMenu);
        }

        protected internal virtual void OnDoubleClick()
        {
        }

        /// <summary>
        /// Removes the NotLoadedNode placeholders; subclasses add the real children after this.
        /// </summary>
        protected override void OnBeforeExpanded()
        {
            foreach (var child in Children.OfType<NotLoadedNode>().ToList())
            {
                RemoveChild(child);
            }
        }

        /// <summary>
        /// Runs fetch on a background worker and apply with its result on the UI thread. While it
        /// runs the node shows a loading placeholder; a failure shows the error text instead and
        /// leaves the node not loaded, so opening it again retries.
        /// </summary>
        protected void PopulateNode(Func<object> fetch, Action<object> apply)
        {
            var placeholder = new NotLoadedNode(ManagerNode, "Loading...");
            AddChild(placeholder);
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = fetch();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                RemoveChild(placeholder);
                if (e.Error != null)
                {
                    if (ExceptionHelper.IsExceptionCritical(e.Error)) throw e.Error;
                    AddChild(new NotLoadedNode(ManagerNode, e.Error.Message));
                    IsLoaded = false;
                }
                else if (e.Result != null)
                {
                    apply(e.Result);
                }
                ManagerNode.UIHierarchyWindow.ExpandNode(ManagerNode, HierarchyId, false);
            };
            worker.RunWorkerAsync();
        }
    }
}
