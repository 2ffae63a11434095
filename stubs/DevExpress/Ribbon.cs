// Stand-in for DevExpress WinForms: the ribbon as two tool strips (page tabs with the application menu, then the selected page's items), its status bar and MDI merging.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonControlStyle { Default, Office2007, Office2010, Office2013, MacOffice, TabletOffice, OfficeUniversal }
    [Flags]
    public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
    public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }
    public enum RibbonMdiMergeStyle { Default, Always, OnlyWhenMaximized, Never }

    public class RibbonMergeEventArgs : EventArgs
    {
        public RibbonMergeEventArgs(RibbonControl mergedChild)
        {
            MergedChild = mergedChild;
        }

        public RibbonControl MergedChild { get; }
    }

    public delegate void RibbonMergeEventHandler(object sender, RibbonMergeEventArgs e);

    public class RibbonPageGroup : Component
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string KeyTip { get; set; }
        public int ImageIndex { get; set; } = -1;
        public bool AllowTextClipping { get; set; }
        public bool ShowCaptionButton { get; set; } = true;
        public bool Visible { get; set; } = true;
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
    }

    public class RibbonPageGroupCollection : IEnumerable<RibbonPageGroup>
    {
        private readonly List<RibbonPageGroup> m_groups = new List<RibbonPageGroup>();

        public int Count => m_groups.Count;
        public RibbonPageGroup this[int index] => m_groups[index];
        public void Add(RibbonPageGroup group) => m_groups.Add(group);
        public void AddRange(RibbonPageGroup[] groups) => m_groups.AddRange(groups);
        public IEnumerator<RibbonPageGroup> GetEnumerator() => m_groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RibbonPage : Component
    {
        public string Name { get; set; }
        public string Text { get; set; }
        public string KeyTip { get; set; }
        public bool Visible { get; set; } = true;
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
    }

    /// <summary>Pages of a ribbon or a category; every change redraws the ribbon.</summary>
    public class RibbonPageCollection : IEnumerable<RibbonPage>
    {
        private readonly List<RibbonPage> m_pages = new List<RibbonPage>();
        private readonly Func<RibbonControl> m_ribbon;

        internal RibbonPageCollection(Func<RibbonControl> ribbon)
        {
            m_ribbon = ribbon;
        }

        public int Count => m_pages.Count;
        public RibbonPage this[int index] => m_pages[index];
        public void Add(RibbonPage page) { m_pages.Add(page); Changed(); }
        public void AddRange(RibbonPage[] pages) { m_pages.AddRange(pages); Changed(); }
        public void Insert(int index, RibbonPage page) { m_pages.Insert(index, page); Changed(); }
        public void RemoveAt(int index) { m_pages.RemoveAt(index); Changed(); }
        public void Remove(RibbonPage page) { m_pages.Remove(page); Changed(); }
        public void Clear() { m_pages.Clear(); Changed(); }
        public bool Contains(RibbonPage page) => m_pages.Contains(page);
        public IEnumerator<RibbonPage> GetEnumerator() => m_pages.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Changed() => m_ribbon()?.Rebuild();
    }

    /// <summary>A coloured group of page tabs, used for the pages merged from an MDI child.</summary>
    public class RibbonPageCategory : Component
    {
        internal RibbonControl Ribbon;

        public RibbonPageCategory() : this(null, Color.Empty) { }

        public RibbonPageCategory(string text, Color color)
        {
            Text = text;
            Color = color;
            MergedPages = new RibbonPageCollection(() => Ribbon);
        }

        public string Text { get; set; }
        public Color Color { get; set; }
        public bool AutoStretchPageHeaders { get; set; }
        public bool Visible { get; set; } = true;
        public RibbonPageCollection MergedPages { get; }
    }

    public class RibbonPageCategoryCollection : IEnumerable<RibbonPageCategory>
    {
        private readonly List<RibbonPageCategory> m_categories = new List<RibbonPageCategory>();
        private readonly RibbonControl m_ribbon;

        internal RibbonPageCategoryCollection(RibbonControl ribbon)
        {
            m_ribbon = ribbon;
        }

        public int Count => m_categories.Count;
        public RibbonPageCategory this[int index] => m_categories[index];

        public void Add(RibbonPageCategory category)
        {
            category.Ribbon = m_ribbon;
            m_categories.Add(category);
            m_ribbon.Rebuild();
        }

        public void Clear()
        {
            m_categories.Clear();
            m_ribbon.Rebuild();
        }

        public IEnumerator<RibbonPageCategory> GetEnumerator() => m_categories.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RibbonBarItems : IEnumerable<BarItem>
    {
        private readonly List<BarItem> m_items = new List<BarItem>();

        public int Count => m_items.Count;
        public BarItem this[int index] => m_items[index];
        public void Add(BarItem item) => m_items.Add(item);
        public void AddRange(BarItem[] items) => m_items.AddRange(items);
        public void Remove(BarItem item) => m_items.Remove(item);

        public BarButtonItem CreateButton(string caption)
        {
            var item = new BarButtonItem { Caption = caption };
            Add(item);
            return item;
        }

        public IEnumerator<BarItem> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RibbonQuickAccessToolbar
    {
        public bool ShowCustomizeItem { get; set; }
    }

    public class RibbonOptionsTouch
    {
        public bool ShowTouchUISelectorInQAT { get; set; }
    }

    /// <summary>
    /// The ribbon: a strip with the application menu and one tab per page (own pages, then the
    /// pages merged from the active MDI child and those of each category), above a strip with the
    /// selected page's groups. Each item shown raises its BarItem's ItemClick.
    /// </summary>
    public class RibbonControl : Control, ISupportInitialize
    {
        private readonly ToolStrip m_tabs;
        private readonly ToolStrip m_bar;
        private RibbonPage m_selectedPage;
        private RibbonControl m_mergedChild;
        private bool m_initializing;
        private bool m_rebuildPending;

        public RibbonControl()
        {
            Dock = DockStyle.Top;
            m_bar = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, ImageScalingSize = new Size(16, 16) };
            m_tabs = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
            Controls.Add(m_bar);
            Controls.Add(m_tabs);
            Pages = new RibbonPageCollection(() => this);
            MergedPages = new RibbonPageCollection(() => this);
            MergedCategories = new RibbonPageCategoryCollection(this);
            Height = m_tabs.PreferredSize.Height + m_bar.PreferredSize.Height;
        }

        public object ApplicationButtonDropDownControl { get; set; }
        public string ApplicationButtonText { get; set; } = "File";
        public BarAndDockingController Controller { get; set; }
        public BarButtonItem ExpandCollapseItem { get; } = new BarButtonItem();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public RibbonBarItems Items { get; } = new RibbonBarItems();
        public int MaxItemId { get; set; }
        public RibbonMdiMergeStyle MdiMergeStyle { get; set; }
        public RibbonPageCategoryCollection MergedCategories { get; }
        public RibbonPageCollection MergedPages { get; }
        public RibbonOptionsTouch OptionsTouch { get; } = new RibbonOptionsTouch();
        public RibbonPageCollection Pages { get; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public RibbonControlStyle RibbonStyle { get; set; }
        public DefaultBoolean ShowApplicationButton { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public RibbonQuickAccessToolbar Toolbar { get; } = new RibbonQuickAccessToolbar();
        public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }

        public RibbonPage SelectedPage
        {
            get => m_selectedPage ?? AllPages().FirstOrDefault();
            set
            {
                m_selectedPage = value;
                Rebuild();
            }
        }

        public event EventHandler ApplicationButtonDoubleClick;
        public event RibbonMergeEventHandler Merge;
        public event RibbonMergeEventHandler UnMerge;

        /// <summary>Own pages, merged pages, then each category's pages, in tab order.</summary>
        private IEnumerable<RibbonPage> AllPages() =>
            Pages.Concat(MergedPages).Concat(MergedCategories.SelectMany(c => c.MergedPages)).Where(p => p.Visible);

        /// <summary>Shows the pages of an MDI child's ribbon here and hides the child's ribbon and status bar.</summary>
        internal void MergeRibbon(RibbonControl child, RibbonStatusBar childStatusBar)
        {
            if (child == m_mergedChild) return;
            UnMergeRibbon();
            if (child == null) return;
            m_mergedChild = child;
            child.Visible = false;
            if (childStatusBar != null) childStatusBar.Visible = false;
            child.Disposed += (s, e) => { if (m_mergedChild == child) UnMergeRibbon(); };
            m_initializing = true;
            foreach (RibbonPage page in child.Pages) MergedPages.Add(page);
            m_initializing = false;
            Merge?.Invoke(this, new RibbonMergeEventArgs(child));
            Rebuild();
        }

        internal void UnMergeRibbon()
        {
            var child = m_mergedChild;
            if (child == null) return;
            m_mergedChild = null;
            MergedPages.Clear();
            if (!child.IsDisposed)
            {
                child.Visible = true;
                if (child.StatusBar != null && !child.StatusBar.IsDisposed) child.StatusBar.Visible = true;
            }
            UnMerge?.Invoke(this, new RibbonMergeEventArgs(child));
            Rebuild();
        }

        /// <summary>Rebuilds the strips, later when a window exists, so that a click never disposes the item it runs in.</summary>
        internal void Rebuild()
        {
            if (m_initializing || IsDisposed) return;
            if (!IsHandleCreated)
            {
                DoRebuild();
            }
            else if (!m_rebuildPending)
            {
                m_rebuildPending = true;
                BeginInvoke((Action)DoRebuild);
            }
        }

        private void DoRebuild()
        {
            m_rebuildPending = false;
            if (IsDisposed) return;
            m_tabs.SuspendLayout();
            m_bar.SuspendLayout();
            BarMdiChildrenListItem.ClearItems(m_tabs.Items);
            BarMdiChildrenListItem.ClearItems(m_bar.Items);
            if (ShowApplicationButton != DefaultBoolean.False && ApplicationButtonDropDownControl is PopupMenu menu)
            {
                var button = new ToolStripDropDownButton(ApplicationButtonText) { ShowDropDownArrow = false, DoubleClickEnabled = true };
                menu.ItemLinks.Fill(button.DropDownItems, true);
                button.DropDownOpening += (s, e) => menu.ItemLinks.Fill(button.DropDownItems, true);
                button.DoubleClick += (s, e) => ApplicationButtonDoubleClick?.Invoke(this, EventArgs.Empty);
                m_tabs.Items.Add(button);
            }
            RibbonPage selected = SelectedPage;
            if (selected != null && !AllPages().Contains(selected))
            {
                m_selectedPage = null;
                selected = SelectedPage;
            }
            foreach (RibbonPage page in AllPages())
            {
                RibbonPage p = page;
                var category = MergedCategories.FirstOrDefault(c => c.MergedPages.Contains(p));
                var tab = new ToolStripButton(category != null ? category.Text + ": " + p.Text : p.Text) { Checked = p == selected };
                if (category != null && !category.Color.IsEmpty) tab.BackColor = category.Color;
                tab.Click += (s, e) => SelectedPage = p;
                m_tabs.Items.Add(tab);
            }
            if (selected != null)
            {
                foreach (RibbonPageGroup group in selected.Groups.Where(g => g.Visible))
                {
                    if (m_bar.Items.Count > 0) m_bar.Items.Add(new ToolStripSeparator());
                    foreach (BarItemLink link in group.ItemLinks)
                    {
                        if (link.BeginGroup && m_bar.Items.Count > 0) m_bar.Items.Add(new ToolStripSeparator());
                        m_bar.Items.Add(link.Item.CreateToolStripItem(link, false));
                    }
                }
            }
            m_tabs.ResumeLayout();
            m_bar.ResumeLayout();
            Height = m_tabs.PreferredSize.Height + m_bar.PreferredSize.Height;
        }

        public void BeginInit() => m_initializing = true;

        public void EndInit()
        {
            m_initializing = false;
            Rebuild();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            DoRebuild();
        }
    }

    /// <summary>The application button's menu.</summary>
    public class ApplicationMenu : PopupMenu
    {
        public ApplicationMenu() { }

        public ApplicationMenu(IContainer container) : base(container) { }

        public bool AllowRibbonQATMenu { get; set; }
        public MenuDrawMode MenuDrawMode { get; set; }
        public DefaultBoolean ShowNavigationHeader { get; set; }
    }

    public class RibbonStatusBar : StatusStrip
    {
        public RibbonStatusBar()
        {
            MinimumSize = new Size(0, 22);
            ItemLinks.Changed += (s, e) => Rebuild();
        }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public RibbonControl Ribbon { get; set; }
        public ToolTipController ToolTipController { get; set; }

        private void Rebuild()
        {
            if (!IsDisposed) ItemLinks.Fill(Items, false);
        }
    }

    /// <summary>A form with a ribbon; as an MDI parent it merges the active child's ribbon into its own.</summary>
    public class RibbonForm : XtraForm
    {
        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public bool AllowMdiBar { get; set; }

        private Form m_lastActiveChild;

        protected override void OnMdiChildActivate(EventArgs e)
        {
            Form active = ActiveMdiChild;
            if (active != null && active != m_lastActiveChild)
            {
                // Mono does not always report the child that becomes active when another closes:
                // that is checked once the closed one is gone.
                active.FormClosed += (s, a) => BeginInvoke((Action)(() =>
                {
                    if (!IsDisposed && ActiveMdiChild != m_lastActiveChild) OnMdiChildActivate(EventArgs.Empty);
                }));
            }
            m_lastActiveChild = active;
            if (Ribbon != null && Ribbon.MdiMergeStyle != RibbonMdiMergeStyle.Never)
            {
                var child = active as RibbonForm;
                if (child == null || child.Ribbon == null || child.IsDisposed || !child.Visible) Ribbon.UnMergeRibbon();
                else Ribbon.MergeRibbon(child.Ribbon, child.StatusBar);
            }
            base.OnMdiChildActivate(e);
        }
    }
}
