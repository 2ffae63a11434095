// Stand-in for DevExpress WinForms: the navigation pane as a panel that shows the active group's controls above a button per group.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraNavBar
{
    public enum NavBarGroupStyle { Default, LargeIconsText, SmallIconsText, LargeIconsList, SmallIconsList, ControlContainer }
    public enum NavBarViewKind { Default, ExplorerBar, SideBar, NavigationPane }
    public enum NavPaneState { Expanded, Collapsed }

    public class NavBarGroupEventArgs : EventArgs
    {
        public NavBarGroupEventArgs(NavBarGroup group)
        {
            Group = group;
        }

        public NavBarGroup Group { get; }
    }

    public delegate void NavBarGroupEventHandler(object sender, NavBarGroupEventArgs e);

    /// <summary>The panel that holds a group's controls.</summary>
    public class NavBarGroupControlContainer : Panel
    {
        public NavBarGroupControlContainer()
        {
            Dock = DockStyle.Fill;
        }
    }

    public class NavBarGroup : Component
    {
        private NavBarGroupControlContainer m_container;
        private string m_caption;

        internal NavBarControl NavBar;

        public NavBarGroup() { }

        public NavBarGroup(string caption)
        {
            m_caption = caption;
        }

        public string Caption { get => m_caption; set { m_caption = value; NavBar?.UpdateLayout(); } }
        public bool Expanded { get; set; }
        public int GroupClientHeight { get; set; }
        public NavBarGroupStyle GroupStyle { get; set; }
        public string Name { get; set; }
        public Image SmallImage { get; set; }
        public object Tag { get; set; }

        public NavBarGroupControlContainer ControlContainer
        {
            get => m_container;
            set
            {
                m_container = value;
                NavBar?.UpdateLayout();
            }
        }
    }

    public class NavGroupCollection : IEnumerable<NavBarGroup>
    {
        private readonly List<NavBarGroup> m_groups = new List<NavBarGroup>();
        private readonly NavBarControl m_navBar;

        internal NavGroupCollection(NavBarControl navBar)
        {
            m_navBar = navBar;
        }

        public int Count => m_groups.Count;
        public NavBarGroup this[int index] => m_groups[index];

        public NavBarGroup Add(NavBarGroup group)
        {
            Insert(m_groups.Count, group);
            return group;
        }

        public void AddRange(NavBarGroup[] groups)
        {
            foreach (var g in groups) Add(g);
        }

        public void Insert(int index, NavBarGroup group)
        {
            group.NavBar = m_navBar;
            m_groups.Insert(index, group);
            m_navBar.UpdateLayout();
        }

        public void RemoveAt(int index)
        {
            NavBarGroup group = m_groups[index];
            m_groups.RemoveAt(index);
            group.NavBar = null;
            m_navBar.OnGroupRemoved(group);
        }

        public IEnumerator<NavBarGroup> GetEnumerator() => m_groups.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NavBarOptionsNavPane
    {
        public NavPaneState ActualNavPaneState => NavPaneState.Expanded;
        public int ExpandedWidth { get; set; }
    }

    /// <summary>
    /// A navigation pane: the active group's caption on top, its control container filling the
    /// middle, and one button per group at the bottom that makes that group active.
    /// </summary>
    public class NavBarControl : Panel, ISupportInitialize
    {
        private readonly Label m_header;
        private readonly Panel m_buttons;
        private NavBarGroup m_activeGroup;
        private int m_updateCount;

        public NavBarControl()
        {
            Groups = new NavGroupCollection(this);
            m_header = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Font, FontStyle.Bold) };
            m_buttons = new Panel { Dock = DockStyle.Bottom, Height = 0 };
            Controls.Add(m_header);
            Controls.Add(m_buttons);
        }

        public NavGroupCollection Groups { get; }
        public NavBarOptionsNavPane OptionsNavPane { get; } = new NavBarOptionsNavPane();
        public NavBarViewKind PaintStyleKind { get; set; }
        public object SmallImages { get; set; }
        public ToolTipController ToolTipController { get; set; }

        public NavBarGroup ActiveGroup
        {
            get => m_activeGroup;
            set
            {
                if (m_activeGroup == value) return;
                m_activeGroup = value;
                ActiveGroupChanged?.Invoke(this, new NavBarGroupEventArgs(value));
                UpdateLayout();
            }
        }

        public event NavBarGroupEventHandler ActiveGroupChanged;
        public event EventHandler NavPaneStateChanged;

        public void BeginUpdate() => m_updateCount++;

        public void EndUpdate()
        {
            if (m_updateCount > 0) m_updateCount--;
            UpdateLayout();
        }

        internal void OnGroupRemoved(NavBarGroup group)
        {
            if (group.ControlContainer != null) Controls.Remove(group.ControlContainer);
            if (m_activeGroup == group) ActiveGroup = Groups.Count > 0 ? Groups[0] : null;
            UpdateLayout();
        }

        /// <summary>Shows the active group's container, and a button for each group.</summary>
        internal void UpdateLayout()
        {
            if (m_updateCount > 0 || IsDisposed) return;
            SuspendLayout();
            m_header.Text = m_activeGroup?.Caption;
            foreach (NavBarGroup g in Groups)
            {
                var c = g.ControlContainer;
                if (c == null) continue;
                if (c.Parent != this) Controls.Add(c);
                c.Visible = g == m_activeGroup;
            }
            // The active container is brought to the front of the z-order so it is docked last and fills what the header and buttons leave.
            m_activeGroup?.ControlContainer?.BringToFront();
            foreach (Control b in m_buttons.Controls.Cast<Control>().ToList()) b.Dispose();
            foreach (NavBarGroup g in Groups.Reverse())
            {
                NavBarGroup group = g;
                var b = new Button { Text = g.Caption, Dock = DockStyle.Top, Height = 26, FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft, Image = g.SmallImage, ImageAlign = ContentAlignment.MiddleLeft, TextImageRelation = TextImageRelation.ImageBeforeText };
                b.FlatAppearance.BorderSize = 0;
                if (g == m_activeGroup) b.Font = new Font(Font, FontStyle.Bold);
                b.Click += (s, e) => ActiveGroup = group;
                m_buttons.Controls.Add(b);
            }
            m_buttons.Height = Groups.Count * 26;
            ResumeLayout(true);
        }

        public void BeginInit() => m_updateCount++;

        public void EndInit() => EndUpdate();
    }
}
