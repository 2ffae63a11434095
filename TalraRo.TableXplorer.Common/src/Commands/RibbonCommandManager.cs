using DevExpress.XtraBars.Ribbon;

namespace TalraRo.TableXplorer.Common.Commands
{
    /// <summary>
    /// The command manager of a ribbon's items.
    /// </summary>
    public class RibbonCommandManager : CommandManager
    {
        public RibbonCommandManager(RibbonControl ribbon)
        {
            Ribbon = ribbon;
        }

        public RibbonControl Ribbon { get; private set; }
    }
}
