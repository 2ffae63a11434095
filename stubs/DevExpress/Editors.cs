// Stand-in for DevExpress WinForms: editors over TextBox, splitters and panels, forms and repository items (editor settings).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.Utils
{
    public class FormatInfo
    {
        public string FormatString { get; set; } = "";
        public FormatType FormatType { get; set; }

        /// <summary>The value formatted with FormatString, or its plain text.</summary>
        public string GetDisplayText(object value)
        {
            if (value == null) return "";
            if (FormatType != FormatType.None && !string.IsNullOrEmpty(FormatString) && value is IFormattable f) return f.ToString(FormatString, null);
            return Convert.ToString(value);
        }
    }
}

namespace DevExpress.XtraEditors
{
    public enum ScrollUIMode { Default, Desktop, Touch }
    public enum SplitCollapsePanel { None, Panel1, Panel2 }
    [Flags]
    public enum VistaCalendarViewStyle { Default = 0, MonthView = 1, YearView = 2, QuarterView = 4, YearsGroupView = 8, CenturyView = 16, All = 31 }

    /// <summary>Global look settings; kept, with no effect.</summary>
    public static class WindowsFormsSettings
    {
        public static ScrollUIMode ScrollUIMode { get; set; }
        public static bool ShowTouchScrollBarOnMouseMove { get; set; }
        public static bool SmartMouseWheelProcessing { get; set; }
    }

    public class XtraForm : Form
    {
    }

    public class XtraUserControl : UserControl
    {
    }

    public class LabelControl : Label
    {
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles m_borderStyle;

