using System;
using System.Collections;
using System.Threading;
using System.Drawing;
using System.Drawing.Design;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace Skybound.Rebar
{
	/// <summary>
	/// Represents a band in the rebar control.
	/// </summary>
	[ToolboxItem(false)]
	[DesignTimeVisible(false)]
	[DefaultProperty("Buttons")]
	[Designer(typeof(RebarBandDesigner))]
	[DefaultEvent("ButtonClick")]
	public partial class RebarBand : Component
	{
		/// <summary>
		/// Initializes a new instance of the RebarBand class.
		/// </summary>
		public RebarBand(RebarBandType bandType, string text, Image image) : this(bandType)
		{
			this.text = text;
			this.image = image;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (bandInner != null)
				{
					((IDisposable)bandInner).Dispose();
				}
			}
			base.Dispose(disposing);
		}

		internal RebarBandInner BandInner
		{
			get { return bandInner; }
		}

		#region Parent and hierarchical properties

		/// <summary>
		/// Gets the Rebar that contains this band.
		/// </summary>
		[Browsable(false)]
		public Rebar Parent
		{
			get { return parent; }
		}
		
		internal void SetParent(Rebar value)
		{
			if(parent != value)
			{
				parent = value;
				// Changing parent clears the row; the band is placed on a row of the new parent
				// later.
				SetRow(null);
				
				// set button paret
				for(int b = 0; b < Buttons.Count; b++)
				{
					Buttons[b].SetParent();
				}
			}
		}
		
		/// <summary>
		/// Gets the RebarBandRow that contains this band.
		/// </summary>
		[Browsable(false)]
		public RebarBandRow Row
		{
			get { return row; }
		}
		
		internal void SetRow(RebarBandRow value)
		{
			if(row != value)
			{
				row = value;
				// Leaving or joining a row resets the index to 0; callers set the real index
				// afterwards.
				SetIndexOnRow(0);
			}
		}

		private bool IsInParent()
		{
			return (row != null);
		}
		
		/// <summary>
		/// Gets the index of this band in the RebarBandRow that contains it.
		/// </summary>
		[Browsable(false)]
		public int IndexOnRow
		{
			get { return indexOnRow; }
		}
		
		internal void SetIndexOnRow(int value)
		{
			indexOnRow = value;
		}
		
		/// <summary>
		/// Gets the index of this band in the Rebar.
		/// </summary>
		[Browsable(false)]
		public int Index
		{
			get
			{
				if(IsInParent() == false) return -1;
				return Parent.Bands.IndexOf(this);
			}
		}
		
		/// <summary>
		/// Gets the next band in the Rebar or null if there is none.
		/// </summary>
		[Browsable(false)]
		public RebarBand NextBand
		{
			get
			{
				if(IsInParent())
				{
					if(IsLast)
					{
						return null;
					}
					else
					if(IsLastOnRow)
					{
						// The next band after the last band of a row is the first band of the
						// following row.
						return Parent.Rows[Parent.Rows.IndexOf(Row) + 1].FirstBand;
					}
					else
					{
						return Row.Bands[IndexOnRow + 1];
					}
				}
				else
				{
					return null;
				}
			}
		}
		
		/// <summary>
		/// Gets the previous band in the Rebar or null if there is none.
		/// </summary>
		[Browsable(false)]
		public RebarBand PreviousBand
		{
			get
			{
				if(IsInParent())
				{
					if(IsFirst)
					{
						return null;
					}
					else
					if(IsFirstOnRow)
					{
						return Parent.Rows[Parent.Rows.IndexOf(Row) - 1].LastBand;
					}
					else
					{
						return Row.Bands[IndexOnRow - 1];
					}
				}
				else
				{
					return null;
				}
			}
		}
		
		/// <summary>
		/// Gets whether this is the last band in the Rebar.
		/// </summary>
		[Browsable(false)]
		public bool IsLast
		{
			get { return IsInParent() == false || (Row.LastBand == this && Parent.Rows[Parent.Rows.Count - 1] == Row); }
		}
		
		/// <summary>
		/// Gets whether this is the last band on its row.
		/// </summary>
		[Browsable(false)]
		public bool IsLastOnRow
		{
			get { return IsInParent() == false || Row.LastBand == this; }
		}

		/// <summary>
		/// Gets whether this is the first band in the Rebar.
		/// </summary>
		[Browsable(false)]
		public bool IsFirst
		{
			get { return IsInParent() == false || (Row.FirstBand == this && Parent.Rows[0] == Row); }
		}
		
		/// <summary>
		/// Gets whether this is the first band on its row.
		/// </summary>
		[Browsable(false)]
		public bool IsFirstOnRow
		{
			get { return IsInParent() == false || Row.FirstBand == this; }
		}

		#endregion
		
		#region Basic Properties
		
		/// <summary>
		/// Gets or sets the name of this band.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
				if(Site != null) return Site.Name;
				else
				if(strName != null) return strName;
				else
				return string.Empty;
			}
			set
			{
				strName = value;
			}
		}

		/// <summary>
		/// Gets or sets the minimum size of the client area of the band.
		/// </summary>
		[Localizable(true)]
		[Category("Layout")]
		[Description("The minimum size of the client area of the band.")]
		[DefaultValue(typeof(Size), "0, 24")]
		public Size MinimumSize
		{
			get { return minimumSize; }
			set
			{
				if(minimumSize != value)
				{
					minimumSize = value;
					if(IsInParent())
					{
						Parent.UpdateBandHeight(Row);
						Parent.UpdateBandWidths(Row);
						BandInner.Invalidate();
					}
				}
			}
		}
		
		internal int GetMinWidth()
		{
			return minWidth;
		}
		
		internal int GetBaseSize()
		{
			// The band is never shorter than MinimumSize.Height, however small the computed
			// content height is.
			return Math.Max(MinimumSize.Height, baseSize);
		}
		
		internal void SetBaseSize(int value)
		{
			if(baseSize != value)
			{
				int oldSize = GetBaseSize();
				baseSize = value;
				// Layout is redone only when the effective height changes, not every time the raw
				// value changes.
				if(GetBaseSize() != oldSize)
				{
					if(IsInParent())
					{
						Parent.UpdateBandHeight(Row);
						Parent.UpdateBandWidths(Row);
						BandInner.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the Image displayed on the band.
		/// </summary>
		[DefaultValue(null)]
		[Localizable(true)]
		[Category("Appearance")]
		[Editor(typeof(ImageEditor), typeof(UITypeEditor))]
		[Description("The Image displayed on the band.")]
		public Image Image
		{
			get { return image; }
			set
			{
				if(image != value)
				{
					image = value;
					UpdateClientRectangle();
					BandInner.Invalidate();
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets text displayed on the band.
		/// </summary>
		[DefaultValue("")]
		[Localizable(true)]
		[Category("Appearance")]
		[Description("The text displayed on the band.")]
		public string Text
		{
			get
			{
  			if(text != null) return text;
  			else return string.Empty;
			}

			set
			{
				if(text != value)
				{
					text = value;
					UpdateClientRectangle();
					BandInner.Invalidate();
					Refresh();
				}
			}
		}
		
		/// <summary>
		/// Gets the boundaries of this band.
		/// </summary>
		[Browsable(false)]
		public Rectangle Bounds
		{
			get { return boundsRect; }
		}
		
		internal void SetBounds(Rectangle value)
		{
			boundsRect = value;
			UpdateClientRectangle();
			BandInner.OnBandBoundsChanged();
		}

		/// <summary>
		/// Gets the dimensions of the client area of the band.
		/// </summary>
		[Browsable(false)]
		public Rectangle ClientRectangle
		{
			get { return clientRectangle; }
		}
		
		internal void SetClientRectangle(Rectangle value)
		{
			if(clientRectangle != value)
			{
				// The chevron width uses the HasChevron value at the time of this call; changing
				// HasChevron alone does not recompute minWidth.
				int oldChevron = hasChevron ? RebarBandRenderer.ChevronWidth : 0;
				// minWidth is everything in front of the client area plus MinimumSize.Width plus
				// the chevron width, measured from the left edge or, in right-to-left layouts,
				// from the right edge. Example: client area starting 20 pixels in,
				// MinimumSize.Width 0 and a chevron give 20 + ChevronWidth.
				if(Parent.RightToLeft == RightToLeft.No)
					minWidth = value.Left - Bounds.Left + MinimumSize.Width + oldChevron;
				else
					minWidth = Bounds.Right - value.Right + MinimumSize.Width + oldChevron;
				clientRectangle = value;
				OnClientRectangleChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Occurs when the value of the ClientRectangle property is changed.
		/// </summary>
		[Description("Occurs when the value of the ClientRectangle property is changed.")]
		public event EventHandler ClientRectangleChanged;

		/// <summary>
		/// Raises the ClientRectangleChanged event.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data.</param>
		protected virtual void OnClientRectangleChanged(EventArgs e)
		{
			if(ClientRectangleChanged != null)
				ClientRectangleChanged(this, e);
		}
		
		private void UpdateClientRectangle()
		{
			if(IsInParent())
			{
				SetClientRectangle(GetRenderer().GetClientRectangle());
			}
		}
		
		/// <summary>
		/// Gets or sets the width of this band.
		/// </summary>
		[Category("Layout")]
		[Description("The specified width of the band.  The actual width of the band may be different from the specified width when it expands to the full width of the rebar control.")]
		[Localizable(true)]
		public int SpecifiedWidth
		{
			get
			{
				return _specifiedWidth;
			}
			set
			{
			  if (_specifiedWidth != value)
			  {
			    _specifiedWidth = value;
			    if (IsInParent())
			    {
			      Parent.UpdateBandWidths(Row);
			    }
			  }
			}
		}
				
		/// <summary>
		/// Gets or sets the type of this band.
		/// </summary>
		[DefaultValue(RebarBandType.ToolBar)]
		[Category("Behavior")]
		[Description("The type of this band.")]
		public RebarBandType BandType
		{
			get { return bandType; }
			set
			{
				if(Enum.IsDefined(typeof(RebarBandType), value) == false)
				{
					throw new InvalidEnumArgumentException("value", (int)value, typeof(RebarBandType));
				}

				if(bandType != value)
				{
					// The inner implementation is replaced when the type changes, so a band that
					// already has buttons keeps its type.
					if(Buttons.Count > 0)
						throw new InvalidOperationException("Cannot change the BandType of a RebarBand that already has buttons.");

				  if (value == RebarBandType.Gripper)
				  {
            if (bandInner != null) bandInner.Dispose();
            bandInner = new GripperRebarBandInner(this);
          }
				  else if(value == RebarBandType.ToolBar)
					{
            if (bandInner != null) bandInner.Dispose();
            bandInner = new ToolbarRebarBandInner(this);
					}
					
					bandType = value;
				}
			}
		}

		/// <summary>
		/// Gets the collection of RebarButtons on this band.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Behavior")]
		[Description("A collection containing the buttons in the band.")]
		public ButtonCollection Buttons
		{
			get
			{
				if (buttons == null)
				{
					buttons = new ButtonCollection(this);
				}
	
				return buttons;
			}
		}
		
		/// <summary>
		/// Gets or sets a value specifying how text is aligned on buttons.
		/// </summary>
		[DefaultValue(RebarTextAlign.Below)]
		[Category("Appearance")]
		[Description("A value that specifies how text is aligned on buttons.")]
		public RebarTextAlign TextAlign
		{
			get { return textAlign; }
			set
			{
				if(Enum.IsDefined(typeof(RebarTextAlign), value) == false)
				{
					throw new InvalidEnumArgumentException("value", (int)value, typeof(RebarTextAlign));
				}

				if(textAlign != value)
				{
					textAlign = value;
					AdjustHeight();
					BandInner.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the band text is displayed on the band.
		/// </summary>
		[DefaultValue(true)]
		[Localizable(true)]
		[Category("Appearance")]
		[Description("Specifies whether the band text is displayed on the band.")]
		public bool TextVisible
		{
			get { return textVisible; }
			set
			{
				if(textVisible != value)
				{
					textVisible = value;
					UpdateClientRectangle();
					BandInner.Invalidate();
					Refresh();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether a chevron button will be displayed for the band.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("A value that specifies whether a chevron button will be displayed for the band.")]
		public bool HasChevron
		{
			get { return hasChevron; }
			set
			{
				if(hasChevron != value)
				{
					hasChevron = value;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the band has a size grip that allows it to be moved and resized by the user.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Whether the band has a size grip that allows it to be moved and resized by the user.")]
		public bool HasSizeGrip
		{
			get { return hasSizeGrip; }
			set
			{
				if(hasSizeGrip != value)
				{
					hasSizeGrip = value;
					UpdateClientRectangle();
					BandInner.Invalidate();
					Refresh();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether large images are drawn on the buttons for this band.
		/// </summary>
		[DefaultValue(false)]
		[Category("Appearance")]
		[Description("Specifies whether large images are drawn on the buttons for this band.")]
		public bool UseLargeImages
		{
			get { return largeImages; }
			set
			{
				if(largeImages != value)
				{
					largeImages = value;
					AdjustHeight();
					BandInner.Invalidate();
					Refresh();
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether the band is displayed in the toggle menu, allowing the user to show and hide the band at runtime.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies whether the band is displayed in the toggle menu, allowing the user to show and hide the band at runtime.")]
		public bool CanToggle
		{
			get { return _canToggle; }
			set
			{
				if(_canToggle != value)
				{
					_canToggle = value;
				}
			}
		}
		
		/// <summary>
		/// Gets or sets whether a 'Customize' menu item is displayed in the toggle menu.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies whether a 'Customize' menu item is displayed in the toggle menu.")]
		public bool CanCustomize
		{
			// Gripper bands never report CanCustomize, whatever value was set.
			get { return (BandType != RebarBandType.Gripper) ? canCustomize : false; }
			set
			{
				canCustomize = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the customize dialog displays a combo box to choose between small and large icons.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies whether the customize dialog displays a combo box to choose between small and large icons.")]
		[DefaultValue(false)]
		public bool ShowIconOptions
		{
			get { return showIconOptions; }
			set
			{
				showIconOptions = value;
			}
		}
		
		/// <summary>
		/// Gets or sets whether the customize dialog displays a combo box to choose how text is displayed.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[Description("Specifies whether the customize dialog displays a combo box to choose how text is displayed.")]
		public bool ShowTextOptions
		{
			get { return showTextOptions; }
			set
			{
				showTextOptions = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the MinimumSize property is automatically adjusted when the band is customized.
		/// </summary>
		[Localizable(true)]
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Specifies whether the MinimumSize property is automatically adjusted when the band is customized.")]
		public bool CustomizeAutoSize
		{
			get { return customizeAutoSize; }
			set
			{
				if(customizeAutoSize != value)
				{
					customizeAutoSize = value;
					AdjustHeight();
				}
			}
		}

    /// <summary>
    /// Gets or sets whether the buttons on this band are drawn using your own custom code.
    /// </summary>
    [Category("Appearance")]
    [Description("Specifies whether the buttons on this band are drawn using your own custom code.")]
    [DefaultValue(ButtonDrawMode.Normal)]
    public ButtonDrawMode DrawMode
    {
      get { return drawMode; }
      set
      {
        if (drawMode != value)
        {
          drawMode = value;
          BandInner.Invalidate();
          Refresh();
        }
      }
    }

		/// <summary>
		/// Returns the area of the band at the given point.
		/// </summary>
		/// <param name="pt">A Point containing the x,y coordinate of the point to examine.  The point is relative to the parent rebar.</param>
		/// <returns>A <see cref="BandArea"/> value representing the area of the band at the given point.</returns>
		public BandArea GetAreaAtPoint(Point pt)
		{
			RebarBandRenderer renderer = GetRenderer();
			Rectangle r = Bounds;

			if(r.Contains(pt) == false)
			{
				return BandArea.NoMan;
			}

			// The areas are tested in this order, so where they overlap the gripper wins over the
			// chevron, the size grip, the client area and the image.
			r = renderer.GetGripperRectangle();
			if(r.Contains(pt))
			{
				return BandArea.Title;
			}

		  r = renderer.GetChevronRectangle();
      
			if(r.Contains(pt))
			{
				return BandArea.Chevron;
			}

		  if (renderer.GetSizeGripRectangle().Contains(pt))
		  {
		    return BandArea.SizeGrip;
		  }
		  
      r = renderer.GetClientRectangle();
			if(r.Contains(pt))
			{
				return BandArea.Buttons;
			}

		  r = renderer.GetImageRectangle();
			if(r.Contains(pt))
			{
				return BandArea.Image;
			}

			// Any point inside the band that matches no other area counts as Text.
			return BandArea.Text;
		}
		
		/// <summary>
		/// Gets the RebarBandRenderer for this band.
		/// </summary>
		/// <returns>A RebarBandRenderer for this band.</returns>
		public RebarBandRenderer GetRenderer()
		{
			// A band outside any rebar gets a default renderer with no band state filled in.
			if(Parent == null) return new RebarBandRenderer();
			RebarBandRenderer renderer = (Parent.Theme == null) ? new RebarBandRenderer() : Parent.Theme.CreateBandRenderer();
      if (IsInParent())
      {
        renderer.Type = BandType;
        renderer.Bounds = Bounds;
        renderer.Enabled = Parent.Enabled;
        // First is always false here.
        renderer.First = false;
        renderer.Font = Parent.Font;
        renderer.HasSizeGrip = HasSizeGrip;
        renderer.Image = Image;
        renderer.Text = TextVisible ? Text : string.Empty;
        renderer.RightToLeft = (Parent.RightToLeft == RightToLeft.Yes);
        renderer.Renderer = BandInner.BandRenderer;
        renderer.Parent = Parent;
        renderer.UseVisualStyles = Parent.UseVisualStyles;
        renderer.TextMode = Parent.TextMode;
      }
      return renderer;
		}

		/// <summary>
		/// Displays a dialog that allows the user to customize this band.
		/// </summary>
		public void Customize()
		{
			if(BandType == RebarBandType.Gripper)
			{
				throw new InvalidOperationException("Only toolbar type bands can be customized.");
			}

			if(Parent == null)
			{
				throw new InvalidOperationException("The band must be on a rebar control in order to call Customize().");
			}

			Parent.DoCustomize(this);
		}

		/// <summary>
		/// Applies the specified RebarTextOptions to this band.
		/// </summary>
		/// <param name="options">A RebarTextOptions that describes how text will be displayed on this band.</param>
		/// <exception cref="InvalidEnumArgumentException">The <paramref name="options"/> parameter is not a <see cref="RebarTextOptions"/> value.</exception>
		public void ApplyTextOptions(RebarTextOptions options)
		{
			if(Enum.IsDefined(typeof(RebarTextOptions), options) == false)
			{
				throw new InvalidEnumArgumentException("options", (int)options, typeof(RebarTextOptions));
			}

			foreach(RebarButton button in Buttons)
			{
				// SelectiveText shows text only on buttons marked TextSelective; NoText hides text
				// on every button.
				button.TextVisible = (options == RebarTextOptions.ShowText) || (options == RebarTextOptions.SelectiveText && button.TextSelective);
			}
			
			TextAlign = (options == RebarTextOptions.ShowText) ? RebarTextAlign.Beside : RebarTextAlign.Below;

			AdjustHeight();
		}
		
		internal void AdjustHeight()
		{
			if(CustomizeAutoSize && Parent != null)
			{
				// Height is 8 pixels plus the tallest button image, plus the font height and 4
				// more when text is below. Example: 16-pixel images with a 13-pixel font give 8 +
				// 16 + 17 = 41.
				int h = 0;
				foreach(RebarButton button in Buttons)
				{
					Image img = UseLargeImages ? button.LargeImage : button.Image;
					h = Math.Max((img != null) ? img.Height : 0, h);
				}

				if(TextAlign == RebarTextAlign.Below)
				{
					h += Parent.Font.Height + 4;
				}

				SetBaseSize(8 + h);
			}
		}

		/// <summary>
		/// Gets the current RebarTextOptions for buttons in this band.
		/// </summary>
		/// <returns>A RebarTextOptions that describes how text is displayed on the buttons in this band.</returns>
		public RebarTextOptions GetTextOptions()
		{
			bool selective = false;
			foreach(RebarButton button in Buttons)
			{
				if(button.TextVisible)
				{
					// Any button with visible text counts. With text below the image this reads as
					// SelectiveText, beside it as ShowText.
					selective = true;
					break;
				}
			}

			if(TextAlign == RebarTextAlign.Below)
			{
				if(selective)
					return RebarTextOptions.SelectiveText;
				else
					return RebarTextOptions.NoText;
			}
			else
			{
				if(selective)
					return RebarTextOptions.ShowText;
				else
					return RebarTextOptions.NoText;
			}
		}
		
		internal Point PointToParent(Point pt)
		{
			if(Parent.RightToLeft == RightToLeft.No)
				return pt - new Size(Bounds.Location);
			else
				return new Point(Bounds.Right - pt.X, pt.Y - Bounds.Top);
		}

		/// <summary>
		/// Invalidates the region where this band is displayed, causing it to be redrawn.
		/// </summary>
		public void Refresh()
		{
			if(IsInParent())
			{
				Parent.Invalidate(Bounds);
			}
		}
		#endregion
		
		#region Show and Hide
		
		/// <summary>
		/// Gets or sets whether this band is visible.
		/// </summary>
		public bool Visible
		{
			get { return visible; }
			set
			{
				if(value != Visible)
				{
					visible = value;
					if(Parent != null)
					{
						if(value)
						{
							// A band restored without useSavedRow goes back into the saved row at
							// its saved position and width; otherwise, or when that row no longer
							// exists, it gets a new row of its own.
							if(savedRowIndex < Parent.Rows.Count && useSavedRow == false)
							{
								InsertBand(Parent.Rows[savedRowIndex], savedBounds.X, savedBounds.Width);
							}
							else
							{
								RebarBandRow newRow = new RebarBandRow(Parent);
								if(savedRowIndex < Parent.Rows.Count && useSavedRow == true)
								{
									newRow.SetTop(Parent.Rows[savedRowIndex].Bounds.Top);
									Parent.Rows.Insert(savedRowIndex, newRow);
								}
								else
								{
									// A new row at the end starts at the bottom of the layout area
									// and the band takes the full available width.
									newRow.SetTop(Parent.GetLayoutRectangle().Bottom);
									Parent.Rows.Add(newRow);
								}
				
								newRow.Bands.AddImpl(this);
								_specifiedWidth = GetParentClientRectangle().Width;
							}
						}
						else
						if(IsInParent())
						{
							// set saved settings
							SetSavedPosition(Parent.Rows.IndexOf(Row), GetActualBounds());
							RebarBandRow tempRow = Row;
						  
							// remove from container
							Row.Bands.RemoveImpl(this);
							SetBounds(Rectangle.Empty);
							SetRow(null);
							SetIndexOnRow(-1);

							// A row left with no bands is removed, so the rebar never keeps empty
							// rows.
							if(tempRow.Bands.Count == 0)
							{
								Parent.Rows.Remove(tempRow);
							}
						}
						
						// Panel children follow the band's visibility, and are resized just before
						// they are shown.
						SetChildVisibility(value);
					}
				}
			}
		}
		
		internal RebarState.BandState GetBandState()
		{
			RebarState.BandState bandState;
			if(Visible)
			{
				bandState = new RebarState.BandState(Name, Parent.Rows.IndexOf(Row), Bounds, true, GetTextOptions(), UseLargeImages);
			}
			else
			{
				// While hidden, the saved position is written out so that a restored layout puts
				// the band back where it was.
				bandState = new RebarState.BandState(Name, savedRowIndex, savedBounds, visible, GetTextOptions(), UseLargeImages);
			}
			foreach(RebarButton button in Buttons)
			{
				if(button.ButtonType == RebarButtonType.Separator)
				{
					// Separators are saved by the marker "-" with no name; hidden separators are
					// left out entirely.
					if(button.Visible) bandState.Buttons.Add(new RebarState.ButtonState("-", true));
				}
				else
				{
					bandState.Buttons.Add(new RebarState.ButtonState(button.Name, button.Visible));
				}
			}
			return bandState;
		}
		
		private void SetChildVisibility(bool v)
		{
			foreach(RebarButton button in Buttons)
			{
				if(button.ButtonType == RebarButtonType.Panel && button.Child != null)
				{
					if(v) button.AdjustSize();
					button.Child.Visible = v;
				}
			}
		}
		#endregion
		
		#region Autosizing
		
    /// <summary>
    /// Gets or sets whether the band is the full width of the rebar.
    /// </summary>
    [Category("Behavior")]
    [Description("Whether the band is the full width of the rebar.")]
    [DefaultValue(false)]
    public bool FullWidth
    {
      get { return fullWidth; }
      set
      {
        if (fullWidth != value)
        {
          fullWidth = value;
          // Turning FullWidth on or off moves a band that shares its row into a new row of its
          // own, placed just above the old row.
          if (IsInParent() && (!IsFirstOnRow || !IsLastOnRow))
          {
            RebarBandRow newRow = new RebarBandRow(Parent);
            newRow.SetTop(Row.Bounds.Top);
            Parent.Rows.Insert(Parent.Rows.IndexOf(Row), newRow);
            RebarBandRow oldRow = Row;
            oldRow.Bands.RemoveImpl(this);
            newRow.Bands.AddImpl(this);
            Parent.UpdateRowLayout(oldRow);
            Parent.UpdateRowLayout(newRow);
          }
        }
      }
    }

		/// <summary>
		/// Minimizes the width of this band.
		/// </summary>
		/// <param name="animate">Specifies whether to animate the change.</param>
		public void Minimize(bool animate)
		{
			if(Parent == null) throw new InvalidOperationException("The band must be on a rebar control in order to change its size.");
			if(IsInParent() == false || Row.Bands.Count == 1)
			{
				return;
			}
			else
			if(IsLastOnRow)
			{
				// Bands at either end of the row are minimized by maximizing the neighbouring
				// band.
				PreviousBand.Maximize(animate);
			}
			else
			if(IsFirstOnRow)
			{
				NextBand.Maximize(animate);
			}
			else
			if(animate)
			{
				// A middle band gives its spare width to the next band by moving that band's left
				// edge to this band's left edge plus its minimum width.
				NextBand.SetFinalLeft(GetActualBounds().X + GetMinWidth());
			}
			else
			{
				SpecifiedWidth = GetMinWidth();
			}
		}
		
		/// <summary>
		/// Minimizes the width of this band.  If the rebar has AnimateBands = true, the change will be animated.
		/// </summary>
		public void Minimize()
		{
			if(Parent == null) throw new InvalidOperationException("The band must be on a rebar control in order to change its size.");
			Minimize(Parent.AnimateBands);
		}

		/// <summary>
		/// Maximizes the width of this band, maximizing all other bands in the row as well if necessary.
		/// </summary>
		/// <param name="animate">Specifies whether to animate the change.</param>
		public void Maximize(bool animate)
		{
			if(Parent == null) throw new InvalidOperationException("The band must be on a rebar control in order to change its size.");
			if(IsInParent() == false || Row.Bands.Count == 1)
			{
				return;
			}
			else
			if(animate)
			{
				if(IsFirstOnRow == false)
				{
					int wantedPosition = 0;
					for(int i = 0; i < IndexOnRow; i++)
					{
						// The target left edge is the sum of the minimum widths of the bands
						// before this one, so those bands are packed to their minimums.
						wantedPosition += Row.Bands[i].GetMinWidth();
					}
					SetFinalLeft(wantedPosition);
				}
				
				if(IsLastOnRow == false)
				{
					int wantedPosition = 0;
					for(int i = IndexOnRow + 1; i < Row.Bands.Count; i++)
					{
						wantedPosition += Row.Bands[i].GetMinWidth();
					}
					
					// The following bands are packed against the right edge of the rebar at their
					// minimum widths.
					NextBand.SetFinalLeft(Parent.Width - wantedPosition);
				}
			}
			else
			{
				foreach(RebarBand band in Row.Bands)
				{
					if(band != this)
					{
						// The private field is written directly so the other bands do not each
						// trigger a layout pass; one pass runs after the loop.
						band._specifiedWidth = band.GetMinWidth();
					}
				}
				
				// The primary screen width is used as a width larger than any row, and row layout
				// cuts it down to the space left over.
				SpecifiedWidth = Screen.PrimaryScreen.Bounds.Width;
				
				Parent.UpdateBandWidths(Row);
			}
		}
		
		/// <summary>
		/// Maximizes the width of this band, maximizing all other bands in the row as well if necessary.  If the rebar has AnimateBands = true, the change will be animated.
		/// </summary>
		public void Maximize()
		{
			if(Parent == null) throw new InvalidOperationException("The band must be on a rebar control in order to change its size.");
			Maximize(Parent.AnimateBands);
		}
		
		/// <summary>
		/// Restores the width of this band.
		/// </summary>
		/// <param name="animate">Specifies whether to animate the change.</param>
		public void Restore(bool animate)
		{
			if(Parent == null) throw new InvalidOperationException("The band must be on a rebar control in order to change its size.");
			if(IsInParent() == false || Row.Bands.Count == 1)
			{
				return;
			}
			
			int pBefore = 0;
			int pAfter = 0;
			
			if(IsFirstOnRow == false)
			{
				for(int b = 0; b < IndexOnRow; b++)
				{
					pBefore += Row.Bands[b].GetMinWidth();
				}
			}
			
			if(IsLastOnRow == false)
			{
				for(int b = Row.Bands.Count - 1; b > IndexOnRow; b--)
				{
					pAfter += Row.Bands[b].GetMinWidth();
				}
			}

			Rectangle clr = GetActualBounds();
			
			// When this band cannot reach its fitted width even with every other band at its
			// minimum, Restore becomes Maximize.
			if(Parent.Width - pBefore - pAfter < GetSizeToFitWidth())
			{
				Maximize();
				return;
			}
			else
			if(IsFirstOnRow)
			{
				if(animate)
				{
					NextBand.SetFinalLeft(clr.X + GetSizeToFitWidth());
				}
				else
				{
					NextBand.SetBoundsInner(clr.X + GetSizeToFitWidth());				
				}
			}
			else
			if(IsLastOnRow && Bounds.Width > GetSizeToFitWidth())
			{
				if(animate)
				{
					SetFinalLeft(clr.Right - GetSizeToFitWidth());
				}
				else
				{
					SetBoundsInner(clr.Right - GetSizeToFitWidth());
				}
			}
			else
			{
				// A positive addWidth is taken first from the space after the band, up to what
				// remains above the minimum widths of the following bands, and then from the space
				// before it. A negative addWidth is stored in stealAfter but is later skipped,
				// because only positive steals are applied.
				int addWidth = GetSizeToFitWidth() - Bounds.Width;
				int stealBefore = 0;
				int stealAfter = 0;
				int leftBefore = clr.X - pBefore;
				int rightAfter = GetParentClientRectangle().Right - clr.Right - pAfter;
				
				if(Parent.RightToLeft == RightToLeft.Yes)
				{
					// In right-to-left layouts one pixel less is available after the band.
					rightAfter--;
				}
				
				if(addWidth > 0)
				{
					if(rightAfter >= addWidth)
					{
						stealAfter = addWidth;
					}
					else
					{
						stealAfter = rightAfter;
						if(leftBefore >= (addWidth - stealAfter))
						{
							stealBefore = (addWidth - stealAfter);
						}
						else
						{
							stealBefore = leftBefore;
						}
					}
				}
				else
				if(addWidth < 0)
				{
					stealAfter = addWidth;
				}
				
				if(stealBefore > 0)
				{
					if(animate)
					{
						SetFinalLeft(clr.X - stealBefore);
					}
					else
					{
						SetBoundsInner(clr.X - stealBefore);
					}
				}

				if(stealAfter > 0 && NextBand != null)
				{
					if(animate)
					{
						NextBand.SetFinalLeft(clr.Right + stealAfter);
					}
					else
					{
						NextBand.SetBoundsInner(clr.Right + stealAfter);
					}
				}
			}
		}
		
		/// <summary>
		/// Restores the width of this band.  If the rebar has AnimateBands = true, the change will be animated.
		/// </summary>
		public void Restore()
		{
			if(Parent == null) throw new InvalidOperationException("The band must be on a rebar control in order to change its size.");
			Restore(Parent.AnimateBands);
		}

		/// <summary>
		/// Toggles the width of this band.  The band is maximized unless it is already maximized.
		/// </summary>
		internal void ToggleSize()
		{
			// Row must not be null here, because its bands are read without a check.
			if(Row.Bands.Count == 1)
			{
				return;
			}

			int width = GetSizeToFitWidth();

			if(IsFirstOnRow)
			{
				// A first band that is already maximized gives its space to the next band instead
				// of shrinking itself.
				if(State == RebarBandSize.Maximized)
				{
					NextBand.Maximize();
				}
				else
				if(Bounds.Width < width)
				{
					Restore();
				}
				else
				if(Bounds.Width >= width)
				{
					Maximize();
				}
			}
			else
			if(IsLastOnRow)
			{
				if(State == RebarBandSize.Maximized)
				{
					Minimize();
				}
				else
				if(Bounds.Width == width)
				{
					Maximize();
				}
				else
				{
					Restore();
				}
			}
			else
			{
				if(State == RebarBandSize.Maximized)
				{
					Minimize();
				}
				else
				if(Bounds.Width < width)
				{
					Restore();
				}
				else
				if(Bounds.Width >= width)
				{
					Maximize();
				}
			}
		}
		
		private int GetSizeToFitWidth()
		{
			if(Buttons.Count > 0)
			{
			int wantedWidth = GetMinWidth();
			foreach(RebarButton temp in Buttons)
			{
				wantedWidth += (temp.ButtonType == RebarButtonType.Panel) ? temp.Width : temp.Bounds.Width;
			}
			// The fitted width is the area before the client rectangle plus every button's width,
			// plus one pixel; panel buttons report their own Width instead of their bounds.
			return wantedWidth + 1;
			}
			else return GetMinWidth();
		}
		
		/// <summary>
		/// Gets the current size state of this band.
		/// </summary>
		[Browsable(false)]
		public RebarBandSize State
		{
			get
			{
				// Minimized is tested first, so a band at minimum width counts as Minimized even
				// when every other band is at its minimum too. Maximized means every other band on
				// the row is at its minimum width.
				if(Bounds.Width == GetMinWidth())
				{
					return RebarBandSize.Minimized;
				}
				
				foreach(RebarBand band in Row.Bands)
				{
					if(band != this)
					{
						if((band.Bounds.Width != band.GetMinWidth()))
						{
							return RebarBandSize.Normal;
						}
					}
				}
				return RebarBandSize.Maximized;
			}
		}
		
		private void SetFinalLeft(int left)
		{
			// finalLeft is stored in the same mirrored coordinates that timer_Tick compares
			// against, so in right-to-left layouts it is measured from the right edge of the
			// layout area.
			finalLeft = GetRelativePosition(left);
			// Each call creates a new timer and overwrites the field without stopping any previous
			// one, so an older timer keeps ticking against the newest finalLeft.
			Timer = new System.Windows.Forms.Timer();
			Timer.Interval = 20;
			Timer.Tick += new System.EventHandler(this.timer_Tick);
			Timer.Start();
		}
		
		private void timer_Tick(object sender, System.EventArgs e)
		{
			// Guards ticks that were already queued before the timer was stopped and cleared.
			if(Timer == null) return;
			int distance = 0;
			int leftEdge = (Parent.RightToLeft != RightToLeft.Yes) ? Bounds.X : Bounds.Right;
			if(finalLeft < leftEdge)
			{
				// Ease-out step: each tick moves three quarters of the remaining gap plus one
				// pixel, so a gap of 100 moves 76, then 19, then 5, then 1, and the +1 guarantees
				// the edge reaches finalLeft instead of stalling on integer division.
				distance = -((leftEdge - finalLeft) * 3 / 4) - 1;
			}
			else
			if(finalLeft > leftEdge)
			{
				distance = ((finalLeft - leftEdge) * 3 / 4) + 1;
			}

			if(distance != 0) SetBoundsInner(leftEdge + distance);
			int newLeftEdge = (Parent.RightToLeft != RightToLeft.Yes) ? Bounds.X : Bounds.Right;
			// The timer stops only when a tick leaves the edge unmoved, either because it arrived
			// or because SetBoundsInner refused the move; a target that can never be reached still
			// ends the animation.
			if(leftEdge == newLeftEdge)
			{
				Timer.Stop();
				Timer.Dispose();
				Timer = null;
			}
		}

		internal Rectangle GetParentClientRectangle()
		{
			Rectangle rect = Parent.GetLayoutRectangle();
			// Only the first row loses Parent.badLeft from its width, taken from the right or, in
			// right-to-left layouts, from the left, and never drops below zero.
			if(IsInParent() && Parent.Rows.Count > 0 && Parent.Rows[0] == Row)
			{
				rect.Width -= Parent.badLeft;
				if(Parent.RightToLeft == RightToLeft.Yes) rect.X += Parent.badLeft;
				if(rect.Width < 0) rect.Width = 0;
			}

			return rect;
		}

		internal Rectangle GetActualBounds()
		{
			if(Parent.RightToLeft == RightToLeft.No)
			{
				return Bounds;
			}
			else
			{
				Rectangle clr = Bounds;
				// Mirrors X so that right-to-left layouts can use the same left-to-right
				// arithmetic.
				clr.X = GetParentClientRectangle().Right - clr.X - clr.Width;
				return clr;
			}
		}
		
		internal int GetRelativePosition(int left)
		{
			if(Parent.RightToLeft == RightToLeft.No)
			{
				return left;
			}
			else
			{
				// Mirroring is its own inverse: applying it twice gives back the original
				// position.
				return GetParentClientRectangle().Right - left;
			}
		}
		
		internal void SetBoundsInner(int left)
		{
			// The row layout is refreshed first so that Bounds and SpecifiedWidth agree before the
			// width arithmetic below.
			Parent.UpdateRowLayout(Row);
			
			left = GetRelativePosition(left);

			Rectangle clr = GetActualBounds();
			
			if(left < clr.Left)
			{
				
				if(IsFirstOnRow)
					return;
				
				// Shrinking from the left takes width from the bands before this one, nearest
				// first, and never takes a band below its minimum width. Example: removing 50 when
				// the previous band has 30 spare takes 30 there and the remaining 20 from the band
				// before it.
				int removeWidth = clr.Left - left;
				int notStolen = removeWidth;
				for(int i = IndexOnRow - 1; i >= 0; i--)
				{
					RebarBand band = Row.Bands[i];
					int widthDiff = band.SpecifiedWidth - band.GetMinWidth();
					if(notStolen <= widthDiff)
					{
						band._specifiedWidth -= notStolen;
						notStolen = 0;
						break;
					}
					else
					{
						notStolen -= widthDiff;
						band._specifiedWidth = band.GetMinWidth();
					}
				}
				// This band grows by exactly the width that was taken; whatever could not be taken
				// stays in notStolen.
				_specifiedWidth += removeWidth - notStolen;
				
				// If the drag went further than the previous band's minimum width could absorb,
				// the two bands change places and this band collapses to its minimum width.
				if(notStolen > PreviousBand.GetMinWidth())
				{
					Row.MoveBand(this, PreviousBand);
					SpecifiedWidth = GetMinWidth();
				}
			}
			else
			{
				// Moving the left edge right gives width to the previous band and takes it from
				// this band and the ones after it, each down to no less than its minimum width.
				int addWidth = (left - clr.Left);
				int addedWidth = addWidth;
				if(IsFirstOnRow == false)
				{
					for(int i = IndexOnRow; i < Row.Bands.Count; i++)
					{
						RebarBand band = Row.Bands[i];
						int widthDiff = band.SpecifiedWidth - band.GetMinWidth();
						if(addedWidth <= widthDiff)
						{
							band._specifiedWidth -= addedWidth;
							addedWidth = 0;
							break;
						}
						else
						{
							addedWidth -= widthDiff;
							band._specifiedWidth = band.GetMinWidth();
						}
					}
					
					PreviousBand._specifiedWidth += addWidth - addedWidth;
				}
				
				// When more width is wanted than this band can give, it changes places with the
				// next band and the move is repeated from its new position; the position is
				// converted back because the recursive call converts it again.
				if(IsLastOnRow == false && addedWidth > SpecifiedWidth)
				{
					Row.MoveBand(this, NextBand);
					Parent.UpdateBandWidths(Row);
					SetBoundsInner(GetRelativePosition(left));
					return;
				}
			}

			Parent.UpdateBandWidths(Row);
		}

		internal void DragVertically(int offset, int left)
		{
			Parent.UpdateRowLayout(Row);
			int rowIndex = Parent.GetRowIndexAt(Bounds.Y + offset);

			if(FullWidth)
			{
				bool canMoveUp = rowIndex > 0 || Row.IsFirst == false;
				// A full-width band cannot share a row, so a vertical drag always moves it into a
				// new row of its own, and only when it is not already alone at the top or bottom.
				bool canMoveDown = rowIndex < Parent.Rows.Count || Row.Bands.Count > 1;
				if(canMoveUp && canMoveDown)
				{
					int currentIndex = Parent.Rows.IndexOf(Row);
					if(rowIndex == currentIndex + 1)
					{
						// When moving down one row, the drag must pass that row's whole height
						// before the band moves.
						if(offset < Parent.Rows[rowIndex].Bounds.Height)
							return;
					}
					else
					if(rowIndex == currentIndex - 1)
					{
						if(Bounds.Y + offset > Parent.Rows[rowIndex].Bounds.Y + Bounds.Height)
							return;
					}

					if(offset > Bounds.Height)
					{
						// A drag deeper than the band's own height places the new row after the
						// target row.
						rowIndex = Math.Min(rowIndex + 1, Parent.Rows.Count);
					}

					int top;
					if(rowIndex == -1)
					{
						top = Parent.GetLayoutRectangle().Y;
					}
					else
					if(rowIndex >= Parent.Rows.Count)
					{
						top = Parent.GetLayoutRectangle().Bottom;
					}
					else
					{
						top = Parent.Rows[rowIndex].Bounds.Y;
					}

					// rowIndex -1 means the drag went above the first row; the insert index is
					// clamped to 0.
					MoveToNewRow(Math.Max(0, rowIndex), top);
				}
				return;
			}

			if(offset < 0)
			{
				if(rowIndex == -1)
				{
					if(Row.IsFirst == false || Row.Bands.Count > 1)
					{
						MoveToNewRow(0, Parent.GetLayoutRectangle().Top);
						_specifiedWidth = GetParentClientRectangle().Width;
						return;
					}
				}
				else
				{
					RebarBandRow targetRow = Parent.Rows[rowIndex];
					// Rows that hold a full-width band accept no other bands.
					if(targetRow.HasFullWidthBand == false)
					{
						MoveToRow(targetRow, left);
						return;
					}
				}
			}
			else
			if(offset > Bounds.Height)
			{
				if(rowIndex >= Parent.Rows.Count)
				{
					bool notLastRow = Parent.Rows.IndexOf(Row) != Parent.Rows.Count - 1;
					if(notLastRow || Row.Bands.Count > 1)
					{
						MoveToNewRow(Parent.Rows.Count, Parent.GetLayoutRectangle().Bottom);
						_specifiedWidth = GetParentClientRectangle().Width;
						return;
					}
				}
				else
				{
					RebarBandRow targetRow = Parent.Rows[rowIndex];
					if(targetRow.HasFullWidthBand == false)
					{
						MoveToRow(targetRow, left);
					}
				}
			}
		}

		private void MoveToNewRow(int index, int top)
		{
			// Layout is suspended while the band is between rows, so no layout pass sees it in
			// both rows or in neither.
			Parent.SetLayoutSuspended(true);
			RebarBandRow newRow = new RebarBandRow(Parent);
			newRow.SetTop(top);
			Parent.Rows.Insert(index, newRow);
			RebarBandRow oldRow = Row;
			bool wasFirstRow = Row.IsFirst;
			oldRow.Bands.RemoveImpl(this);
			newRow.Bands.AddImpl(this);
			if(oldRow.Bands.Count == 0)
			{
				Parent.Rows.Remove(oldRow);
			}

			// When the first row changes, the first two rows are laid out again because
			// Parent.badLeft narrows only the first row.
			if(newRow.IsFirst || (wasFirstRow && Parent.badLeft > 0 && Parent.Rows.Count >= 2))
			{
				Parent.UpdateBandWidths(Parent.Rows[0]);
				Parent.UpdateBandWidths(Parent.Rows[1]);
			}
			Parent.SetLayoutSuspended(false);
		}

		private void MoveToRow(RebarBandRow targetRow, int left)
		{
			InsertBand(targetRow, left, GetMinWidth());
		}

		private void InsertBand(RebarBandRow targetRow, int left, int width)
		{
			// Captured before the move, since afterwards Row is already the target row.
			bool removeOldRow = IsInParent() && Row.Bands.Count == 1;
			RebarBandRow oldRow = Row;
			if(targetRow.HasFullWidthBand)
			{
				return;
			}

			// The band is inserted before the first band whose left edge is at or right of the
			// drop position, or at the end of the row.
			int insertIndex = targetRow.Bands.Count;
			for(int i = 0; i < targetRow.Bands.Count; i++)
			{
				RebarBand band = targetRow.Bands[i];
				if(left <= band.GetActualBounds().Left)
				{
					insertIndex = i;
					break;
				}
			}

			_specifiedWidth = width;
			if(insertIndex == 0)
			{
				if(NextBand != null)
				{
					NextBand._specifiedWidth += width;
				}
				if(IsInParent())
				{
					Row.Bands.RemoveImpl(this);
				}
				targetRow.Bands.InsertImpl(insertIndex, this);
				Row.UpdateIndexes();
			}
			else
			{
				RebarBand previous = targetRow.Bands[insertIndex - 1];
				int right = (insertIndex < targetRow.Bands.Count) ? targetRow.Bands[insertIndex].GetActualBounds().Left : GetParentClientRectangle().Right;
				// If the band before the drop point cannot keep its minimum width up to the next
				// edge, it is pushed left first.
				if(previous.GetActualBounds().Left + previous.GetMinWidth() > right)
				{
					previous.SetBoundsInner(right - previous.GetMinWidth());
				}
				if(IsInParent())
				{
					Row.Bands.RemoveImpl(this);
				}
				targetRow.Bands.InsertImpl(insertIndex, this);
			}

			if(removeOldRow)
			{
				Parent.Rows.Remove(oldRow);
			}
		}

		internal void ApplyBandState(RebarState.BandState state)
		{
			ArrayList unnamedButtons = new ArrayList();
			Hashtable namedButtons = new Hashtable();
			foreach(RebarButton button in Buttons)
			{
				if(button.ButtonType != RebarButtonType.Separator)
				{
					// The first button with a given name is matched by name; unnamed and
					// duplicate-named buttons are put back at the end in their current order.
					if(button.Name.Length > 0 && namedButtons.Contains(button.Name) == false)
					{
						namedButtons[button.Name] = button;
					}
					else
					{
						unnamedButtons.Add(button);
					}
				}
			}

			// Existing separators are discarded here and rebuilt only from the saved "-" entries.
			Buttons.Clear();
			foreach(RebarState.ButtonState buttonState in state.Buttons)
			{
				if(buttonState.Name == "-")
				{
					Buttons.Add(new RebarButton("-", RebarButtonType.Separator));
				}
				else
				if(namedButtons.Contains(buttonState.Name))
				{
					RebarButton button = namedButtons[buttonState.Name] as RebarButton;
					Buttons.Add(button);
					button.Visible = buttonState.Visible;
					namedButtons.Remove(buttonState.Name);
				}
			}

			// Named buttons the saved state does not list are appended after the restored ones.
			foreach(DictionaryEntry entry in namedButtons)
			{
				Buttons.Add(entry.Value as RebarButton);
			}
			foreach(RebarButton button in unnamedButtons)
			{
				Buttons.Add(button);
			}
			Refresh();
		}
		#endregion

    /// <summary>
    /// Represents a collection of <see cref="RebarButton"/> objects on a <see cref="RebarBand"/>.
    /// </summary>
    public sealed class ButtonCollection : CollectionBase
    {
      internal ButtonCollection(RebarBand owner)
      {
        _owner = owner;
      }

      /// <summary>
      /// Gets the <see cref="RebarBand"/> that contains this collection.
      /// </summary>
      /// <returns>The <see cref="RebarBand"/> set to the <see cref="RebarButton.Band"/> property of the buttons in this collection.</returns>
      public RebarBand Owner
      {
        get { return _owner; }
      }

      #region CollectionBase Event Handling

      /// <summary>
      /// Performs additional custom processes after inserting an element into the <see cref="CollectionBase"/> instance.
      /// </summary>
      /// <param name="index">The zero-based index at which to insert <paramref name="value"/>. </param>
      /// <param name="value">The new value of the element at <paramref name="index"/>. </param>
      protected override void OnInsertComplete(int index, object value)
      {
        ((RebarButton)value).SetParent(Owner);
        Owner.BandInner.Invalidate();
      }

      /// <summary>
      /// Performs additional custom processes after removing an element from the <see cref="CollectionBase"/> instance.
      /// </summary>
      /// <param name="index">The zero-based index at which <paramref name="value"/> can be found. </param>
      /// <param name="value">The value of the element to remove from <paramref name="index"/>. </param>
      protected override void OnRemoveComplete(int index, object value)
      {
        ((RebarButton)value).SetParent(null);
        Owner.BandInner.Invalidate();
      }

      /// <summary>
      /// Performs additional custom processes when clearing the contents of the <see cref="CollectionBase"/> instance.
      /// </summary>
      protected override void OnClear()
      {
        // Buttons are detached while they are still in the list, before CollectionBase empties it.
        foreach (RebarButton band in List)
        {
          band.SetParent(null);
        }
        Owner.BandInner.Invalidate();
      }

      /// <summary>
      /// Performs additional custom processes after clearing the contents of the <see cref="CollectionBase"/> instance.
      /// </summary>
      protected override void OnClearComplete()
      {
        Owner.BandInner.Invalidate();
      }

      /// <summary>
      /// Performs additional custom processes when validating a value.
      /// </summary>
      /// <param name="value">The object to validate. </param>
      /// <exception cref="ArgumentNullException">
      /// <paramref name="value"/> is a null reference.
      /// </exception>
      /// <exception cref="ArgumentOutOfRangeException">
      /// <paramref name="value"/> does not evaluate to an instance of <see cref="RebarButton"/>.
      /// </exception>
      protected override void OnValidate(object value)
      {
        if (value == null) throw new ArgumentNullException("value");
        if (!(value is RebarButton)) throw new ArgumentOutOfRangeException("value", value, "The item must be a RebarButton.");

        base.OnValidate(value);
      }

      #endregion

      /// <summary>
      /// Sets the index of a specified button.
      /// </summary>
      /// <param name="button">The <b>RebarButton</b> whose index will be set.</param>
      /// <param name="index">The new index of the button.</param>
      public void SetButtonIndex(RebarButton button, int index)
      {
        // An index of -1 means the end of the collection.
        if (index == -1) index = Count;

        if (index < 0 || index > Count)
        {
          throw new ArgumentOutOfRangeException("index", "Value must be between 0 and the number of buttons.");
        }
        int currentIndex = IndexOf(button);
        if (currentIndex == -1)
        {
          throw new ArgumentOutOfRangeException("button", "The button is not in the collection.");
        }
        // Moving to the end uses Add, because after the removal an index equal to Count would no
        // longer be valid for Insert.
        if (index == Count)
        {
          RemoveAt(currentIndex);
          Add(button);
        }
        else
        if (currentIndex > index)
        {
          RemoveAt(currentIndex);
          Insert(index, button);
        }
        else
        if (currentIndex < index)
        {
          RemoveAt(currentIndex);
          Insert(index, button);
        }
      }
      
      /// <summary>
      /// Adds the elements of an array to the end of this <b>ButtonCollection</b>.
      /// </summary>
      /// <param name="buttons">An array of <see cref="RebarButton"/> objects to add to the collection.</param>
      public void AddRange(RebarButton[] buttons)
      {
	      if(buttons == null)
	      {
		      throw new ArgumentNullException("buttons");
	      }
	
	      foreach(RebarButton button in buttons)
	      {
		      List.Add(button);
	      }
      }

      /// <summary>
      /// Adds a <see cref="RebarButton"/> to the end of this <b>ButtonCollection</b>.
      /// </summary>
      /// <param name="button">The <b>RebarButton</b> to add.</param>
      /// <returns>The index at which the new RebarButton is added.</returns>
      public int Add(RebarButton button)
      {
        return List.Add(button);
      }
      
      /// <summary>
      /// Determines whether this ButtonCollection contains the specified RebarButton.
      /// </summary>
      /// <param name="button">The RebarButton to search for.</param>
      /// <returns>true if this ButtonCollection contains the specified RebarButton; otherwise, false.</returns>
      public bool Contains(RebarButton button)
      {
        return List.Contains(button);
      }
      
      /// <summary>
      /// Returns the zero-based index of the first occurrence of the specified RebarButton in this ButtonCollection.
      /// </summary>
      /// <param name="button">The RebarButton to search for.</param>
      /// <returns>The zero-based index of the first occurrence of the specified RebarButton in this ButtonCollection, if found; otherwise, -1.</returns>
      public int IndexOf(RebarButton button)
      {
        return List.IndexOf(button);
      }

      /// <summary>
      /// Inserts a RebarButton into this ButtonCollection at the specified index.
      /// </summary>
      /// <param name="index">The zero-based index location where the RebarButton item is inserted.</param>
      /// <param name="button">The RebarButton to insert.</param>
      public void Insert(int index, RebarButton button)
      {
        List.Insert(index, button);
      }

      /// <summary>
      /// Gets or sets the RebarButton at the specified index.
      /// </summary>
      public RebarButton this[int index]
      {
        get { return (RebarButton)List[index]; }
        set { List[index] = value; }
      }
      
      /// <summary>
      /// Returns the first RebarButton in this ButtonCollection with the specified name.
      /// </summary>
      /// <param name="name">A string containing the name of the RebarButton to find.</param>
      /// <returns>The first RebarButton in this collection with a matching name, or null if there is no matching button.</returns>
      public RebarButton Find(string name)
      {
        foreach (RebarButton button in List)
        {
          if (button.Name == name) return button;
        }
        return null;
      }
      
      /// <summary>
      /// Copies the elements of this ButtonCollection to a RebarButton array, starting at a particular index.
      /// </summary>
      /// <param name="array">The one-dimensional RebarButton array that is the destination of the elements copied from this ButtonCollection.</param>
      /// <param name="index">The zero-based index in array at which copying begins.</param>
      public void CopyTo(RebarButton[] array, int index)
      {
        InnerList.CopyTo(array, index);
      }
      
      /// <summary>
      /// Removes the first occurrence of a specific RebarButton from this ButtonCollection.
      /// </summary>
      /// <param name="button">The RebarButton to remove from this ButtonCollection.</param>
      public void Remove(RebarButton button)
      {
		    List.Remove(button);
      }
      
      private RebarBand _owner;
    }
    
		#region Events

		/// <summary>
    /// Occurs when a RebarButton on the RebarBand is clicked.
    /// </summary>
		[Description("Occurs when a RebarButton on the RebarBand is clicked.")]
    public event RebarButtonEventHandler ButtonClick;
		
		/// <summary>
    /// Raises the ButtonClick event.
    /// </summary>
    /// <param name="e">A RebarButtonEventArgs that contains the event data.</param>
    protected virtual void OnButtonClick(RebarButtonEventArgs e)
    {
	    if (ButtonClick != null)
		    ButtonClick(this, e);
    }
    
    internal void DoButtonClick(RebarButton button)
    {
      OnButtonClick(new RebarButtonEventArgs(button));
    }

    /// <summary>
    /// Occurs when a RebarButton is selected.
    /// </summary>
	  [Description("Occurs when a RebarButton is selected.")]
    public event RebarButtonEventHandler ButtonSelect;
		
    /// <summary>
    /// Raises the ButtonSelect event.
    /// </summary>
    /// <param name="e">A RebarButtonEventArgs that contains the event data.</param>
    protected virtual void OnButtonSelect(RebarButtonEventArgs e)
    {
	    if (ButtonSelect != null)
		    ButtonSelect(this, e);
    }
    
    internal void DoButtonSelect(RebarButton button)
    {
      // Tooltips are shown only for toolbar-band buttons with non-empty text; any other case,
      // including a null button, clears the tooltip.
      if (button != null && button.Band.BandType == RebarBandType.ToolBar && button.ToolTipText.Length > 0)
      {
        Parent.SetToolTip(button.ToolTipText);
      }
      else
      {
        Parent.SetToolTip(null);
      }

      OnButtonSelect(new RebarButtonEventArgs(button));
    }
    
    /// <summary>
    /// Occurs when the chevron button is clicked.
    /// </summary>
    [Description("Occurs when the chevron button is clicked.")]
    public event RebarChevronEventHandler ChevronClick;
    
    /// <summary>
    /// Raises the ChevronClick event.
    /// </summary>
    /// <param name="e">A RebarChevronEventArgs that contains the event data.</param>
    protected virtual void OnChevronClick(RebarChevronEventArgs e)
    {
	    if (ChevronClick != null)
		    ChevronClick(this, e);
    }

    internal ContextMenu DoChevronClick(IDictionary hiddenButtons, ContextMenu menu)
    {
      RebarChevronEventArgs e = new RebarChevronEventArgs(hiddenButtons);
      e.SetContext(menu);
      OnChevronClick(e);
      // A handler may replace the context menu through the event arguments; the replacement is
      // what gets shown.
      return e.ContextMenu;
    }
    
    internal bool OnMenuClick(RebarButton button)
    {
	    RebarButtonEventArgs e = new RebarButtonEventArgs(button);
	    OnMenuClick(e);
	    return e.ContinueDefaultMenu;
    }
		
    /// <summary>
    /// Occurs when the menu arrow for a toolbar button is pressed.
    /// </summary>
    [Description("Occurs when the menu arrow for a toolbar button is pressed.")]
    public event RebarButtonEventHandler MenuClick;
    
    /// <summary>
    /// Raises the MenuClick event.
    /// </summary>
    /// <param name="e">A RebarButtonEventArgs that contains the event data.</param>
    protected virtual void OnMenuClick(RebarButtonEventArgs e)
    {
	    if (MenuClick != null)
		    MenuClick(this, e);
    }
   
    /// <summary>
    /// Occurs when a button on a band needs to be drawn.
    /// </summary>
    [Description("Occurs when a button on a band needs to be drawn.")]
    public event RebarDrawButtonEventHandler DrawButton;
    
    /// <summary>
    /// Raises the DrawButton event.
    /// </summary>
    /// <param name="e">A RebarDrawButtonEventArgs that contains the event data.</param>
    protected virtual void OnDrawButton(RebarDrawButtonEventArgs e)
    {
      if (DrawButton != null)
        DrawButton(this, e);
    }
    
    internal void DrawButtonInternal(RebarButton button, Graphics g)
    {
      this.OnDrawButton(new RebarDrawButtonEventArgs(button, g));
    }
    
    /// <summary>
    /// Occurs when a button on a band needs to be measured.
    /// </summary>
    [Description("Occurs when a button on a band needs to be measured.")]
    public event RebarMeasureButtonEventHandler MeasureButton;
    
    /// <summary>
    /// Raises the MeasureButton event.
    /// </summary>
    /// <param name="e">A RebarMeasureButtonEventArgs that contains the event data.</param>
    protected virtual void OnMeasureButton(RebarMeasureButtonEventArgs e)
    {
      if (MeasureButton != null)
        MeasureButton(this, e);
    }
    
    internal int MeasureButtonInternal(RebarButton button, Graphics g, int maxWidth)
    {
	    RebarMeasureButtonEventArgs e = new RebarMeasureButtonEventArgs(button, g, maxWidth);
	    OnMeasureButton(e);
	    // The width a MeasureButton handler sets on the event arguments is the width returned.
	    return e.Width;
    }

		#endregion

		#region Fields
		
    private RebarBandInner bandInner;
    private Rebar parent;
    private RebarBandRow row;
    private int indexOnRow;
    private string strName;
    private Size minimumSize;
    private int baseSize;
    private int _specifiedWidth;
    private Image image;
    private string text;
    private Rectangle boundsRect;
    private Rectangle clientRectangle;
    private int minWidth;
    private RebarBandType bandType;
    private ButtonCollection buttons;
    private RebarTextAlign textAlign;
    private bool textVisible;
    private bool hasChevron;
    private bool  hasSizeGrip;
    private bool largeImages;
    private bool _canToggle;
    private bool canCustomize;
    private bool showIconOptions;
    private bool showTextOptions;
    private bool customizeAutoSize;
    private ButtonDrawMode drawMode;
		private bool visible;
		private int savedRowIndex;
		private Rectangle savedBounds;
		private bool useSavedRow;
		private bool fullWidth;
		private System.Windows.Forms.Timer Timer;
		private int finalLeft;
    #endregion
	}
}
