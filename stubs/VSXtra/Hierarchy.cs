// Stand-in for VSXtra.Hierarchy: hierarchy managers and nodes, nested hierarchies, shown by a hierarchy window over a TreeView.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Commands;
using VSXtra.Package;

namespace VSXtra.Hierarchy
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class HierarchyIconAttribute : Attribute
	{
		public HierarchyIconAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class HierarchyBitmapAttribute : Attribute
	{
		public HierarchyBitmapAttribute(string name) { Name = name; }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class UseInnerHierarchyCaptionAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class UseInnerHierarchyImagesAttribute : Attribute { }

	public interface IHierarchyManager
	{
		HierarchyNode HierarchyRoot { get; }
		UIHierarchyWindow UIHierarchyWindow { get; }
		object UIHierarchyToolWindow { get; }
		PackageBase Package { get; }
		IHierarchyManager ParentHierarchy { get; }
		void SetSite(object serviceProvider);
		void Attach(object toolWindow, UIHierarchyWindow window, IHierarchyManager parent);
	}

	public class HierarchyCommandContext : CommandContext
	{
		public HierarchyCommandContext(HierarchyNode node, EventArgs eventArgs) : base(eventArgs) { Node = node; }
		public HierarchyNode Node { get; }
		public int ReturnStatus { get; private set; }
		public void SetReturnStatus(int status) { ReturnStatus = status; }
	}

	public abstract class HierarchyManager<TPackage> : IHierarchyManager, IDisposable where TPackage : PackageBase
	{
		private HierarchyNode root;

		public HierarchyNode HierarchyRoot
		{
			get
			{
				if (root == null)
				{
					root = CreateHierarchyRoot();
					InitializeHierarchyRoot(root);
				}
				return root;
			}
		}

		public UIHierarchyWindow UIHierarchyWindow { get; private set; }

		public object UIHierarchyToolWindow { get; private set; }

		public TPackage Package { get { return PackageBase.GetPackageInstance<TPackage>(); } }

		PackageBase IHierarchyManager.Package { get { return Package; } }

		public IHierarchyManager ParentHierarchy { get; private set; }

		public object Site { get; private set; }

		public void SetSite(object serviceProvider) { Site = serviceProvider; }

		void IHierarchyManager.Attach(object toolWindow, UIHierarchyWindow window, IHierarchyManager parent)
		{
			UIHierarchyToolWindow = toolWindow;
			UIHierarchyWindow = window;
			ParentHierarchy = parent;
		}

		protected abstract HierarchyNode CreateHierarchyRoot();

		protected virtual void InitializeHierarchyRoot(HierarchyNode root)
		{
		}

		/// <summary>Detaches the manager from its window once its nesting node is gone.</summary>
		public void Dispose()
		{
			UIHierarchyWindow = null;
			UIHierarchyToolWindow = null;
		}

		public IList<HierarchyNode> GetSelectedNodes(bool includeNested)
		{
			return UIHierarchyWindow == null ? new List<HierarchyNode>() : UIHierarchyWindow.SelectedNodes;
		}
	}

	public class HierarchyNode
	{
		private static uint lastId;
		private readonly List<HierarchyNode> children = new List<HierarchyNode>();
		private string caption;

		public HierarchyNode(IHierarchyManager manager) : this(manager, null) { }

		public HierarchyNode(IHierarchyManager manager, string caption)
		{
			ManagerNode = manager;
			this.caption = caption;
			HierarchyId = ++lastId;
		}

		public event EventHandler Removed;

		public IHierarchyManager ManagerNode { get; }

		public HierarchyNode ParentNode { get; private set; }

		public uint HierarchyId { get; }

		public IEnumerable<HierarchyNode> Children { get { return children.ToList(); } }

		public HierarchyNode FirstChild { get { return children.FirstOrDefault(); } }

		public IHierarchyManager NestedHierarchy { get; private set; }

		/// <summary>The node that nests this node's hierarchy, when this node is a nested root.</summary>
		internal HierarchyNode NestingNode { get; set; }

		internal TreeNode TreeNode { get; set; }

		public bool ExpandByDefault { get; set; }

		/// <summary>True once the node has been opened (OnBeforeExpanded ran); set back to false to have it run again.</summary>
		public bool IsLoaded { get; set; }

		public CommandID ContextMenuCommandID { get; protected set; }

		/// <summary>The object the properties window shows for this node.</summary>
		public virtual object Selection { get { return this; } }

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				Window?.Refresh(this);
			}
		}

		private UIHierarchyWindow Window { get { return ManagerNode?.UIHierarchyWindow; } }

		public void AddChild(HierarchyNode node)
		{
			node.ParentNode = this;
			children.Add(node);
			Window?.ChildAdded(this, node);
		}

		public void RemoveChild(HierarchyNode node)
		{
			if (!children.Remove(node)) return;
			Window?.ChildRemoved(node);
			node.NotifyRemoved();
		}

		public void NestHierarchy(IHierarchyManager manager)
		{
			manager.Attach(ManagerNode.UIHierarchyToolWindow, ManagerNode.UIHierarchyWindow, ManagerNode);
			NestedHierarchy = manager;
			manager.HierarchyRoot.NestingNode = this;
			Window?.Refresh(this);
		}

		public void InvalidateItem()
		{
			Window?.Refresh(this);
		}

		public void NotifyPropertyChanged(__VSHPROPID property)
		{
			Window?.Refresh(this);
		}

		public void BeginUpdate() { Window?.TreeView.BeginUpdate(); }

		public void EndUpdate() { Window?.TreeView.EndUpdate(); }

		protected virtual void OnBeforeExpanded() { }

		protected virtual void OnRemoved() { }

		/// <summary>Called by the window before the node opens: OnBeforeExpanded runs while the node is not loaded.</summary>
		internal void Expanding()
		{
			if (IsLoaded) return;
			IsLoaded = true;
			OnBeforeExpanded();
		}

		private void NotifyRemoved()
		{
			OnRemoved();
			Removed?.Invoke(this, EventArgs.Empty);
			foreach (var child in Children) child.NotifyRemoved();
			NestedHierarchy?.HierarchyRoot.NotifyRemoved();
		}
	}

	/// <summary>The tree of a hierarchy tool window. A node that nests a hierarchy shows the nested root's children.</summary>
	public class UIHierarchyWindow
	{
		private readonly Dictionary<uint, HierarchyNode> nodes = new Dictionary<uint, HierarchyNode>();
		private IHierarchyManager rootManager;

		internal UIHierarchyWindow(bool linesAtRoot)
		{
			TreeView = new TreeView { ShowRootLines = linesAtRoot, HideSelection = false, ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit } };
			TreeView.BeforeExpand += (s, e) => Shown(e.Node).Expanding();
			TreeView.AfterSelect += (s, e) => VSXtra.Shell.VsUIShell.SelectionObject = Shown(e.Node)?.Selection;
			TreeView.NodeMouseClick += (s, e) =>
			{
				if (e.Button != MouseButtons.Right) return;
				TreeView.SelectedNode = e.Node;
				var p = TreeView.PointToScreen(e.Location);
				Exec(Shown(e.Node), 1, new OleMenuCmdEventArgs((uint)((p.Y << 16) | (p.X & 0xffff)), IntPtr.Zero));
			};
			TreeView.NodeMouseDoubleClick += (s, e) => Exec(Shown(e.Node), 2, EventArgs.Empty);
			TreeView.KeyDown += (s, e) =>
			{
				var node = SelectedNodes.FirstOrDefault();
				if (node == null) return;
				if (e.KeyCode == Keys.Delete) ExecDelete(node);
				else if (e.KeyCode == Keys.Enter) Exec(node, 2, EventArgs.Empty);
				else if (e.KeyCode == Keys.Apps || e.KeyCode == Keys.F10 && e.Shift)
				{
					var p = TreeView.PointToScreen(new Point(node.TreeNode.Bounds.Left, node.TreeNode.Bounds.Bottom));
					Exec(node, 1, new OleMenuCmdEventArgs((uint)((p.Y << 16) | (p.X & 0xffff)), IntPtr.Zero));
				}
			};
		}

		public TreeView TreeView { get; }

		public IList<HierarchyNode> SelectedNodes
		{
			get
			{
				var node = Shown(TreeView.SelectedNode);
				return node == null ? new List<HierarchyNode>() : new List<HierarchyNode> { node };
			}
		}

		internal void SetRoot(IHierarchyManager manager)
		{
			rootManager = manager;
			var root = manager.HierarchyRoot;
			TreeView.Nodes.Clear();
			TreeView.Nodes.Add(Build(root));
			if (root.ExpandByDefault) root.TreeNode.Expand();
		}

		public void ExpandNode(IHierarchyManager manager, uint itemId, bool select)
		{
			if (nodes.TryGetValue(itemId, out var node) && node.TreeNode != null)
			{
				node.TreeNode.Expand();
				if (select) TreeView.SelectedNode = node.TreeNode;
			}
		}

		internal void Collapse(HierarchyNode node)
		{
			node.TreeNode?.Collapse();
		}

		/// <summary>Runs a hierarchy command (1 context menu, 2 double-click) on the handler of the node's manager or of a parent manager.</summary>
		public int Exec(HierarchyNode node, uint commandId, EventArgs args)
		{
			if (node == null) return 0;
			var context = new HierarchyCommandContext(node, args);
			for (var manager = node.ManagerNode; manager != null; manager = manager.ParentHierarchy)
			{
				var method = manager.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.IsDefined(typeof(CommandExecMethodAttribute), false) &&
						m.GetCustomAttributes(typeof(HierarchyCommandIdAttribute), false).Cast<HierarchyCommandIdAttribute>().Any(a => a.Id == commandId));
				if (method != null)
				{
					CommandBinder.Invoke(method, manager, context, null);
					return context.ReturnStatus;
				}
			}
			return unchecked((int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED);
		}

		/// <summary>Routes the standard Delete command to the first manager up the chain that handles it, when its status allows.</summary>
		public void ExecDelete(HierarchyNode node)
		{
			var id = new CommandID(VSConstants.GUID_VSStandardCommandSet97, (int)VSConstants.VSStd97CmdID.Delete);
			for (var manager = node.ManagerNode; manager != null; manager = manager.ParentHierarchy)
			{
				if (CommandBinder.BindMethods(manager).TryGetValue(id, out var command))
				{
					CommandBinder.UpdateStatus(command);
					if (command.Enabled && command.Visible) command.Invoke();
					return;
				}
			}
		}

		/// <summary>The node a tree node stands for: for a nested root, the node that nests it.</summary>
		private static HierarchyNode Shown(TreeNode treeNode)
		{
			return treeNode?.Tag as HierarchyNode;
		}

		private static HierarchyNode Inner(HierarchyNode node)
		{
			return node.NestedHierarchy != null ? node.NestedHierarchy.HierarchyRoot : node;
		}

		private TreeNode Build(HierarchyNode node)
		{
			var treeNode = new TreeNode { Tag = node };
			node.TreeNode = treeNode;
			nodes[node.HierarchyId] = node;
			Fill(node);
			return treeNode;
		}

		private void Fill(HierarchyNode node)
		{
			var treeNode = node.TreeNode;
			var inner = Inner(node);
			if (inner != node)
			{
				inner.TreeNode = treeNode;
				nodes[inner.HierarchyId] = inner;
			}
			treeNode.Text = CaptionOf(node);
			treeNode.ImageKey = treeNode.SelectedImageKey = ImageOf(node);
			treeNode.Nodes.Clear();
			foreach (var child in inner.Children) treeNode.Nodes.Add(Build(child));
		}

		private static string CaptionOf(HierarchyNode node)
		{
			var inner = Inner(node);
			return (inner != node && node.GetType().IsDefined(typeof(UseInnerHierarchyCaptionAttribute), false) ? inner.Caption : node.Caption) ?? string.Empty;
		}

		private string ImageOf(HierarchyNode node)
		{
			var inner = Inner(node);
			var source = inner != node && inner.GetType().IsDefined(typeof(HierarchyIconAttribute), false) | inner.GetType().IsDefined(typeof(HierarchyBitmapAttribute), false) ? inner : node;
			var name = ((HierarchyIconAttribute)Attribute.GetCustomAttribute(source.GetType(), typeof(HierarchyIconAttribute)))?.Name
				?? ((HierarchyBitmapAttribute)Attribute.GetCustomAttribute(source.GetType(), typeof(HierarchyBitmapAttribute)))?.Name;
			if (name == null) return null;
			if (!TreeView.ImageList.Images.ContainsKey(name))
			{
				var image = rootManager?.Package?.ResourceManager?.GetObject(name);
				if (image is Icon icon) TreeView.ImageList.Images.Add(name, icon);
				else if (image is Image bitmap) TreeView.ImageList.Images.Add(name, bitmap);
				else return null;
			}
			return name;
		}

		/// <summary>The tree node where a node's children are shown.</summary>
		private static TreeNode Holder(HierarchyNode parent)
		{
			return (parent.NestingNode ?? parent).TreeNode;
		}

		internal void ChildAdded(HierarchyNode parent, HierarchyNode child)
		{
			var holder = Holder(parent);
			if (holder == null || parent.NestedHierarchy != null) return;
			holder.Nodes.Add(Build(child));
		}

		internal void ChildRemoved(HierarchyNode child)
		{
			if (child.TreeNode != null && child.NestingNode == null) child.TreeNode.Remove();
			nodes.Remove(child.HierarchyId);
		}

		internal void Refresh(HierarchyNode node)
		{
			var outer = node.NestingNode ?? node;
			var treeNode = outer.TreeNode;
			if (treeNode == null) return;
			if (node.NestedHierarchy != null && Inner(node).TreeNode != treeNode)
			{
				Fill(node);
				return;
			}
			treeNode.Text = CaptionOf(outer);
		}
	}
}
