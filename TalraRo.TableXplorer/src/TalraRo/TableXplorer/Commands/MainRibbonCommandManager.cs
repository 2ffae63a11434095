/*
 * A main-window ribbon command manager that adds nothing to its base and only passes the ribbon
 * through.
 */
using TalraRo.TableXplorer.Common.Commands;
using DevExpress.XtraBars.Ribbon;

namespace TalraRo.TableXplorer.Commands
{
    internal class MainRibbonCommandManager : RibbonCommandManager
    {
        public MainRibbonCommandManager(RibbonControl ribbon)
            : base(ribbon) {
        }
    }
}
