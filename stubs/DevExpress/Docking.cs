// Stand-in for DevExpress WinForms: tabbed MDI (a tab strip over the MDI children, each filling the MDI area), the wait form and its manager.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars.Docking2010.Views;

namespace DevExpress.XtraBars.Docking2010.Views
{
    public enum DocumentActivationScope { Default, AllGroups, ActiveGroup, DocumentsHost }

    public class BaseDocument
    {
        internal BaseDocument(Form form)
        {
            Form = form;
        }

        public Form Form { get; }
        public Control Control => Form;
        public string Caption => Form.Text;
    }

    public abstract class BaseView : Component, ISupportInitialize
    {
        protected BaseView() { }

        protected BaseView(IContainer container)
        {
            container?.Add(this);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Tabbed
{
    public class DocumentProperties
    {
        public bool UseFormIconAsDocumentImage { get; set; }
    }

    public class TabbedView : BaseView
    {
        public TabbedView() { }

        public TabbedView(IContainer container) : base(container) { }

        public DocumentProperties DocumentProperties { get; } = new DocumentProperties();
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    public class BaseViewCollection : List<BaseView>
    {
    }

    /// <summary>
    /// Shows the MDI children of MdiParent as documents: each child fills the MDI area without a
    /// frame, and a tab strip above it lists them; a tab activates its child, the last button closes
    /// the active one.
    /// </summary>
    public class DocumentManager : Component, ISupportInitialize
    {
        private Form m_mdiParent;
        private MdiClient m_client;
        private ToolStrip m_tabs;

        public DocumentManager() { }

        public DocumentManager(IContainer container)
        {
            container?.Add(this);
        }

        public BarAndDockingController BarAndDockingController { get; set; }
        public DocumentActivationScope DocumentActivationScope { get; set; }
        public object MenuManager { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public BaseView View { get; set; }
        public BaseViewCollection ViewCollection { get; } = new BaseViewCollection();

        public Form MdiParent
        {
            get => m_mdiParent;
            set
            {
                m_mdiParent = value;
                if (value != null)
                {
                    value.Load += (s, e) => Attach();
                    value.MdiChildActivate += (s, e) => UpdateTabs();
                }
            }
        }

        /// <summary>The document of an MDI child of MdiParent, or null.</summary>
        public BaseDocument GetDocument(Control control)
        {
            var form = control as Form;
            return form != null && m_mdiParent != null && form.MdiParent == m_mdiParent ? new BaseDocument(form) : null;
        }

        private void Attach()
        {
            if (m_client != null || m_mdiParent == null) return;
            m_client = m_mdiParent.Controls.OfType<MdiClient>().FirstOrDefault();
            if (m_client == null) return;
            m_tabs = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, Visible = false };
            m_mdiParent.Controls.Add(m_tabs);
            // Docking runs from the back of the z-order, the MDI area last: at the front, the strip
            // is docked after the form's other bars and panels, just above the MDI area.
            m_mdiParent.Controls.SetChildIndex(m_tabs, 0);
            m_client.ControlAdded += (s, e) =>
            {
                var child = e.Control as Form;
                if (child != null)
                {
                    child.FormBorderStyle = FormBorderStyle.None;
                    child.Dock = DockStyle.Fill;
                    child.TextChanged += (ss, ee) => UpdateTabs();
                }
                UpdateTabs();
            };
            m_client.ControlRemoved += (s, e) => UpdateTabs();
        }

        private void UpdateTabs()
        {
            if (m_tabs == null || m_tabs.IsDisposed || m_mdiParent.IsDisposed) return;
            BarMdiChildrenListItem.ClearItems(m_tabs.Items);
            Form active = m_mdiParent.ActiveMdiChild;
            foreach (Form child in m_mdiParent.MdiChildren)
            {
                Form c = child;
                var tab = new ToolStripButton(c.Text) { Checked = c == active };
                tab.Click += (s, e) => c.Activate();
                m_tabs.Items.Add(tab);
            }
            if (active != null)
            {
                var close = new ToolStripButton("\u00D7") { Alignment = ToolStripItemAlignment.Right, ToolTipText = "Close" };
                close.Click += (s, e) => m_mdiParent.BeginInvoke((Action)(() => active.Close()));
                m_tabs.Items.Add(close);
                active.BringToFront();
            }
            m_tabs.Visible = m_mdiParent.MdiChildren.Length > 0;
        }

        public void BeginInit() { }

        public void EndInit() => Attach();
    }
}

namespace DevExpress.XtraWaitForm
{
    /// <summary>A small form shown while the application is busy.</summary>
    public class WaitForm : XtraEditors.XtraForm
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }

        public virtual void SetCaption(string caption) => Text = caption;
        public virtual void SetDescription(string description) { }
    }
}

namespace DevExpress.XtraSplashScreen
{
    /// <summary>Shows a wait form of the given type over the parent form until it is closed.</summary>
    public class SplashScreenManager : Component
    {
        private readonly Form m_parent;
        private readonly Type m_waitFormType;
        private Form m_waitForm;

        public SplashScreenManager(Form parentForm, Type waitFormType, bool useFadeIn, bool useFadeOut)
        {
            m_parent = parentForm;
            m_waitFormType = waitFormType;
        }

        public bool IsSplashFormVisible => m_waitForm != null;

        public void ShowWaitForm()
        {
            if (m_waitForm != null) return;
            m_waitForm = (Form)Activator.CreateInstance(m_waitFormType);
            m_waitForm.StartPosition = FormStartPosition.Manual;
            if (m_parent != null && m_parent.Visible)
            {
                Rectangle r = m_parent.Bounds;
                m_waitForm.Location = new Point(r.Left + (r.Width - m_waitForm.Width) / 2, r.Top + (r.Height - m_waitForm.Height) / 2);
                m_waitForm.Show(m_parent);
            }
            else
            {
                m_waitForm.Show();
            }
            m_waitForm.Update();
            if (m_parent != null) m_parent.Cursor = Cursors.WaitCursor;
        }

        public void CloseWaitForm()
        {
            if (m_waitForm == null) return;
            m_waitForm.Close();
            m_waitForm.Dispose();
            m_waitForm = null;
            if (m_parent != null) m_parent.Cursor = Cursors.Default;
        }
    }
}
