/*
 * Ribbon button of kind cmdButtonNew whose CanExecute always returns true, so the ribbon never
 * disables it.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonNewCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonNew; }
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
