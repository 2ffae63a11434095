// Stand-in for the AeroWizard control: a title, the selected page and Back/Next/Cancel buttons on plain WinForms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AeroWizard.Properties;

namespace TalraRo.AeroWizard
{
    public class WizardControl : UserControl
    {
        private readonly Label titleLabel = new Label { Dock = DockStyle.Top, Height = 40, Padding = new Padding(12, 10, 0, 0), Font = new Font(SystemFonts.DefaultFont.FontFamily, 12f) };
        private readonly Panel contentPanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(20, 8, 12, 8) };
        private readonly FlowLayoutPanel buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(6) };
        private readonly Button backButton = new Button { Text = Resources.WizardBackText, AutoSize = true };
        private readonly Button nextButton = new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageBeforeText };
        private readonly Button cancelButton = new Button { Text = Resources.WizardCancelText, AutoSize = true };
        private readonly Stack<WizardPage> history = new Stack<WizardPage>();
        private string nextButtonText = Resources.WizardNextText;
        private bool nextButtonShieldEnabled;

        public WizardControl()
        {
            Dock = DockStyle.Fill;
            Pages = new List<WizardPage>();
            buttonPanel.Controls.AddRange(new Control[] { cancelButton, nextButton, backButton });
            Controls.Add(contentPanel);
            Controls.Add(titleLabel);
            Controls.Add(buttonPanel);
            backButton.Click += (s, e) => PreviousPage(null);
            nextButton.Click += (s, e) => NextPage();
            cancelButton.Click += (s, e) => Cancel();
        }

        /// <summary>Raised when Cancel is pressed; the wizard's form closes unless the handler cancels.</summary>
        public event CancelEventHandler Cancelling;

        /// <summary>Raised when Finish is pressed on a finish page, before the form closes.</summary>
        public event EventHandler Finished;

        /// <summary>The pages in order; the first one added is shown first.</summary>
        public IList<WizardPage> Pages { get; private set; }

        public WizardPage SelectedPage { get; private set; }

        public string NextButtonText
        {
            get { return nextButtonText; }
            set { nextButtonText = value; UpdateButtons(); }
        }

        public bool NextButtonShieldEnabled
        {
            get { return nextButtonShieldEnabled; }
            set { nextButtonShieldEnabled = value; UpdateButtons(); }
        }

        /// <summary>Moves to <paramref name="nextPage"/>, or to the page after the selected one; on a finish page it finishes.</summary>
        public virtual void NextPage(WizardPage nextPage = null, bool skipCommit = false)
        {
            if (SelectedPage == null)
                return;
            if (nextPage == null)
            {
                if (SelectedPage.IsFinishPage)
                {
                    Finished?.Invoke(this, EventArgs.Empty);
                    CloseForm();
                    return;
                }
                int index = Pages.IndexOf(SelectedPage) + 1;
                if (index >= Pages.Count)
                    return;
                nextPage = Pages[index];
            }
            history.Push(SelectedPage);
            ShowPage(nextPage);
        }

        /// <summary>Moves back to <paramref name="prevPage"/>, or to the page shown before the selected one.</summary>
        public virtual void PreviousPage(WizardPage prevPage)
        {
            if (prevPage == null)
            {
                if (history.Count == 0)
                    return;
                prevPage = history.Pop();
            }
            else
            {
                while (history.Count > 0 && history.Pop() != prevPage) { }
            }
            ShowPage(prevPage);
        }

        /// <summary>Reads the selected page's settings again into the buttons.</summary>
        public void UpdateButtons()
        {
            var page = SelectedPage;
            if (page == null)
                return;
            titleLabel.Text = page.Text;
            backButton.Visible = history.Count > 0;
            backButton.Enabled = page.AllowBack;
            nextButton.Visible = page.ShowNext;
            nextButton.Enabled = page.AllowNext;
            nextButton.Text = page.IsFinishPage ? Resources.WizardFinishText : nextButtonText;
            nextButton.Image = nextButtonShieldEnabled && !page.IsFinishPage ? new Bitmap(SystemIcons.Shield.ToBitmap(), 16, 16) : null;
            cancelButton.Visible = page.ShowCancel;
            cancelButton.Enabled = page.AllowCancel;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (SelectedPage == null && Pages.Count > 0)
                BeginInvoke((MethodInvoker)(() => ShowPage(Pages[0])));
        }

        private void ShowPage(WizardPage page)
        {
            var previous = SelectedPage;
            if (previous != null)
                previous.Visible = false;
            if (page.Parent != contentPanel)
                contentPanel.Controls.Add(page);
            page.Visible = true;
            SelectedPage = page;
            page.OnInitialize(previous);
            UpdateButtons();
        }

        private void Cancel()
        {
            var e = new CancelEventArgs();
            Cancelling?.Invoke(this, e);
            if (!e.Cancel)
                CloseForm();
        }

        private void CloseForm()
        {
            var form = FindForm();
            if (form != null)
                form.Close();
        }
    }
}
