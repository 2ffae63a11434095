/*
 * Upload group entry with Priority 1, and CanExecute always true, so the group is never disabled.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonUploadGroupCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUploadGroup; }
        }

        public override int Priority
        {
            get { return 1; }
        }
        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {

        }

    }
}
