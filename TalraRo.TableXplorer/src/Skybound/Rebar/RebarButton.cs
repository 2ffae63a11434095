using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Reflection;
using Skybound.Drawing;
using Skybound.Drawing.Tools;

namespace Skybound.Rebar
{
	/// <summary>
	/// Represents a toolbar button on a <see cref="RebarBand"/> object.
	/// </summary>
	[TypeConverter(typeof(RebarButtonConverter))]
	[DesignTimeVisible(false)]
	public class RebarButton : ICustomTypeDescriptor
	{
		#region Fields

		private string name;
		private bool visible = true;
		private string text = string.Empty;
		private bool textSelective = false;
		private bool textVisible;
		private Image image;
		private Image largeImage;
		private bool enabled = true;
		private int width;
		private ContextMenu menu;
		private RebarButtonType buttonType = RebarButtonType.Push;
		private string toolTipText;
		private Control child;
		private ChildEdgePadding childPadding;
		private bool spring = false;
		private object tag = null;
		private Rectangle bounds;
		private Rectangle _currentDropDown;
		private RebarBand band;
		private ControlState _state = ControlState.Normal;
		private Menu activeMenu;
		private bool _checked = false;

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarButton"/> class.
		/// </summary>
		public RebarButton()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarButton"/> class.
		/// </summary>
		/// <param name="buttonType">A <see cref="RebarButtonType"/> that describes the type of the new <see cref="RebarButton"/>.</param>
		/// <param name="name">The Name of the new RebarButton.</param>
		public RebarButton(string name, RebarButtonType buttonType)
		{
			this.ButtonType = buttonType;
			Name = name;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarButton"/> class.
		/// </summary>
		/// <param name="text">The text displayed on the new button.</param>
		/// <param name="name">The Name of the new RebarButton.</param>
		/// <param name="image">The <see cref="Image"/> displayed on the new button.</param>
		/// <param name="enabled">Whether the button shows as disabled.</param>
		/// <param name="buttonType">A <see cref="RebarButtonType"/> that describes the type of the new <see cref="RebarButton"/>.</param>
		public RebarButton(string name, string text, Image image, bool enabled, RebarButtonType buttonType)
		{
			this.ButtonType = buttonType;
			Name = name;
			this.text = text;
			this.image = image;
			this.enabled = enabled;
			// A button with no image shows its text by default, so it never renders empty.
			textVisible = (this.image == null);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarButton"/> class.
		/// </summary>
		/// <param name="child">The child control to attach to the new <see cref="RebarButton"/>.</param>
		/// <param name="name">The Name of the new RebarButton.</param>
		/// <param name="width">The width of the new RebarButton.</param>
		/// <param name="spring">Whether the RebarButton expands to fill available space.</param>
		public RebarButton(string name, Control child, bool spring, int width)
			: this(name, string.Empty, null, true, RebarButtonType.Panel)
		{
			this.width = width;
			this.spring = spring;
			Child = child;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarButton"/> class.
		/// </summary>
		/// <param name="text">The text displayed on the new button.</param>
		/// <param name="name">The Name of the new RebarButton.</param>
		/// <param name="image">The <see cref="Image"/> displayed on the new button.</param>
		/// <param name="enabled">Whether the button shows as disabled.</param>
		/// <param name="buttonType">A <see cref="RebarButtonType"/> that describes the type of the new <see cref="RebarButton"/>.</param>
		/// <param name="menu">An associated <see cref="ContextMenu"/> to be attached to the new button (only applies to Menu or MenuOrPush buttons).</param>
		public RebarButton(string name, string text, Image image, bool enabled, RebarButtonType buttonType, ContextMenu menu)
			: this(name, text, image, enabled, buttonType)
		{
			this.menu = menu;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RebarButton"/> class.
		/// </summary>
		/// <param name="text">The text displayed on the new button.</param>
		/// <param name="name">The Name of the new RebarButton.</param>
		/// <param name="image">The <see cref="Image"/> displayed on the new button.</param>
		/// <param name="enabled">Whether the button shows as disabled.</param>
		/// <param name="buttonType">A <see cref="RebarButtonType"/> that describes the type of the new <see cref="RebarButton"/>.</param>
		/// <param name="isChecked">The checked state of the new button (applies to Toggle and Group buttons only).</param>
		public RebarButton(string name, string text, Image image, bool enabled, RebarButtonType buttonType, bool isChecked)
			: this(name, text, image, enabled, buttonType)
		{
			this._checked = isChecked;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the name of this <see cref="RebarButton"/>.
		/// </summary>
		[Category("Design")]
		[Description("The name used to identify this button in code.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Name
		{
			get
			{
				// Name never returns null, so callers such as the Text setter can read Name.Length
				// directly.
				if (this.name != null)
				{
					return this.name;
				}

				return string.Empty;
			}

			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Gets or sets whether this <see cref="RebarButton"/> is visible.
		/// </summary>
		[DefaultValue(true)]
		[Description("Whether the button is visible.")]
		[Category("Behavior")]
		public bool Visible
		{
			get
			{
				return this.visible;
			}

			set
			{
				if (this.visible != value)
				{
					this.visible = value;

					if (Child != null)
					{
						Child.Visible = this.visible;
					}

					GetToolbarForSizing();
					BecomeDirty();
				}
			}
		}

		/// <summary>
		/// Only vertical bands rearrange immediately when visibility or enablement changes.
		/// </summary>
		private void GetToolbarForSizing()
		{
			if ((Band != null) && (Band.GetToolBar() != null) && (Band.BandType == BandType.Vertical))
			{
				(Band.GetToolBar() as ChevronToolBar).ArrangeAgain();
			}
		}

		/// <summary>
		/// Gets or sets the text that is displayed on this <see cref="RebarButton"/>.
		/// </summary>
		[Description("The text displayed on the button.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Category("Appearance")]
		[DefaultValue("")]
		[Localizable(true)]
		public string Text
		{
			get
			{
				return this.text;
			}
			set
			{
				if (value == null)
				{
					value = string.Empty;
				}

				if (this.text != value)
				{
					// While the Rebar is migrating buttons, an unnamed button takes its name from
					// the text with ampersands, ellipses and spaces removed. For example, "&Save
					// As..." gives "SaveAs".
					if ((Band != null) && (Band.Parent != null) && Band.Parent.GetMigrateButtons() && (this.Name.Length == 0))
					{
						Name = value.Replace("&", string.Empty).Replace("...", string.Empty).Replace(" ", string.Empty);
					}

					this.text = value;
					this.BecomeDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text is visible on this <see cref="RebarButton"/>.
		/// </summary>
		[Localizable(true)]
		[Description("Whether the button's text is currenly visible on the button.")]
		[Category("Appearance")]
		public bool TextVisible
		{
			// Text is always shown on vertical bands, whatever the stored flag holds.
			get { return (Band != null && Band.BandType == BandType.Vertical) || textVisible; }
			set
			{
				// On a vertical band the stored flag is forced to true, so it stays true after the
				// band changes.
				if (Band != null && Band.BandType == BandType.Vertical)
				{
					value = true;
				}
				if (textVisible != value)
				{
					textVisible = value;
					BecomeDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the text of this <see cref="RebarButton"/> is displayed selectively.
		/// </summary>
		[Category("Appearance")]
		[Localizable(true)]
		[DefaultValue(false)]
		public bool TextSelective
		{
			get { return textSelective; }
			set { this.textSelective = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="Image"/> displayed on the <see cref="RebarButton"/> when the <see cref="RebarBand.UseLargeImages"/> property is set to false.
		/// </summary>
		[Description("The Image displayed on the button when the UseImages property of the band is set to false.")]
		[Category("Appearance")]
		[Editor(typeof(ImageEditor), typeof(UITypeEditor))]
		[DefaultValue(null)]
		[Localizable(true)]
		public Image Image
		{
			get
			{
				return this.image;
			}
			set
			{
				if (this.image != value)
				{
					this.image = value;

					// A repaint is requested only when the changed image is the one the band
					// currently draws; LargeImage does the converse.
					if ((Band != null) && (!Band.UseLargeImages))
					{
						BecomeDirty();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="Image"/> displayed on the <see cref="RebarButton"/> when the <see cref="RebarBand.UseLargeImages"/> property is set to true.
		/// </summary>
		[Category("Appearance")]
		[Editor(typeof(ImageEditor), typeof(UITypeEditor))]
		[Localizable(true)]
		[Description("The Image displayed on the button when the UseImages property of the band is set to true.")]
		[DefaultValue(null)]
		public Image LargeImage
		{
			get
			{
				return this.largeImage;
			}
			set
			{
				if (this.largeImage != value)
				{
					this.largeImage = value;

					if ((Band != null) && Band.UseLargeImages)
					{
						BecomeDirty();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the <see cref="RebarButton"/> is enabled.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Whether the button is enabled.")]
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				if (this.enabled != value)
				{
					this.enabled = value;

					// Disabling drops any hot or pressed state.
					if (!this.enabled)
					{
						SetState(ControlState.Normal);
					}
					else if (Band != null)
					{
						// When re-enabled, the button becomes Hot at once if the pointer is
						// already over it, so it does not wait for the next mouse move to
						// highlight.
						if (Band.Parent != null && Band.Parent.Enabled)
						{
							if (Band.Parent.RectangleToScreen(Bounds).Contains(Control.MousePosition))
							{
								SetState(ControlState.Hot);
							}
						}
					}

					GetToolbarForSizing();
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the button displays as checked.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Whether the button is in a checked state.")]
		public bool Checked
		{
			get
			{
				return _checked;
			}
			set
			{
				if (this._checked != value)
				{
					this._checked = value;
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of this <see cref="RebarButton"/>.
		/// </summary>
		[Category("Panel Properties")]
		[Description("The width of the button (only applies when ButtonType is Panel).")]
		public int Width
		{
			get
			{
				return width;
			}
			set
			{
				if (this.width != value)
				{
					this.width = value;
					BecomeDirty();
				}
			}
		}

		/// <summary>
		/// Determines if the Width property should be serialized at designtime.
		/// </summary>
		/// <returns></returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual bool ShouldSerializeWidth()
		{
			// The default width depends on ButtonType, so a fixed DefaultValue attribute cannot be
			// used. Width is written to the designer only when it differs from 100 for a Panel or
			// 0 otherwise.
			return (Width != (ButtonType == RebarButtonType.Panel ? 100 : 0));
		}

		/// <summary>
		/// Resets the Width property back to its default value based on the button type specified.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ResetWidth()
		{
			width = (ButtonType == RebarButtonType.Panel ? 100 : 0);
		}

		/// <summary>
		/// Gets or sets the <see cref="ContextMenu"/> to display when the <see cref="RebarButton"/>'s drop down button is clicked (only applies when the ButtonType is Menu or MenuOrPush).
		/// </summary>
		[DefaultValue(null)]
		[Category("Behavior")]
		[Description("The ContextMenu associated with this button.")]
		public ContextMenu Menu
		{
			get
			{
				return menu;
			}
			set
			{
				menu = value;
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="RebarButtonType"/> that describes the type of this <see cref="RebarButton"/>.
		/// </summary>
		/// <value>The button type.</value>
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("A value that determines the type of this button.")]
		public RebarButtonType ButtonType
		{
			get
			{
				return buttonType;
			}
			set
			{
				if (!Enum.IsDefined(typeof(RebarButtonType), value))
				{
					throw new InvalidEnumArgumentException("ButtonType", (int)value, typeof(RebarButtonType));
				}

				// A vertical band only holds Menu buttons, so any requested type is replaced
				// there. This check comes after the enum validation, so an undefined value still
				// throws.
				if (Band != null && Band.BandType == BandType.Vertical)
				{
					value = RebarButtonType.Menu;
				}

				if (this.buttonType != value)
				{
					// Width defaults follow the type: a Panel starts 100 wide, other types 0. The
					// width is swapped only while it still holds the other type's default, so a
					// custom width survives a type change.
					if (value == RebarButtonType.Panel && this.Width == 0)
					{
						width = 100;
					}
					else if (value != RebarButtonType.Panel && this.Width == 100)
					{
						width = 0;
					}

					this.buttonType = value;

					BecomeDirty();
				}
			}
		}

		/// <summary>
		/// Gets or sets the tool tip text displayed on this <see cref="RebarButton"/>.
		/// </summary>
		[DefaultValue("")]
		[Category("Appearance")]
		[Localizable(true)]
		[Description("The tool tip displayed when the mouse hovers over the button.")]
		public string ToolTipText
		{
			get
			{
				// ToolTipText never returns null; an unset tip reads as an empty string.
				if (this.toolTipText != null)
				{
					return this.toolTipText;
				}

				return string.Empty;
			}
			set
			{
				this.toolTipText = value;
			}
		}

		/// <summary>
		/// Gets or sets the child <see cref="Control"/> that is contained within this <see cref="RebarButton"/> when the <see cref="ButtonType"/> of this <see cref="RebarButton"/> is Panel.
		/// </summary>
		[Description("The Control that acts as the child control of this button if it is a panel.")]
		[Category("Panel Properties")]
		[DefaultValue(null)]
		[TypeConverter(typeof(RebarControlConverter))]
		public Control Child
		{
			get
			{
				// Child reads as null for any type other than Panel, even when a control was
				// assigned, so every sizing and parenting path ignores it.
				if (ButtonType != RebarButtonType.Panel)
				{
					return null;
				}

				return this.child;
			}
			set
			{
				// Rebars and Forms are rejected because they cannot be hosted inside a button on a
				// Rebar.
				if (value is Rebar)
				{
					throw new InvalidOperationException("Cannot add a Rebar control to a Rebar.");
				}

				if (value is Form)
				{
					throw new InvalidOperationException("Cannot add a Form to a Rebar.");
				}

				if (value != null)
				{
					// Docking is cleared because the button places the child through explicit
					// bounds, and a docked control would override them.
					if (value.Dock != DockStyle.None)
					{
						value.Dock = DockStyle.None;
					}
				}

				if (this.child != value)
				{
					if ((this.child != null) && (this.child.Region != null))
					{
						ResetChildRegion();
					}

					// The new child is recorded in the button-to-control map rather than in the
					// field here; the field is filled in through ChildHandleAssigned.
					RebarButtonControlMap.AddButtonControlMapping(this, value);
					SizeChildControl();
				}
			}
		}

		/// <summary>
		/// Gets or sets the padding that positions the child control within the button.
		/// </summary>
		[Localizable(true)]
		[TypeConverter(typeof(RebarButton.ChildEdgePaddingConverter))]
		[Description("The Control that acts as the child control of this button if it is a panel.")]
		[Category("Panel Properties")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RebarButton.ChildEdgePadding ChildPadding
		{
			get
			{
				if (childPadding == null)
				{
					childPadding = new RebarButton.ChildEdgePadding(this);
				}

				return childPadding;
			}
		}

		internal void SizeChildControl()
		{
			// Sizing waits until the button is in a band that is in a row and has a child. The
			// mapping is re-added when missing so the child stays linked after the button moves.
			if (!(Band == null || Band.Row == null || Child == null))
			{
				if (!RebarButtonControlMap.HasMapping(this, Child))
				{
					RebarButtonControlMap.AddButtonControlMapping(this, Child);
				}

				SizeChildControl(Bounds);
			}
		}

		private void SizeChildControl(Rectangle bounds)
		{
			// Empty bounds mean the button has not been laid out yet, so the child is not moved.
			if (Child != null && bounds != Rectangle.Empty && Band != null)
			{
				// Padding is applied only once ChildPadding has been read at least once, since
				// that getter creates the object; a button whose padding was never touched keeps
				// the full bounds.
				if (childPadding != null & Band.Parent != null)
				{
					ChildPadding.Apply(ref bounds, Band.Parent.RightToLeft == RightToLeft.Yes);
				}

				if (Child.Bounds != bounds)
				{
					// Height is set before the full bounds so a control that fixes its own height
					// (a ComboBox, for example) can refuse it; the check below then detects that.
					Child.Height = bounds.Height;

					if (Child.Height != bounds.Height)
					{
						// Centres a child that kept its own height. For example, bounds 30 high
						// and a child that stays 21 high move Y down by (30 - 21) / 2 = 4.
						bounds.Y = bounds.Y + (bounds.Height - Child.Height) / 2;
						Child.Bounds = bounds;
					}
					else
					{
						Child.Bounds = bounds;
					}

					if (Child is ComboBox && Band.Parent.GetToolBarForm() != null)
					{
						Child.Invalidate();
					}
				}

				Rectangle intersection = bounds;
				Rectangle rebarBounds = Band.Bounds;
				bool rtl = Band.Parent.RightToLeft == RightToLeft.Yes;

				// When the toolbar shows an overflow button on a real side, a strip one
				// vertical-scroll-bar wide is kept clear of children. In right-to-left layout that
				// strip is on the left, so X shifts as well.
				if (Band.GetToolBar().GetOverflowButtonSide() != ButtonSide.None && Band.GetToolBar().GetOverflowButtonSide() != ButtonSide.Padding)
				{
					rebarBounds.Width -= SystemMetrics.GetVerticalScrollBarWidth();

					if (rtl)
					{
						rebarBounds.X += SystemMetrics.GetVerticalScrollBarWidth();
					}
				}

				// The intersection is the part of the child that lies inside the usable band area;
				// it drives whether the child is hidden, clipped or shown whole.
				intersection.Intersect(rebarBounds);

				// Are we removing an entire child control?
				if (intersection.Width == 0)
				{
					if (Child.Visible)
					{
						Child.Visible = false;

						// Remove existing region.
						ResetChildRegion();
					}
				}
				else
				{
					// A clipping region is needed only when part of the child falls outside the
					// band. A fully inside child gets no region, so the old one must be removed
					// first in either case.
					bool setRegion = (intersection.Width < bounds.Width);

					// Remove existing region.
					ResetChildRegion();

					if (setRegion)
					{
						// A Region is in the child's own coordinates, so the intersection is moved
						// from parent coordinates to the child's origin.
						intersection.Offset(-bounds.X, -bounds.Y);
						// One pixel is trimmed from the clipped edge. In right-to-left layout the
						// clipped edge is on the left, so the start moves right by the same pixel.
						intersection.Width -= 1;

						if (rtl)
						{
							intersection.X += 1;
						}

						// Create updated region based on intersection.
						Child.Region = new Region(intersection);
					}

					if (!Child.Visible)
					{
						Child.Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// The region is detached from the child before it is disposed, so the control never holds
		/// a disposed Region.
		/// </summary>
		private void ResetChildRegion()
		{
			if (this.child != null && this.child.Region != null)
			{
				Region oldRegion = this.child.Region;
				this.child.Region = null;
				oldRegion.Dispose();
			}
		}

		internal void ChildHandleAssigned(Control value)
		{
			child = value;
		}

		/// <summary>
		/// Gets or sets whether the width of the child control is dynamically resized when the toolbar is resized.
		/// </summary>
		[Category("Panel Properties")]
		[DefaultValue(false)]
		[Description("Whether this item should expand to fill the maximum available width (only applies to Panel buttons).")]
		public bool Spring
		{
			get
			{
				if (ButtonType != RebarButtonType.Panel)
				{
					return false;
				}

				return spring;
			}
			set
			{
				this.spring = value;
			}
		}

		/// <summary>
		/// Gets or sets an arbitrary object value that can be used to store custom information about this button.
		/// </summary>
		/// <value>The tag.</value>
		[DefaultValue(null)]
		[Browsable(false)]
		public object Tag
		{
			get
			{
				return this.tag;
			}
			set
			{
				this.tag = value;
			}
		}

		/// <summary>
		/// Loads an icon from a stream and displays it on the button as a large image and a small image.
		/// </summary>
		/// <param name="stream">The data stream from which to load the icon.</param>
		/// <param name="smallSize">The size of the small icon to load, or Size.Empty to skip the small image.</param>
		/// <param name="largeSize">The size of the large icon to load, or Size.Empty to skip the large image.</param>
		/// <param name="colorDepth">The color depth of the image to load.</param>
		public void LoadIconImage(Stream stream, Size smallSize, Size largeSize, ColorDepth colorDepth)
		{
			IconContainer iconContainer = new IconContainer(stream);

			// The large image is loaded first; Size.Empty for either size skips that image and
			// leaves the current one unchanged.
			if (largeSize != Size.Empty)
			{
				this.LargeImage = iconContainer.GetBestIcon(new ToolBarIconSize(largeSize, colorDepth));
			}

			if (smallSize != Size.Empty)
			{
				this.Image = iconContainer.GetBestIcon(new ToolBarIconSize(smallSize, colorDepth));
			}
		}

		/// <summary>
		/// Loads an icon from a stream and displays it on the button as a small image.
		/// </summary>
		/// <param name="stream">The data stream from which to load the icon.</param>
		/// <param name="smallSize">The size of the small icon to load.</param>
		public void LoadIconImage(Stream stream, Size smallSize)
		{
			this.Image = new IconContainer(stream).GetBestIcon(smallSize);
		}

		/// <summary>
		/// Gets the size of the <see cref="RebarButton"/>.
		/// </summary>
		[Browsable(false)]
		public Rectangle Bounds
		{
			get
			{
				return this.bounds;
			}
		}

		/// <summary>
		/// Sets the bounds of this button and resizes the child control (if applicable).
		/// </summary>
		/// <param name="rect">The new bounds.</param>
		internal void SetBounds(Rectangle rect)
		{
			this.bounds = rect;

			if (Child != null)
			{
				SizeChildControl(rect);
			}

			// The drop-down area of a MenuOrPush button is cached from a renderer built after
			// bounds are updated; reading it before that assignment would give the old position.
			if (ButtonType == RebarButtonType.MenuOrPush)
			{
				_currentDropDown = GetRenderer().GetDropDownButtonBounds();
			}
		}

		internal Rectangle GetDropDownBounds()
		{
			return _currentDropDown;
		}

		/// <summary>
		/// Gets a reference to the <see cref="RebarBand"/> that contains this <see cref="RebarButton"/>.
		/// </summary>
		[Browsable(false)]
		public RebarBand Band
		{
			get
			{
				return this.band;
			}
		}

		/// <summary>
		/// Assigns the <see cref="Band"/> property of this <see cref="RebarButton"/>.
		/// </summary>
		/// <param name="band">The new <see cref="RebarBand"/> containing this <see cref="RebarButton"/>.</param>
		internal void SetBand(RebarBand band)
		{
			this.band = band;

			// Joining a vertical band turns the button into a Menu button with visible text,
			// matching the rules enforced in ButtonType and TextVisible.
			if (Band != null && Band.BandType == BandType.Vertical)
			{
				ButtonType = RebarButtonType.Menu;
				TextVisible = true;
			}

			HandleParentChanged();
		}

		internal void HandleParentChanged()
		{
			if (ButtonType == RebarButtonType.Panel && Child != null)
			{
				// A panel child is parented to the Rebar while the button is in a band. Otherwise
				// it goes back to its own form.
				Child.Parent = (Band != null ? (Control)Band.Parent : Child.FindForm());
			}
		}

		/// <summary>
		/// Gets the current state (normal, hot, or pressed) of this <see cref="RebarButton"/>.
		/// </summary>
		/// <value>The state of the button.</value>
		[Browsable(false)]
		public ControlState State
		{
			get
			{
				return _state;
			}
		}

		/// <summary>
		/// Sets the <see cref="State"/> property.
		/// </summary>
		/// <param name="state">The <see cref="ControlState"/> of this <see cref="RebarButton"/>.</param>
		internal void SetState(ControlState state)
		{
			if (_state != state)
			{
				_state = state;
				Refresh();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a <see cref="HotButtonRenderer"/> for this <see cref="RebarButton"/>.
		/// </summary>
		/// <returns>A <see cref="HotButtonRenderer"/>.</returns>
		public HotButtonRenderer GetRenderer()
		{
			if (Band == null || Band.Parent == null)
			{
				return new HotButtonRenderer();
			}

			// The Rebar's theme supplies the renderer when present. A button outside a Rebar gets
			// a default renderer with no state set.
			HotButtonRenderer renderer = Band.Parent.Theme == null
					? new HotButtonRenderer() : Band.Parent.Theme.CreateButtonRenderer();

			Rebar parent = Band.Parent;

			renderer.SetBandType(Band.BandType);
			renderer.SetBounds(Bounds);
			// The button draws as enabled only when both it and the whole Rebar are enabled.
			renderer.SetEnabled(parent.Enabled && Enabled);
			renderer.SetFocused(false);
			renderer.SetFont(parent.Font);
			renderer.SetImage(Band.UseLargeImages ? LargeImage : Image);
			renderer.SetShowRaisedHotBorder(Band.Parent.GetShowRaisedHotBorders());

			// Text is passed only when visible, so the renderer lays out an image-only button
			// otherwise.
			if (TextVisible)
			{
				renderer.SetText(Text);
			}

			renderer.SetRightToLeft(parent.RightToLeft == RightToLeft.Yes);
			renderer.SetButtonType(ButtonType);
			renderer.SetState(State);
			renderer.SetTextAlign(Band.TextAlign);
			renderer.SetChecked(Checked);
			renderer.SetHotLight(parent.HotLightEffect);
			renderer.SetToolBar(parent);
			renderer.SetUseVisualStyles(parent.UseVisualStyles);
			renderer.SetTextMode(parent.TextMode);
			return renderer;
		}

		/// <summary>
		/// Redraws the button.
		/// </summary>
		public void Refresh()
		{
			if (Band != null)
			{
				Band.Refresh();
			}
		}

		/// <summary>
		/// Layout-affecting changes go to the toolbar as a settings update, while Refresh only
		/// repaints the band. Without a band nothing happens.
		/// </summary>
		private void BecomeDirty()
		{
			if (Band != null)
			{
				Band.GetToolBar().SettingsUpdated();
			}
		}

		/// <summary>
		/// Displays a <see cref="ContextMenu"/> at the bottom of this <see cref="RebarButton"/> and attaches any child menu items to the drop down arrow.
		/// </summary>
		/// <param name="menu">The <see cref="ContextMenu"/> to display.</param>
		public void ShowMenu(ContextMenu menu)
		{
			if (menu == null)
			{
				throw new ArgumentNullException("menu");
			}

			if (Band == null)
			{
				throw new InvalidOperationException("Cannot display the context menu without a containing Band.");
			}

			// While a menu is already open for this button, the new menu is merged into it and no
			// second modal loop starts.
			if (GetActiveMenu() != null)
			{
				GetActiveMenu().MergeMenu(menu);
				return;
			}

			MenuCanceller canceller;
			using (Band.Parent.BeginHotTrack())
			{
				// The drop-down flags on the Rebar are cleared in finally, so a failing menu still
				// leaves the toolbar out of drop-down mode.
				try
				{
					Band.Parent.SetRebarDropDownOpen(true);
					Band.Parent.SetDropDownItem(this);
					canceller = new MenuCanceller(Band.Parent);
					canceller.RunModalMenu(Band.Parent.RectangleToScreen(Bounds), menu);
				}
				finally
				{
					Band.Parent.SetDropDownItem(null);
					Band.Parent.SetRebarDropDownOpen(false);
				}
			}

			// The button is reset and repainted before a chosen button is fired, so its click
			// handler sees the toolbar in its normal, non-dropped state.
			SetState(ControlState.Normal);
			Refresh();
			Band.Parent.Update();

			// The button chosen while the menu was open is clicked only after the modal loop has
			// ended.
			if (canceller.GetButtonToFire() != null)
			{
				canceller.GetButtonToFire().PerformClick();
			}
		}

		internal bool IsDroppedDown()
		{
			return Band != null && Band.Parent != null && Band.Parent.GetDropDownItem() == this;
		}

		internal Menu GetActiveMenu()
		{
			return activeMenu;
		}

		internal void SetActiveMenu(Menu value)
		{
			activeMenu = value;
		}

		/// <summary>
		/// Simulates a click on the <see cref="RebarButton"/>'s DropDown button (if applicable to the <see cref="ButtonType"/>).
		/// </summary>
		public void PerformMenuClick()
		{
			if (ButtonType == RebarButtonType.Menu || ButtonType == RebarButtonType.MenuOrPush)
			{
				SetState(ControlState.Pressed);

				try
				{
					// A true result from FireDropDownOpening skips the built-in menu; the button's
					// own Menu is shown only when the event returns false.
					if (!Band.FireDropDownOpening(this))
					{
						if (Menu != null)
						{
							ShowMenu(Menu);
						}
					}
				}
				finally
				{
					SetState(ControlState.Normal);
				}
			}
		}

		/// <summary>
		/// Simulates a mouse click on the <see cref="RebarButton"/>.
		/// </summary>
		public void PerformClick()
		{
			// Only Toggle, Group, Push and MenuOrPush raise a click; Menu, Panel, Separator and
			// any other type do nothing here.
			switch (ButtonType)
			{
				case RebarButtonType.Toggle:
					// Checked is flipped before the click event, so handlers read the new value.
					Checked = !Checked;
					Band.FireButtonClick(this);
					break;

				case RebarButtonType.Group:
					HandleGroupCheckChange(this);
					Band.FireButtonClick(this);
					break;

				case RebarButtonType.Push:
					Band.FireButtonClick(this);
					break;

				case RebarButtonType.MenuOrPush:
					Band.FireButtonClick(this);
					break;
			}
		}

		/// <summary>
		/// A group is the run of buttons between the nearest Separators on either side, or the band
		/// ends if there are none. Only Group buttons in that run change: the clicked one is
		/// checked and the rest are cleared. For example, with buttons [Group A, Group B,
		/// Separator, Group C], clicking B checks B, clears A and leaves C alone.
		/// </summary>
		private void HandleGroupCheckChange(RebarButton button)
		{
			int buttonIndex = Band.Buttons.IndexOf(button);
			int groupStart = 0;
			int groupEnd = Band.Buttons.Count - 1;

			for (int i = buttonIndex - 1; i >= 0; i--)
			{
				if (Band.Buttons.GetButtonAt(i).ButtonType == RebarButtonType.Separator)
				{
					groupStart = i + 1;
					break;
				}
			}

			for (int i = buttonIndex + 1; i < Band.Buttons.Count; i++)
			{
				if (Band.Buttons.GetButtonAt(i).ButtonType == RebarButtonType.Separator)
				{
					groupEnd = i - 1;
					break;
				}
			}

			// Non-Group buttons inside the run, such as Push or Toggle, are skipped so their
			// Checked state is kept.
			for (int i = groupStart; i <= groupEnd; i++)
			{
				if (Band.Buttons.GetButtonAt(i).ButtonType == RebarButtonType.Group)
				{
					Band.Buttons.GetButtonAt(i).Checked = (Band.Buttons.GetButtonAt(i) == button);
				}
			}
		}


		#endregion


		#region ICustomTypeDescriptor Members

		TypeConverter ICustomTypeDescriptor.GetConverter()
		{
			return TypeDescriptor.GetConverter(this, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
		{
			return TypeDescriptor.GetEvents(this, attributes, true);
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
		{
			return TypeDescriptor.GetEvents(this, true);
		}

		string ICustomTypeDescriptor.GetComponentName()
		{
			return TypeDescriptor.GetComponentName(this, true);
		}

		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}

		AttributeCollection ICustomTypeDescriptor.GetAttributes()
		{
			return TypeDescriptor.GetAttributes(this, true);
		}

		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
		{
			return ((ICustomTypeDescriptor)this).GetProperties(null);
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
		{
			return TypeDescriptor.GetEditor(this, editorBaseType, true);
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
		{
			return TypeDescriptor.GetDefaultProperty(this, true);
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
		{
			return TypeDescriptor.GetDefaultEvent(this, true);
		}

		string ICustomTypeDescriptor.GetClassName()
		{
			return TypeDescriptor.GetClassName(this, true);
		}

		/// <summary>
		/// Properties come from the type itself plus, at design time, extra button properties from
		/// the Rebar's designer, which are shown under the "Extra" category.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
		{
			ArrayList list = new ArrayList();
			list.AddRange(TypeDescriptor.GetProperties(this, attributes, true));

			// Check for a designer

			if (Band != null && Band.Parent != null && Band.Parent.Site != null)
			{
				IDesignerHost host = (IDesignerHost)Band.Parent.Site.GetService(typeof(IDesignerHost));

				IDesigner designer = host.GetDesigner(Band.Parent);

				foreach (PropertyDescriptor property in (designer as IRebarDesigner).GetAdditionalButtonProperties())
				{
					list.Add(TypeDescriptor.CreateProperty(property.ComponentType, property, new CategoryAttribute("Extra")));
				}
			}

			return new PropertyDescriptorCollection(list.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
		}

		#endregion


		/// <summary>
		/// A type converter used to transform the ChildPadding property.
		/// </summary>
		/// <remarks>
		/// This is used to allow a + to expand the structure of the ChildEdgePadding property into Left, Right, Top, Bottom, and All.
		/// </remarks>
		internal sealed class ChildEdgePaddingConverter : TypeConverter
		{
			/// <summary>
			/// Returns whether this converter can convert the object to the specified type, using the specified context.
			/// </summary>
			/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
			/// <returns>true if GetProperties should be called to find the properties of this object; otherwise, false.</returns>
			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			/// <summary>
			/// Gets a collection of properties for the type of array specified by the value parameter, using the specified context and attributes.
			/// </summary>
			/// <param name="context">An ITypeDescriptorContext that provides a format context.</param>
			/// <param name="value">An Object that specifies the type of array for which to get properties.</param>
			/// <param name="attributes">An array of type Attribute that is used as a filter.</param>
			/// <returns>A PropertyDescriptorCollection with the properties that are exposed for this data type, or null if there are no properties.</returns>
			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// The expanded padding entries are listed in this fixed order instead of
				// alphabetically.
				return TypeDescriptor.GetProperties(typeof(RebarButton.ChildEdgePadding), attributes).Sort(new string[] { "Left", "Right", "Top", "Bottom", "All" });
			}
		}

		/// <summary>
		/// Represents the padding that positions a child control within a <see cref="RebarButton"/>.
		/// </summary>
		public class ChildEdgePadding
		{
			#region Fields

			/// <summary>
			/// When all is true, the single shared value lives in top, and Left, Right and Bottom
			/// report top instead of their own fields.
			/// </summary>
			RebarButton owner;
			private int left;
			private int right;
			private int top;
			private int bottom;
			private bool all;

			#endregion

			#region Constructors

			/// <summary>
			/// Initializes a new instance of the <see cref="ChildEdgePadding"/> for a specific <see cref="RebarButton"/>.
			/// </summary>
			/// <param name="owner">The owning <see cref="RebarButton"/>.</param>
			internal ChildEdgePadding(RebarButton owner)
			{
				this.owner = owner;
			}

			#endregion

			#region Properties

			/// <summary>
			/// Gets or sets the padding width for the left edge of the control.
			/// </summary>
			[Description("The padding width for the left edge of the control.")]
			[RefreshProperties(RefreshProperties.Repaint)]
			public int Left
			{
				get
				{
					if (!all)
					{
						return left;
					}

					// In All mode every edge reports the shared value, which is kept in top.
					return top;
				}
				set
				{
					// Setting one edge while All is in effect always leaves All mode, even if the
					// value is unchanged. The other edges keep the shared value, because the All
					// setter copied it into every field.
					if (all || left != value)
					{
						all = false;
						left = value;
						owner.SizeChildControl();
					}
				}
			}

			private bool ShouldSerializeLeft()
			{
				// In All mode only All is serialized, so the single edges are skipped to avoid
				// writing the value twice.
				return (!all && Left != 0);
			}

			private void ResetLeft()
			{
				Left = 0;
			}

			/// <summary>
			/// Gets or sets the padding width for the right edge of the control.
			/// </summary>
			[RefreshProperties(RefreshProperties.Repaint)]
			[Description("The padding width for the right edge of the control.")]
			public int Right
			{
				get
				{
					if (!all)
					{
						return right;
					}

					return top;
				}
				set
				{
					if (all || right != value)
					{
						all = false;
						right = value;
						owner.SizeChildControl();
					}
				}
			}

			private bool ShouldSerializeRight()
			{
				return (!all && Right != 0);
			}

			private void ResetRight()
			{
				Right = 0;
			}

			/// <summary>
			/// Gets or sets the padding width for the top edge of the control.
			/// </summary>
			[Description("The padding width for the top edge of the control.")]
			[RefreshProperties(RefreshProperties.Repaint)]
			public int Top
			{
				get
				{
					return top;
				}
				set
				{
					if (all || top != value)
					{
						all = false;
						top = value;
						owner.SizeChildControl();
					}
				}
			}

			private bool ShouldSerializeTop()
			{
				return (!all && Top != 0);
			}

			private void ResetTop()
			{
				Top = 0;
			}

			/// <summary>
			/// Gets or sets the padding width for the bottom edge of the control.
			/// </summary>
			[Description("The padding width for the bottom edge of the control.")]
			[RefreshProperties(RefreshProperties.Repaint)]
			public int Bottom
			{
				get
				{
					if (!all)
					{
						return bottom;
					}

					return top;
				}
				set
				{
					if (all || bottom != value)
					{
						all = false;
						bottom = value;
						owner.SizeChildControl();
					}
				}
			}

			private bool ShouldSerializeBottom()
			{
				return (!all && Bottom != 0);
			}

			private void ResetBottom()
			{
				Bottom = 0;
			}

			/// <summary>
			/// Gets or sets the padding width for all sides of the control.
			/// </summary>
			[RefreshProperties(RefreshProperties.Repaint)]
			[Description("The padding width for all sides of the control.")]
			public int All
			{
				get
				{
					if (!all)
					{
						// All reads as 0 whenever the edges are set one by one, which is also its
						// unserialized default.
						return 0;
					}

					return top;
				}
				set
				{
					// Assigning All always switches to All mode, even when the value matches top.
					if (!all || top != value)
					{
						all = true;
						bottom = value;
						right = value;
						left = value;
						top = value;
						owner.SizeChildControl();
					}
				}
			}

			private bool ShouldSerializeAll()
			{
				if (!all)
				{
					return false;
				}

				return top != 0;
			}

			private void ResetAll()
			{
				All = 0;
			}

			#endregion

			/// <summary>
			/// Applies the padding to the specified bounds.
			/// </summary>
			/// <param name="bounds">The location and size of the <see cref="RebarButton.Child"/> control.</param>
			/// <param name="rightToLeft">true to reverse the directions of left and right.</param>
			internal void Apply(ref Rectangle bounds, bool rightToLeft)
			{
				// In right-to-left layout the left and right paddings swap sides.
				int paddingLeft = (rightToLeft ? Right : Left);
				int paddingRight = (rightToLeft ? Left : Right);

				bounds.X += paddingLeft;
				bounds.Y += Top;
				// Size is clamped at 0 so large padding never gives a negative rectangle. For
				// example, a width of 10 with left 8 and right 6 gives 0 rather than -4.
				bounds.Width = Math.Max(bounds.Width - paddingRight - paddingLeft, 0);
				bounds.Height = Math.Max(bounds.Height - Top - Bottom, 0);
			}

			/// <summary>
			/// Returns an empty string.
			/// </summary>
			/// <returns>Always returns string.Empty.</returns>
			public override string ToString()
			{
				// Returns an empty string so the collapsed padding entry in the property grid
				// shows no summary text.
				return string.Empty;
			}
		}
	}
}
