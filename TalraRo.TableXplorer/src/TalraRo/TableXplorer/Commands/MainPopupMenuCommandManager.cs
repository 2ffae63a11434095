/*
 * Before the popup menu opens, each item link is shown or hidden, so that disabled entries
 * disappear unless their item carries a Tag.
 */
using DevExpress.XtraBars;

namespace TalraRo.TableXplorer.Commands
{
    using System.ComponentModel;
    using Common.Commands;

    internal class MainPopupMenuCommandManager : PopupMenuCommandManager
    {
        public MainPopupMenuCommandManager(PopupMenu menu) : base(menu)
        {
            this.Menu.BeforePopup += delegate(object sender, CancelEventArgs e)
                                     {
                                         foreach (BarItemLink link in this.Menu.ItemLinks)
                                         {
                                             // A Tag keeps an item listed even when disabled: a
                                             // disabled link with a null Tag is hidden, and the
                                             // same link with any Tag stays visible.
                                             link.Visible = (link.Item.Tag != null) || link.Enabled;
                                         }
                                     };
        }
    }
}
