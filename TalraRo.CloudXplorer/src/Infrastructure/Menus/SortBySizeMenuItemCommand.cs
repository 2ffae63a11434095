/*
 * Menu entry for SortBySizeCommand; its check mark is read live from the resolved ListManager and
 * is set only while SortIndex equals 1.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Infrastructure.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
	internal class SortBySizeMenuItemCommand : MenuItemCommand<SortBySizeCommand>
	{
		public override bool Checked
		{
			get
			{
				return IoC.Resolve<ListManager>().SortIndex == 1;
			}
		}
	}
}
