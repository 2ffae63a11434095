/*
 * New-share ribbon button; all behaviour except its command kind comes from
 * RibbonNewContainerCommand.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonNewShareCommand : RibbonNewContainerCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonNewShare; }
        }
    }
}
