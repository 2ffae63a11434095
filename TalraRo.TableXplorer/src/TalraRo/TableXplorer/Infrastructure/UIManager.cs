/*
 * Holds the navigation bar passed to Initialize and exposes its active group. Initialize must run
 * before ActiveGroup is read.
 */
using DevExpress.XtraNavBar;

namespace TalraRo.TableXplorer.Infrastructure
{
    internal class UIManager
    {
        public NavBarControl NavBar { get; private set; }

        public void Initialize( NavBarControl navBar )
        {
            this.NavBar = navBar;
        }

        public NavBarGroup ActiveGroup
        {
            get
            {
                return this.NavBar.ActiveGroup;
            }
        }
    }
}
