/*
 * Menu entry for SortByNameCommand; its check mark is read live from the resolved ListManager and
 * is set only while SortIndex equals 0.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Infrastructure.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
	internal class SortByNameMenuItemCommand : MenuItemCommand<SortByNameCommand>
	{
		public override bool Checked
		{
			get
			{
				return IoC.Resolve<ListManager>().SortIndex == 0;
			}
		}
	}
}
