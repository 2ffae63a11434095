// Stand-in for RibbonLib's command controls: each one is a ToolStrip item of the Ribbon stand-in, found by its command id.
using System;
using System.Windows.Forms;
using RibbonLib.Controls.Events;
using RibbonLib.Controls.Properties;

namespace RibbonLib.Controls
{
	public abstract class BaseRibbonControl
	{
		protected BaseRibbonControl(Ribbon ribbon, uint commandId)
		{
			Ribbon = ribbon;
			CommandId = commandId;
			Item = ribbon.GetItem(commandId);
			Item.Click += (sender, e) => OnExecute();
		}

		public Ribbon Ribbon { get; }

		public uint CommandId { get; }

		/// <summary>The tool strip item that shows this command.</summary>
		public ToolStripItem Item { get; }

		protected virtual void OnExecute()
		{
		}
	}

	public class RibbonButton : BaseRibbonControl, IEnabledPropertiesProvider, IExecuteEventsProvider
	{
		public RibbonButton(Ribbon ribbon, uint commandId) : base(ribbon, commandId)
		{
		}

		public event EventHandler<ExecuteEventArgs> ExecuteEvent;

		public bool Enabled
		{
			get { return Item.Enabled; }
			set { Item.Enabled = value; }
		}

		protected override void OnExecute()
		{
			ExecuteEvent?.Invoke(this, new ExecuteEventArgs());
		}
	}

	public class RibbonToggleButton : RibbonButton, IBooleanValuePropertyProvider
	{
		/// <summary>Like the ribbon's own toggle, a click flips the checked state before the command runs.</summary>
		public RibbonToggleButton(Ribbon ribbon, uint commandId) : base(ribbon, commandId)
		{
			if (Item is ToolStripButton button)
			{
				button.CheckOnClick = true;
			}
			else if (Item is ToolStripMenuItem menuItem)
			{
				menuItem.CheckOnClick = true;
			}
		}

		public bool BooleanValue
		{
			get { return (Item as ToolStripButton)?.Checked ?? (Item as ToolStripMenuItem)?.Checked ?? false; }
			set
			{
				if (Item is ToolStripButton button)
				{
					button.Checked = value;
				}
				else if (Item is ToolStripMenuItem menuItem)
				{
					menuItem.Checked = value;
				}
			}
		}
	}
}

namespace RibbonLib.Controls.Events
{
	public class ExecuteEventArgs : EventArgs
	{
	}

	public interface IExecuteEventsProvider
	{
		event EventHandler<ExecuteEventArgs> ExecuteEvent;
	}
}

namespace RibbonLib.Controls.Properties
{
	public interface IEnabledPropertiesProvider
	{
		bool Enabled { get; set; }
	}

	public interface IBooleanValuePropertyProvider
	{
		bool BooleanValue { get; set; }
	}
}
