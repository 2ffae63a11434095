/*
 * Hosts the log viewer control in a Visual Studio tool window and routes the window's toolbar
 * commands to it. Init sets the caption and hands the subscription and deployment target to the
 * control. Each command id binds a status method, which sets Enabled or Checked, and an exec
 * method. Each drop-down filter uses a value id plus the next id, which returns that drop-down's
 * list of choices. Value handlers report the current value when OutValue is set, and otherwise
 * apply the new value carried in InValue.
 */
namespace TalraRo.AzureXplorer
{
	using System;
	using System.ComponentModel.Design;
	using System.Diagnostics.CodeAnalysis;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using TalraRo.AzureXplorer.Common;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using VSXtra.Commands;
	using VSXtra.Windows;

	/// <summary>
	/// Tool window whose content is a LogViewerUIControl; every handler below delegates to that
	/// control and holds no state of its own.
	/// </summary>
	[Guid("C02355DC-B0F8-45DE-A6DF-2391FA46EFFA")]
	[BitmapResourceId(10005, 0)]
	[Toolbar(typeof(LogViewerToolWindowToolbarProvider))]
	[ToolbarLocation(ToolbarLocation.InTopDockedToolbar)]
	public sealed class LogViewerToolWindow : ToolWindowPane<AzureXplorerPackage, LogViewerUIControl>, IVsStatusbarUser
	{
		#region Private Constants

		/// <summary>
		/// Command group GUID shared by every CommandId in this class; the numeric ids are only
		/// meaningful within this group.
		/// </summary>
		private const string LogViewerCommandSet = "86BE04E7-C30D-4CD0-B951-51AD74AA667A";

		#endregion

		#region Public Methods

		/// <summary>
		/// Titles the window from the resource format, using the subscription name and the service
		/// name and slot joined by a colon, then points the control at that slot.
		/// </summary>
		public void Init(ISubscriptionProperties subscription, TalraRo.AzureXplorer.Services.ManagementService.HostedService service, TalraRo.AzureXplorer.Services.ManagementService.DeploymentSlot slot)
		{
			this.Caption = String.Format(CultureInfo.InvariantCulture, Resources.LogViewerToolWindowTitle, subscription.DisplayName, service.Name + ":" + slot);
			this.UIControl.Init(subscription, service, slot);
		}

