// Stand-in for the ActiproSoftware wizard control: pages shown one at a time under a caption header, with Back, Next, Finish and Cancel buttons.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiproSoftware.Wizard
{
    public enum WizardAcceptButtonDefault { None, Next, FinishButton, Finish = FinishButton }

    public enum WizardCancelButtonDefault { None, Cancel, CancelButton = Cancel }

    public enum WizardPageEventReason { NextButton, BackButton, Next = NextButton }

    public class WizardPageCancelEventArgs : CancelEventArgs
    {
        public WizardPageCancelEventArgs(WizardPage page, WizardPageEventReason reason)
        {
            Page = page;
            Reason = reason;
        }

        public WizardPage Page { get; }
        public WizardPageEventReason Reason { get; }
    }

    public delegate void WizardPageCancelEventHandler(object sender, WizardPageCancelEventArgs e);

    /// <summary>One page: a panel whose Text is the caption shown in the header, with an optional description.</summary>
    public class WizardPage : Panel
    {
        public bool HelpButtonVisible { get; set; }
        public string Description { get; set; }

        [Browsable(true)]
        public override string Text { get => base.Text; set => base.Text = value; }

        public Wizard Wizard { get; internal set; }
    }

    public class WizardPageCollection : IEnumerable<WizardPage>
    {
        private readonly List<WizardPage> m_pages = new List<WizardPage>();
        private readonly Wizard m_owner;

        internal WizardPageCollection(Wizard owner)
        {
            m_owner = owner;
        }

        public int Count => m_pages.Count;
        public WizardPage this[int index] => m_pages[index];

        public void Add(WizardPage page)
        {
            m_pages.Add(page);
            m_owner.OnPageAdded(page);
        }

        public void AddRange(WizardPage[] pages)
        {
            foreach (var page in pages) Add(page);
        }

        public int IndexOf(WizardPage page) => m_pages.IndexOf(page);

        public IEnumerator<WizardPage> GetEnumerator() => m_pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The look of the header: fonts, height and margin.</summary>
    public class WindowsClassicWizardRenderer
    {
        public Font WizardPageCaptionFont { get; set; }
        public Font WizardPageDescriptionFont { get; set; }
        public int WizardInteriorPageHeaderHeight { get; set; } = 58;
        public int WizardInteriorPageMargin { get; set; } = 8;
        public Image WizardInteriorPageHeaderDefaultImage { get; set; }
    }

    public class Wizard : UserControl, ISupportInitialize
    {
        private readonly Panel m_header = new Panel { Dock = DockStyle.Top, Height = 58, BackColor = SystemColors.Window };
        private readonly Label m_caption = new Label { Dock = DockStyle.Top, Height = 22, Padding = new Padding(8, 6, 0, 0) };
        private readonly Label m_description = new Label { Dock = DockStyle.Fill, Padding = new Padding(16, 2, 0, 0) };
        private readonly Panel m_body = new Panel { Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly FlowLayoutPanel m_buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
        private readonly Button m_back = new Button { Text = "< Back", Name = "backButton" };
        private readonly Button m_next = new Button { Text = "Next >", Name = "nextButton" };
        private readonly Button m_finish = new Button { Text = "Finish", Name = "finishButton" };
        private readonly Button m_cancel = new Button { Text = "Cancel", Name = "cancelButton" };
        private WizardPage m_selected;
        private WindowsClassicWizardRenderer m_renderer = new WindowsClassicWizardRenderer();
        private bool m_nextEnabled = true;

        public Wizard()
        {
            Pages = new WizardPageCollection(this);
            m_header.Controls.Add(m_description);
            m_header.Controls.Add(m_caption);
            m_buttons.Controls.AddRange(new Control[] { m_cancel, m_finish, m_next, m_back });
            Controls.Add(m_body);
            Controls.Add(m_header);
            Controls.Add(m_buttons);
            m_back.Click += (s, e) => Move(-1, WizardPageEventReason.BackButton);
            m_next.Click += (s, e) => Move(+1, WizardPageEventReason.NextButton);
            m_finish.Click += (s, e) => { FinishButtonClick?.Invoke(this, EventArgs.Empty); CloseForm(FormAcceptButton == WizardAcceptButtonDefault.Finish, DialogResult.OK); };
            m_cancel.Click += (s, e) => { CancelButtonClick?.Invoke(this, EventArgs.Empty); CloseForm(FormCancelButton == WizardCancelButtonDefault.Cancel, DialogResult.Cancel); };
        }

        public WizardPageCollection Pages { get; }

        public WizardAcceptButtonDefault FormAcceptButton { get; set; }
        public WizardCancelButtonDefault FormCancelButton { get; set; }
        public bool HelpButtonAlignLeft { get; set; }
        public int HelpButtonTabIndex { get; set; }

        public WindowsClassicWizardRenderer Renderer
        {
            get => m_renderer;
            set { m_renderer = value ?? new WindowsClassicWizardRenderer(); UpdateHeader(); }
        }

        public bool NextButtonEnabled
        {
            get => m_nextEnabled;
            set { m_nextEnabled = value; UpdateButtons(); }
        }

        public WizardPage SelectedPage
        {
            get => m_selected;
            set
            {
                if (m_selected == value) return;
                if (m_selected != null) m_selected.Visible = false;
                m_selected = value;
                if (m_selected != null)
                {
                    m_selected.Visible = true;
                    m_selected.BringToFront();
                }
                UpdateHeader();
                UpdateButtons();
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectionChanged;
        public event WizardPageCancelEventHandler NextButtonClick;
        public event WizardPageCancelEventHandler BackButtonClick;
        public event EventHandler FinishButtonClick;
        public event EventHandler CancelButtonClick;

        internal void OnPageAdded(WizardPage page)
        {
            page.Wizard = this;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            m_body.Controls.Add(page);
            if (m_selected == null) SelectedPage = page;
        }

        /// <summary>Moves to the page before or after the selected one unless a handler cancels.</summary>
        private void Move(int step, WizardPageEventReason reason)
        {
            int index = Pages.IndexOf(m_selected) + step;
            if (index < 0 || index >= Pages.Count) return;
            var args = new WizardPageCancelEventArgs(m_selected, reason);
            (step > 0 ? NextButtonClick : BackButtonClick)?.Invoke(this, args);
            if (!args.Cancel) SelectedPage = Pages[index];
        }

        /// <summary>Finish and Cancel, when they are the form's accept and cancel buttons, close a form that their handlers left open.</summary>
        private void CloseForm(bool isFormButton, DialogResult result)
        {
            var form = FindForm();
            if (isFormButton && form != null && !form.IsDisposed && form.Visible)
            {
                form.DialogResult = result;
            }
        }

        private void UpdateHeader()
        {
            m_caption.Font = m_renderer.WizardPageCaptionFont ?? new Font(Font, FontStyle.Bold);
            m_description.Font = m_renderer.WizardPageDescriptionFont ?? Font;
            m_header.Height = Math.Max(40, m_renderer.WizardInteriorPageHeaderHeight);
            m_caption.Text = m_selected?.Text;
            m_description.Text = m_selected?.Description;
        }

        private void UpdateButtons()
        {
            int index = Pages.IndexOf(m_selected);
            bool last = index == Pages.Count - 1;
            m_back.Enabled = index > 0;
            m_next.Enabled = m_nextEnabled && !last;
            m_finish.Enabled = last && m_nextEnabled;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            var form = FindForm();
            if (form != null)
            {
                if (FormAcceptButton == WizardAcceptButtonDefault.Next) form.AcceptButton = m_next;
                if (FormAcceptButton == WizardAcceptButtonDefault.Finish) form.AcceptButton = m_finish;
                if (FormCancelButton == WizardCancelButtonDefault.Cancel) form.CancelButton = m_cancel;
            }
        }

        public void BeginInit() { }

        public void EndInit()
        {
            UpdateHeader();
            UpdateButtons();
        }
    }
}
