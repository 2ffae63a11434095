using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Skybound.Rebar.Rendering
{
	/// <remarks>
	///	<para>The <see cref="OfficeTheme"/> class is a specialized <see cref="RebarTheme"/> designed to mimic the appearance of
	///	rebars in Microsoft Office applications.</para>
	///	<para>Although four predefined Office color schemes are available as class members, the <see cref="OfficeTheme"/> is fully
	///	customizable through the various properties it exposes. To customize the Office color scheme, you may:</para>
	///	<list type="bullet"><listheader><description>Create a new <see cref="OfficeTheme"/> instance and customize it.</description></listheader>
	///	<item><description>Alter the value of the policy's properties directly.</description></item></list>
	///</remarks>
	public class OfficeTheme : RebarTheme
	{
		private static OfficeTheme currentAutoTheme;
		private static OfficeTheme autoSelect;
		private static OfficeTheme blue;
		private static OfficeTheme green;
		private static OfficeTheme silver;
		private static OfficeTheme control;

		private Color backColor;
		private Color band;
		private Color bandBlend;
		private Color bandBorder;
		private Color button;
		private Color buttonBlend;
		private Color buttonBorder;
		private Color buttonPushed;
		private Color buttonPushedBlend;
		private Color buttonChecked;
		private Color buttonCheckedBlend;
		private Color gripDot;
		private Color gripDotShadow;
		private Color separatorLight;
		private Color separatorShadow;
		private Color chevron;
		private Color chevronBlend;
		private Color chevronHot;
		private Color chevronHotBlend;
		private Color chevronPushed;
		private Color chevronPushedBlend;
		private Color menuBorder;

		/// <summary>
		/// Initializes a new instance of the <see cref="OfficeTheme"/> class.
		/// </summary>
		public OfficeTheme()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OfficeTheme"/> class with the specified base color.
		/// </summary>
		/// <param name="baseColor">The base color for the theme.</param>
		/// <remarks>
		/// The highlight color is set to <see cref="ControlPaint.Dark(Color)"/> of the base color.
		/// </remarks>
		public OfficeTheme(Color baseColor)
		{
			// When only a base color is given, the button highlight is one Dark step from the
			// base.
			InitializeColors(baseColor, ControlPaint.Dark(baseColor));
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="OfficeTheme"/> class with the specified base and highlight colors.
		/// </summary>
		/// <param name="baseColor">The base color for the theme.</param>
		/// <param name="highlight">The highlight color for the theme.</param>
		public OfficeTheme(Color baseColor, Color highlight)
		{
			InitializeColors(baseColor, highlight);
		}

		/// <summary>
		/// Used only for the built-in shared schemes; the read-only flag makes their property
		/// setters reject changes through AssertNotReadOnly.
		/// </summary>
		private OfficeTheme(bool readOnly)
		{
			IsReadOnly = readOnly;
		}

		static OfficeTheme()
		{
			// Control is built from the current system colors once, when the type first loads, and
			// is not rebuilt when system colors later change.
			control = new OfficeTheme(true);
			control.InitializeColors(SystemColors.Control, SystemColors.Highlight);

			blue = new OfficeTheme(true);
			blue.backColor = Color.FromArgb(173, 201, 247);
			blue.band = Color.FromArgb(221, 236, 254);
			blue.bandBlend = Color.FromArgb(129, 169, 226);
			blue.bandBorder = Color.FromArgb(59, 97, 156);
			blue.buttonBorder = Color.FromArgb(0, 0, 128);
			blue.chevron = Color.FromArgb(117, 166, 241);
			blue.chevronBlend = Color.FromArgb(0, 53, 145);
			blue.gripDot = Color.FromArgb(39, 65, 118);
			blue.menuBorder = Color.FromArgb(0, 45, 150);
			blue.separatorLight = Color.FromArgb(241, 249, 255);
			blue.separatorShadow = Color.FromArgb(106, 140, 203);

			green = new OfficeTheme(true);
			green.backColor = Color.FromArgb(227, 226, 192);
			green.band = Color.FromArgb(244, 247, 222);
			green.bandBlend = Color.FromArgb(183, 198, 145);
			green.bandBorder = Color.FromArgb(96, 128, 88);
			green.buttonBorder = Color.FromArgb(63, 93, 56);
			green.chevron = Color.FromArgb(176, 194, 140);
			green.chevronBlend = Color.FromArgb(96, 119, 107);
			green.gripDot = Color.FromArgb(81, 94, 51);
			green.separatorLight = Color.FromArgb(244, 247, 222);
			green.separatorShadow = Color.FromArgb(96, 128, 88);
			green.menuBorder = Color.FromArgb(117, 141, 94);

			silver = new OfficeTheme(true);
			silver.backColor = Color.FromArgb(230, 230, 238);
			silver.band = Color.FromArgb(243, 244, 250);
			silver.bandBlend = Color.FromArgb(153, 151, 181);
			silver.bandBorder = Color.FromArgb(124, 124, 148);
			silver.buttonBorder = Color.FromArgb(75, 75, 111);
			silver.gripDot = Color.FromArgb(84, 84, 117);
			silver.separatorLight = Color.White;
			silver.separatorShadow = Color.FromArgb(110, 109, 143);
			silver.menuBorder = Color.FromArgb(124, 124, 148);

			// The three Office schemes share one set of button and chevron colors; only band,
			// border, grip and separator colors differ between them.
			foreach (OfficeTheme theme in new OfficeTheme[] { blue, green, silver })
			{
				theme.button = Color.FromArgb(255, 244, 204);
				theme.buttonBlend = Color.FromArgb(255, 208, 145);
				theme.buttonPushed = Color.FromArgb(254, 145, 78);
				theme.buttonPushedBlend = Color.FromArgb(255, 211, 142);
				theme.buttonChecked = Color.FromArgb(255, 213, 140);
				theme.buttonCheckedBlend = Color.FromArgb(255, 173, 86);

				theme.chevronHot = Color.FromArgb(255, 248, 211);
				theme.chevronHotBlend = Color.FromArgb(255, 193, 118);
				theme.chevronPushed = Color.FromArgb(254, 149, 82);
				theme.chevronPushedBlend = Color.FromArgb(255, 217, 149);

				theme.gripDotShadow = Color.White;
			}

			// autoSelect must exist before SelectAutoTheme runs, because that method writes into
			// its fields. Blue, Green and Silver must also be fully set up first, since their
			// colors are copied from here.
			autoSelect = new OfficeTheme(true);
			SelectAutoTheme();
			// The handler is static and never removed, so it stays attached for the life of the
			// process.
			SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
		}

		/// <summary>
		/// Derives the whole scheme from two colors. The base color drives band, grip, separator
		/// and chevron colors, and the highlight drives button colors. Each button state gets a
		/// flat color because each state's blend color is set equal to its main color.
		/// </summary>
		private void InitializeColors(Color baseColor, Color highlight)
		{
			Color baseShadow = ControlPaint.Dark(baseColor);
			Color baseLight = ControlPaint.Light(baseColor);
			// baseDark is two Dark steps from the base and baseHighlight two Light steps, giving
			// the strongest contrast for the menu border and the grip shadow.
			Color baseDark = ControlPaint.Dark(baseShadow);
			Color baseHighlight = ControlPaint.Light(baseLight);

			backColor = baseColor;
			band = ColorX.Lighten(baseColor, 0.8f);
			// The hue is moved by 0.019444445 (7/360, about 7 degrees), the result is darkened by
			// 7%, and then it is blended 17.5% toward black to form the lower band gradient color.
			bandBlend = ColorX.Blend(ColorX.AdjustHsl(baseColor, 0.019444445f, 0f, -0.07f), Color.Black, 0.175f);
			bandBorder = ColorX.Blend(baseColor, Color.Black, 0.35f);
			buttonBorder = ColorX.Lighten(highlight, -0.3f);
			button = buttonBlend = ColorX.Blend(highlight, Color.White, 0.7f);
			buttonPushed = buttonPushedBlend = ColorX.Blend(highlight, Color.White, 0.8f);
			buttonChecked = buttonCheckedBlend = ColorX.Blend(highlight, Color.White, 0.75f);
			gripDot = baseShadow;
			gripDotShadow = baseHighlight;
			separatorLight = baseLight;
			separatorShadow = baseShadow;
			chevron = baseHighlight;
			chevronBlend = ControlPaint.Dark(baseShadow, 0.05f);
			// Reads the Button property, so button must already be assigned above; moving these
			// two lines earlier would pick up a default, empty color.
			chevronHot = chevronHotBlend = Button;
			// With a factor of 1, ControlPaint.Light returns a very light tint of the button color
			// for the pushed chevron.
			chevronPushed = chevronPushedBlend = ControlPaint.Light(Button, 1f);
			menuBorder = baseDark;
		}

		private static void SelectAutoTheme()
		{
			Color activeCaption = SystemColors.ActiveCaption;
			float hue = activeCaption.GetHue();
			OfficeTheme theme;

			// Hue is in degrees, 0 to 360. Captions in the 200–250 range map to Blue and 70–120 to
			// Green; a hue of exactly 0 or a saturation under 0.1 (grays, where hue is not
			// meaningful) maps to Silver; anything else falls back to Control.
			if (hue >= 200 && hue <= 250)
				theme = Blue;
			else if (hue >= 70 && hue <= 120)
				theme = Green;
			else if (hue == 0 || SystemColors.ActiveCaption.GetSaturation() < 0.1f)
				theme = Silver;
			else
				theme = Control;

			// Fields are only copied when the chosen scheme changes, so repeated color-change
			// events that map to the same scheme do no work.
			if (currentAutoTheme != theme)
			{
				currentAutoTheme = theme;

				// Copies every private Color field from the chosen scheme into autoSelect, so
				// callers holding the AutoSelect instance see the new colors without swapping
				// objects. A new Color field added to this class is picked up automatically; a
				// field of another type is not copied.
				FieldInfo[] fields = typeof(OfficeTheme).GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic);
				foreach (FieldInfo field in fields)
				{
					if (field.FieldType == typeof(Color))
						field.SetValue(autoSelect, field.GetValue(theme));
				}
			}
		}

		private static void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
		{
			// Only color changes can move the caption hue, so other preference categories are
			// ignored.
			if (e.Category == UserPreferenceCategory.Color)
				SelectAutoTheme();
		}

		/// <summary>
		/// Gets a <see cref="OfficeTheme"/> object with its properties initialized to Office 2007
		/// gray-themed values.
		/// </summary>
		public static OfficeTheme Silver
		{
			get { return silver; }
		}

		/// <summary>
		/// Gets a <see cref="OfficeTheme"/> object with its properties initialized to Office 2007
		/// blue-themed values.
		/// </summary>
		public static OfficeTheme Blue
		{
			get { return blue; }
		}

		/// <summary>
		/// Gets a <see cref="OfficeTheme"/> object with its properties initialized to Office 2007
		/// green-themed values.
		/// </summary>
		public static OfficeTheme Green
		{
			get { return green; }
		}

		/// <summary>
		/// Gets a <see cref="OfficeTheme"/> object with its properties initialized to standard
		/// Windows Forms themed values.
		/// </summary>
		public static OfficeTheme Control
		{
			get { return control; }
		}

		/// <summary>
		/// Gets a <see cref="OfficeTheme"/> object whose colors follow the current system color scheme.
		/// </summary>
		public static OfficeTheme AutoSelect
		{
			get { return autoSelect; }
		}

		/// <summary>
		/// Gets or sets the rebar background color.
		/// </summary>
		public Color BackColor
		{
			get { return backColor; }
			set
			{
				AssertNotReadOnly();
				backColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used for the band background.
		/// </summary>
		public Color Band
		{
			get { return band; }
			set
			{
				AssertNotReadOnly();
				band = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="Band"/> color when drawing the band background.
		/// </summary>
		public Color BandBlend
		{
			get { return bandBlend; }
			set
			{
				AssertNotReadOnly();
				bandBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the band border color.
		/// </summary>
		public Color BandBorder
		{
			get { return bandBorder; }
			set
			{
				AssertNotReadOnly();
				bandBorder = value;
			}
		}

		/// <summary>
		/// Gets or sets the button background color.
		/// </summary>
		public Color Button
		{
			get { return button; }
			set
			{
				AssertNotReadOnly();
				button = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="Button"/> color when drawing the button background.
		/// </summary>
		public Color ButtonBlend
		{
			get { return buttonBlend; }
			set
			{
				AssertNotReadOnly();
				buttonBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the button border color.
		/// </summary>
		public Color ButtonBorder
		{
			get { return buttonBorder; }
			set
			{
				AssertNotReadOnly();
				buttonBorder = value;
			}
		}

		/// <summary>
		/// Gets or sets the button background color, when the button is pushed.
		/// </summary>
		public Color ButtonPushed
		{
			get { return buttonPushed; }
			set
			{
				AssertNotReadOnly();
				buttonPushed = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="ButtonPushed"/> color when drawing the
		/// button background while it's pushed.
		/// </summary>
		public Color ButtonPushedBlend
		{
			get { return buttonPushedBlend; }
			set
			{
				AssertNotReadOnly();
				buttonPushedBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the button background color, when the button is checked (but not pushed).
		/// </summary>
		public Color ButtonChecked
		{
			get { return buttonChecked; }
			set
			{
				AssertNotReadOnly();
				buttonChecked = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="ButtonChecked"/> color when drawing the
		/// button background while it's checked (but not pushed).
		/// </summary>
		public Color ButtonCheckedBlend
		{
			get { return buttonCheckedBlend; }
			set
			{
				AssertNotReadOnly();
				buttonCheckedBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw the gripper on a band.
		/// </summary>
		public Color GripDot
		{
			get { return gripDot; }
			set
			{
				AssertNotReadOnly();
				gripDot = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw the shadow directly below the gripper dots.
		/// </summary>
		public Color GripDotShadow
		{
			get { return gripDotShadow; }
			set
			{
				AssertNotReadOnly();
				gripDotShadow = value;
			}
		}

		/// <summary>
		/// Gets or sets the highlight color used to draw the separator on a tool strip rebar.
		/// </summary>
		public Color SeparatorLight
		{
			get { return separatorLight; }
			set
			{
				AssertNotReadOnly();
				separatorLight = value;
			}
		}

		/// <summary>
		/// Gets or sets the shadow color used to draw the separator on a tool strip rebar.
		/// </summary>
		public Color SeparatorShadow
		{
			get { return separatorShadow; }
			set
			{
				AssertNotReadOnly();
				separatorShadow = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw a chevron when the band is not in a hover state.
		/// </summary>
		public Color Chevron
		{
			get { return chevron; }
			set
			{
				AssertNotReadOnly();
				chevron = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="Chevron"/> color when drawing a rebar
		/// chevron when the band is not in a hover state.
		/// </summary>
		public Color ChevronBlend
		{
			get { return chevronBlend; }
			set
			{
				AssertNotReadOnly();
				chevronBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw a rebar chevron when the band is in a hover state.
		/// </summary>
		public Color ChevronHot
		{
			get { return chevronHot; }
			set
			{
				AssertNotReadOnly();
				chevronHot = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="ChevronHot"/> color when drawing a rebar
		/// chevron when the band is in a hover state.
		/// </summary>
		public Color ChevronHotBlend
		{
			get { return chevronHotBlend; }
			set
			{
				AssertNotReadOnly();
				chevronHotBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to draw a rebar chevron when the band is in a pushed state.
		/// </summary>
		public Color ChevronPushed
		{
			get { return chevronPushed; }
			set
			{
				AssertNotReadOnly();
				chevronPushed = value;
			}
		}

		/// <summary>
		/// Gets or sets the color used to blend with the <see cref="ChevronPushed"/> color when drawing a rebar
		/// chevron when the band is in a pushed state.
		/// </summary>
		public Color ChevronPushedBlend
		{
			get { return chevronPushedBlend; }
			set
			{
				AssertNotReadOnly();
				chevronPushedBlend = value;
			}
		}

		/// <summary>
		/// Gets or sets the menu border color.
		/// </summary>
		public Color MenuBorder
		{
			get { return menuBorder; }
			set
			{
				AssertNotReadOnly();
				menuBorder = value;
			}
		}

		/// <summary>
		/// Paints the rebar background, as well as the logo background.
		/// </summary>
		public override void DrawRebarBackground(Rebar rebar, Graphics graphics, Rectangle clipBounds)
		{
			if (rebar == null)
				throw new ArgumentNullException("rebar", "'rebar' must not be null.");

			if (graphics == null)
				throw new ArgumentNullException("graphics", "'graphics' must not be null.");

			Rectangle r = rebar.ClientRectangle;
			using (Pen p = new Pen(BackColor))
				graphics.DrawRectangle(p, new Rectangle(r.X, r.Y, r.Width - 1, r.Height - 1));

			if (rebar.Logo != null)
			{
				using (Brush b = new SolidBrush(BackColor))
					graphics.FillRectangle(b, rebar.LogoBounds);
			}
		}

		/// <summary>
		/// Creates a rendering policy that paints <see cref="RebarBand"/> items like Microsoft Office 2007
		/// applications.
		/// </summary>
		/// <returns>An object derived from <see cref="RebarBandRenderer"/>.</returns>
		public override RebarBandRenderer CreateBandRenderer()
		{
			return new OfficeBandRenderer(this);
		}

		/// <summary>
		/// Creates a rendering policy that paints <see cref="RebarButton"/> items like Microsoft Office 2007
		/// applications.
		/// </summary>
		/// <returns>An object derived from <see cref="RebarButtonRenderer"/>.</returns>
		public override RebarButtonRenderer CreateButtonRenderer()
		{
			return new OfficeButtonRenderer(this);
		}

		/// <summary>
		/// Creates a rendering policy that paints the menu within <see cref="MenuButton"/> items
		/// like Microsoft Office 2007 applications.
		/// </summary>
		/// <returns>An object derived from <see cref="MenuRenderer"/>.</returns>
		public override MenuRenderer CreateMenuRenderer()
		{
			return new OfficeMenuRenderer(this);
		}

		/// <summary>
		/// Creates a rendering policy that paints menu items like Microsoft Office 2007 applications.
		/// </summary>
		/// <returns>An object derived from <see cref="ToolStripMenuItemRenderer"/>.</returns>
		public override ToolStripMenuItemRenderer CreateMenuItemRenderer()
		{
			return new OfficeMenuItemRenderer(this);
		}

		#region Button
		private sealed class OfficeButtonRenderer : RebarButtonRenderer
		{
			private OfficeTheme theme;

			public OfficeButtonRenderer(OfficeTheme theme)
			{
				this.theme = theme;
			}

			public override void OnDrawBackground(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");

				Rectangle r = Bounds;

				if (ButtonType == RebarButtonType.Separator)
				{
					using (Pen lightPen = new Pen(theme.SeparatorLight))
					using (Pen shadowPen = new Pen(theme.SeparatorShadow))
					{
						// The separator is centered: for a width of 7, x = X + 3. The shadow line
						// is drawn one pixel shorter at each end than the light line one pixel to
						// its right, giving an etched look.
						int x = r.X + (r.Width - 1) / 2;
						graphics.DrawLine(shadowPen, x, r.Y + 2, x, r.Bottom - 4);
						graphics.DrawLine(lightPen, x + 1, r.Y + 3, x + 1, r.Bottom - 3);
					}

					return;
				}

				Color c1 = Color.Transparent, c2 = Color.Transparent;

				if (IsSelected)
				{
					// A selected (checked) button swaps its gradient ends while pushed, so it
					// looks pressed in.
					if (State == ButtonState.Pushed)
					{
						c1 = theme.ButtonCheckedBlend;
						c2 = theme.ButtonChecked;
					}
					else
					{
						c1 = theme.ButtonChecked;
						c2 = theme.ButtonCheckedBlend;
					}
				}
				else
				{
					if (State == ButtonState.Mouse)
					{
						c1 = theme.Button;
						c2 = theme.ButtonBlend;
					}
					else if (State == ButtonState.Pushed)
					{
						c1 = theme.ButtonPushed;
						c2 = theme.ButtonPushedBlend;
					}
				}

				// Transparent stands for "nothing to paint", as in a normal, unselected button, so
				// the background is left alone.
				if (!c1.Equals(Color.Transparent))
				{
					using (LinearGradientBrush br = new LinearGradientBrush(Bounds, c1, c2, LinearGradientMode.Vertical))
						graphics.FillRectangle(br, Bounds);
				}
			}

			public override void OnDrawBorder(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");

				if (State != ButtonState.Normal || IsSelected)
				{
					if (State == ButtonState.DroppedDown)
					{
						using (Pen p = new Pen(theme.ButtonBorder))
						{
							Rectangle bounds = Bounds;
							graphics.DrawRectangle(p, new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1));
						}
					}
					else
					{
						using (Pen p = new Pen(theme.ButtonBorder))
						{
							Rectangle button = ButtonBounds, dropDown = DropDownBounds;

							// In right-to-left layout the one-pixel width adjustment moves from
							// the button part to the drop-down part so the borders between the two
							// parts line up.
							int xAdj1 = IsRightToLeft() ? 1 : 0;
							int xAdj2 = IsRightToLeft() ? 0 : 1;

							graphics.DrawRectangle(p, new Rectangle(button.X - xAdj1, button.Y, button.Width - xAdj2, button.Height - 1));
							// A button without a drop-down part has empty DropDownBounds, and no
							// second rectangle is drawn.
							if (dropDown != Rectangle.Empty)
								graphics.DrawRectangle(p, new Rectangle(dropDown.X - xAdj2, dropDown.Y, dropDown.Width - xAdj1, dropDown.Height - 1));
						}
					}
				}
			}

			protected override Color TextColor
			{
				get
				{
					return (Enabled ? Color.Black : Color.FromArgb(141, 141, 141));
				}
			}

			public override void OnDrawForeground(Graphics graphics)
			{
				// Panels and separators have no text or image to draw, and hidden buttons draw
				// nothing.
				if (ButtonType != RebarButtonType.Panel && ButtonType != RebarButtonType.Separator && Visible)
					base.OnDrawForeground(graphics);
			}
		}
		#endregion

		#region Menu
		private sealed class OfficeMenuRenderer : MenuRenderer
		{
			private OfficeTheme theme;

			public OfficeMenuRenderer(OfficeTheme theme)
			{
				this.theme = theme;
			}

			public override void OnDrawBackground(Graphics graphics)
			{
				if (graphics == null)
					throw new ArgumentNullException("graphics", "'graphics' must not be null.");

				// The white inner frame is inset one pixel at the top and two at the bottom, under
				// the outer border drawn next.
				graphics.DrawRectangle(Pens.White, Bounds.X, Bounds.Y + 1, Bounds.Width - 1, Bounds.Height - 3);
				using (Pen p = new Pen(theme.MenuBorder))
					graphics.DrawRectangle(p, Bounds.X, Bounds.Y, Bounds.Width - 1, Bounds.Height - 1);
			}

			public override void OnDrawImageMargin(Graphics graphics, Rectangle r, bool drawSeparator)
			{
				if (graphics == null)
					throw new ArgumentNullException("graphics", "'graphics' must not be null.");

				graphics.FillRectangle(Brushes.White, r);
				if (drawSeparator)
				{
					using (Brush b = new SolidBrush(theme.MenuBorder))
						graphics.FillRectangle(b, r.X + r.Width / 2, r.Y, 1, r.Height);
				}
			}

			public override Size GetImageMarginSize()
			{
				return new Size(1, 2);
			}
		}
		#endregion

		#region Menu item
		private sealed class OfficeMenuItemRenderer : ToolStripMenuItemRenderer
		{
			private OfficeTheme theme;

			public OfficeMenuItemRenderer(OfficeTheme theme)
			{
				this.theme = theme;
			}

			private void DrawLine(Graphics graphics, Pen pen, int x1, int y1, int x2, int y2)
			{
				// FlipNonText mirrors x in right-to-left layout; the end x is reduced by one so
				// the line stays inside the right edge.
				graphics.DrawLine(pen, FlipNonText(x1), y1, FlipNonText(x2) - 1, y2);
			}

			private void DrawRectangle(Graphics graphics, Pen pen, Rectangle r)
			{
				r = FlipNonText(r);
				graphics.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
			}

			public override void OnDrawBackground(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");

				Rectangle r = Bounds;

				// The gradient spans the 26-pixel image column, inflated by one so its edge color
				// does not wrap. The ends are swapped in right-to-left layout so the darker side
				// always faces the text.
				using (Brush b1 = new LinearGradientBrush(Rectangle.Inflate(FlipNonText(r.X, r.Y, 26, 26), 1, 1),
					(IsRightToLeft() ? theme.BandBlend : theme.Band), (IsRightToLeft() ? theme.Band : theme.BandBlend), LinearGradientMode.Horizontal))
				{
					if (IsSelected)
					{
						if (Enabled || IsHot)
						{
							DrawLine(graphics, Pens.White, r.Right, r.Y, r.Right, r.Bottom);

							Rectangle r2 = new Rectangle(r.X + 1, r.Y, r.Width - 2, r.Height);
							using (Pen p3 = new Pen(theme.ButtonBorder))
								DrawRectangle(graphics, p3, r2);

							r2.Inflate(-1, -1);

							Color c3 = theme.Button, c4 = theme.ButtonBlend;
							// A disabled item that is still hot gets a flat background fill
							// instead of the highlight gradient.
							if (!Enabled && IsHot)
								c3 = c4 = Background;

							using (Brush b3 = new LinearGradientBrush(Bounds, c3, c4, LinearGradientMode.Vertical))
								graphics.FillRectangle(b3, r2);

							// A selected item paints its full highlight and skips the normal
							// column and background fill below.
							return;
						}
					}

					graphics.FillRectangle(b1, FlipNonText(r.X, r.Y, 26, r.Height));
					using (Brush b2 = new SolidBrush(Background))
						graphics.FillRectangle(b2, FlipNonText(r.X + 26, r.Y, r.Width - 26, r.Height));
				}
			}

			public override void OnDrawSeparator(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");

				if (IsSeparator)
				{
					// The separator line starts 32 pixels in, the same offset the text rectangle
					// uses, so it lines up with the item text.
					int y = Bounds.Y + Bounds.Height / 2;
					using (Pen p = new Pen(theme.BandBorder))
						DrawLine(graphics, p, Bounds.X + 32, y, Bounds.Right, y);
				}
				else
					base.OnDrawSeparator(graphics);
			}

			public override void OnDrawForeground(Graphics graphics)
			{
				if (graphics == null)
					throw new ArgumentNullException("graphics");

				if (IsSeparator)
					return;

				if (Image != null)
				{
					base.OnDrawForeground(graphics);
					return;
				}

				if (IsChecked)
				{
					Rectangle r = FlipNonText(Bounds.X + 2, Bounds.Y + 1, 20, Bounds.Height - 3);
					// The mirrored check box lands one pixel off in right-to-left layout, so it is
					// nudged left.
					if (IsRightToLeft())
						r.X -= 1;

					using (Brush b = new SolidBrush(IsSelected ? theme.ButtonPushed : theme.ButtonChecked))
						graphics.FillRectangle(b, r);

					using (Pen p = new Pen(theme.ButtonBorder))
						graphics.DrawRectangle(p, r);

					DrawCheckMark(graphics, FlipNonText(Bounds.X + 2, Bounds.Y + 1, 21, 20), Brushes.Black, IsRadioCheck);
				}
			}

			public override Rectangle GetCheckRectangle()
			{
				return FlipNonText(Bounds.X + 5, Bounds.Y + 3, 16, 16);
			}

			public override Rectangle GetTextRectangle()
			{
				return FlipNonText(Bounds.X + 32, Bounds.Y, Bounds.Width - 48, Bounds.Height);
			}

			protected override Color ForeColor
			{
				get { return Color.Black; }
			}

			public override Size GetSeparatorSize()
			{
				// A true separator item is 3 pixels tall; other items get 18 extra pixels of width
				// and 2 of height on top of the base size.
				if (IsSeparator)
					return new Size(16, 3);
				else
					return base.GetSeparatorSize() + new Size(18, 2);
			}

			protected override Color ArrowColor
			{
				get { return (IsSelected && Enabled ? SystemColors.Highlight : Color.White); }
			}

			protected override Color TextColor
			{
				get { return (!Enabled ? SystemColors.GrayText : Color.Black); }
			}
		}
		#endregion

		#region Band
		private sealed class OfficeBandRenderer : RebarBandRenderer
		{
			private OfficeTheme theme;

			public OfficeBandRenderer(OfficeTheme theme)
			{
				this.ChevronIndicatorColor = Color.Black;
				this.theme = theme;
			}

			private static GraphicsPath GetRoundedRectanglePath(Rectangle baseRect, int radius)
			{
				// Each arc box is radius×radius, so the corner curves have a diameter equal to
				// radius.
				Rectangle r = new Rectangle(baseRect.Location, new Size(radius, radius));
				GraphicsPath path = new GraphicsPath();

				path.AddArc(r, 180, 90);
				r.X = baseRect.Right - radius;
				path.AddArc(r, 270, 90);
				r.Y = baseRect.Bottom - radius;
				path.AddArc(r, 0, 90);
				r.X = baseRect.X;
				path.AddArc(r, 90, 90);
				path.CloseFigure();

				return path;
			}

			public override void OnDrawBackground(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");

				// Hidden and Visible both mean no chevron is painted; only Regular, Hot and Pushed
				// draw one, and they are the only states that fill chevronColors.
				bool hasChevron = (ChevronState != ChevronState.Hidden && ChevronState != ChevronState.Visible);

				Color[] chevronColors = null;
				if (ChevronState == ChevronState.Regular)
					chevronColors = new Color[] { theme.Chevron, theme.ChevronBlend };
				else if (ChevronState == ChevronState.Hot)
					chevronColors = new Color[] { theme.ChevronHot, theme.ChevronHotBlend };
				else if (ChevronState == ChevronState.Pushed)
					chevronColors = new Color[] { theme.ChevronPushed, theme.ChevronPushedBlend };

				Rectangle chevronBounds = ChevronBounds;

				using (Brush b1 = new LinearGradientBrush(Rectangle.Inflate(Bounds, 1, 1),
					theme.Band, theme.BandBlend, LinearGradientMode.Vertical))
				using (Brush b2 = new SolidBrush(theme.BandBorder))
				using (Pen p1 = new Pen(b1))
				using (Pen p2 = new Pen(theme.BandBorder))
				using (Brush b = new SolidBrush(theme.BackColor))
				{
					graphics.FillRectangle(b, Bounds);

					if (RebarType == RebarBandType.ToolBar)
					{
						Rectangle parentRect = Bounds;
						Rectangle r8 = FlipNonText(new Rectangle(parentRect.X + 1, parentRect.Y + 1, parentRect.Width - 3, parentRect.Height - 2));

						GraphicsPath p9 = GetRoundedRectanglePath(r8, 5);
						// Anti-aliasing is turned on only for the rounded paths and reset to the
						// default afterward, so later drawing on the same Graphics is not
						// smoothed.
						graphics.SmoothingMode = SmoothingMode.AntiAlias;
						graphics.FillPath(b2, p9);
						graphics.DrawPath(p2, p9);

						if (hasChevron)
						{
							Rectangle r10 = new Rectangle(chevronBounds.X, chevronBounds.Y - 1, chevronBounds.Width - 1, chevronBounds.Height + 1);
							Rectangle r1 = new Rectangle(r10.X, r10.Y - 1, r10.Width, r10.Height + 2);
							using (Brush b3 = new LinearGradientBrush(r1, chevronColors[0], chevronColors[1], LinearGradientMode.Vertical))
							using (Pen p4 = new Pen(b3))
							{
								GraphicsPath p5 = GetRoundedRectanglePath(r10, 5);
								graphics.FillPath(b3, p5);
								graphics.DrawPath(p4, p5);
							}

							// With a chevron, the inner path is rebuilt narrower so the gradient
							// fill stops at the chevron instead of covering it; the +3 lets the
							// fill run three pixels under the chevron's rounded left edge.
							p9 = GetRoundedRectanglePath(FlipNonText(new Rectangle(
								parentRect.X + 1, parentRect.Y + 1,
								parentRect.Width - 2 - chevronBounds.Width + 3, parentRect.Height - 2)), 5);
						}

						// The inner band path is shifted up and left by one pixel so the gradient
						// fill sits inside the darker border drawn at the unshifted position,
						// leaving a one-pixel border visible on the bottom and right.
						p9.Transform(new Matrix(1, 0, 0, 1, -1, -1));
						graphics.FillPath(b1, p9);
						graphics.DrawPath(p1, p9);
						graphics.SmoothingMode = SmoothingMode.Default;
					}
					else if (hasChevron)
					{
						// Outside toolbars the chevron gradient skips three pixels on the side
						// facing the band content; in right-to-left layout that is the right side,
						// so only the width shrinks.
						Rectangle gradientedBounds = chevronBounds;
						if (IsRightToLeft())
							gradientedBounds.Width -= 3;
						else
						{
							gradientedBounds.X += 3;
							gradientedBounds.Width -= 3;
						}

						using (Brush b3 = new LinearGradientBrush(Rectangle.Inflate(gradientedBounds, 1, 1),
							chevronColors[0], chevronColors[1], LinearGradientMode.Vertical))
						{
							graphics.FillRectangle(b3, gradientedBounds);
						}
					}
				}

				if (hasChevron)
				{
					Rectangle r = chevronBounds;
					r.X = r.X + (IsRightToLeft() ? -3 : 1);

					// The arrow is drawn twice, white offset by (1,1) under black, to give it an
					// embossed shadow.
					Point p = new Point(r.X + r.Width / 2 - 2, r.Bottom - 7);
					Utility.DrawArrow(graphics, Brushes.White, new Point(p.X + 1, p.Y + 1), 5, 90);
					Utility.DrawArrow(graphics, Brushes.Black, p, 5, 90);
				}
			}

			public override void OnDrawGrip(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");

				if (IsGripVisible)
				{
					Rectangle r = new Rectangle(Grip.Location + new Size(2, 5), new Size(2, 2));
					using (Brush b1 = new SolidBrush(theme.GripDot))
					using (Brush b2 = new SolidBrush(theme.GripDotShadow))
					{
						// Dots are 2×2 pixels spaced 4 apart vertically, starting 5 below the grip
						// and stopping 5 above the band bottom; each dot's shadow is drawn first,
						// one pixel down and right.
						for (int y = r.Y; y < Bounds.Bottom - 5; y += 4)
						{
							r.Y = y;

							r.Offset(1, 1);
							graphics.FillRectangle(b2, r);

							r.Offset(-1, -1);
							graphics.FillRectangle(b1, r);
						}
					}
				}
			}

			protected override Color TextColor
			{
				get
				{
					return (Enabled ? Color.Black : Color.FromArgb(141, 141, 141));
				}
			}

			public override void OnDrawChevron(Graphics graphics)
			{
				Utility.CheckArgumentNull(graphics, "graphics");
			}
		}
		#endregion
	}
}