        public new BorderStyles BorderStyle
        {
            get => m_borderStyle;
            set
            {
                m_borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SplitterControl : Splitter
    {
    }

    public class SplitGroupPanelCollapsedEventArgs : EventArgs
    {
        public SplitGroupPanelCollapsedEventArgs(bool collapsed)
        {
            Collapsed = collapsed;
        }

        public bool Collapsed { get; }
    }

    public delegate void SplitGroupPanelCollapsedEventHandler(object sender, SplitGroupPanelCollapsedEventArgs e);

    /// <summary>Two panels and a splitter; Horizontal puts them side by side, and CollapsePanel names the panel that Collapsed hides.</summary>
    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        private int m_splitterPosition = -1;
        private bool m_collapsed;
        private SplitCollapsePanel m_collapsePanel;

        public SplitContainerControl()
        {
            Orientation = Orientation.Vertical;
        }

        public bool Horizontal
        {
            get => Orientation == Orientation.Vertical;
            set => Orientation = value ? Orientation.Vertical : Orientation.Horizontal;
        }

        public SplitCollapsePanel CollapsePanel
        {
            get => m_collapsePanel;
            set
            {
                m_collapsePanel = value;
                ApplyCollapsed();
            }
        }

        public int SplitterPosition
        {
            get => m_splitterPosition < 0 ? SplitterDistance : m_splitterPosition;
            set
            {
                m_splitterPosition = value;
                ApplySplitterPosition();
            }
        }

        public bool Collapsed
        {
            get => m_collapsed;
            set
            {
                if (m_collapsed == value) return;
                m_collapsed = value;
                ApplyCollapsed();
                SplitGroupPanelCollapsed?.Invoke(this, new SplitGroupPanelCollapsedEventArgs(value));
            }
        }

        public event SplitGroupPanelCollapsedEventHandler SplitGroupPanelCollapsed;

        private void ApplyCollapsed()
        {
            Panel1Collapsed = m_collapsed && m_collapsePanel == SplitCollapsePanel.Panel1;
            Panel2Collapsed = m_collapsed && m_collapsePanel == SplitCollapsePanel.Panel2;
        }

        private void ApplySplitterPosition()
        {
            int size = Horizontal ? Width : Height;
            if (m_splitterPosition >= 0 && m_splitterPosition < size - SplitterWidth)
            {
                SplitterDistance = m_splitterPosition;
                m_splitterPosition = -1;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            ApplySplitterPosition();
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>Base of the editors: a control with an edit value.</summary>
    public class BaseEdit : Control
    {
        private object m_editValue;

        public virtual object EditValue
        {
            get => m_editValue;
            set
            {
                if (Equals(m_editValue, value)) return;
                m_editValue = value;
                OnEditValueChanged();
            }
        }

        public event EventHandler EditValueChanged;

        protected virtual void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A text editor over a TextBox (MaskBox); EditValue follows the text the user types.</summary>
    public class TextEdit : BaseEdit
    {
        private RepositoryItemTextEdit m_properties;
        private bool m_settingText;

        public TextEdit() : this(new TextBox())
        {
            MaskBox.Dock = DockStyle.Fill;
            Controls.Add(MaskBox);
            Size = new Size(100, MaskBox.PreferredHeight);
        }

        /// <summary>Wraps a text box that another control shows (the grid's in-place editor).</summary>
        internal TextEdit(TextBox box)
        {
            MaskBox = box;
            box.TextChanged += (s, e) =>
            {
                OnTextChanged(e);
                if (!m_settingText) base.EditValue = box.Text;
            };
            box.KeyDown += (s, e) => OnKeyDown(e);
            box.KeyUp += (s, e) => OnKeyUp(e);
            box.KeyPress += (s, e) => OnKeyPress(e);
            box.PreviewKeyDown += (s, e) =>
            {
                var q = new QueryProcessKeyEventArgs(e.KeyData);
                QueryProcessKey?.Invoke(this, q);
                if (q.IsNeededKey) e.IsInputKey = true;
            };
        }

        public TextBox MaskBox { get; }

        public RepositoryItemTextEdit Properties
        {
            get
            {
                if (m_properties == null)
                {
                    m_properties = CreateProperties();
                    m_properties.Owner = this;
                }
                return m_properties;
            }
        }

        public override string Text
        {
            get => MaskBox.Text;
            set => MaskBox.Text = value;
        }

        public override object EditValue
        {
            get => base.EditValue;
            set
            {
                m_settingText = true;
                try { MaskBox.Text = Properties.DisplayFormat.GetDisplayText(value); }
                finally { m_settingText = false; }
                base.EditValue = value;
            }
        }

        public int SelectionStart { get => MaskBox.SelectionStart; set => MaskBox.SelectionStart = value; }
        public int SelectionLength { get => MaskBox.SelectionLength; set => MaskBox.SelectionLength = value; }

        public event QueryProcessKeyEventHandler QueryProcessKey;

        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();

        internal virtual void OnPropertiesChanged()
        {
            MaskBox.ReadOnly = Properties.ReadOnly;
        }

        public void SelectAll() => MaskBox.SelectAll();

        /// <summary>Whether the editor handles the key itself (typing and caret keys), asking QueryProcessKey first.</summary>
        public virtual bool IsNeededKey(KeyEventArgs e)
        {
            var q = new QueryProcessKeyEventArgs(e.KeyData);
            QueryProcessKey?.Invoke(this, q);
            if (q.IsNeededKey) return true;
            if (e.Alt || (e.Control && e.KeyCode != Keys.Left && e.KeyCode != Keys.Right && e.KeyCode != Keys.Home && e.KeyCode != Keys.End)) return false;
            switch (e.KeyCode)
            {
                case Keys.Left: case Keys.Right: case Keys.Home: case Keys.End: case Keys.Back: case Keys.Delete: case Keys.Insert: case Keys.Space:
                    return true;
                default:
                    return (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.Z) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.Divide && e.KeyCode != Keys.Separator) || (e.KeyCode >= Keys.OemSemicolon && e.KeyCode <= Keys.OemBackslash);
            }
        }
    }

    /// <summary>A text editor with buttons at its right (a clear button when none is set) that raise ButtonClick.</summary>
    public class ButtonEdit : TextEdit
    {
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick;

        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            var buttons = Properties.Buttons.Count > 0 ? Properties.Buttons.ToList() : new List<EditorButton> { new EditorButton(ButtonPredefines.Clear) };
            foreach (EditorButton b in buttons.Where(x => x.Visible).Reverse())
            {
                EditorButton button = b;
                var c = new Label { Text = button.Caption ?? ButtonText(button.Kind), Dock = DockStyle.Right, Width = Height, TextAlign = ContentAlignment.MiddleCenter, Cursor = Cursors.Hand };
                c.Click += (s, e) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
                Controls.Add(c);
            }
            MaskBox.BringToFront();
        }

        private static string ButtonText(ButtonPredefines kind)
        {
            switch (kind)
            {
                case ButtonPredefines.Close:
                case ButtonPredefines.Clear:
                case ButtonPredefines.Delete:
                    return "\u00D7";
                case ButtonPredefines.Combo:
                case ButtonPredefines.DropDown:
                    return "\u25BE";
                default:
                    return "\u2026";
            }
        }
    }

    /// <summary>A multi-line text editor.</summary>
    public class MemoEdit : TextEdit
    {
        internal MemoEdit(TextBox box) : base(box)
        {
        }

        public MemoEdit()
        {
            MaskBox.Multiline = true;
            MaskBox.AcceptsReturn = true;
            MaskBox.AcceptsTab = true;
            MaskBox.ScrollBars = ScrollBars.Both;
            MaskBox.WordWrap = false;
        }

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;

        public string[] Lines { get => MaskBox.Lines; set => MaskBox.Lines = value; }

        /// <summary>A memo also handles the line keys.</summary>
        public override bool IsNeededKey(KeyEventArgs e)
        {
            if (!e.Alt && !e.Control && (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.PageUp || e.KeyCode == Keys.PageDown || e.KeyCode == Keys.Tab)) return true;
            return base.IsNeededKey(e);
        }

        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit();

        internal override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            MaskBox.ScrollBars = Properties.ScrollBars;
            MaskBox.WordWrap = Properties.WordWrap;
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, OK, Plus, Minus, Redo, Undo, Delete, Ellipsis, Combo, SpinUp, SpinDown, SpinRight, SpinLeft, DropDown, Clear, Search, Separator }
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ExceptionMode { Default, DisplayError, ThrowException, NoAction, Ignore }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
    }

    public class EditorButtonCollection : List<EditorButton>
    {
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class QueryProcessKeyEventArgs : EventArgs
    {
        public QueryProcessKeyEventArgs(Keys keyData)
        {
            KeyData = keyData;
        }

        public Keys KeyData { get; }
        public bool IsNeededKey { get; set; }
    }

    public delegate void QueryProcessKeyEventHandler(object sender, QueryProcessKeyEventArgs e);

    public class BaseContainerValidateEditorEventArgs : CancelEventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public class MaskProperties
    {
        public string EditMask { get; set; } = "";
        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public enum CalendarView { Default, Classic, Vista, TouchUI }

    /// <summary>Editor settings shared by the editors a grid or bar creates.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        private bool m_readOnly;

        internal TextEdit Owner;

        public string Name { get; set; }
        public bool AllowMouseWheel { get; set; } = true;
        public bool ReadOnly { get => m_readOnly; set { m_readOnly = value; Changed(); } }

        protected void Changed() => Owner?.OnPropertiesChanged();

        public void BeginInit() { }
        public void EndInit() => Changed();
    }

    public class RepositoryItemCollection : IEnumerable<RepositoryItem>
    {
        private readonly List<RepositoryItem> m_items = new List<RepositoryItem>();

        public int Count => m_items.Count;
        public RepositoryItem this[int index] => m_items[index];
        public void Add(RepositoryItem item) => m_items.Add(item);
        public void AddRange(RepositoryItem[] items) => m_items.AddRange(items);
        public IEnumerator<RepositoryItem> GetEnumerator() => m_items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public FormatInfo EditFormat { get; } = new FormatInfo();
        public Mask.MaskProperties Mask { get; } = new Mask.MaskProperties();
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        private ScrollBars m_scrollBars = ScrollBars.Both;
        private bool m_wordWrap;

        public int LinesCount { get; set; }
        public ScrollBars ScrollBars { get => m_scrollBars; set { m_scrollBars = value; Changed(); } }
        public bool WordWrap { get => m_wordWrap; set { m_wordWrap = value; Changed(); } }
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
    {
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public DefaultBoolean CalendarTimeEditing { get; set; }
        public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
        public CalendarView CalendarView { get; set; }
        public VistaCalendarViewStyle VistaCalendarViewStyle { get; set; }
        public DefaultBoolean VistaDisplayMode { get; set; }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
    }
}
