// Stand-in for DevExpress WinForms: bar items, their links and popup menus, shown as WinForms tool strip items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum MenuDrawMode { Default, LargeImagesText, SmallImagesText, LargeImagesTextDescription }

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    /// <summary>A command: each link that shows it creates a tool strip item that follows its caption, state and visibility.</summary>
    public class BarItem : Component
    {
        private string m_caption;
        private bool m_enabled = true;
        private BarItemVisibility m_visibility = BarItemVisibility.Always;

        public string Caption { get => m_caption; set { m_caption = value; OnChanged(); } }
        public bool Enabled { get => m_enabled; set { m_enabled = value; OnChanged(); } }
        public BarItemVisibility Visibility { get => m_visibility; set { m_visibility = value; OnChanged(); } }
        public int Id { get; set; }
        public int ImageIndex { get; set; } = -1;
        public int LargeImageIndex { get; set; } = -1;
        public Image Glyph { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public Guid CategoryGuid { get; set; }
        public bool AllowRightClickInMenu { get; set; } = true;
        public RibbonItemStyles RibbonStyle { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }

        public event ItemClickEventHandler ItemClick;

        internal event EventHandler Changed;

        public void PerformClick() => OnClick(null);

        protected internal virtual void OnClick(BarItemLink link) => ItemClick?.Invoke(this, new ItemClickEventArgs(this, link));

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Creates the tool strip item that shows this item for one link, in a menu or on a bar.</summary>
        internal virtual ToolStripItem CreateToolStripItem(BarItemLink link, bool menu)
        {
            ToolStripItem t = menu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            t.Click += (s, e) => OnClick(link);
            Bind(t, link);
            return t;
        }

        internal void Bind(ToolStripItem t, BarItemLink link)
        {
            // A change made off the UI thread (a worker setting the busy state) is shown on it.
            EventHandler update = (s, e) =>
            {
                ToolStrip owner = t.Owner;
                if (owner != null && owner.IsHandleCreated && owner.InvokeRequired) owner.BeginInvoke((Action)(() => UpdateToolStripItem(t, link)));
                else UpdateToolStripItem(t, link);
            };
            update(this, EventArgs.Empty);
            Changed += update;
            t.Disposed += (s, e) => Changed -= update;
        }

        internal virtual void UpdateToolStripItem(ToolStripItem t, BarItemLink link)
        {
            t.Text = Caption;
            t.AutoToolTip = false;
            t.Image = Glyph;
            t.Enabled = Enabled;
            t.Available = Visibility != BarItemVisibility.Never && (link == null || link.Visible);
            // Mono leaves a hosted control (the progress bar) on screen when its item is hidden.
            if (t is ToolStripControlHost host) host.Control.Visible = t.Available;
            if (Alignment == BarItemLinkAlignment.Right) t.Alignment = ToolStripItemAlignment.Right;
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        private bool m_checked;

        public bool Checked { get => m_checked; set { if (m_checked != value) { m_checked = value; OnChanged(); } } }

        protected internal override void OnClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnClick(link);
        }

        internal override void UpdateToolStripItem(ToolStripItem t, BarItemLink link)
        {
            base.UpdateToolStripItem(t, link);
            if (t is ToolStripButton b) b.Checked = Checked;
            if (t is ToolStripMenuItem m) m.Checked = Checked;
        }
    }

    public class BarStaticItem : BarItem
    {
        public StringAlignment TextAlignment { get; set; }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool menu)
        {
            if (menu) return base.CreateToolStripItem(link, true);
            var t = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            Bind(t, link);
            return t;
        }
    }

    /// <summary>An editor on a bar: progress-bar repository items show as a progress bar, others as the value's text.</summary>
    public class BarEditItem : BarItem
    {
        private object m_editValue;

        public RepositoryItem Edit { get; set; }
        public object EditValue { get => m_editValue; set { m_editValue = value; OnChanged(); } }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool menu)
        {
            ToolStripItem t;
            if (Edit is RepositoryItemProgressBar || Edit is RepositoryItemMarqueeProgressBar)
            {
                t = new ToolStripProgressBar { Style = Edit is RepositoryItemMarqueeProgressBar ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous };
            }
            else
            {
                t = new ToolStripLabel();
            }
            Bind(t, link);
            return t;
        }

        internal override void UpdateToolStripItem(ToolStripItem t, BarItemLink link)
        {
            string caption = Caption;
            base.UpdateToolStripItem(t, link);
            if (t is ToolStripProgressBar p)
            {
                if (p.Style != ProgressBarStyle.Marquee && EditValue != null)
                {
                    try { p.Value = Math.Max(p.Minimum, Math.Min(p.Maximum, Convert.ToInt32(EditValue))); } catch (FormatException) { } catch (InvalidCastException) { }
                }
            }
            else
            {
                t.Text = EditValue != null ? Convert.ToString(EditValue) : caption;
            }
        }
    }

    /// <summary>A drop-down of further links.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection();
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool menu)
        {
            ToolStripDropDownItem t = menu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            Bind(t, link);
            ItemLinks.Fill(t.DropDownItems, true);
            t.DropDownOpening += (s, e) =>
            {
                OnClick(link);
                ItemLinks.Fill(t.DropDownItems, true);
            };
            return t;
        }
    }

    /// <summary>The links of the parent form's MDI children; choosing one activates it.</summary>
    public class BarMdiChildrenListItem : BarItem
    {
        public bool ShowChecks { get; set; } = true;

        internal override ToolStripItem CreateToolStripItem(BarItemLink link, bool menu)
        {
            ToolStripDropDownItem t = menu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            Bind(t, link);
            t.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
            t.DropDownOpening += (s, e) =>
            {
                Form form = (t.Owner as ToolStripDropDown)?.OwnerItem?.Owner?.FindForm() ?? t.Owner?.FindForm() ?? Form.ActiveForm;
                while (form != null && form.MdiParent != null) form = form.MdiParent;
                ClearItems(t.DropDownItems);
                foreach (Form child in form?.MdiChildren ?? new Form[0])
                {
                    Form c = child;
                    var mi = new ToolStripMenuItem(c.Text) { Checked = ShowChecks && c == form.ActiveMdiChild };
                    mi.Click += (ss, ee) => c.Activate();
                    t.DropDownItems.Add(mi);
                }
                if (t.DropDownItems.Count == 0) t.DropDownItems.Add(new ToolStripMenuItem { Enabled = false });
            };
            return t;
        }

        internal static void ClearItems(ToolStripItemCollection items)
        {
            foreach (ToolStripItem i in items.Cast<ToolStripItem>().ToList()) i.Dispose();
            items.Clear();
        }
    }

    /// <summary>The skin gallery: skins do nothing here, so it is a plain item.</summary>
    public class RibbonGalleryBarItem : BarItem
    {
    }

    public class BarItemLink
    {
        private bool m_enabled = true;

        internal BarItemLink(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get => m_enabled && Item.Enabled; set => m_enabled = value; }
    }

    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> m_links = new List<BarItemLink>();

        internal event EventHandler Changed;

        public int Count => m_links.Count;
        public BarItemLink this[int index] => m_links[index];

        public BarItemLink Add(BarItem item) => Add(item, false);

        /// <summary>Key tips (the ribbon's keyboard access letters) have no tool strip counterpart and are not shown.</summary>
        public BarItemLink Add(BarItem item, string keyTip) => Add(item, false);

        public BarItemLink Add(BarItem item, bool beginGroup, string keyTip) => Add(item, beginGroup);

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            var link = new BarItemLink(item, beginGroup);
            m_links.Add(link);
            Changed?.Invoke(this, EventArgs.Empty);
            return link;
        }

        public void RemoveAt(int index)
        {
            m_links.RemoveAt(index);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Remove(BarItemLink link)
        {
            m_links.Remove(link);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            m_links.Clear();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<BarItemLink> GetEnumerator() => m_links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Replaces the given tool strip items with one per link, a separator before each group.</summary>
        internal void Fill(ToolStripItemCollection items, bool menu)
        {
            BarMdiChildrenListItem.ClearItems(items);
            bool separate = false;
            foreach (BarItemLink link in m_links)
            {
                bool visible = link.Visible && link.Item.Visibility != BarItemVisibility.Never;
                // A separator goes only between shown items.
                if (visible && separate && link.BeginGroup) items.Add(new ToolStripSeparator());
                separate |= visible;
                items.Add(link.Item.CreateToolStripItem(link, menu));
            }
        }
    }

    /// <summary>Designer form of a link (an item and whether it starts a group).</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; }
    }

    public class LinksInfo
    {
        private readonly BarItemLinkCollection m_links;

        internal LinksInfo(BarItemLinkCollection links)
        {
            m_links = links;
        }

        public void AddRange(LinkPersistInfo[] infos)
        {
            foreach (var info in infos) m_links.Add(info.Item, info.BeginGroup);
        }
    }

    /// <summary>A context menu of links, built as a ContextMenuStrip each time it is shown.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        private ContextMenuStrip m_menu;

        public PopupMenu() { }

        public PopupMenu(IContainer container)
        {
            container?.Add(this);
        }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public RibbonControl Ribbon { get; set; }
        public string Name { get; set; }

        public event CancelEventHandler BeforePopup;

        /// <summary>Shows the menu at a screen point, unless a BeforePopup handler cancels.</summary>
        public void ShowPopup(Point screenPoint)
        {
            var e = new CancelEventArgs();
            BeforePopup?.Invoke(this, e);
            if (e.Cancel) return;
            // The previous menu is disposed only now, after its clicks have run.
            m_menu?.Dispose();
            m_menu = new ContextMenuStrip();
            ItemLinks.Fill(m_menu.Items, true);
            m_menu.Show(screenPoint);
        }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_menu?.Dispose();
            base.Dispose(disposing);
        }
    }

    public class BarAndDockingControllerPropertiesBar
    {
        public bool AllowLinkLighting { get; set; }
        public Size DefaultGlyphSize { get; set; }
        public Size DefaultLargeGlyphSize { get; set; }
    }

    public class BarAndDockingControllerPropertiesRibbon
    {
        public bool ScaleIcons { get; set; }
    }

    /// <summary>Look settings shared by bars and documents; only kept.</summary>
    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarAndDockingController() { }

        public BarAndDockingController(IContainer container)
        {
            container?.Add(this);
        }

        public BarAndDockingControllerPropertiesBar PropertiesBar { get; } = new BarAndDockingControllerPropertiesBar();
        public BarAndDockingControllerPropertiesRibbon PropertiesRibbon { get; } = new BarAndDockingControllerPropertiesRibbon();

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Helpers
{
    /// <summary>Skins do nothing here, so the gallery gets no skins.</summary>
    public static class SkinHelper
    {
        public static void InitSkinGallery(RibbonGalleryBarItem galleryItem, bool useDefaultCustomization) { }
    }
}
