/*
 * Hosts the updater's wizard, whose pages each wrap one control that implements IUpdateUI and
 * carry that control as their tag. CreatePage adds a page, building its control with the wizard
 * and the shared PropertyBag, and GetPage and GoNextPage find it again by the control's exact
 * type. Each UpdateWizardPage takes its title and button states from its control, and the wizard
 * forwards Cancel to the current control and lets a page redirect the Back target.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace TalraRo.Updater.UI
{
    internal class UpdateWizardControl : TalraRo.AeroWizard.WizardControl
    {
        public UpdateWizardControl()
        {
            // The bag is initialized here, before CreatePage passes it to any page control.
            IoC.Resolve<PropertyBag>().Initialize();
            Cancelling += UpdateWizardControl_Cancelling;
        }

        private void UpdateWizardControl_Cancelling(object sender, CancelEventArgs e)
        {
            // The cast assumes the selected page came from CreatePage; any other WizardPage type
            // throws InvalidCastException.
            var page = (UpdateWizardPage)SelectedPage;
            if (page != null)
            {
                page.Child.Cancel();
            }
        }

        public override void PreviousPage(AeroWizard.WizardPage prevPage)
        {
            var currentPage = (UpdateWizardPage)SelectedPage;
            if (currentPage != null)
            {
                // Without a callback, the target chosen by the wizard is kept.
                if (currentPage.PrevPageCallback != null)
                {
                    prevPage = currentPage.PrevPageCallback();
                }
            }
            base.PreviousPage(prevPage);
        }

        public void GoNextPage<T>() where T : UserControl
        {
            // When no page holds a control of type T, the wizard's default next page is used.
            var page = GetPage<T>();
            if (page == null)
            {
                this.NextPage();
            }
            else
            {
                NextPage(page, false);
            }
        }

        public AeroWizard.WizardPage GetPage<T>() where T : UserControl
        {
            // Compares exact runtime types, so a control derived from T does not match.
            var qry = from x in Pages where x.Tag != null && x.Tag.GetType() == typeof(T) select x;
            return qry.FirstOrDefault();
        }

        public UpdateWizardPage CreatePage<T>() where T : UserControl
        {
            // T needs a public constructor taking the wizard and the PropertyBag, and must
            // implement IUpdateUI or the page constructor's cast fails.
            var child = (Control)Activator.CreateInstance(typeof(T), this, IoC.Resolve<PropertyBag>());
            child.Dock = DockStyle.Fill;

            var page = new UpdateWizardPage(this, child);
            // The tag is what GetPage searches.
            page.Tag = child;

            Pages.Add(page);
            return page;
        }
    }

    internal class UpdateWizardPage : AeroWizard.WizardPage
    {
        public AeroWizard.WizardControl Wizard { get; private set; }

        public IUpdateUI Child { get; private set; }

        public Func<AeroWizard.WizardPage> PrevPageCallback { get; set; }

        public UpdateWizardPage(AeroWizard.WizardControl wizard, Control ui)
        {
            Wizard = wizard;
            Child = (IUpdateUI)ui;

            Controls.Add(ui);
            // Runs on each page initialization, refreshing the title and letting the control set
            // itself up.
            Initialize += UpdateWizardPage_Initialize;
        }

        void UpdateWizardPage_Initialize(object sender, AeroWizard.WizardPageInitEventArgs e)
        {
            Text = Child.Text;
            Child.Initialize();
        }

        /// <summary>
        /// The empty setters here and below ignore assignments, so these flags always reflect the
        /// control's current state.
        /// </summary>
        public override bool IsFinishPage
        {
            get { return Child.IsFinish; }
            set { }
        }

        public override bool AllowCancel
        {
            get { return Child.IsCancelButtonEnabled; }
            set { }
        }

        public override bool AllowBack
        {
            get { return Child.IsBackButtonEnabled; }
            set { }
        }

        public override bool AllowNext
        {
            get { return Child.IsNextButtonEnabled; }
            set { }
        }

        public override bool ShowCancel
        {
            get { return Child.IsCancelButtonVisible; }
            set { }
        }

        public override bool ShowNext
        {
            get { return Child.IsNextButtonVisible; }
            set { }
        }
    }
}
