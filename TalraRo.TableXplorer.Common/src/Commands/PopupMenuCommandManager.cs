using DevExpress.XtraBars;

namespace TalraRo.TableXplorer.Common.Commands
{
    /// <summary>
    /// The command manager of a popup menu's items: their state is asked again each time the
    /// menu opens.
    /// </summary>
    public class PopupMenuCommandManager : CommandManager
    {
        public PopupMenuCommandManager(PopupMenu menu)
        {
            Menu = menu;
            Menu.BeforePopup += (sender, e) => RaiseCanExecuteChanged();
        }

        public PopupMenu Menu { get; private set; }
    }
}
