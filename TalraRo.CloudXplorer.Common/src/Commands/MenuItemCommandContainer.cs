/*
 * Menu entry that groups child commands in Items. It is always visible and enabled and does
 * nothing when executed, so only its children act.
 */
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Commands
{
	public class MenuItemCommandContainer : MenuItemCommandBase
	{
        public List<MenuItemCommandBase> Items { get; private set; }

        public MenuItemCommandContainer()
        {
            // Starts empty, and callers fill the list in place because the setter is private.
            Items = new List<MenuItemCommandBase>();
        }

        #region MenuItemCommandBase

        public override bool IsVisible(CommandState state)
        {
            return true;
        }

        public override bool IsEnabled(CommandState state)
        {
            return true;
        }

        public override void Execute(CommandState state)
        {
        }

        #endregion
	}
}
