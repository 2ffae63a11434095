/*
 * Ribbon command that shows or hides the preview pane of the table form in the command state's
 * context; its checked mark follows the pane's current visibility.
 */
namespace TalraRo.TableXplorer.Azure.Commands
{
    using TalraRo.TableXplorer.Azure.UI;

    internal class RibbonTableStorageTogglePreviewCommand: RibbonTableStorageContextCommand
    {
        public override bool IsChecked(TableStorageCommandState state)
        {
            // The context must be a TableUIForm, or the cast throws InvalidCastException.
            return ((TableUIForm)state.Context).UIControl.IsPreviewVisible;
        }

        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            ((TableUIForm)state.Context).UIControl.TogglePreview();
        }
    }
}
