using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Reflection;
using Skybound.Rebar.Design;
using Skybound.Rebar.Rendering;
using Skybound.Runtime;
using System.Drawing.Imaging;
using Skybound.Rebar;

namespace Skybound.Rebar
{
	/// <summary>
	/// Represents an adjustable rebar control.
	/// </summary>
	[DefaultEvent("DrawBand")]
	[DefaultProperty("HotLightEffect")]
	[Designer(typeof(RebarDesigner))]
	[ToolboxBitmap(typeof(Rebar), "Rebar.ico")]
	public class Rebar : Control, ISupportInitialize, IMessageFilter
	{
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="Rebar"/> class.
		/// </summary>
		public Rebar()
		{
			SetStyle(ControlStyles.Selectable, false);
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.StandardDoubleClick, false);

			Dock = DockStyle.Top;

			baseCursor = base.Cursor;

			_bands = new RebarBandCollection(this);
			rows = new RebarRowCollection(this);

			// The timer stops itself on its first tick, so each start gives one interval.
			animationTimer.Tick += delegate { animationTimer.Enabled = false; };
		}

		#endregion

		private static object DragBandEvent;
		private static object DragBandCompleteEvent;
		private static object RowHeightChangedEvent;
		private static object DrawBandEvent;
		private static object ToggleMenuPopupEvent;
		private static object CustomizingEvent;

		private Timer animationTimer = new Timer();

		/// <summary>
		/// Releases the timer and the bands of this rebar.
		/// </summary>
		/// <param name="disposing"><c>true</c> to release managed resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (animationTimer != null)
					animationTimer.Dispose();

				if (_bands != null)
				{
					foreach (RebarBand band in Bands)
					{
						band.Dispose();
					}
				}

