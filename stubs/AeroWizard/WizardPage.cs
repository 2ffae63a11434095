// Stand-in for the AeroWizard page: a panel that the wizard shows one at a time.
using System;
using System.Windows.Forms;

namespace TalraRo.AeroWizard
{
    public class WizardPageInitEventArgs : EventArgs
    {
        public WizardPageInitEventArgs(WizardPage previousPage)
        {
            PreviousPage = previousPage;
        }

        public WizardPage PreviousPage { get; private set; }
    }

    public class WizardPage : Panel
    {
        public WizardPage()
        {
            Dock = DockStyle.Fill;
            AllowBack = AllowNext = AllowCancel = ShowNext = ShowCancel = true;
        }

        /// <summary>Raised each time the wizard shows this page.</summary>
        public event EventHandler<WizardPageInitEventArgs> Initialize;

        public virtual bool IsFinishPage { get; set; }

        public virtual bool AllowBack { get; set; }

        public virtual bool AllowNext { get; set; }

        public virtual bool AllowCancel { get; set; }

        public virtual bool ShowNext { get; set; }

        public virtual bool ShowCancel { get; set; }

        internal void OnInitialize(WizardPage previousPage)
        {
            Initialize?.Invoke(this, new WizardPageInitEventArgs(previousPage));
        }
    }
}

namespace TalraRo.AeroWizard.Properties
{
    public static class Resources
    {
        public static string WizardNextText { get { return "&Next"; } }

        public static string WizardBackText { get { return "< &Back"; } }

        public static string WizardCancelText { get { return "Cancel"; } }

        public static string WizardFinishText { get { return "&Finish"; } }
    }
}
