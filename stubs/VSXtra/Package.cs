// Stand-in for VSXtra.Package: the package base with its services, command groups and tool windows, hosted by a plain program.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using VSXtra.Commands;
using VSXtra.Windows;

namespace VSXtra.Package
{
	public abstract class PackageBase : IServiceProvider
	{
		private static readonly Dictionary<Type, PackageBase> Instances = new Dictionary<Type, PackageBase>();
		private readonly Dictionary<Tuple<Type, int>, object> toolWindows = new Dictionary<Tuple<Type, int>, object>();
		private readonly ServiceContainer services = new ServiceContainer();

		protected PackageBase()
		{
			Instances[GetType()] = this;
			MenuCommandService = new ShellMenuCommandService(services);
			services.AddService(typeof(IMenuCommandService), MenuCommandService);
		}

		/// <summary>Raised when a tool window pane of this package has been created (the host gives it a frame form).</summary>
		public event EventHandler<ToolWindowEventArgs> ToolWindowCreated;

		public ShellMenuCommandService MenuCommandService { get; }

		/// <summary>The images named by hierarchy icon and bitmap attributes.</summary>
		public virtual ResourceManager ResourceManager { get { return null; } }

		public static T GetPackageInstance<T>() where T : PackageBase
		{
			Instances.TryGetValue(typeof(T), out var package);
			return (T)package;
		}

		/// <summary>Called by the host (in place of IVsPackage.SetSite): keeps the host's services and initializes the package.</summary>
		public void SetSite(IServiceProvider site)
		{
			Site = site;
			Initialize();
		}

		public IServiceProvider Site { get; private set; }

		/// <summary>Registers the handlers of every command group of this package.</summary>
		protected virtual void Initialize()
		{
			var groupBase = typeof(CommandGroup<>).MakeGenericType(GetType());
			foreach (var type in GetType().Assembly.GetTypes().Where(t => !t.IsAbstract && groupBase.IsAssignableFrom(t)))
				foreach (var command in CommandBinder.BindGroup(type))
					MenuCommandService.AddCommand(command);
		}

		public object GetService(Type serviceType)
		{
			return services.GetService(serviceType) ?? Site?.GetService(serviceType);
		}

		public T GetService<T>()
		{
			return (T)GetService(typeof(T));
		}

		public T FindToolWindow<T>(int instanceId, bool create) where T : class
		{
			var key = Tuple.Create(typeof(T), instanceId);
			if (toolWindows.TryGetValue(key, out var window) || !create)
				return (T)window;
			window = Activator.CreateInstance(typeof(T), true);
			toolWindows[key] = window;
			var pane = (IToolWindowPane)window;
			pane.Create(this, () => toolWindows.Remove(key));
			ToolWindowCreated?.Invoke(this, new ToolWindowEventArgs(pane));
			return (T)window;
		}
	}

	public class ToolWindowEventArgs : EventArgs
	{
		public ToolWindowEventArgs(IToolWindowPane pane) { Pane = pane; }
		public IToolWindowPane Pane { get; }
	}

	/// <summary>The menu command service of the package; context menus are shown by the host through ContextMenuRequested.</summary>
	public class ShellMenuCommandService : MenuCommandService
	{
		public ShellMenuCommandService(IServiceProvider provider) : base(provider) { }

		public event EventHandler<ContextMenuEventArgs> ContextMenuRequested;

		public override void ShowContextMenu(CommandID menuID, int x, int y)
		{
			ContextMenuRequested?.Invoke(this, new ContextMenuEventArgs(menuID, new System.Drawing.Point(x, y), null));
		}

		internal void ShowContextMenu(CommandID menuID, System.Drawing.Point p, object target)
		{
			ContextMenuRequested?.Invoke(this, new ContextMenuEventArgs(menuID, p, target));
		}
	}

	public class ContextMenuEventArgs : EventArgs
	{
		public ContextMenuEventArgs(CommandID menu, System.Drawing.Point location, object target)
		{
			Menu = menu;
			Location = location;
			Target = target;
		}

		public CommandID Menu { get; }
		public System.Drawing.Point Location { get; }
		/// <summary>The tool window whose commands the menu holds, or null for the package's commands.</summary>
		public object Target { get; }
	}
}
