using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Skybound.Rebar.Rendering
{
	/// <summary>
	/// Represents a theme that can be applied to a
	/// <see cref="Rebar"/> control, which specifies
	/// how individual components of the control are painted.
	/// </summary>
	[TypeConverterAttribute(typeof(RebarThemeConverter))]
	[DesignerSerializerAttribute(typeof(RebarThemeCodeDomSerializer), typeof(CodeDomSerializer))]
	public abstract class RebarTheme
	{
		///////////////////////////////////////////////////////////////
		#region Constructors

		private static MenuPainter menuPainter = new MenuPainter();

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarTheme"/> class.
		/// </summary>
		protected RebarTheme()
		{
			// The painter is a single static instance, so every theme constructed registers the
			// same object with NativeMenu.
			NativeMenu.RegisterPainter(menuPainter);
		}

		/// <summary>
		/// Runs once per process, so the theme-change handler is added once however many themes
		/// exist.
		/// </summary>
		static RebarTheme()
		{
			ThemeChangeNotifier.AddHandler(new EventHandler(OnThemeChanged));
		}

		private static void OnThemeChanged(object sender, EventArgs e)
		{
			// Colors are only refreshed while no native menu is open.
			if (NativeMenu.ActiveMenu == null)
				SystemTheme.OnColorsChanged(sender as ContextMenu);
		}

		#endregion
		///////////////////////////////////////////////////////////////



		#region Renderers

		/// <summary>
		/// Constructs a destructured menu item border painter.
		/// </summary>
		/// <returns>New <see cref="MenuItemRenderer"/> instance.</returns>
		public virtual MenuItemRenderer CreateMenuItemRenderer()
		{
			return new MenuItemRenderer();
		}

		/// <summary>
		/// Constructs a destructured band painter.
		/// </summary>
		/// <returns>New <see cref="BandRenderer"/> instance.</returns>
		public virtual BandRenderer CreateBandRenderer()
		{
			return new BandRenderer();
		}

		/// <summary>
		/// Constructs a destructured button painter.
		/// </summary>
		/// <returns>New <see cref="ButtonRenderer"/> instance.</returns>
		public virtual ButtonRenderer CreateButtonRenderer()
		{
			return new ButtonRenderer();
		}

		/// <summary>
		/// Constructs a destructured menu border painter.
		/// </summary>
		/// <returns>New <see cref="MenuRenderer"/> instance.</returns>
		public virtual MenuRenderer CreateMenuRenderer()
		{
			return new MenuRenderer();
		}


		/// <summary>
		/// Constructs a destructured menu item border painter to paint the specified item.
		/// </summary>
		/// <param name="item">The <see cref="MenuItem"/> to get a destructured painter for.</param>
		/// <param name="e">The <see cref="DrawItemEventArgs"/> that contains information about the item.</param>
		/// <returns>A <see cref="MenuItemRenderer"/> instance.</returns>
		public MenuItemRenderer CreateMenuItemRenderer(MenuItem item, DrawItemEventArgs e)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (e == null)
				throw new ArgumentNullException("e");

			// Only the Selected bit of the draw state matters to the renderer.
			return CreateMenuItemRenderer(item, (e.State & DrawItemState.Selected) == DrawItemState.Selected, e.Bounds);
		}
		/// <summary>
		/// Constructs a destructured menu item border painter to paint the specified item.
		/// </summary>
		/// <param name="item">The <see cref="MenuItem"/> to get a destructured painter for.</param>
		/// <param name="e">The <see cref="MeasureItemEventArgs"/> that contains information about the item.</param>
		/// <returns>A <see cref="MenuItemRenderer"/> instance.</returns>
		public MenuItemRenderer CreateMenuItemRenderer(MenuItem item, MeasureItemEventArgs e)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			if (e == null)
				throw new ArgumentNullException("e");

			// Measuring has no selection or bounds yet, so an unselected item with empty bounds is
			// used.
			return CreateMenuItemRenderer(item, false, Rectangle.Empty);
		}
		private MenuItemRenderer CreateMenuItemRenderer(MenuItem item, bool selected, Rectangle bounds)
		{
			MenuItemRenderer renderer = CreateMenuItemRenderer();
			renderer.IsChecked = item.Checked;
			renderer.IsDefault = item.DefaultItem;
			renderer.IsParent = item.IsParent;
			renderer.UseRadioCheck = item.RadioCheck;
			renderer.IsSelected = selected;
			renderer.Enabled = item.Enabled;
			renderer.MenuStyle = SystemTheme.Instance.GetMenuItemStyle(item);
			renderer.Text = item.Text;
			renderer.ShortcutText = (item.Shortcut != Shortcut.None && item.ShowShortcut) ? GetShortcutString(item.Shortcut) : null;
			if (RebarContext.Current != null)
				renderer.ShowAccessKeyCues = RebarContext.Current.AccessKeysVisible;

			if (item.Parent != null)
			{
				// An empty size from NativeMenu leaves IconArea at the renderer's default.
				Size menuSize = NativeMenu.GetMenuSize(item.Parent.Handle);
				if (menuSize != Size.Empty)
					renderer.IconArea = new Rectangle(0, 0, menuSize.Width, menuSize.Height);
			}
			ContextMenu contextMenu = item.GetContextMenu();
			if (contextMenu != null)
			{
				// An explicit RightToLeft.Yes on the context menu wins; otherwise the source
				// control decides, and Inherit counts as right-to-left because only No is
				// excluded.
				if (contextMenu.RightToLeft == RightToLeft.Yes)
					renderer.RightToLeft = true;
				else
					if (contextMenu.SourceControl != null)
						renderer.RightToLeft = contextMenu.SourceControl.RightToLeft != RightToLeft.No;
			}
			renderer.Bounds = bounds;
			return renderer;
		}

		private string GetShortcutString(Shortcut shortcut)
		{
			// The Keys converter writes digit keys as "D0".."D9", so a trailing "+D7" becomes "+7"
			// for menu display; only the single character after 'D' is kept.
			string text = TypeDescriptor.GetConverter(typeof(Keys)).ConvertToString((Keys)shortcut);
			if (text.Length > 3 && text[text.Length - 3] == '+' && text[text.Length - 2] == 'D')
			{
				text = text.Substring(0, text.Length - 2) + text[text.Length - 1].ToString();
			}
			return text;
		}

		#endregion



		#region Virtual Methods

		/// <summary>
		/// Determines whether any borders are visible in the control and
		/// reserves space for them if needed.
		/// </summary>
		/// <param name="rebar">The <see cref="Rebar"/> control.</param>
		/// <returns><b>true</b> to reserve space for borders; otherwise, <b>false</b>.</returns>
		public virtual bool GetBordersVisible(Rebar rebar)
		{
			return false;
		}


		/// <summary>
		/// Draws the background of the control.
		/// </summary>
		/// <param name="rebar">The <see cref="Rebar"/> to draw.</param>
		/// <param name="graphics">The <see cref="Graphics"/> to paint with.</param>
		/// <param name="clipRect">The area of the control to paint.</param>
		public virtual void DrawRebarBackground(Rebar rebar, Graphics graphics, Rectangle clipRect)
		{
			if (rebar == null)
				throw new ArgumentNullException("rebar");

			if (graphics == null)
				throw new ArgumentNullException("graphics");

			rebar.DefaultDrawRebarBackground(graphics, clipRect);
		}

		#endregion



		#region Read-Only Settings

		private bool isReadOnly;

		/// <summary>
		/// Indicates whether this <see cref="RebarTheme"/>'s settings can be modified.
		/// </summary>
		/// <remarks>
		/// When this property is <b>true</b>, <see cref="AssertNotReadOnly"/> throws an
		/// <see cref="InvalidOperationException"/>.
		/// </remarks>
		protected bool IsReadOnly
		{
			get { return isReadOnly; }
			set { isReadOnly = value; }
		}

		/// <summary>
		/// Asserts that this <see cref="RebarTheme"/> instance is not read-only,
		/// throwing an exception if it is.
		/// </summary>
		/// <remarks>
		/// This method is meant to be called from mutable setter methods.
		/// </remarks>
		protected void AssertNotReadOnly()
		{
			if (IsReadOnly)
				throw new InvalidOperationException(SR.GetString("RebarExInvalidWriteToReadOnlyRebarTheme"));
		}

		#endregion



		#region Theme "Registration"

		internal string name;

		private static Type[] types;
		private static Hashtable predefinedthemes = new Hashtable();

		/// <summary>
		/// Retrieves an array of the preset <see cref="RebarTheme"/> instances for the specified theme class.
		/// </summary>
		/// <param name="type">The <see cref="Type"/> to retrieve preset instances for.</param>
		/// <returns>An array of <see cref="RebarTheme"/> instances.</returns>
		internal static RebarTheme[] GetAvailableThemesByType(Type type)
		{
			// The base class has no preset properties, so its only preset is the shared
			// DefaultTheme.
			if (type == typeof(RebarTheme))
				return new RebarTheme[] {DefaultTheme};
    
			if (type == null || !type.IsSubclassOf(typeof(RebarTheme)))
				throw new ArgumentException(SR.GetString("RebarExInvalidRebarThemeType"));

			object value = predefinedthemes[type];

			if (value == null)
			{
				ArrayList list = new ArrayList();

				// enumerate all public static properties whose type
				// derives from RebarTheme
				foreach (PropertyInfo i in type.GetProperties(BindingFlags.Static | BindingFlags.Public))
				{
					if (i.PropertyType.IsSubclassOf(typeof(RebarTheme)))
					{
						// Each preset property is read twice; the name is set on the first result
						// while the second is what gets stored, so both reads must return the same
						// instance for the name to stick.
						RebarTheme level = (i.GetValue(null, null)) as RebarTheme;

						if (level != null)
							level.name = i.Name;

						list.Add(i.GetValue(null, null));
					}
				}

				// Cached per type, so a type's presets are enumerated only once.
				predefinedthemes[type] = value = ((RebarTheme[])(list.ToArray(typeof(RebarTheme))));
			}
			return (value as RebarTheme[]);
		}

		/// <summary>
		/// Searches the current assembly for any <see cref="RebarTheme"/> objects.
		/// </summary>
		internal static Type[] GetAvailableThemes()
		{
			// Built once from the exported types of this assembly, with the base class always
			// first.
			if (types == null)
			{
				ArrayList       list = new ArrayList();
				list.Add(typeof(RebarTheme));

				foreach (Type i in Assembly.GetExecutingAssembly().GetExportedTypes())
				{
					if (i.IsSubclassOf(typeof(RebarTheme)))
						list.Add(i);
				}

				types = (Type[])list.ToArray(typeof(Type));
			}
			return types;
		}

		#endregion



		#region Default

		private static RebarTheme defaulttheme;

		/// <summary>
		/// Sets the theme applied to <see cref="Rebar"/> controls by default.
		/// </summary>
		/// <param name="theme">The <see cref="RebarTheme"/> to use.</param>
		public static void SetDefault(RebarTheme theme)
		{
			// DefaultTheme forwards to GetDefault, so making it the default would make every
			// forwarded call recurse into itself.
			if (theme == DefaultTheme)
				throw new ArgumentException(SR.GetString("RebarExCannotSetDefaultTheme"), "theme");

			// The event fires only when the default actually changes; passing null clears it.
			if (defaulttheme != theme)
			{
				defaulttheme = theme;
				OnDefaultThemeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Retrieves the current default <see cref="RebarTheme"/> instance.
		/// </summary>
		/// <returns>A <see cref="RebarTheme"/> object.</returns>
		public static RebarTheme GetDefault()
		{
			return defaulttheme;
		}

		#endregion



		#region Events and Event-Triggers

		/// <summary>
		/// Occurs when the <see cref="SetDefault"/> method is called.
		/// </summary>
		public static event EventHandler DefaultThemeChanged;

		/// <summary>
		/// Raises the <see cref="DefaultThemeChanged"/> event when the default
		/// <see cref="Rebar"/> control theme is changed.
		/// </summary>
		/// <param name="e">The <see cref="EventArgs"/> instance
		/// containing the event data.</param>
		protected static void OnDefaultThemeChanged(EventArgs e)
		{
			if (DefaultThemeChanged != null)
				DefaultThemeChanged(null, e);
		}

		#endregion



		#region Misc

		/// <summary>
		/// Gets the default <b>RebarTheme</b> instance.
		/// </summary>
		public static RebarTheme DefaultTheme
		{
			get
			{
				if (defaultTheme != null)
					return defaultTheme;

				// Created lazily on first access and cached; no locking, so two threads racing
				// here could each build an instance.
				return defaultTheme = new DerivedRebarTheme();
			}
		}

		private static RebarTheme defaultTheme;

		/// <summary>
		/// Forwards every renderer request to the theme set by SetDefault, falling back to the base
		/// renderers while no default is set, so controls bound to DefaultTheme follow later
		/// SetDefault calls.
		/// </summary>
		private sealed class DerivedRebarTheme : RebarTheme
		{
			public DerivedRebarTheme()
			{
				name = "DefaultTheme";
			}

			public override BandRenderer CreateBandRenderer()
			{
				if (GetDefault() == null)
					return base.CreateBandRenderer();
				else
					return GetDefault().CreateBandRenderer();
			}

			public override ButtonRenderer CreateButtonRenderer()
			{
				if (GetDefault() == null)
					return base.CreateButtonRenderer();
				else
					return GetDefault().CreateButtonRenderer();
			}

			public override MenuRenderer CreateMenuRenderer()
			{
				if (GetDefault() == null)
					return base.CreateMenuRenderer();
				else
					return defaulttheme.CreateMenuRenderer();
			}

			public override MenuItemRenderer CreateMenuItemRenderer()
			{
				if (GetDefault() == null)
					return base.CreateMenuItemRenderer();
				else
					return defaulttheme.CreateMenuItemRenderer();
			}

			public override void DrawRebarBackground(Rebar rebar, Graphics graphics, Rectangle clipRect)
			{
				if (GetDefault() == null)
					base.DrawRebarBackground(rebar, graphics, clipRect);
				else
					GetDefault().DrawRebarBackground(rebar, graphics, clipRect);
			}

			public override bool GetBordersVisible(Rebar rebar)
			{
				// With no default set, borders count as visible, unlike the base class which
				// returns false.
				return (GetDefault() == null || GetDefault().GetBordersVisible(rebar));
			}
		}

		internal static RebarTheme FromContext(ContextMenu menu)
		{
			// Use the theme of the current context if available
			if (RebarContext.Theme != null)
				return RebarContext.Theme;

			// Otherwise, use the system theme
			return SystemTheme.Instance.GetSystemTheme(menu);
		}

		private sealed class MenuPainter : IMenuPainter
		{
			private MenuItemRenderer CreateItemRenderer(MenuPaintEventArgs e, RebarTheme theme)
			{
				return theme.CreateMenuItemRenderer(e.Item, (e.State & DrawItemState.Selected) == DrawItemState.Selected, e.Bounds);
			}

			private MenuRenderer CreatePopupRenderer(MenuPaintEventArgs e, RebarTheme theme)
			{
				MenuRenderer renderer = theme.CreateMenuRenderer();
				renderer.Bounds = e.Bounds;
				renderer.IsPopup = true;
				return renderer;
			}

			public void DrawItem(MenuPaintEventArgs e)
			{
				RebarTheme theme = FromContext(NativeMenu.ActiveMenu as ContextMenu);
				if (theme != null)
					CreateItemRenderer(e, theme).Draw(e.Graphics);
			}

			public void DrawSeparator(MenuPaintEventArgs e)
			{
				RebarTheme theme = FromContext(NativeMenu.ActiveMenu as ContextMenu);
				if (theme != null)
					CreatePopupRenderer(e, theme).DrawSeparator(e.Graphics, e.Bounds, e.Item.BarBreak);
			}

			public void DrawBorder(MenuPaintEventArgs e)
			{
				RebarTheme theme = FromContext(NativeMenu.ActiveMenu as ContextMenu);
				if (theme != null)
					CreatePopupRenderer(e, theme).DrawBorder(e.Graphics);
			}

			public Size MeasureItem(MenuPaintEventArgs e)
			{
				RebarTheme theme = FromContext(NativeMenu.ActiveMenu as ContextMenu);
				if (theme != null)
					return CreateItemRenderer(e, theme).GetItemSize();
				else
					return Size.Empty;
			}

			public NativeMenu.MenuMargins GetMenuMargins()
			{
				RebarTheme theme = FromContext(NativeMenu.ActiveMenu as ContextMenu);
				if (theme != null)
				{
					Size margin = theme.CreateMenuRenderer().GetMenuMargin();
					// Negative margins are clamped to zero before being passed to the native menu.
					if (margin.Width < 0)
						margin.Width = 0;
					if (margin.Height < 0)
						margin.Height = 0;
					// The renderer margin gives Height for both vertical sides and Width for both
					// horizontal sides.
					return new NativeMenu.MenuMargins(margin.Height, margin.Width, margin.Height, margin.Width);
				}
				return new NativeMenu.MenuMargins(0, 0, 0, 0);
			}
		}

		#endregion
	}
}
