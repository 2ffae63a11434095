/*
 * Builds a WinForms context menu from commands for the chosen cloud items. Initialize clears the
 * old entries, stores a CommandState in Tag, lets the subclass add items for the current modifier
 * keys, and then prunes the result. Pruning hides or removes commands according to that state and
 * drops separators that have nothing between them. A click runs the command's ExecuteAsync with
 * the stored state.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
	abstract class ContextMenuBase : ContextMenu
	{
		protected abstract void BuildMenuItems(ICloudItem parent, ICloudItem[] items, Keys modifierKeys);

		public void Initialize(ICloudItem parent, ICloudItem[] items)
		{
			this.MenuItems.Clear();

			var commandState = new CommandState(parent, items);
			// MenuItemClick reads the state back from Tag, so it has to be set before any item can
			// be clicked.
			Tag = commandState;

			BuildMenuItems(parent, items, Control.ModifierKeys);

			ProcessMenuItems(this.MenuItems, commandState);
		}

		protected MenuItem AddMenuItem(MenuItem menu, MenuItemCommandBase command, bool isSubMenu = false)
		{
			var menuItem = new MenuItem
			{
				Text = command.Text,
				DefaultItem = command.Default,
				RadioCheck = command.RadioCheck,
				Tag = command
			};

			// A submenu parent gets no click handler, because its children carry the commands.
			if (!isSubMenu) menuItem.Click += MenuItemClick;

			if (menu == null)
			{
				this.MenuItems.Add(menuItem);
			}
			else
			{
				menu.MenuItems.Add(menuItem);
			}

			return menuItem;
		}

		protected MenuItem AddMenuItem(MenuItemCommandBase command, bool isSubMenu = false)
		{
			return AddMenuItem(null, command, isSubMenu);
		}

		protected void AddBreak()
		{
			AddBreak(null);
		}

		protected void AddBreak(MenuItem menu)
		{
			if (menu == null)
			{
				this.MenuItems.Add(new MenuItem("-"));
			}
			else
			{
				menu.MenuItems.Add(new MenuItem("-"));
			}
		}

		private void ProcessMenuItems(Menu.MenuItemCollection menuItems, CommandState state)
		{
			// The loop walks backwards so that RemoveAt never shifts an index still to be visited.
			// lastIsBreak starts true, so a trailing separator is removed.
			bool lastIsBreak = true;
			for (int index = menuItems.Count - 1; index >= 0; index--)
			{
				var menuItem = menuItems[index];

				var command = menuItem.Tag as MenuItemCommandBase;
				if (command != null)
				{
					menuItem.Visible = command.IsVisible(state);
					// An item is shown as default only if its command is also enabled.
					menuItem.DefaultItem = command.Default && command.IsEnabled(state);
					menuItem.Checked = command.Checked;

					if (menuItem.Visible)
					{
						lastIsBreak = false;

						menuItem.Enabled = command.IsEnabled(state);
						if (menuItem.MenuItems.Count > 0)
						{
							ProcessMenuItems(menuItem.MenuItems, state);
						}
					}
					else
					{
						menuItems.RemoveAt(index);
					}
				}
				else
				{
					// A separator is removed when the next kept item is a separator, when nothing
					// follows it, or when it sits at index 0. For example, [A, -, hidden, -, B]
					// becomes [A, -, B].
					if (lastIsBreak || index == 0)
					{
						menuItems.RemoveAt(index);
					}
					lastIsBreak = true;
				}
			}

			// Removing a hidden first command can leave a separator at the top, so that separator
			// is removed here.
			if (lastIsBreak && menuItems.Count > 0 && !(menuItems[0].Tag is MenuItemCommandBase)) menuItems.RemoveAt(0);
		}

		private void MenuItemClick(object sender, System.EventArgs e)
		{
			// Tag on each clickable item is a MenuItemCommandBase, which AddMenuItem set.
			var menuItem = sender as MenuItem;
			if (menuItem != null)
			{
				((MenuItemCommandBase)menuItem.Tag).ExecuteAsync((CommandState)Tag);
			}
		}
	}
}
