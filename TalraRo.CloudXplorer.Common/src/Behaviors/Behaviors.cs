using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Behaviors
{
	/// <summary>An item that offers its own context-menu commands for the selected items.</summary>
	public interface IContextMenuBehavior
	{
		MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys);
	}

	/// <summary>An item that says whether its listing may be cached.</summary>
	public interface ICacheBehavior
	{
		bool IsCacheable { get; }
	}

	/// <summary>An item that stands for another one (a favorite) and opens that instead.</summary>
	public interface IRedirectBehavior
	{
		ICloudItem Item { get; }

		void Redirect();
	}
}
