/*
 * Binds ribbon commands to keyboard shortcuts for the main window once Initialize is called.
 */
using TalraRo.TableXplorer.Common.Commands;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Commands
{
    internal class MainKeyboardCommandManager : KeyboardCommandManager
    {
        public void Initialize()
        {
            Register<RibbonQueryCommand>(Keys.Enter);
            // Enter with the Alt modifier opens properties, while plain Enter runs the query.
            Register<RibbonPropertiesCommand>(Keys.Enter | Keys.Alt);
            Register<RibbonDeleteCommand>(Keys.Delete);
            Register<RibbonCreateCommand>(Keys.Insert);
        }
    }
}
