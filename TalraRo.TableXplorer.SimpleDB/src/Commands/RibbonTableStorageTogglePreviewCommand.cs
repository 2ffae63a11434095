namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    using TalraRo.TableXplorer.SimpleDB.UI;

    internal class RibbonTableStorageTogglePreviewCommand : RibbonTableStorageContextCommand
    {
        public override bool IsChecked(TableStorageCommandState state)
        {
            return ((DomainUIForm)state.Context).UIControl.IsPreviewVisible;
        }

        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            ((DomainUIForm)state.Context).UIControl.TogglePreview();
        }
    }
}