				RebarTheme.DefaultThemeChanged -= Theme_DefaultThemeChanged;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// This method no longer has any effect.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		[Browsable(false)]
		[Obsolete("Assemblies are now searched automatically for license information.  It is no longer necessary to call this method.", false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetLicenseAssembly(Assembly assembly)
		{
		}

		#region Properties

		private RebarBandCollection _bands;

		/// <summary>
		/// Gets the bands in this rebar.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RebarBandCollection Bands
		{
			get { return _bands; }
		}

		private RebarRowCollection rows;

		/// <summary>
		/// Gets the rows that contain the bands in this rebar.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RebarRowCollection Rows
		{
			get { return rows; }
		}

		/// <summary>
		/// Gets or sets the docking of the rebar. Fill, Left and Right are ignored.
		/// </summary>
		[DefaultValue(DockStyle.Top)]
		public override DockStyle Dock
		{
			get { return base.Dock; }
			set
			{
				// Vertical docking and Fill are ignored, so the rebar keeps its previous docking.
				if (value != DockStyle.Fill && value != DockStyle.Left && value != DockStyle.Right)
					base.Dock = value;
			}
		}

		/// <summary>
		/// Gets the default size of the control.
		/// </summary>
		protected override Size DefaultSize
		{
			get { return new Size(256, 20); }
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.SizeChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			int rowIndex = 0;
			foreach (RebarRow row in Rows)
			{
				if (row.LayoutForWidth())
					LayoutRowsFrom(rowIndex);
				rowIndex++;
			}

			RecalcHeight();

			base.OnSizeChanged(e);
		}

		private bool bordersVisible = true;

		/// <summary>
		/// Gets or sets a value indicating whether borders are drawn between bands.
		/// </summary>
		[Description("Whether borders are drawn between bands.")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool BordersVisible
		{
			get { return bordersVisible; }
			set
			{
				if (bordersVisible != value)
				{
					bordersVisible = value;
					Refresh();
				}
			}
		}

		private HotLightEffect hotLightEffect = HotLightEffect.None;

		/// <summary>
		/// Gets or sets a value specifying the effect used to render button images on the rebar when they are in a 'hot' state.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(HotLightEffect.None)]
		[Description("The effect used to render button images on the rebar when they are in a \"hot\" state.")]
		public HotLightEffect HotLightEffect
		{
			get { return hotLightEffect; }
			set
			{
				if (!Enum.IsDefined(typeof(HotLightEffect), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(HotLightEffect));

				hotLightEffect = value;
				Refresh();
			}
		}

		private BandDrawMode drawMode = BandDrawMode.Normal;

		/// <summary>
		/// Gets or sets a value specifying whether bands on this rebar are drawn using your own custom code.
		/// </summary>
		[Description("Specifies whether the bands on this control rebar are drawn using your own custom code.")]
		[Category("Appearance")]
		[DefaultValue(BandDrawMode.Normal)]
		public BandDrawMode DrawMode
		{
			get { return drawMode; }
			set
			{
				if (!Enum.IsDefined(typeof(BandDrawMode), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(BandDrawMode));

				if (drawMode != value)
				{
					drawMode = value;
					Refresh();
				}
			}
		}

		private bool useVisualStyles = true;

		/// <summary>
		/// Gets or sets a value indicating whether the control is drawn using visual styles if they are supported
		/// by the operating system.
		/// </summary>
		[Description("Specifies whether the control is drawn using visual styles if they are supported by the operating system.")]
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool UseVisualStyles
		{
			get { return useVisualStyles; }
			set
			{
				if (useVisualStyles != value)
				{
					useVisualStyles = value;
					Refresh();
				}
			}
		}

		private string lockBandsText;

		/// <summary>
		/// Gets or sets the text that will be used for the Lock Bands menu item.
		/// </summary>
		[Description("Specifies the text displayed on the menu item in the toggle menu that locks the toolbars.")]
		[Category("Appearance")]
		[DefaultValue("")]
		[Localizable(true)]
		public string LockBandsText
		{
			get { return lockBandsText != null ? lockBandsText : String.Empty; }
			set
			{
				if (lockBandsText != value)
				{
					lockBandsText = value;
				}
			}
		}

		private string customizeText;

		/// <summary>
		/// Gets or sets the text that will be used for the Customize menu item.
		/// </summary>
		[Description("Specifies the text displayed on the menu item in the toggle menu that opens the customize dialog for a toolbar.")]
		[Category("Appearance")]
		[Localizable(true)]
		[DefaultValue("Customize...")]
		public string CustomizeText
		{
			get { return customizeText != null ? customizeText : SR.Toolbars_CustomizeMenu; }
			set
			{
				if (customizeText != value)
				{
					customizeText = value;
				}
			}
		}

		private bool animateBands = true;

		/// <summary>
		/// Gets or sets a value indicating whether bands are animated when maximized or minimized.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Specifies whether bands are animated when they are minimized or maximized.")]
		public bool AnimateBands
		{
			get { return animateBands; }
			set
			{
				if (animateBands != value)
				{
					animateBands = value;
				}
			}
		}

		private RebarBand hoveringBand;

		private RebarBand HoveringBand()
		{
			return hoveringBand;
		}

		private void HoveringBand(RebarBand value)
		{
			if (hoveringBand != value)
			{
				if (hoveringBand != null)
					hoveringBand.BandHandler().InvokeMouseLeave();

				hoveringBand = value;
			}
		}

		#endregion

		#region Events

		#region OnDoubleClick

		private BandArea overArea;

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.DoubleClick"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnDoubleClick(EventArgs e)
		{
			if (overArea == BandArea.Border || overArea == BandArea.BandBackground || overArea == BandArea.Caption || overArea == BandArea.Background)
			{
				if (HoveringBand() != null && HoveringBand().HasSizeGrip)
				{
					HoveringBand().MaximizeOrRestore();
				}
			}

			base.OnDoubleClick(e);
		}

		#endregion

		#region OnMouseMove

		internal void InvokeMouseMove(MouseEventArgs e)
		{
			OnMouseMove(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseMove"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			FindArea(new Point(e.X, e.Y));

			if (IsDragging)
			{
				Point targetLocation = DraggingBand.GetInitialLocation(new Point(e.X, e.Y));
				Point offset = targetLocation - new Size(dragInitialLocation);

				// Moving the pointer above or below the dragged band starts a move to another row.
				// Otherwise only horizontal movement changes the band's position.
				if (targetLocation.Y < 0 || targetLocation.Y > DraggingBand.Bounds.Height)
				{
					Rectangle bounds = DraggingBand.GetBoundsNoSizeAdjustment();
	
					int x = bounds.Left;
					// Special case because the dragged band could not have a size grip
					if (DraggingBand.IndexOnRow == 0) x += offset.X;
					DraggingBand.InitializeDragLocation(targetLocation.Y, x);
				}
				else if (offset.X != 0)
				{
					int x = 0;
					// In right-to-left mode the band is positioned by its right edge, and pointer
					// movement to the right moves it the other way.
					if (this.RightToLeft == RightToLeft.No)
						x = DraggingBand.Bounds.X + offset.X;
					else
						x = DraggingBand.Bounds.Right - offset.X;

					DraggingBand.SetX(x);
					Update();
				}
			}
			else if (!DesignMode)
			{
				// The hovered band is searched again only when the pointer has left the current
				// one.
				if (HoveringBand() == null || !HoveringBand().Bounds.Contains(new Point(e.X, e.Y)))
				{
					foreach (RebarBand band in Bands)
					{
						if (band.Visible)
						{
							if (band.Bounds.Contains(new Point(e.X, e.Y)))
							{
								HoveringBand(band);
								break;
							}
						}
					}
				}

				if (HoveringBand() != null)
					HoveringBand().BandHandler().InvokeMouseMove(e);
			}

			base.OnMouseMove(e);
		}

		private void FindArea(Point hoverLocation)
		{
			RebarBand band = GetBandAtPoint(hoverLocation);

			BandArea area = BandArea.None;
			if (band != null)
			{
				area = band.GetAreaAtPoint(hoverLocation);
			}

			if (overArea != area)
			{
				overArea = area;

				if (!IsDragging)
					SetCursor(overArea);
			}
		}

		#endregion

		#region OnMouseUp

		private Point dragStartLocation;

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseUp"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				if (IsDragging)
				{
					BandArea area = DraggingBand.GetAreaAtPoint(new Point(e.X, e.Y));

					EndDrag();
					SetCursor(area);

					// Need to fire the component changed event so the designer knows to serialize
					// the ordering and size of the rows and bands. 
					if (DesignMode)
					{
						// A click without movement does not mark the designer document as changed.
						// A real move commits row order and widths first, so the serialized bands
						// match the screen.
						if (new Point(e.X, e.Y) != dragStartLocation)
						{
							IComponentChangeService iccs = (IComponentChangeService)GetService(typeof(IComponentChangeService));
	
							CommitBands();
							CommitWidths();

							if (iccs != null)
							{
								iccs.OnComponentChanged(this, null, null, null);
								foreach (RebarBand band in Bands)
								{
									if (band.Visible)
										iccs.OnComponentChanged(band, null, null, null);
								}
							}
						}
					}
				}
			}

			if (hoveringBand != null)
				hoveringBand.BandHandler().InvokeMouseUp(e);

			base.OnMouseUp(e);

			// The toggle menu opens after the base MouseUp handlers, and only outside the
			// designer.
			if (!DesignMode && e.Button == MouseButtons.Right)
				ShowToggleMenu(e.X, e.Y);
		}

		/// <summary>
		/// Gets a count of bands which can be toggled by the user (shown and hidden).
		/// </summary>
		/// <returns></returns>
		private int ToggleBandCount()
		{
			int count = 0;

			foreach (RebarBand band in Bands)
			{
				if (band.CanToggle) count++;
			}

			return count;
		}

		private void ShowToggleMenu(int x, int y)
		{
			// First, build up an arraylist of menu items for the menu.

			ArrayList menuItems = new ArrayList();
			Hashtable menuLookups = new Hashtable();

			foreach (RebarBand band in Bands)
			{
				if (band.CanToggle)
				{
					MenuItem item = new MenuItem(band.Text);
					item.Checked = band.Visible;
	
					menuItems.Add(item);
					menuLookups[item] = band;
				}
			}

			MenuItem lockBandsItem = null;
			MenuItem customizeBandItem = null;

			RebarBand hoveringBand = GetBandAtPoint(new Point(x, y));

			if (hoveringBand != null && hoveringBand.CanCustomize)
				customizeBandItem = new MenuItem(CustomizeText);

			if (LockBandsText.Length > 0 || customizeBandItem != null)
			{
				// A separator is added only when band toggles come before the lock or customize
				// items.
				if (menuItems.Count > 0)
				{
					menuItems.Add(new MenuItem("-"));
				}
			}

			if (LockBandsText.Length > 0)
			{
				lockBandsItem = new MenuItem(LockBandsText);
				// The lock state is read from the first band alone. Locking always applies to
				// every band, so they agree.
				lockBandsItem.Checked = Bands.Count != 0 && !Bands[0].HasSizeGrip;
				menuItems.Add(lockBandsItem);
			}

			if (customizeBandItem != null)
			{
				menuItems.Add(customizeBandItem);
			}

			if (menuItems.Count > 0)
			{
				using (ContextMenu contextMenu = new ContextMenu((MenuItem[])menuItems.ToArray(typeof(MenuItem))))
				{
					// if the user put any menus in a ToggleMenu event then display it
					// to the user and setup the event handling for the menu items.
					using (IDisposable scope = BeginRenderScope())
					{
						ToggleMenuPopupEventArgs e = new ToggleMenuPopupEventArgs(contextMenu, x, y, menuLookups);
						OnToggleMenuPopup(e);

						if (e.MenuToShow() != null)
						{
							RebarMenuSite site = new RebarMenuSite(this.Parent);
							site.BeginMenu(RectangleToScreen(new Rectangle(x, y, 0, 0)), e.MenuToShow());

							if (site.SelectedMenuItem() != null)
							{
								// Runs the item's own Click handlers first. Then the built-in
								// action is applied: customize, toggle band visibility, or apply
								// the lock state.
								site.SelectedMenuItem().PerformClick();

								if (site.SelectedMenuItem() == customizeBandItem)
								{
									hoveringBand.Customize();
								}
								else if (menuLookups.Contains(site.SelectedMenuItem()))
								{
									RebarBand menuBand = menuLookups[site.SelectedMenuItem()] as RebarBand;
									menuBand.Visible = !menuBand.Visible;
								}
								else if (lockBandsItem != null && site.SelectedMenuItem() == lockBandsItem)
								{
									// Checked is read after PerformClick, and the same value is
									// written to HasSizeGrip on every band.
									bool lockToolbars = site.SelectedMenuItem().Checked;
									foreach (RebarBand band in this.Bands)
									{
										band.HasSizeGrip = lockToolbars;
									}
								}
							}
						}
					}
				}
			}
		}

		#endregion

		#region OnMouseLeave

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.MouseLeave"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnMouseLeave(EventArgs e)
		{
			FindArea(new Point(-1, -1));

			if (HoveringBand() != null)
				HoveringBand(null);

			base.OnMouseLeave(e);
		}

		#endregion

		#region OnDragBand / EndDrag

		private RebarBand draggingBandCore;
		private Point dragInitialLocation;

		/// <summary>
		/// Initiates dragging on a rebar band.
		/// </summary>
		/// <param name="band"></param>
		/// <param name="point"></param>
		private void BeginDrag(RebarBand band, Point point)
		{
			draggingBandCore = band;
			dragInitialLocation = point;

			OnDragBand(new DragBandEventArgs(band));
		}

		/// <summary>
		/// Gets the band that is currently being dragged.
		/// </summary>
		/// <value>The dragging band.</value>
		[Browsable(false)]
		public RebarBand DraggingBand
		{
			get { return draggingBandCore; }
		}

		/// <summary>
		/// Gets a value indicating whether a band is being dragged.
		/// </summary>
		/// <value><c>true</c> if dragging; otherwise, <c>false</c>.</value>
		[Browsable(false)]
		public bool IsDragging
		{
			get { return DraggingBand != null; }
		}

		/// <summary>
		/// Completes the dragging of the current band.
		/// </summary>
		private void EndDrag()
		{
			RebarBand draggingBand = DraggingBand;

			draggingBandCore = null;
			dragInitialLocation = Point.Empty;

			OnDragBandComplete(new DragBandEventArgs(draggingBand));
		}

		#endregion

		#region SetCursor

		private Cursor baseCursor;

		private void SetCursor(BandArea area)
		{
			if (area == BandArea.Border)
			{
				SetLocalCursor(IsDragging ? Cursors.VSplit : Cursors.SizeWE);
				return;
			}
			else if (area == BandArea.Grip || area == BandArea.None)
			{
				SetLocalCursor(baseCursor);
				return;
			}

			if (IsDragging)
				SetLocalCursor(Cursors.SizeAll);
			else
				SetLocalCursor(baseCursor);
		}

		private void SetLocalCursor(Cursor cursor)
		{
			// The flag marks the change as internal, so OnCursorChanged does not record a
			// temporary resize cursor as the user's base cursor.
			reflectCursorChange = true;
			base.Cursor = cursor;
			reflectCursorChange = false;
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.CursorChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnCursorChanged(EventArgs e)
		{
			// Only cursor changes made from outside SetLocalCursor update the cursor restored over
			// grips and empty areas.
			if (!reflectCursorChange)
				baseCursor = base.Cursor;

			base.OnCursorChanged(e);
		}

		/// <summary>
		/// Gets or sets the cursor that is displayed when the mouse pointer is over a toolbar band.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override Cursor Cursor
		{
			get { return base.Cursor; }
			set { base.Cursor = value; }
		}

		#endregion

		#region Row Layout

		private int lockHeightCount;
		private bool lockedHeightNeedsRecalc;

		internal Rectangle ClientRectangleNoBorders()
		{
			return new Rectangle(1, 1, Width - 2, Height - 2);
		}

		internal int FindRow(int yCoordinate)
		{
			// Returns -1 for a point above the first row. Returns the row index when the point
			// lies between a row's top and bottom, inclusive. Otherwise it returns Rows.Count,
			// which callers can treat as "a new row below the last".
			for (int y = 0; y < Rows.Count; y++)
			{
				RebarRow row = Rows[y];

				if (row.Bounds().Top > yCoordinate)
				{
					if (y == 0)
						return -1;
				}
				else
				{
					if (row.Bounds().Bottom >= yCoordinate)
						return y;
				}
			}

			return Rows.Count;
		}

		internal void LayoutBandsForwardFromCurrent(RebarRow row)
		{
			if (row.AllowBoundRecalc())
			{
				LayoutRowsFrom(Rows.IndexOf(row));
			}
		}

		internal void LayoutBandsBackwardFromCurrent(RebarRow row)
		{
			if (row.LayoutBandPositions())
			{
				LayoutRowsFrom(Rows.IndexOf(row));
			}
		}

		private void LayoutRowsFrom(int rowIndex)
		{
			// A negative index (for example IndexOf on a row no longer in Rows) means there is
			// nothing to lay out.
			if (rowIndex < 0) return;

			int rowIndexCurr = rowIndex;
			int nextRowY = 0;

			// Pushes each following row down to the bottom of the row before it. The loop stops at
			// the first row whose SetStartY returns false. The control height is recalculated only
			// when the walk reached the last row.
			do
			{
				nextRowY = Rows[rowIndexCurr].Bounds().Bottom;

				rowIndexCurr++;
			}
			while (rowIndexCurr < Rows.Count && Rows[rowIndexCurr].SetStartY(nextRowY));

			if (rowIndexCurr == Rows.Count)
				RecalcHeight();
		}

		private void RecalcHeight()
		{
			if (this.Rows.Count > 0)
			{
				// While a LockHeight scope is open, the resize is only recorded. LockHeight(false)
				// replays it once the counter is released.
				if (lockHeightCount > 0)
				{
					lockedHeightNeedsRecalc = true;
					return;
				}

				// Sets the height so the last row's bottom plus the one-pixel lower border fills
				// the control. Height - ClientRectangleNoBorders().Bottom is always 1, so the new
				// height is lastRowBottom + 1. For example, a last row ending at y = 50 gives a
				// height of 51.
				base.Height = Height - ClientRectangleNoBorders().Bottom + Rows[Rows.Count - 1].Bounds().Bottom;
			}
		}

		internal void LockHeight(bool value)
		{
			// This is a counter, so scopes can nest. Every LockHeight(true) must be paired with a
			// LockHeight(false). The deferred recalculation runs on each release that finds it
			// pending, not only on the outermost one.
			lockHeightCount += value ? +1 : -1;

			if (value == false && lockedHeightNeedsRecalc)
			{
				lockedHeightNeedsRecalc = false;
				RecalcHeight();
			}
		}

		/// <summary>
		/// Saves the specific widths of all visible bands.
		/// </summary>
		/// <param name="selectedRow">The selected row.</param>
		internal void SaveRowWidths(RebarRow selectedRow)
		{
			foreach (RebarBand band in selectedRow.Bands())
			{
				if (band.Visible)
				{
					band.SpecifiedWidth = band.Bounds.Width;
				}
			}
		}

		/// <summary>
		/// assigns bands as to which row they are on
		/// </summary>
		internal void CommitBands()
		{
			RebarBand[] list = new RebarBand[Bands.Count];

			int index = 0;
			foreach (RebarRow r in Rows)
			{
				// The collection order becomes the rows' reading order, top row first and left to
				// right within a row.
				foreach (RebarBand band in r.Bands())
				{
					list[index++] = band;
				}
			}

			// Bands that are in no row follow, in their current order.
			foreach (RebarBand band in Bands)
			{
				if (Array.IndexOf(list, band, 0, index) < 0)
					list[index++] = band;
			}

			Bands.ReOrder(list);
		}

		/// <summary>
		/// Fixes the 'specified widths' of the bands visible bands. 
		/// </summary>
		internal void CommitWidths()
		{
			foreach (RebarRow row in Rows)
			{
				foreach (RebarBand band in row.Bands())
				{
					if (band.Visible)
						band.SpecifiedWidth = band.Bounds.Width;
				}
			}
		}

		#endregion

		/// <summary>
		/// The right-to-left setting changed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			foreach (RebarRow row in Rows)
			{
				row.LayoutBandPositions();
			}

			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// The font changed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnFontChanged(EventArgs e)
		{
			foreach (RebarRow row in Rows)
			{
				row.LayoutBandPositions();
			}

			base.OnFontChanged(e);
		}

		protected override bool ProcessMnemonic(char charCode)
		{
			// Mnemonics are matched only when Alt is the only modifier held.
			if (ModifierKeys == Keys.Alt)
			{
				foreach (RebarBand band in Bands)
				{
					if (!band.Visible) continue;

					foreach (RebarButton button in band.Buttons)
					{
						if (button.Visible && button.Enabled && Control.IsMnemonic(charCode, button.Text))
						{
							// Underlines stay visible while the matched button's action runs and
							// are hidden again even if it throws.
							WithMenuMnemonics(true);

							try
							{
								if (band.BandType == RebarBandType.Toolbar)
								{
									(band.BandHandler() as ToolbarBandHandler).MenuClick(button);
								}
								else
								{
									if (button.ButtonType == RebarButtonType.Menu)
										button.PerformMenuClick();
									else
										button.PerformClick();
								}
							}
							finally
							{
								WithMenuMnemonics(false);
							}

							return true;
						}
					}
				}
			}

			return base.ProcessMnemonic(charCode);
		}

		internal bool InvokeProcessMnemonic(char key)
		{
			return ProcessMnemonic(key);
		}

		#region OnPaint

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			RenderSetup();

			#region In Design Mode - No Bands

			// With no bands, the designer shows a dashed placeholder with a hint. At run time only
			// the background is painted.
			if (Bands.Count == 0)
			{
				if (this.DesignMode)
				{
					StringFormat format = new StringFormat(StringFormat.GenericTypographic);
					format.LineAlignment = StringAlignment.Center;
					format.Alignment = StringAlignment.Center;

					e.Graphics.Clear(Color.White);
					ControlPaint.DrawBorder(e.Graphics, new Rectangle(0, 0, Width, Height), SystemColors.ControlDark, ButtonBorderStyle.Dashed);
					RectangleF layoutRectangle = new Rectangle(Point.Empty, Size);
					e.Graphics.DrawString(SR.Rebar_NoBands, this.Font, SystemBrushes.ControlDark, layoutRectangle, format);
				}
				else
				{
					InvokePaintBackground(this, e);
				}

				return;
			}

			#endregion

			foreach (RebarRow row in rows)
			{
				foreach (RebarBand band in row.Bands())
				{
					if (e.ClipRectangle.IntersectsWith(band.Bounds))
					{
						// Calculate intersection of clipping rectangle and band
						Rectangle clipRegion = band.Bounds;
						clipRegion.Intersect(e.ClipRectangle);

						// The background is repainted only inside the part of the band being
						// redrawn. This keeps double-buffered partial repaints limited to the
						// invalid area.
						InvokePaintBackground(this, new PaintEventArgs(e.Graphics, clipRegion));

						BandRenderer renderer = band.GetRenderer();

						// Owner drawing applies only at run time. The designer always uses the
						// built-in renderer so bands stay visible.
						if (DrawMode == BandDrawMode.OwnerDraw && !DesignMode)
							CallOnDrawBand(band, e.Graphics);
						else
							renderer.OnPaint(e.Graphics);

						Rectangle availableButtonRegion = renderer.GetAvailableButtonRegion();

						foreach (RebarButton button in band.Buttons)
						{
							if (!button.Bounds.IntersectsWith(e.ClipRectangle)) continue;
							if (!button.Visible) continue;

							// A button outside the band, or one reaching into the area reserved
							// when a chevron is shown, ends painting. The buttons after it are
							// treated as overflow.
							if (!button.Bounds.IntersectsWith(band.Bounds) || (band.HasChevron && !availableButtonRegion.Contains(button.Bounds)))
							{
								break;
							}

							bool isCustom = (band.DrawMode != ButtonDrawMode.Normal);

							if (isCustom && !DesignMode)
								band.CallOnDrawButton(button, e.Graphics);
							else
								button.GetRenderer().OnPaint(e.Graphics);
						}

						if (DesignMode)
						{
							ISelectionService selectionService = (ISelectionService)GetService(typeof(ISelectionService));

							if (selectionService != null && selectionService.GetComponentSelected(band))
							{
								ControlPaint.DrawFocusRectangle(e.Graphics, renderer.GetCaptionBounds());
							}
						}
					}
				}
			}

			// The logo is drawn after the bands so it appears above any band extending under it.
			if (rows.Count > 0 && LogoWidth() > 0)
				PaintLogo(e);

			if (BordersVisible)
			{
				if (Theme == null || Theme.GetBordersVisible(this))
					PaintBorders(e);
			}
		}

		private void PaintLogo(PaintEventArgs e)
		{
			AnimateLogoIfNeeded();
			ImageAnimator.UpdateFrames();

			Rectangle logoBounds = LogoBounds;

			if (e.ClipRectangle.IntersectsWith(logoBounds))
			{
				Rectangle origRectangle, destRectangle;

				if (logo.Height > logoBounds.Height)
				{
					// A logo taller than the first row is cropped to its vertical centre. For
					// example, a 40-pixel logo in a 24-pixel row is drawn from source y = (40 -
					// 24) / 2 = 8.
					origRectangle = new Rectangle(0, (logo.Height - logoBounds.Height) / 2, logo.Width, logoBounds.Height);
					destRectangle = logoBounds;
				}
				else
				{
					origRectangle = new Rectangle(Point.Empty, logo.Size);
					// A shorter logo is drawn at its own size and centred vertically in the row.
					destRectangle = new Rectangle(logoBounds.X, logoBounds.Y + ((logoBounds.Height - logo.Height) / 2), logo.Width, logo.Height);
				}

				destRectangle.Width = logo.Width;

				// The 2-pixel shift matches the extra 2 pixels added to logoWidth and leaves room
				// for the separator line drawn in PaintBorders.
				if (RightToLeft == RightToLeft.No) destRectangle.X += 2;

				e.Graphics.DrawImage(logo, destRectangle, origRectangle, GraphicsUnit.Pixel);
			}
		}

		private void PaintBorders(PaintEventArgs e)
		{
			bool customRenderer = GetRenderer() != null;

			Color borderColor;
			// A custom renderer or active visual styles get a softened border colour. Classic
			// drawing uses ControlDark and an etched outer border.
			if (customRenderer || UseVisualStyles && VisualStyleSupport.IsEnabled())
				borderColor = DarkenColor(SystemColors.Control, 0.9f, 0.89f, 0.87f);
			else
				borderColor = SystemColors.ControlDark;

			Pen borderPen = new Pen(borderColor);
			try
			{
				for (int y = 0; y < rows.Count; y++)
				{
					if (y > 0)
					{
						Point offset = new Point(0, rows[y].Bounds().Y - 1);
						e.Graphics.DrawLine(borderPen, offset, offset + new Size(Width, 0));

						offset = offset + new Size(0, 1);
						e.Graphics.DrawLine(SystemPens.ControlLightLight, offset, offset + new Size(Width, 0));
					}
					else if (logoWidth > 0)
					{
						// Vertical separator between the first row's bands and the logo area. It
						// is placed at the left edge in right-to-left mode and at the right edge
						// otherwise.
						int x = (RightToLeft == System.Windows.Forms.RightToLeft.Yes) ? this.ClientRectangleNoBorders().X + logoWidth - 2 : ClientRectangleNoBorders().Right - logoWidth;
						e.Graphics.DrawLine(borderPen, x, rows[y].Bounds().Y, x, rows[y].Bounds().Bottom);
						e.Graphics.DrawLine(SystemPens.ControlLightLight, x + 1, rows[y].Bounds().Y, x + 1, rows[y].Bounds().Bottom);
					}

					// Band 0 of each row starts at the row edge and needs no separator. Each later
					// band gets a dark line and a light line along its leading edge.
					for (int b = 1; b < rows[y].Bands().Count; b++)
					{
						Rectangle otherBounds = rows[y].Bands()[b].Bounds;
						Point offset = RightToLeft == RightToLeft.No ? otherBounds.Location : otherBounds.Location + new Size(otherBounds.Width, 0);

						Point vertOffset = offset - new Size(1, 0);
						e.Graphics.DrawLine(borderPen, vertOffset, vertOffset + new Size(0, otherBounds.Height - 1));

						vertOffset += new Size(1, 0);
						e.Graphics.DrawLine(SystemPens.ControlLightLight, vertOffset, vertOffset + new Size(0, otherBounds.Height - 1));
					}
				}
			}
			finally
			{
				borderPen.Dispose();
			}

			if (!customRenderer)
			{
				if (!UseVisualStyles || !VisualStyleSupport.IsEnabled())
					ControlPaint.DrawBorder3D(e.Graphics, 0, 0, Width, Height, Border3DStyle.Etched);
			}
		}

		private Color DarkenColor(Color color, float redScale, float greenScale, float blueScale)
		{
			// Each channel is scaled independently. For example, a Control colour of (240, 240,
			// 240) becomes (216, 213, 208).
			return Color.FromArgb((int)(color.R * redScale), (int)(color.G * greenScale), (int)(color.B * blueScale));
		}

		#endregion

		#region OnPaintBackground

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.PaintBackground"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			if (Theme == null)
			{
				DrawBackground(e.Graphics, e.ClipRectangle);
				return;
			}

			Theme.DrawRebarBackground(this, e.Graphics, e.ClipRectangle);
		}

		internal void DrawBackground(Graphics g, Rectangle clipRectangle)
		{
			if (g == null)
				throw new ArgumentNullException("graphics");

			if (GetRenderer() != null)
			{
				RebarCustomBackgroundEvent args = (RebarCustomBackgroundEvent)TypeAdapter.CreateInstance(typeof(RebarCustomBackgroundEvent), new object[] { g, clipRectangle });
				GetRenderer().DrawRebarBackground(args, ClientRectangle);
			}
			else if (!UseVisualStyles || !VisualStyleSupport.IsEnabled() || BackgroundImage != null || BackColor.ToKnownColor() != KnownColor.Control)
			{
				// Framework versions below 2 paint the base background without adjusting the clip.
				if (System.Environment.Version.Major < 2)
				{
					base.OnPaintBackground(new PaintEventArgs(g, clipRectangle));
				}
				else
				{
					// Get the old clip use for restoring when done.
					using (Region oldClip = g.Clip)
					{
						// See if a clip region exists yet...
						if (oldClip != null)
						{
							// Intersecting with any existing clip keeps the base background
							// painting inside both regions. The original clip is restored after
							// the call.
							g.SetClip(clipRectangle, CombineMode.Intersect);
						}
						else
						{
							g.SetClip(clipRectangle);
						}

						base.OnPaintBackground(new PaintEventArgs(g, clipRectangle));

						// Restore the original clip.
						g.Clip = oldClip;
					}
				}
			}
			else
			{
				// let theme render the background
				ThemePainter.DrawBackground(g, this, ThemePart.RebarBackground, 0, 0, ClientRectangle, clipRectangle);
			}
		}


		private RebarRenderer renderer;

		internal RebarRenderer GetRenderer()
		{
			return renderer;
		}

		private void RenderSetup()
		{
			if (PlatformSupport.IsWindowsXP())
			{
				RendererFactory factory = (RendererFactory)TypeAdapter.GetStaticAdapter(typeof(RendererFactory));

				if (factory != null)
				{
				 	// The renderer is chosen only on platforms where IsWindowsXP is true.
				 	// Elsewhere the field keeps its last value.
				 	renderer = factory.OnGetRebarRenderer(this);
				 	return;
				}

				renderer = null;
			}
		}

		#endregion

		#region GetToolbarAtPoint

		/// <summary>
		/// Finds the band at the given mouse point.
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
		public RebarBand GetBandAtPoint(Point pt)
		{
			foreach (RebarBand band in this.Bands)
			{
				if (band.Visible)
				{
					if (band.Bounds.Contains(pt)) return band;
				}
			}

			return null;
		}

		#endregion

		#region Layout

		internal void AddBand(RebarBand band)
		{
			// Bands added during BeginInit/EndInit are placed later by EndInit. There they get a
			// row only if they do not already have one.
			if (IsInitializing())
				return;

			if (Rows.Count == 0)
			{
				if (band.Visible)
				{
					RebarRow row = new RebarRow(this);

					// create a new row and add it :)
					row.SetStartY(ClientRectangleNoBorders().Top);
					rows.Add(row);

					// got to insert the actual band!
					row.Bands().Add(band);

					return;
				}
				else
				{
					// Hidden bands get no row, only bounds that hold their specified width, so
					// they can be shown later.
					band.SetBoundsCore(0, new Rectangle(0, 0, band.SpecifiedWidth, 0));
					return;
				}
			}

			// get the last row
			RebarRow lastRow = Rows[Rows.Count - 1];

			// When the value returned for the last row is at least the band's specified width, the
			// band is appended to that row. Otherwise it starts a new row below.
			int lastRowWidth = GetMaxBandX(lastRow);

			if (lastRowWidth >= band.SpecifiedWidth)
			{
				if (band.Visible)
				{
					lastRow.Bands().Add(band);
					return;
				}
				else
				{
					band.SetBoundsCore(Rows.Count - 1, new Rectangle(lastRow.Bounds().Width - lastRowWidth, lastRow.Bounds().Y, band.SpecifiedWidth, 0));
					return;
				}
			}
			else
			{
				// create a new row with this band
				int nextY = Rows[Rows.Count - 1].Bounds().Bottom;

				if (band.Visible)
				{
					RebarRow row = new RebarRow(this);
					row.SetStartY(nextY);
					rows.Add(row);

					// got to insert the actual band!
					row.Bands().Add(band);

					return;
				}
				else
				{
					band.SetBoundsCore(Rows.Count, new Rectangle(0, nextY, band.SpecifiedWidth, 0));
					return;
				}
			}
		}

		private int GetMaxBandX(RebarRow row)
		{
			if (row.Bands().Count > 0)
			{
				RebarBand band = row.Bands()[row.Bands().Count - 1];

				// Returns 0 when the row is empty or its last band is not at the row's top.
				if (band.Bounds.Y == row.Bounds().Y)
				{
					return band.Bounds.Width - band.SpecifiedWidth;
				}
			}

			return 0;
		}

		internal bool IsInDesignMode()
		{
			return DesignMode;
		}

		private bool reflectCursorChange;

		#endregion

		#region IRebarVisualDesigner Interface

		private ToolTip toolTipProvider = null;

		/// <summary>
		/// Gets or sets the tooltip provider for toolbars.
		/// </summary>
		/// <value>The tooltip provider.</value>
		[DefaultValue(null)]
		[Description("The ToolTip control used to display tool tips for toolbar buttons.")]
		public ToolTip ToolTipProvider
		{
			get { return toolTipProvider; }
			set
			{
				if (toolTipProvider != value)
				{
					if (toolTipProvider != null)
						toolTipProvider.Disposed -= ToolTipProviderDisposed;

					toolTipProvider = value;

					if (toolTipProvider != null)
						toolTipProvider.Disposed += ToolTipProviderDisposed;
				}
			}
		}

		private void ToolTipProviderDisposed(object sender, EventArgs e)
		{
			ToolTipProvider = null;
		}

		/// <summary>
		/// Sets the tool tip.
		/// </summary>
		/// <param name="hotButtonTip">The hot button tip.</param>
		internal void SetToolTip(string hotButtonTip)
		{
			if (ToolTipProvider != null)
				ToolTipProvider.SetToolTip(this, hotButtonTip);
		}
		#endregion

		/// <summary>
		/// Does not do anything and is not used for this Windows Forms
		/// control. Use a breadcrumb or toolbar band to add text to the
		/// rebar.
		/// </summary>
		/// <value></value>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text
		{
			get { return string.Empty; }
			set { }
		}

		#region Theme
		private RebarTheme theme;

		/// <summary>
		/// Gets or sets the theme applied to the rebar control and its menu toggles.
		/// </summary>
		/// <value>The theme.</value>
		[DefaultValue(null)]
		[Description("The theme used to draw the rebar control and its menus.")]
		[Category("Appearance")]
		public RebarTheme Theme
		{
			get { return theme; }

			set
			{
				if (theme != value)
				{
					// The default-theme change event is static. Unsubscribing when the theme is
					// replaced keeps the static event from holding and repainting a rebar that no
					// longer uses it.
					if (theme == RebarTheme.DefaultTheme)
						RebarTheme.DefaultThemeChanged -= Theme_DefaultThemeChanged;

					theme = value;

					Invalidate();

					if (theme == RebarTheme.DefaultTheme)
						RebarTheme.DefaultThemeChanged += Theme_DefaultThemeChanged;
				}
			}
		}

		private void Theme_DefaultThemeChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		internal IDisposable BeginRenderScope()
		{
			if (theme != null)
			{
				return new RebarThemeRenderScope(this);
			}
			else
				return null;
		}
		#endregion

		/// <summary>
		/// The image is held but not disposed by the rebar.
		/// </summary>
		private Image logo;

		/// <summary>
		/// Gets or sets the image displayed in the far corner of the top row.
		/// </summary>
		[DefaultValue(null)]
		[Category("Appearance")]
		[Description("The logo displayed in the far corner of the top row.")]
		public Image Logo
		{
			get { return logo; }
			set
			{
				if (logo != value)
				{
					StopAnimatingLogo();

					bool sizeChanged = false;

					if (value != null)
					{
						// Logos are limited to 128x128 pixels. A larger image throws before any
						// state is changed, but the old logo's animation has already been stopped.
						if (value.Width > 128 || value.Height > 128)
							throw new InvalidOperationException("Logo images cannot not be larger than 128x128.");

						if (logo != null && value.Size == logo.Size)
							sizeChanged = true;
					}

					logo = value;
					// The logo area is the image width plus 2 pixels. Zero means "no logo" to
					// OnPaint and PaintBorders.
					logoWidth = (value == null) ? 0 : value.Width + 2;

					if (!sizeChanged && Rows.Count > 0)
						LayoutBandsBackwardFromCurrent(Rows[0]);

					Invalidate(LogoBounds);

					AnimateLogoIfNeeded();
				}
			}
		}

		private bool animateLogo;

		/// <summary>
		/// Gets or sets a value indicating whether the logo image should be animated.
		/// </summary>
		/// <value><c>true</c> if animate logo; otherwise, <c>false</c>.</value>
		[Category("Behavior")]
		[DefaultValue(false)]
		[Description("Whether the logo image should be animated.")]
		public bool AnimateLogo
		{
			get { return animateLogo; }
			set
			{
				if (animateLogo != value)
				{
					animateLogo = value;
					SetAnimation(value);
				}
			}
		}

		private int logoWidth;

		internal int LogoWidth()
		{
			return logoWidth;
		}

		/// <summary>
		/// Gets the logo bounds.
		/// </summary>
		/// <value>The logo bounds.</value>
		[Browsable(false)]
		public Rectangle LogoBounds
		{
			get
			{
				if (logo == null || Rows.Count == 0) return Rectangle.Empty;

				Rectangle bounds = new Rectangle(ClientRectangleNoBorders().Right - LogoWidth(), ClientRectangleNoBorders().Y, LogoWidth(), Rows[0].Bounds().Height);

				if (RightToLeft == RightToLeft.Yes)
					bounds.X = ClientRectangleNoBorders().X;

				return bounds;
			}
		}

		private void AnimateLogoIfNeeded()
		{
			// The logo animates only while the control is shown, enabled and parented.
			SetAnimation(AnimateLogo && Visible && Enabled && Parent != null);
		}

		private void StopAnimatingLogo()
		{
			SetAnimation(false);
		}

		private bool _isAnimated;

		/// <summary>
		/// Animates the icon.
		/// </summary>
		/// <param name="animate">if set to <c>true</c> [animate].</param>
		private void SetAnimation(bool animate)
		{
			if (animate != _isAnimated)
			{
				if (animate)
				{
					// Non-animatable images leave _isAnimated false, so a later call can try
					// again.
					if (Logo != null && ImageAnimator.CanAnimate(Logo))
					{
						ImageAnimator.Animate(Logo, OnAnimComplete);
						_isAnimated = animate;
					}
				}
				else if (Logo != null)
				{
					ImageAnimator.StopAnimate(Logo, OnAnimComplete);
					_isAnimated = animate;
					// Ask the frame to update.
					Logo.SelectActiveFrame(FrameDimension.Time, 0);
					Invalidate(LogoBounds);
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.EnabledChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);

			AnimateLogoIfNeeded();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.ParentChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			AnimateLogoIfNeeded();
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.VisibleChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			AnimateLogoIfNeeded();
		}

		/// <summary>
		/// Called when the next animation frame of the logo is ready.
		/// </summary>
		/// <param name="o">The animated image.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void OnAnimComplete(object o, EventArgs e)
		{
			Invalidate(LogoBounds);
		}

		#region TextMode

		private RebarTextMode textMode;

		/// <summary>
		/// Gets or sets the text rendering mode.
		/// </summary>
		/// <value>The text mode.</value>
		[Category("Appearance")]
		[DefaultValue(default(RebarTextMode))]
		[Description("A value that determines whether text is drawn by the .NET framework (GDI+) or the operating system (GDI).")]
		public RebarTextMode TextMode
		{
			get { return textMode; }
			set
			{
				if (!Enum.IsDefined(typeof(RebarTextMode), value))
					throw new InvalidEnumArgumentException("value", (int)value, typeof(RebarTextMode));

				textMode = value;

				foreach (RebarRow row in Rows)
				{
					row.LayoutBandPositions();
				}
				Invalidate();
			}
		}

		private static RebarTextMode defaultTextMode;

		/// <summary>
		/// Gets or sets the default text mode when Rebar instances are created.
		/// </summary>
		/// <value>The default text mode.</value>
		public static RebarTextMode DefaultTextMode
		{
			get { return defaultTextMode; }
			set
			{
				// Any other value falls back to System.
				if (value == RebarTextMode.Standard || value == RebarTextMode.System)
					defaultTextMode = value;
				else
					defaultTextMode = RebarTextMode.System;
			}
		}

		#endregion

		/// <summary>
		/// Saves the current layout of the bands.
		/// </summary>
		/// <returns>The saved state.</returns>
		public RebarState SaveState()
		{
			RebarState state = new RebarState();
			// The lock flag follows the first band. An empty rebar is saved as unlocked.
			state.SetLocked(Bands.Count != 0 && !Bands[0].HasSizeGrip);

			foreach (RebarRow row in Rows)
			{
				// Bands are saved in on-screen row order, followed by hidden bands. This order is
				// what LoadState replays.
				foreach (RebarBand band in row.Bands())
				{
					state.BandStates().Add(band.GetState());
				}
			}

			foreach (RebarBand band in Bands)
			{
				if (!band.Visible)
				{
					state.BandStates().Add(band.GetState());
				}
			}

			return state;
		}

		/// <summary>
		/// Restores a layout of the bands saved with <see cref="SaveState"/>.
		/// </summary>
		/// <param name="state">The saved state.</param>
		public void LoadState(RebarState state)
		{
			// Parent layout is suspended so the many visibility and width changes are laid out
			// once at the end.
			if (base.Parent != null)
				base.Parent.SuspendLayout();

			foreach (RebarBand band in Bands)
			{
				RebarState.BandState bandState = state.BandStates().Find(band.Name);
				if (bandState != null)
				{
					// Every saved band is first hidden and given its saved bounds. The second pass
					// then shows bands in saved order, rebuilding the rows in that sequence.
					band.Visible = false;
					band.SetBoundsCore(bandState.RowIndex(), bandState.Bounds());

					if (band.ShowIconOptions) band.UseLargeImages = bandState.UseLargeIcons();
					if (band.ShowTextOptions) band.ApplyTextOptions(bandState.TextOptions());

					band.InstiateState(bandState);
				}
			}

			foreach (RebarState.BandState bandState in state.BandStates())
			{
				// Bands named in the state but missing from the rebar are ignored.
				RebarBand visibleBand = Bands[bandState.Name()];
				if (visibleBand != null)
				{
					visibleBand.Visible = bandState.Visible();
					visibleBand.SpecifiedWidth = bandState.Bounds().Width;
					visibleBand.HasSizeGrip = !state.Locked();
				}
			}

			if (base.Parent != null)
				base.Parent.ResumeLayout(true);
		}

		private RebarState resetState;

		/// <summary>
		/// used to save and reset the bands to a specific state. 
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RebarState ResetState
		{
			get { return resetState; }
			set { resetState = value; }
		}

		#region ISupportInitialize Members

		private bool initializing;

		/// <summary>
		/// Signals the object that initialization is starting.
		/// </summary>
		public void BeginInit()
		{
			initializing = true;
		}

		internal bool IsInitializing()
		{
			return initializing;
		}

		/// <summary>
		/// Signals the object that initialization is complete.
		/// </summary>
		public void EndInit()
		{
			initializing = false;

			foreach (RebarBand band in Bands)
			{
				if (band.Row == null)
				{
					AddBand(band);

					if (DesignMode)
					{
						band.CommitState();
					}
				}
			}

			foreach (RebarBand band in this.Bands)
			{
				band.BandHandler().SyncButtonStates();
			}

			// The layout right after initialization is kept as the reset snapshot.
			ResetState = SaveState();
		}

		#endregion

		#region Events

		#region DragBand

		/// <summary>
		/// Occurs before a band is dragged.
		/// </summary>
		[Description("Occurs before a band is dragged.")]
		public event DragBandEventHandler DragBand
		{
			add { Events.AddHandler(DragBandEvent, value); }
			remove { Events.RemoveHandler(DragBandEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:DragBand"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:DragBandEventArgs"/> that contains the event data.</param>
		protected virtual void OnDragBand(DragBandEventArgs e)
		{
			DragBandEventHandler handler = (DragBandEventHandler)Events[DragBandEvent];
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region DragBandComplete

		/// <summary>
		/// Occurs after a band has been dragged.
		/// </summary>
		[Description("Occurs after a band has been dragged.")]
		public event DragBandEventHandler DragBandComplete
		{
			add { Events.AddHandler(DragBandCompleteEvent, value); }
			remove { Events.RemoveHandler(DragBandCompleteEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:DragBandComplete"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:DragBandEventArgs"/> that contains the event data.</param>
		protected virtual void OnDragBandComplete(DragBandEventArgs e)
		{
			DragBandEventHandler handler = (DragBandEventHandler)Events[DragBandCompleteEvent];
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region RowHeightChanged

		/// <summary>
		/// Occurs when the height of a row is changed.
		/// </summary>
		[Description("Occurs when the height of a row is changed.")]
		public event RowHeightChangedEventHandler RowHeightChanged
		{
			add { Events.AddHandler(RowHeightChangedEvent, value); }
			remove { Events.RemoveHandler(RowHeightChangedEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:RowHeightChanged"/> event.
		/// </summary>
		/// <param name="e">A <see cref="RowHeightChangedEventArgs"/> that contains the event data.</param>
		protected virtual void OnRowHeightChanged(RowHeightChangedEventArgs e)
		{
			RowHeightChangedEventHandler handler = (RowHeightChangedEventHandler)Events[RowHeightChangedEvent];
			if (handler != null)
				handler(this, e);
		}

		#endregion

		#region DrawBand

		/// <summary>
		/// Occurs when a band needs to be drawn.
		/// </summary>
		[Description("Occurs when a band needs to be drawn.")]
		public event DrawBandEventHandler DrawBand
		{
			add { Events.AddHandler(DrawBandEvent, value); }
			remove { Events.RemoveHandler(DrawBandEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:DrawBand"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:DrawBandEventArgs"/> that contains the event data.</param>
		protected virtual void OnDrawBand(DrawBandEventArgs e)
		{
			DrawBandEventHandler handler = (DrawBandEventHandler)Events[DrawBandEvent];
			if (handler != null)
				handler(this, e);
		}

		internal void CallOnDrawBand(RebarBand band, Graphics g)
		{
			OnDrawBand(new DrawBandEventArgs(band, g));
		}
		#endregion

		#region ToggleMenuPopup

		/// <summary>
		/// Occurs before the toggle menu is displayed.
		/// </summary>
		[Description("Occurs before the toggle menu is displayed.")]
		public event ToggleMenuPopupEventHandler ToggleMenuPopup
		{
			add { Events.AddHandler(ToggleMenuPopupEvent, value); }
			remove { Events.RemoveHandler(ToggleMenuPopupEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:ToggleMenuPopup"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:ToggleMenuPopupEventArgs"/> that contains the event data.</param>
		protected virtual void OnToggleMenuPopup(ToggleMenuPopupEventArgs e)
		{
			ToggleMenuPopupEventHandler handler = (ToggleMenuPopupEventHandler)Events[ToggleMenuPopupEvent];
			if (handler != null)
				handler(this, e);
		}
		#endregion

		#region Customizing

		/// <summary>
		/// Occurs before a band is customized.
		/// </summary>
		[Description("Occurs before a band is customized.")]
		public event CustomizingEventHandler Customizing
		{
			add { Events.AddHandler(CustomizingEvent, value); }
			remove { Events.RemoveHandler(CustomizingEvent, value); }
		}

		/// <summary>
		/// Raises the <see cref="E:Customizing"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:CustomizingEventArgs"/> that contains the event data.</param>
		protected virtual void OnCustomizing(CustomizingEventArgs e)
		{
			CustomizingEventHandler handler = (CustomizingEventHandler)Events[CustomizingEvent];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Customizes the specified band.
		/// </summary>
		/// <param name="band">The band.</param>
		internal void Customize(RebarBand band)
		{
			CustomizingEventArgs e = new CustomizingEventArgs(band);

			OnCustomizing(e);

			if (e.CanShowDialog())
			{
				RebarBandCustomizer dialog = new RebarBandCustomizer();
				try
				{
					e.ShowDialog(dialog);
				}
				finally
				{
					dialog.Dispose();
				}
			}
		}

		#endregion

		#endregion

		#endregion

		#region IMessageFilter

		private const int WM_KEYDOWN = 0x0100;
		private const int WM_KEYUP = 0x0101;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_SYSKEYUP = 0x0105;

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.HandleCreated"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			// The filter sees every message of the application's message loop. It is registered
			// only while a handle exists and removed in OnHandleDestroyed, so a destroyed rebar
			// stops handling keys.
			Application.AddMessageFilter(this);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.HandleDestroyed"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);

			Application.RemoveMessageFilter(this);
		}

		/// <summary>
		/// Creates the event keys, registers the button locator and initializes the shortcuts hash table.
		/// </summary>
		static Rebar()
		{
			DragBandEvent = new object();
			DragBandCompleteEvent = new object();
			RowHeightChangedEvent = new object();
			DrawBandEvent = new object();
			ToggleMenuPopupEvent = new object();
			CustomizingEvent = new object();

			ComponentLocators.Register(typeof(Rebar), new ButtonLocator());

			InitializeShortcuts();
		}

		private static Hashtable shortcuts;

		private static void InitializeShortcuts()
		{
			shortcuts = new Hashtable();

			// Each Shortcut value is itself a Keys combination, so the same integer serves as the
			// key and the value of the lookup.
			int[] values = (int[])Enum.GetValues(typeof(Shortcut));
			for (int x = 0; x < values.Length; x++)
				shortcuts[(Keys)values[x]] = values[x];
		}

		bool IMessageFilter.PreFilterMessage(ref Message m)
		{
			bool isKeyDown = (
				m.Msg == WM_KEYDOWN ||
				m.Msg == WM_SYSKEYDOWN);

			bool isKeyUp = (
				m.Msg == WM_KEYUP ||
				m.Msg == WM_SYSKEYUP);

			if (!isKeyDown && !isKeyUp)
			{
				return false;
			}

			// don't process messages until the rebar is visible
			if (!Visible || IsLockMenuReset())
				return false;

			Form myForm = FindForm();
			Form activeForm = Form.ActiveForm;

			if (myForm == null || activeForm == null)
				return false;

			// True when this rebar's own form is the active top-level form and is not an MDI
			// child.
			bool isMdiChild = (activeForm == myForm && !myForm.IsMdiChild);
			// True when this rebar sits on an MDI child that is the active child of the active MDI
			// parent.
			bool isDocMdiChild =
				(myForm.MdiParent == activeForm && myForm == activeForm.ActiveMdiChild);

			if (isMdiChild || isDocMdiChild)
			{
				// the parent form or the active mdi child of our parent mdi form is active.

				IntPtr wParam = m.WParam;
				// WParam carries only the virtual key code. OR-ing in the current modifier state
				// builds a Keys value that can be compared with Shortcut values and modifier
				// masks.
				Keys keyData = (Keys)(wParam.ToInt32() | (int)Control.ModifierKeys);

				if (isKeyDown)
				{
					// The table holds only values that exist in the Shortcut enum. Ordinary
					// keystrokes are therefore rejected cheaply before any band is asked.
					if (shortcuts.Contains(keyData))
					{
						foreach (RebarBand band in this.Bands)
						{
							if (band.Visible)
							{
								if (band.BandHandler().IsShortcut((Shortcut)keyData))
									return true;
							}
						}
					}

					// Keys.Menu (18) is ShiftKey (16) | RButton (2). Combined with the Alt
					// modifier, this is the bare Alt key going down, so mnemonic underlines are
					// shown. Any other key-down hides them again.
					if (keyData == (Keys.RButton | Keys.Alt | Keys.ShiftKey))
					{
						WithMenuMnemonics(true);
					}
					else
					{
						WithMenuMnemonics(false);

						if (isMdiChild && ((keyData & Keys.Modifiers) == Keys.Alt))
						{
							// The cast to char keeps only the low 16 bits. This drops the Alt flag
							// (0x40000) and leaves the virtual key code, which ProcessMnemonic
							// compares against button text.
							return ProcessMnemonic((char)(int)keyData);
						}
					}
				}

				if (isKeyUp)
				{
					if (keyData == Keys.F10)
					{
						WithMenuMnemonics(true);
					}

					if (keyData == Keys.F10 || keyData == Keys.Menu)
					{
						if (UseMenuKeyboardMnemonics())
						{
							foreach (RebarBand band in Bands)
							{
								if (band.Visible)
									if (band.BandHandler().IsMenuKey())
										return true;
							}
						}
					}
				}
			}

			return false;
		}

		#region WithMenuMnemonics

		private bool useMenuKeyboardMnemonics;

		internal bool UseMenuKeyboardMnemonics()
		{
			// Only non-NT platforms always show menu mnemonics. On NT the flag toggled by the
			// keyboard handling decides.
			if (System.Environment.OSVersion.Platform != System.PlatformID.Win32NT)
			{
				// windows 95-98, always had keyboard mnemonics enabled.
				return true;
			}
			else
			{
				// windows NT and up
				return useMenuKeyboardMnemonics;
			}
		}

		internal void WithMenuMnemonics(bool value)
		{
			// A repaint happens only when the mnemonic state actually changes.
			if (UseMenuKeyboardMnemonics() != value)
			{
				useMenuKeyboardMnemonics = value;
				Refresh();
			}
		}

		#endregion

		#region LockMenuReset

		private bool lockMenuReset;

		internal bool IsLockMenuReset()
		{
			return lockMenuReset;
		}

		internal void SetLockMenuReset(bool value)
		{
			lockMenuReset = value;
		}
		#endregion

		#region BreadcrumbPopupMenu

		private RebarButton breadcrumbPopup;

		internal RebarButton BreadcrumbPopup()
		{
			return breadcrumbPopup;
		}

		internal void BreadcrumbPopup(RebarButton value)
		{
			breadcrumbPopup = value;
		}
		#endregion

		#endregion

		#region Collections

		/// <summary>
		/// The collection of bands in a rebar.
		/// </summary>
		public sealed class RebarBandCollection : CollectionBase
		{
			private Rebar owner;
			private RebarRow removedRow;

			internal RebarBandCollection(Rebar owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Gets the rebar that owns this collection.
			/// </summary>
			public Rebar Owner()
			{
				return owner;
			}

			protected override void OnInsertComplete(int index, object value)
			{
				// A band that already has a parent rebar is refused.
				RebarBand band = value as RebarBand;
				if (band.Parent != null)
					throw new ArgumentException("The band already belongs to a rebar.");

				band.SetParent(Owner());
				Owner().AddBand(band);
			}

			protected override void OnRemove(int index, object value)
			{
				RebarBand band = value as RebarBand;
				// The row is captured while the band is still attached. It is emptied after the
				// band has left the list.
				removedRow = band.Row;
				band.SetParent(null);
			}

			protected override void OnRemoveComplete(int index, object value)
			{
				if (removedRow != null && removedRow.Bands().Contains(value as RebarBand))
					removedRow.Bands().Remove(value as RebarBand);

				removedRow = null;
			}

			protected override void OnClear()
			{
				foreach (RebarBand band in List)
				{
					band.SetParent(null);
				}

				// Clearing the bands also drops every row.
				Owner().Rows.Clear();
				Owner().Invalidate();
			}

			protected override void OnValidate(object value)
			{
				if (!(value is RebarBand))
					throw new ArgumentException("Only RebarBand objects can be added to this collection.");
			}

			internal void ReOrder(RebarBand[] bands)
			{
				for (int i = 0; i < Count; i++)
				{
					// The array must hold at least Count bands. The list order is replaced in
					// place without insert or remove notifications.
					InnerList[i] = bands[i];
				}
			}

			public int Add(RebarBand band)
			{
				return List.Add(band);
			}

			public bool Contains(RebarBand band)
			{
				return List.Contains(band);
			}

			public int IndexOf(RebarBand band)
			{
				return List.IndexOf(band);
			}

			public void Insert(int index, RebarBand band)
			{
				List.Insert(index, band);
			}

			public RebarBand this[int index]
			{
				get { return (RebarBand)List[index]; }
			}

			public RebarBand this[string name]
			{
				get
				{
					foreach (RebarBand band in this)
					{
						if (band.Name == name)
							return band;
					}

					return null;
				}
			}

			public void CopyTo(RebarBand[] array, int index)
			{
				InnerList.CopyTo(array, index);
			}

			public void Remove(RebarBand band)
			{
				List.Remove(band);
			}
		}

		/// <summary>
		/// The collection of rows in a rebar.
		/// </summary>
		public sealed class RebarRowCollection : ReadOnlyCollectionBase
		{
			private Rebar owner;

			internal RebarRowCollection(Rebar owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Gets the rebar that owns this collection.
			/// </summary>
			public Rebar Owner()
			{
				return owner;
			}

			internal void AddRange(RebarRow[] rows)
			{
				foreach (RebarRow row in rows)
				{
					InnerList.Add(row);
				}
			}

			internal void AddRange(RebarRowCollection rows)
			{
				foreach (RebarRow row in rows)
				{
					InnerList.Add(row);
				}
			}

			internal void Add(RebarRow row)
			{
				InnerList.Add(row);
			}

			public bool Contains(RebarRow row)
			{
				return InnerList.Contains(row);
			}

			public int IndexOf(RebarRow row)
			{
				return InnerList.IndexOf(row);
			}

			internal void Insert(int index, RebarRow row)
			{
				InnerList.Insert(index, row);
			}

			public RebarRow this[int index]
			{
				get { return (RebarRow)InnerList[index]; }
				internal set { InnerList[index] = value; }
			}

			internal void Remove(RebarRow row)
			{
				InnerList.Remove(row);
			}

			internal void Clear()
			{
				InnerList.Clear();
			}

			public void CopyTo(RebarRow[] array, int index)
			{
				InnerList.CopyTo(array, index);
			}
		}

		#endregion

		#region ButtonLocator

		/// <summary>
		/// Locates the buttons of a rebar and their parent components.
		/// </summary>
		private sealed class ButtonLocator : IComponentLocator
		{
			public ButtonLocator()
			{
			}

			public object GetComponentAtPoint(Control control, int x, int y)
			{
				RebarBand band = (control as Rebar).GetBandAtPoint(new Point(x, y));
				if (band != null)
				{
					Point point = new Point(x, y);
					foreach (RebarButton button in band.Buttons)
					{
						if (button.Visible)
						{
							if (button.Bounds.Contains(point))
								return button;
						}
					}
				}

				return null;
			}

			public object GetParentComponent(object component)
			{
				if (component is RebarButton && (component as RebarButton).Band != null)
					return (component as RebarButton).Band.Parent;

				if (component is RebarBand)
					return (component as RebarBand).Parent;

				return null;
			}

			public Type[] GetComponentTypes()
			{
				return new Type[] { typeof(RebarButton) };
			}
		}

		#endregion
	}
}
