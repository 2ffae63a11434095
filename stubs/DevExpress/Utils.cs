// Stand-in for DevExpress WinForms: utilities (images, tooltips, appearance), data enums, look-and-feel and skins (no-ops).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

    /// <summary>Serialized images of an ImageCollection; the stand-in's designers carry none.</summary>
    public class ImageCollectionStreamer
    {
    }

    /// <summary>Images with optional keys, kept in step with a WinForms ImageList that tree and tool strips show.</summary>
    public class Images : IEnumerable<Image>
    {
        private readonly ImageCollection m_owner;
        private readonly List<Image> m_images = new List<Image>();
        private readonly List<string> m_keys = new List<string>();

        internal Images(ImageCollection owner)
        {
            m_owner = owner;
        }

        public int Count => m_images.Count;
        public Image this[int index] => m_images[index];
        public Image this[string key] { get { int i = m_keys.IndexOf(key); return i < 0 ? null : m_images[i]; } }

        /// <summary>The keys of the images added with one, in order.</summary>
        public IList<string> Keys => m_keys.FindAll(k => !string.IsNullOrEmpty(k));

        public int Add(Image image) => Add(image, null);

        public int Add(Image image, string key)
        {
            m_images.Add(image);
            m_keys.Add(key);
            if (!string.IsNullOrEmpty(key)) m_owner.ImageList.Images.Add(key, image);
            else m_owner.ImageList.Images.Add(image);
            return m_images.Count - 1;
        }

        public void Clear()
        {
            m_images.Clear();
            m_keys.Clear();
            m_owner.ImageList.Images.Clear();
        }

        public IEnumerator<Image> GetEnumerator() => m_images.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        internal readonly ImageList ImageList = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = new Size(16, 16) };

        public ImageCollection()
        {
            Images = new Images(this);
        }

        public ImageCollection(IContainer container) : this()
        {
            container?.Add(this);
        }

        public Images Images { get; }

        public Size ImageSize
        {
            get => ImageList.ImageSize;
            set => ImageList.ImageSize = value;
        }

        public Color TransparentColor { get; set; }

        /// <summary>The designers' serialized images are absent; a null stream leaves the collection as it is.</summary>
        public ImageCollectionStreamer ImageStream { get; set; }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ImageList.Dispose();
            base.Dispose(disposing);
        }

        internal static ImageList ToImageList(object images) =>
            images as ImageList ?? (images as ImageCollection)?.ImageList;
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object @object, string text)
        {
            Object = @object;
            Text = text;
        }

        public object Object { get; set; }
        public string Text { get; set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object obj, ToolTipControlInfo info, Point controlMousePosition)
        {
            SelectedControl = control;
            SelectedObject = obj;
            Info = info;
            ControlMousePosition = controlMousePosition;
        }

        public Control SelectedControl { get; }
        public object SelectedObject { get; }
        public ToolTipControlInfo Info { get; set; }
        public Point ControlMousePosition { get; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>Asks its handlers what to show for the point under the mouse and shows it in a WinForms tool tip.</summary>
    public class ToolTipController : Component
    {
        private readonly ToolTip m_toolTip = new ToolTip();
        private object m_lastObject;

        public ToolTipController() { }

        public ToolTipController(IContainer container) : this()
        {
            container?.Add(this);
        }

        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        /// <summary>Called by the controls that use this controller as the mouse moves over them.</summary>
        internal void OnMouseMove(Control control, Point location)
        {
            if (GetActiveObjectInfo == null) return;
            var e = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, null, location);
            GetActiveObjectInfo(this, e);
            if (e.Info == null || string.IsNullOrEmpty(e.Info.Text))
            {
                m_lastObject = null;
                m_toolTip.Hide(control);
            }
            else if (!Equals(e.Info.Object, m_lastObject))
            {
                m_lastObject = e.Info.Object;
                m_toolTip.Show(e.Info.Text, control, location.X + 12, location.Y + 18, 5000);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) m_toolTip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    public class AppearanceObject
    {
        public Font Font { get; set; } = Control.DefaultFont;
        public Color ForeColor { get; set; } = SystemColors.ControlText;
        public Color BackColor { get; set; } = SystemColors.Window;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        public Brush GetForeBrush(Drawing.GraphicsCache cache) => new SolidBrush(ForeColor);
    }

    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta) { }

        public bool Handled { get; set; }
    }
}

namespace DevExpress.Utils.Drawing
{
    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; }

        public void Dispose() { }
    }
}

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
    public enum ColumnSortOrder { None, Ascending, Descending }
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>Skins do nothing here: the name is only remembered.</summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string SkinName { get; set; } = "Office 2013";
        public string ActiveSkinName => SkinName;

        public void SetSkinStyle(string skinName)
        {
            SkinName = skinName;
        }
    }

    public class DefaultLookAndFeel : System.ComponentModel.Component
    {
        public DefaultLookAndFeel() { }

        public DefaultLookAndFeel(System.ComponentModel.IContainer container)
        {
            container?.Add(this);
        }

        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
    }
}

namespace DevExpress.Skins
{
    public class Skin
    {
        public Color TranslateColor(Color color) => color;
    }

    public static class CommonSkins
    {
        private static readonly Skin s_skin = new Skin();

        public static Skin GetSkin(LookAndFeel.UserLookAndFeel lookAndFeel) => s_skin;
    }

    public static class SkinManager
    {
        public static void EnableFormSkins() { }
        public static void EnableMdiFormSkins() { }
    }
}
