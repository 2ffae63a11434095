/*
 * Ribbon command that edits the registered content types in a modal dialog seeded from
 * ContentTypeManager.ContentTypes. On OK, the edited set is assigned to the manager and saved on a
 * thread-pool task; Cancel leaves the manager unchanged.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonContentTypesCommand Class

    internal class RibbonContentTypesCommand : RibbonCommand
    {
        # region RibbonContentTypesCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonContentTypes; }
        }

        # endregion

        # region RibbonContentTypesCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                using (var form = new ContentTypesForm(ContentTypeManager.ContentTypes))
                {
                    if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        // The task is not awaited, so the dialog closes, the wait cursor clears
                        // and Execute returns while Assign and Save may still be running. Inside
                        // the task, Assign always runs before Save.
                        Task.Run(() =>
                                 {
                                     ContentTypeManager.Assign(form.Controller.Model.ContentTypes);
                                     ContentTypeManager.Save();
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
