/*
 * Ribbon command that edits cache-control settings in a modal dialog seeded from
 * CacheControlManager.CacheControl. When the user presses OK, the edited entries are assigned to
 * the manager and saved on a thread-pool task; Cancel changes nothing.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonCacheControlCommand Class

    internal class RibbonCacheControlCommand : RibbonCommand
    {
        # region RibbonCacheControlCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonCacheControl; }
        }

        # endregion

        # region RibbonCacheControlCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                using (var form = new CacheControlForm(CacheControlManager.CacheControl))
                {
                    if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        // Execute does not wait for the task, so the wait cursor clears and
                        // control returns while Assign and Save may still be running. Assign
                        // always runs before Save.
                        Task.Run(() =>
                                 {
                                     // Each model entry becomes a key/value tuple, the shape
                                     // Assign takes; for example, an entry with key K and value V
                                     // becomes Tuple(K, V).
                                     CacheControlManager.Assign(form.Controller.Model.CacheControl.Select(x => Tuple.Create(x.Key, x.Value)));
                                     CacheControlManager.Save();
                                 });
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        # endregion
    }

    # endregion

    # endregion
}
