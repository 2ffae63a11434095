/*
 * New-bucket ribbon button; all behaviour except its command kind comes from
 * RibbonNewContainerCommand.
 */
namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonNewBucketCommand : RibbonNewContainerCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonNewBucket; }
        }
    }
}
