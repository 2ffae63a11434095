/*
 * Selects the parent of the current hierarchy item. The button is enabled only when an item is
 * selected and it has a parent.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonGoUpCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUp; }
        }

        public override bool CanExecute()
        {
            var item = IoC.Resolve<HierarchyManager>().SelectedItem;
            return (item != null) && (item.GetParent() != null);
        }

        public override void Execute()
        {
            // This reads the selection again instead of trusting CanExecute, so a null selection
            // does nothing.
            var item = IoC.Resolve<HierarchyManager>().SelectedItem;
            if (item != null)
            {
                var parent = item.GetParent();
                IoC.Resolve<HierarchyManager>().SelectedItem = parent;
            }
        }
    }
}