		/// <summary>
		/// Same as the slot overload, but titles the window with the deployment label and targets
		/// that deployment.
		/// </summary>
		public void Init(ISubscriptionProperties subscription, TalraRo.AzureXplorer.Services.ManagementService.Deployment deployment)
		{
			this.Caption = String.Format(CultureInfo.InvariantCulture, Resources.LogViewerToolWindowTitle, subscription.DisplayName, deployment.Label);
			this.UIControl.Init(subscription, deployment);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Catches Escape on both key-down and system key-down before normal dispatch; the
		/// control's answer decides whether the key is consumed, and any other key falls through to
		/// the base handling.
		/// </summary>
		protected override bool PreProcessMessage(ref System.Windows.Forms.Message m)
		{
			if (m.Msg == NativeMethods.WM_KEYDOWN || m.Msg == NativeMethods.WM_SYSKEYDOWN)
			{
				// WParam carries the virtual-key code; a zero value is skipped before it is
				// narrowed to an int.
				if (m.WParam != IntPtr.Zero)
				{
					if (m.WParam.ToInt32() == NativeMethods.VK_ESC)
					{
						return this.UIControl.ProcessEscapeKey();
					}
				}
			}

			return base.PreProcessMessage(ref m);
		}

		#endregion

		#region IVsStatusbarUser

		/// <summary>
		/// The shell calls this so the window can fill the status bar; the control writes it, and
		/// success is always reported.
		/// </summary>
		public int SetInfo()
		{
			UIControl.SetStatusBar();

			return VSConstants.S_OK;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Shows the toggle as checked while the control's search filtering is on; the exec handler
		/// with the same id flips that state.
		/// </summary>
		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 516)]
		private void IsSearchFiltered(OleMenuCommand command)
		{
			command.Checked = this.UIControl.IsSearchFiltered();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 516)]
		private void ToggleIsSearchFiltered(OleMenuCommand command)
		{
			this.UIControl.ToggleIsSearchFiltered();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 515)]
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		private void ToggleProperties()
		{
			this.UIControl.ToggleProperties();
		}

		/// <summary>
		/// The properties toggle is always enabled.
		/// </summary>
		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 515)]
		private void CanToggleProperties(OleMenuCommand command)
		{
			command.Enabled = true;
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 514)]
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		private void Abort()
		{
			this.UIControl.Abort();
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 514)]
		private void CanAbort(OleMenuCommand command)
		{
			// Abort and Refresh are enabled only while the control reports that they can run.
			command.Enabled = this.UIControl.CanAbort();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 513)]
		[SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate")]
		private void RefreshData()
		{
			this.UIControl.RefreshData();
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 513)]
		private void CanRefreshData(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.CanRefreshData();
		}

		/// <summary>
		/// Each filter box is enabled only when the control allows it; its value handler shares
		/// this id, and its list handler uses the next one.
		/// </summary>
		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 272)]
		private void IsSourceEnabled(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.IsSourceEnabled();
		}

		/// <summary>
		/// List handlers hand the drop-down's items to the shell by writing a variant to OutValue;
		/// nothing happens when OutValue is zero.
		/// </summary>
		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 273)]
		private void GetSourceList(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Marshal.GetNativeVariantForObject(this.UIControl.GetSourceList(), e.OutValue);
			}
		}

		/// <summary>
		/// With OutValue set, this reports the current source; otherwise any text in InValue
		/// becomes the new source.
		/// </summary>
		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 272)]
		private void Source(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				string source = this.UIControl.GetCurrentSource();
				Marshal.GetNativeVariantForObject(source, e.OutValue);
				return;
			}

			// When neither an out pointer nor an in value is present, the call changes nothing.
			if (e.InValue != null)
			{
				string sourceValue = e.InValue.ToString();
				this.UIControl.SetCurrentSource(sourceValue);
				return;
			}
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 274)]
		private void IsLogEnabled(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.IsLogTypeEnabled();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 275)]
		private void GetLogTypeList(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Marshal.GetNativeVariantForObject(this.UIControl.GetLogTypeList(), e.OutValue);
			}
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 274)]
		private void LogType(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				LogType logType = this.UIControl.GetCurrentLogType();
				// LogType 0 has no list entry and shows as an empty string; any other value sits
				// one slot lower in the list, so LogType 3 shows list item 2.
				object va = (int)logType == 0 ? String.Empty : this.UIControl.GetLogTypeList()[(int)logType - 1];
				Marshal.GetNativeVariantForObject(va, e.OutValue);
				return;
			}

			if (e.InValue != null)
			{
				// Here InValue is the chosen list index, shifted up by one to undo the offset
				// above: index 0 selects LogType 1.
				int selectedLogType = Convert.ToInt32(e.InValue);
				this.UIControl.SetCurrentLogType((LogType)selectedLogType + 1);
				return;
			}
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 276)]
		private void IsFromEnabled(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.IsFromDateEnabled();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 277)]
		private void GetFromList(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Marshal.GetNativeVariantForObject(this.UIControl.GetFromDateList(), e.OutValue);
			}
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 276)]
		private void From(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				// From and To report the current date as text but receive the chosen list index as
				// an int when set.
				string fromDate = this.UIControl.GetCurrentFromDate();
				Marshal.GetNativeVariantForObject(fromDate.ToString(), e.OutValue);
				return;
			}

			if (e.InValue != null)
			{
				int selectedFromDate = Convert.ToInt32(e.InValue);
				this.UIControl.SetCurrentFromDate(selectedFromDate);
				return;
			}
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 278)]
		private void IsToEnabled(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.IsToDateEnabled();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 279)]
		private void GetToList(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Marshal.GetNativeVariantForObject(this.UIControl.GetToDateList(), e.OutValue);
			}
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 278)]
		private void To(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				string toDate = this.UIControl.GetCurrentToDate();
				Marshal.GetNativeVariantForObject(toDate.ToString(), e.OutValue);
				return;
			}

			if (e.InValue != null)
			{
				int selectedToDate = Convert.ToInt32(e.InValue);
				this.UIControl.SetCurrentToDate(selectedToDate);
				return;
			}
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 280)]
		private void IsSearchEnabled(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.IsSearchEnabled();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 281)]
		private void GetSearchList(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Marshal.GetNativeVariantForObject(this.UIControl.GetSearchList(), e.OutValue);
			}
		}

		/// <summary>
		/// Like the source box, the search box passes text in both directions rather than a list
		/// index.
		/// </summary>
		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 280)]
		private void Search(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				string search = this.UIControl.GetCurrentSearch();
				Marshal.GetNativeVariantForObject(search, e.OutValue);
				return;
			}

			if (e.InValue != null)
			{
				string searchValue = e.InValue.ToString();
				this.UIControl.SetCurrentSearch(searchValue);
				return;
			}
		}

		[CommandStatusMethod]
		[CommandId(LogViewerCommandSet, 288)]
		private void IsLogLevelEnabled(OleMenuCommand command)
		{
			command.Enabled = this.UIControl.IsLogLevelEnabled();
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 289)]
		private void GetLogLevelList(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Marshal.GetNativeVariantForObject(this.UIControl.GetLogLevelList(), e.OutValue);
			}
		}

		[CommandExecMethod]
		[CommandId(LogViewerCommandSet, 288)]
		private void LogLevel(CommandContext context)
		{
			OleMenuCmdEventArgs e = context.EventArgs as OleMenuCmdEventArgs;
			if (e.OutValue != IntPtr.Zero)
			{
				Microsoft.WindowsAzure.Diagnostics.LogLevel logLevel = this.UIControl.GetCurrentLogLevel();
				// Undefined shows the All resource string; any other level indexes the list by its
				// numeric value, so list position n must hold the level whose value is n.
				object va = logLevel == Microsoft.WindowsAzure.Diagnostics.LogLevel.Undefined ? Resources.All : this.UIControl.GetLogLevelList()[(int)logLevel];
				Marshal.GetNativeVariantForObject(va, e.OutValue);
				return;
			}

			if (e.InValue != null)
			{
				// The chosen index is cast straight to LogLevel with no offset, unlike the log
				// type box.
				int selectedLogLevel = Convert.ToInt32(e.InValue);
				this.UIControl.SetCurrentLogLevel((Microsoft.WindowsAzure.Diagnostics.LogLevel)selectedLogLevel);
				return;
			}
		}

		#endregion
	}
}

namespace TalraRo.AzureXplorer
{
	using System;
	using VSXtra.Commands;

	/// <summary>
	/// Named by the Toolbar attribute on LogViewerToolWindow to tell the window which toolbar to
	/// show.
	/// </summary>
	internal class LogViewerToolWindowToolbarProvider : IToolbarProvider
	{
		#region IToolbarProvider

		/// <summary>
		/// A new CommandID is built on each read: toolbar 257 in the guidLogViewerToolWindowCmdSet
		/// group.
		/// </summary>
		public System.ComponentModel.Design.CommandID CommandId
		{
			get { return new System.ComponentModel.Design.CommandID(GuidList.guidLogViewerToolWindowCmdSet, 257); }
		}

		#endregion
	}
}
