// Stand-in for VSXtra.Commands: command attributes, command groups and handlers, bound to OleMenuCommand objects by reflection.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;

namespace VSXtra.Commands
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
	public sealed class CommandIdAttribute : Attribute
	{
		public CommandIdAttribute(int id) { Id = id; }
		public CommandIdAttribute(string guid, int id) { Guid = new Guid(guid); Id = id; }
		public CommandIdAttribute(string guid, uint id) : this(guid, unchecked((int)id)) { }
		public Guid Guid { get; }
		public int Id { get; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class VsCommandIdAttribute : Attribute
	{
		public VsCommandIdAttribute(VSConstants.VSStd97CmdID id) { Id = (int)id; }
		public int Id { get; }
	}

	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class HierarchyCommandIdAttribute : Attribute
	{
		public HierarchyCommandIdAttribute(uint id) { Id = id; }
		public uint Id { get; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandExecMethodAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandStatusMethodAttribute : Attribute { }

	public interface IToolbarProvider
	{
		CommandID CommandId { get; }
	}

	public interface ICommandGuidProvider
	{
		Guid CommandGuid { get; }
	}

	public class CommandContext
	{
		public CommandContext(EventArgs eventArgs) { EventArgs = eventArgs; }
		public EventArgs EventArgs { get; }
	}

	/// <summary>A command of a command group: the group's nested handler classes.</summary>
	public abstract class MenuCommandHandler
	{
		protected virtual void OnQueryStatus(OleMenuCommand command) { }
		protected virtual void OnExecute(OleMenuCommand command) { }

		internal void QueryStatus(OleMenuCommand command) { OnQueryStatus(command); }
		internal void Execute(OleMenuCommand command) { OnExecute(command); }
	}

	/// <summary>Groups the handlers of one command set (the group's Guid) for a package.</summary>
	public abstract class CommandGroup<TPackage> where TPackage : Package.PackageBase
	{
	}

	/// <summary>Builds the OleMenuCommand objects for handlers and for attributed exec/status methods.</summary>
	public static class CommandBinder
	{
		/// <summary>Raises the status query of a command so that Enabled, Visible and Checked are current.</summary>
		public static void UpdateStatus(OleMenuCommand command)
		{
			var status = command.OleStatus;
		}

		internal static IEnumerable<OleMenuCommand> BindGroup(Type groupType)
		{
			var guid = groupType.GUID;
			foreach (var nested in groupType.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (nested.IsAbstract || !typeof(MenuCommandHandler).IsAssignableFrom(nested)) continue;
				foreach (CommandIdAttribute id in nested.GetCustomAttributes(typeof(CommandIdAttribute), false))
				{
					var handler = (MenuCommandHandler)Activator.CreateInstance(nested, true);
					OleMenuCommand command = null;
					command = new OleMenuCommand((s, e) => handler.Execute(command), null, (s, e) => handler.QueryStatus(command),
						new CommandID(id.Guid == Guid.Empty ? guid : id.Guid, id.Id), nested.Name);
					yield return command;
				}
			}
		}

		/// <summary>Commands of the [CommandExecMethod]/[CommandStatusMethod] methods of a tool window, keyed by command id.</summary>
		public static Dictionary<CommandID, OleMenuCommand> BindMethods(object target)
		{
			var result = new Dictionary<CommandID, OleMenuCommand>();
			var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
			foreach (var method in methods.Where(m => m.IsDefined(typeof(CommandExecMethodAttribute), false)))
			{
				foreach (var id in IdsOf(method))
				{
					OleMenuCommand command = null;
					command = new OleMenuCommand((s, e) => Invoke(method, target, new CommandContext(e), command), id, method.Name);
					result[id] = command;
				}
			}
			foreach (var method in methods.Where(m => m.IsDefined(typeof(CommandStatusMethodAttribute), false)))
			{
				foreach (var id in IdsOf(method))
				{
					if (result.TryGetValue(id, out var command))
						command.BeforeQueryStatus += (s, e) => method.Invoke(method.IsStatic ? null : target, new object[] { command });
				}
			}
			return result;
		}

		private static IEnumerable<CommandID> IdsOf(MethodInfo method)
		{
			foreach (CommandIdAttribute a in method.GetCustomAttributes(typeof(CommandIdAttribute), false))
				yield return new CommandID(a.Guid, a.Id);
			foreach (VsCommandIdAttribute a in method.GetCustomAttributes(typeof(VsCommandIdAttribute), false))
				yield return new CommandID(VSConstants.GUID_VSStandardCommandSet97, a.Id);
		}

		/// <summary>Calls an exec or status method with the argument its signature asks for.</summary>
		internal static void Invoke(MethodInfo method, object target, object context, OleMenuCommand command)
		{
			var parameters = method.GetParameters();
			object[] args = parameters.Length == 0 ? new object[0]
				: typeof(OleMenuCommand).IsAssignableFrom(parameters[0].ParameterType) ? new object[] { command }
				: new[] { context };
			try
			{
				method.Invoke(method.IsStatic ? null : target, args);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}
	}
}
