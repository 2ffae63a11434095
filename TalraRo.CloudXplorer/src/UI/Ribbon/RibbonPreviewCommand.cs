/*
 * Ribbon toggle button that shows or hides the preview pane managed by PreviewManager. Its checked
 * state mirrors PreviewManager.Showing and is pushed to the button each time SettingsManager
 * raises Loaded. On first use, Execute creates a PreviewForm and hands its containing panel to the
 * manager, so the manager is initialized lazily before its first show.
 */
using RibbonLib;
using RibbonLib.Controls;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonPreviewCommand Class

    internal class RibbonPreviewCommand : RibbonCommand
    {
        # region RibbonPreviewCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonPreview; }
        }

        # endregion

        # region RibbonPreviewCommand Methods

        public override BaseRibbonControl Initialize(RibbonLib.Ribbon ribbon)
        {
            var button = new RibbonToggleButton(ribbon, (uint) Kind);
            // The handler captures the button. Initialize leaves BooleanValue at its default, so
            // the button's state first appears when settings load.
            IoC.Resolve<SettingsManager>().Loaded += (sender, e) => button.BooleanValue = IsChecked;
            return button;
        }

        public override bool CanExecute()
        {
            return true;
        }

        public override bool IsChecked
        {
            get { return IoC.Resolve<PreviewManager>().Showing; }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var manager = IoC.Resolve<PreviewManager>();
                if (!manager.IsInitialized)
                {
                    // The form is neither shown nor kept; only its ContainingPanel is passed on.
                    // IsInitialized stops later toggles from creating another form.
                    var form = new PreviewForm();
                    manager.Initialize(form.ContainingPanel);
                }
                if (manager.Showing)
                {
                    manager.HideUI();
                }
                else
                {
                    manager.ShowUI();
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
