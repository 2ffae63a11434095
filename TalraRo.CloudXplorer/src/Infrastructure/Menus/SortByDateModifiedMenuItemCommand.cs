/*
 * Menu entry for SortByDateModifiedCommand; its check mark is read live from the resolved
 * ListManager and is set only while SortIndex equals 2.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Infrastructure.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
	internal class SortByDateModifiedMenuItemCommand : MenuItemCommand<SortByDateModifiedCommand>
	{
		public override bool Checked
		{
			get
			{
				return IoC.Resolve<ListManager>().SortIndex == 2;
			}
		}
	}
}
