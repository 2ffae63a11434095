// Stand-in for VSXtra.Windows: tool window panes and their frames as plain WinForms forms, and the window attributes.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using VSXtra.Commands;
using VSXtra.Hierarchy;
using VSXtra.Package;

namespace VSXtra.Windows
{
	public enum ToolbarLocation { Left, Right, Top, Bottom, InTopDockedToolbar }

	[Flags]
	public enum FrameCloseOption { NoSave = 0, SaveIfDirty = 1, PromptSave = 2, CloseNoSave = 4, ForceClose = 8, WriteCloseKeyToRegistry = 16 }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ToolbarLocationAttribute : Attribute
	{
		public ToolbarLocationAttribute(ToolbarLocation location) { Location = location; }
		public ToolbarLocation Location { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ToolbarAttribute : Attribute
	{
		public ToolbarAttribute(Type providerType) { ProviderType = providerType; }
		public Type ProviderType { get; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BitmapResourceIdAttribute : Attribute
	{
		public BitmapResourceIdAttribute(int resourceId, int index) { ResourceId = resourceId; Index = index; }
		public int ResourceId { get; }
		public int Index { get; }
	}

	public static class BitmapResource
	{
		public static class IconIndex
		{
			public const int ToolWindow = 0;
		}
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class LinesAtRootAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class RouteCmdidDeleteAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class PropagateAltHierarchyItemAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ForceSingleSelectAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DoNotSortRootNodesAttribute : Attribute { }

	/// <summary>What the host sees of a tool window pane.</summary>
	public interface IToolWindowPane
	{
		void Create(PackageBase package, Action onClosed);
		string Caption { get; }
		ToolWindowFrame Frame { get; }
		/// <summary>The pane's own commands (exec/status methods), keyed by command id.</summary>
		IDictionary<CommandID, OleMenuCommand> Commands { get; }
	}

	/// <summary>The frame of a tool window: a form that holds the pane's control.</summary>
	public class ToolWindowFrame
	{
		internal ToolWindowFrame(Control content, string caption, PackageBase package)
		{
			OleServiceProvider = package;
			Form = new Form { Text = caption ?? string.Empty, Width = 800, Height = 600, StartPosition = FormStartPosition.WindowsDefaultLocation };
			content.Dock = DockStyle.Fill;
			Form.Controls.Add(content);
		}

		public Form Form { get; }

		public object OleServiceProvider { get; }

		public int Show()
		{
			if (!Form.Visible) Form.Show();
			Form.Activate();
			return 0;
		}

		public int CloseFrame(FrameCloseOption option)
		{
			Form.Close();
			return 0;
		}
	}

	public abstract class ToolWindowPane<TPackage, TControl> : IToolWindowPane
		where TPackage : PackageBase
		where TControl : Control, new()
	{
		private string caption;

		public event EventHandler Closed;

		public TControl UIControl { get; private set; }

		public ToolWindowFrame Frame { get; private set; }

		public TPackage Package { get; private set; }

		public IDictionary<CommandID, OleMenuCommand> Commands { get; private set; }

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				if (Frame != null) Frame.Form.Text = value ?? string.Empty;
			}
		}

		void IToolWindowPane.Create(PackageBase package, Action onClosed)
		{
			Package = (TPackage)package;
			UIControl = new TControl();
			Frame = new ToolWindowFrame(UIControl, caption, package);
			Frame.Form.FormClosed += (s, e) =>
			{
				onClosed();
				Closed?.Invoke(this, EventArgs.Empty);
			};
			Commands = CommandBinder.BindMethods(this);
			Initialize();
		}

		protected virtual void Initialize()
		{
		}

		protected virtual bool PreProcessMessage(ref Message m)
		{
			return false;
		}
	}

	/// <summary>A tool window that shows a hierarchy in a tree (the explorer).</summary>
	public abstract class UIHierarchyToolWindow<TPackage> : IToolWindowPane where TPackage : PackageBase
	{
		private string caption;

		public event EventHandler Closed;

		public UIHierarchyWindow HierarchyWindow { get; private set; }

		public HierarchyManager<TPackage> HierarchyManager { get; private set; }

		public ToolWindowFrame Frame { get; private set; }

		public TPackage Package { get; private set; }

		public IDictionary<CommandID, OleMenuCommand> Commands { get; } = new Dictionary<CommandID, OleMenuCommand>();

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				if (Frame != null) Frame.Form.Text = value ?? string.Empty;
			}
		}

		void IToolWindowPane.Create(PackageBase package, Action onClosed)
		{
			Package = (TPackage)package;
			HierarchyWindow = new UIHierarchyWindow(GetType().IsDefined(typeof(LinesAtRootAttribute), false));
			Frame = new ToolWindowFrame(HierarchyWindow.TreeView, caption, package);
			Frame.Form.FormClosed += (s, e) =>
			{
				onClosed();
				Closed?.Invoke(this, EventArgs.Empty);
			};
			Initialize();
		}

		protected abstract HierarchyManager<TPackage> CreateInitialHierarchy();

		protected virtual void Initialize()
		{
			HierarchyManager = CreateInitialHierarchy();
			((IHierarchyManager)HierarchyManager).Attach(this, HierarchyWindow, null);
			HierarchyWindow.SetRoot(HierarchyManager);
		}

		/// <summary>The manager of the tree's root: the selection is read through it.</summary>
		public object FindCommonSelectionRoot()
		{
			return HierarchyManager;
		}

		public void CollapseNode(HierarchyNode node)
		{
			HierarchyWindow.Collapse(node);
		}
	}
}
