/*
 * A WinForms user control that lets the user pick which buttons of a RebarBand are shown and in
 * what order. It uses two owner-drawn list boxes: hidden buttons sit in the available list and
 * visible ones in the current list. Assigning Band fills both lists from Band.Buttons. Each later
 * add, remove, move or drop edits Band.Buttons order and each button's Visible flag at once, and
 * Reset reapplies the band's saved reset state. The dragButton field is shared by the mouse,
 * drawing and drag-and-drop handlers. When this control is the root component in a designer, it
 * installs itself as the ITypeDescriptorFilterService so that localizable properties get a
 * serializing wrapper, and Dispose puts the previous service back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.ComponentModel.Design;
using System.Reflection;
using Skybound.Runtime;

namespace Skybound.Rebar
{
	/// <summary>
	/// A control used for customizing a <see cref="RebarBand"/>.
	/// </summary>
	[ToolboxItem(false)]
	public class RebarBandCustomizer : System.Windows.Forms.UserControl, ITypeDescriptorFilterService
	{
		/// <summary>
		/// Child controls are public fields, so code outside the class can reach them directly;
		/// InitializeComponent creates them and lays them out.
		/// </summary>
		public System.Windows.Forms.Label lblAvailableButtons;
		public System.Windows.Forms.Label lblCurrentButtons;
		public System.Windows.Forms.Button btnAdd;
		public System.Windows.Forms.Button btnRemove;
		public System.Windows.Forms.Button btnMoveUp;
		public System.Windows.Forms.Button btnMoveDown;
		public System.Windows.Forms.Button btnReset;
		public System.Windows.Forms.Button btnClose;
		public System.Windows.Forms.ComboBox cboTextOptions;
		public System.Windows.Forms.ComboBox cboIconOptions;
		public System.Windows.Forms.ListBox lstAvailableButtons;
		public System.Windows.Forms.ListBox lstCurrentButtons;
		public System.Windows.Forms.PictureBox picInsertArrow;
		public System.Windows.Forms.Label lblTextOptions;
		public System.Windows.Forms.Label lblIconOptions;
		/// <summary>
		/// The timer runs only while StartDrag is inside DoDragDrop; each tick may scroll
		/// lstCurrentButtons by one row.
		/// </summary>
		private System.Windows.Forms.Timer timer;

		/// <summary>
		/// The constructor registers OnDoubleClick for each of the two list boxes through this
		/// object's indexer.
		/// </summary>
		private ButtonListDelegate buttonListDelegate;
		private IContainer components;

		/// <summary>
		/// The filter service that was registered before this control replaced it. It stays null
		/// until LoadComplete installs this control, every filter call delegates to it, and
		/// ResetFiltering restores it.
		/// </summary>
		private ITypeDescriptorFilterService _parentFilter;

		/// <summary>
		/// Default labels for the text combo, which also fix the required length of TextOptions.
		/// The combo index is cast straight to RebarTextOptions, so the order matters.
		/// </summary>
		private static string[] defaultTextOptions = new string[] { "Show Text Labels", "Show Selective Text on Right", "No Text Labels" };
		/// <summary>
		/// Index 0 means small icons and index 1 large icons, matching how
		/// cboIconOptions_SelectedIndexChanged sets UseLargeImages.
		/// </summary>
		private static string[] defaultIconOptions = new string[] { "Small Icons", "Large Icons" };

		private NameComparer nameComparer;

		/// <summary>
		/// Initializes a new <see cref="RebarBandCustomizer"/>.
		/// </summary>
		public RebarBandCustomizer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Created before any list is filled, because ResetButtonLists and RemoveButton sort
			// the available list with it.
			this.nameComparer = new NameComparer(this);
			buttonListDelegate = new ButtonListDelegate();
			buttonListDelegate[lstAvailableButtons] += new MouseEventHandler(OnDoubleClick);
			buttonListDelegate[lstCurrentButtons] += new MouseEventHandler(OnDoubleClick);

			// The insert-arrow bitmap is read from the Rebar type's assembly; the picture stays
			// hidden until a drag enters the current list.
			Stream stream = typeof(Rebar).Assembly.GetManifestResourceStream("Skybound.Rebar.Images.RebarBandCustomizer.InsertArrow.bmp");
			picInsertArrow.Image = Image.FromStream(stream);
		}

		#region Site

		/// <summary>
		/// Gets or sets the site of the current <see cref="RebarBandCustomizer"/>.
		/// </summary>
		public override System.ComponentModel.ISite Site
		{
			// Only the setter is overridden. Once the control is sited, it waits for the
			// designer's LoadComplete and then swaps the filter service only if this control is
			// the root component being designed.
			set
			{
				base.Site = value;
				if (value != null)
				{
					IDesignerHost designerHost = (IDesignerHost)GetService(typeof(IDesignerHost));
					designerHost.LoadComplete += delegate(object sender, EventArgs e)
					{
						IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
						if (host != null && host.RootComponent == this)
						{
							IServiceContainer serviceContainer = (IServiceContainer)GetService(typeof(IServiceContainer));
							_parentFilter = (ITypeDescriptorFilterService)serviceContainer.GetService(typeof(ITypeDescriptorFilterService));
							// The existing registration is removed first, so AddService can
							// register this instance without clashing with the old entry.
							serviceContainer.RemoveService(typeof(ITypeDescriptorFilterService));
							serviceContainer.AddService(typeof(ITypeDescriptorFilterService), this);
						}
					};
				}
			}
		}

		#endregion

		#region ITypeDescriptorFilterService

		/// <summary>
		/// Runs the parent filter first and keeps its return value. It then replaces every
		/// descriptor that carries Localizable(true) with a LocalizablePropertyDescriptor. The keys
		/// are copied into an array first, because assigning properties[key] while enumerating the
		/// live Keys collection would invalidate the enumerator.
		/// </summary>
		bool ITypeDescriptorFilterService.FilterProperties(IComponent component, IDictionary properties)
		{
			bool result = _parentFilter.FilterProperties(component, properties);
			string[] keys = new string[properties.Count];
			properties.Keys.CopyTo(keys, 0);
			foreach (string key in keys)
			{
				PropertyDescriptor descriptor = (PropertyDescriptor)properties[key];
				if (descriptor.Attributes.Contains(LocalizableAttribute.Yes))
				{
					// The wrapper gets a copy of the original attributes, so Attributes and
					// IsLocalizable look the same to callers.
					Attribute[] attributes = new Attribute[descriptor.Attributes.Count];
					descriptor.Attributes.CopyTo(attributes, 0);
					properties[key] = new LocalizablePropertyDescriptor(descriptor, attributes);
				}
			}
			return result;
		}

		/// <summary>
		/// Filters the attributes of a component by delegating to the parent filter service.
		/// </summary>
		public bool FilterAttributes(IComponent component, IDictionary attributes)
		{
			return _parentFilter.FilterAttributes(component, attributes);
		}

		/// <summary>
		/// Filters the events of a component by delegating to the parent filter service.
		/// </summary>
		public bool FilterEvents(IComponent component, IDictionary events)
		{
			return _parentFilter.FilterEvents(component, events);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Acts only when this control installed itself (_parentFilter is non-null) and the service
		/// container is still reachable. Clearing the field makes a second call do nothing.
		/// </summary>
		private void ResetFiltering()
		{
			if (_parentFilter != null)
			{
				IServiceContainer serviceContainer = (IServiceContainer)GetService(typeof(IServiceContainer));
				if (serviceContainer != null)
				{
					serviceContainer.RemoveService(typeof(ITypeDescriptorFilterService));
					serviceContainer.AddService(typeof(ITypeDescriptorFilterService), _parentFilter);
					_parentFilter = null;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Filtering is restored only on an explicit Dispose, when the service container
				// can still be reached through GetService.
				ResetFiltering();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.picInsertArrow = new PictureBox();
			this.lstCurrentButtons = new ListBox();
			this.lstAvailableButtons = new ListBox();
			this.lblIconOptions = new Label();
			this.lblTextOptions = new Label();
			this.cboIconOptions = new ComboBox();
			this.cboTextOptions = new ComboBox();
			this.btnReset = new Button();
			this.btnClose = new Button();
			this.btnMoveDown = new Button();
			this.btnMoveUp = new Button();
			this.btnRemove = new Button();
			this.btnAdd = new Button();
			this.lblCurrentButtons = new Label();
			this.lblAvailableButtons = new Label();
			this.timer = new Timer(this.components);
			base.SuspendLayout();
			this.picInsertArrow.Location = new Point(0x106, 0x48);
			this.picInsertArrow.Name = "picInsertArrow";
			this.picInsertArrow.Size = new Size(11, 9);
			this.picInsertArrow.TabIndex = 30;
			this.picInsertArrow.TabStop = false;
			this.picInsertArrow.Visible = false;
			this.lstCurrentButtons.AllowDrop = true;
			this.lstCurrentButtons.DrawMode = DrawMode.OwnerDrawFixed;
			this.lstCurrentButtons.IntegralHeight = false;
			this.lstCurrentButtons.ItemHeight = 0x12;
			this.lstCurrentButtons.Location = new Point(0x111, 0x1c);
			this.lstCurrentButtons.Name = "lstCurrentButtons";
			this.lstCurrentButtons.Size = new Size(180, 0xa6);
			this.lstCurrentButtons.TabIndex = 0x1d;
			this.lstCurrentButtons.MouseDown += new MouseEventHandler(this.lstCurrentButtons_MouseDown);
			this.lstCurrentButtons.DragOver += new DragEventHandler(this.lstCurrentButtons_DragOver);
			this.lstCurrentButtons.DragDrop += new DragEventHandler(this.lstCurrentButtons_DragDrop);
			this.lstCurrentButtons.QueryContinueDrag += new QueryContinueDragEventHandler(this.lstBaseButtons_QueryContinueDrag);
			this.lstCurrentButtons.MouseUp += new MouseEventHandler(this.lstCurrentButtons_MouseUp);
			this.lstCurrentButtons.MouseMove += new MouseEventHandler(this.lstCurrentButtons_MouseMove);
			this.lstCurrentButtons.DragEnter += new DragEventHandler(this.lstCurrentButtons_DragEnter);
			this.lstCurrentButtons.DragLeave += new EventHandler(this.lstCurrentButtons_DragLeave);
			this.lstCurrentButtons.DrawItem += new DrawItemEventHandler(this.lstButtons_DrawItem);
			this.lstCurrentButtons.SelectedIndexChanged += new EventHandler(this.lstButtons_SelectedIndexChanged);
			this.lstAvailableButtons.AllowDrop = true;
			this.lstAvailableButtons.DrawMode = DrawMode.OwnerDrawFixed;
			this.lstAvailableButtons.IntegralHeight = false;
			this.lstAvailableButtons.ItemHeight = 0x12;
			this.lstAvailableButtons.Location = new Point(6, 0x1c);
			this.lstAvailableButtons.Name = "lstAvailableButtons";
			this.lstAvailableButtons.Size = new Size(180, 0xa6);
			this.lstAvailableButtons.TabIndex = 0x1c;
			this.lstAvailableButtons.MouseDown += new MouseEventHandler(this.lstAvailableButtons_MouseDown);
			this.lstAvailableButtons.DragOver += new DragEventHandler(this.lstAvailableButtons_DragOver);
			this.lstAvailableButtons.DragDrop += new DragEventHandler(this.lstAvailableButtons_DragDrop);
			this.lstAvailableButtons.QueryContinueDrag += new QueryContinueDragEventHandler(this.lstBaseButtons_QueryContinueDrag);
			this.lstAvailableButtons.MouseUp += new MouseEventHandler(this.lstAvailableButtons_MouseUp);
			this.lstAvailableButtons.MouseMove += new MouseEventHandler(this.lstAvailableButtons_MouseMove);
			this.lstAvailableButtons.DrawItem += new DrawItemEventHandler(this.lstButtons_DrawItem);
			this.lstAvailableButtons.SelectedIndexChanged += new EventHandler(this.lstButtons_SelectedIndexChanged);
			this.lblIconOptions.FlatStyle = FlatStyle.System;
			this.lblIconOptions.Location = new Point(4, 0xec);
			this.lblIconOptions.Name = "lblIconOptions";
			this.lblIconOptions.Size = new Size(0x4c, 0x10);
			this.lblIconOptions.TabIndex = 0x1b;
			this.lblIconOptions.Text = "&Icon options:";
			this.lblTextOptions.FlatStyle = FlatStyle.System;
			this.lblTextOptions.Location = new Point(4, 0xce);
			this.lblTextOptions.Name = "lblTextOptions";
			this.lblTextOptions.Size = new Size(0x4c, 0x10);
			this.lblTextOptions.TabIndex = 0x1a;
			this.lblTextOptions.Text = "&Text options:";
			this.cboIconOptions.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboIconOptions.Location = new Point(0x54, 0xe8);
			this.cboIconOptions.Name = "cboIconOptions";
			this.cboIconOptions.Size = new Size(0xb9, 0x15);
			this.cboIconOptions.TabIndex = 0x19;
			this.cboIconOptions.SelectedIndexChanged += new EventHandler(this.cboIconOptions_SelectedIndexChanged);
			this.cboTextOptions.DropDownStyle = ComboBoxStyle.DropDownList;
			this.cboTextOptions.Location = new Point(0x54, 0xcb);
			this.cboTextOptions.Name = "cboTextOptions";
			this.cboTextOptions.Size = new Size(0xb9, 0x15);
			this.cboTextOptions.TabIndex = 0x18;
			this.cboTextOptions.SelectedIndexChanged += new EventHandler(this.cboTextOptions_SelectedIndexChanged);
			this.btnReset.FlatStyle = FlatStyle.System;
			this.btnReset.Location = new Point(460, 0x24);
			this.btnReset.Name = "btnReset";
			this.btnReset.Size = new Size(0x4a, 0x16);
			this.btnReset.TabIndex = 0x17;
			this.btnReset.Text = "&Reset";
			this.btnReset.Click += delegate(object sender, EventArgs e)
			{
				this.EndButtonEdit();
				this.ResetButtonLists();
			};
			this.btnClose.DialogResult = DialogResult.Cancel;
			this.btnClose.FlatStyle = FlatStyle.System;
			this.btnClose.Location = new Point(460, 8);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new Size(0x4a, 0x16);
			this.btnClose.TabIndex = 0x16;
			this.btnClose.Text = "&Close";
			this.btnMoveDown.FlatStyle = FlatStyle.System;
			this.btnMoveDown.Location = new Point(460, 0x94);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new Size(0x4a, 0x16);
			this.btnMoveDown.TabIndex = 0x15;
			this.btnMoveDown.Text = "&Move Down";
			this.btnMoveDown.Click += new EventHandler(this.btnMoveDown_Click);
			this.btnMoveUp.FlatStyle = FlatStyle.System;
			this.btnMoveUp.Location = new Point(460, 120);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new Size(0x4a, 0x16);
			this.btnMoveUp.TabIndex = 20;
			this.btnMoveUp.Text = "Move &Up";
			this.btnMoveUp.Click += new EventHandler(this.btnMoveUp_Click);
			this.btnRemove.FlatStyle = FlatStyle.System;
			this.btnRemove.Location = new Point(0xc2, 0x66);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new Size(0x48, 0x16);
			this.btnRemove.TabIndex = 0x13;
			this.btnRemove.Text = "<<Remo&ve";
			this.btnRemove.Click += delegate(object sender, EventArgs e)
			{
				if (this.lstCurrentButtons.SelectedItem != null)
				{
					this.RemoveButton(this.lstCurrentButtons.SelectedItem as RebarButton);
				}
			};
			this.btnAdd.FlatStyle = FlatStyle.System;
			this.btnAdd.Location = new Point(0xc2, 0x45);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new Size(0x48, 0x16);
			this.btnAdd.TabIndex = 0x12;
			this.btnAdd.Text = "Add>>";
			this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
			this.lblCurrentButtons.FlatStyle = FlatStyle.System;
			this.lblCurrentButtons.Location = new Point(0x110, 8);
			this.lblCurrentButtons.Name = "lblCurrentButtons";
			this.lblCurrentButtons.Size = new Size(0x90, 0x10);
			this.lblCurrentButtons.TabIndex = 0x11;
			this.lblCurrentButtons.Text = "Current buttons:";
			this.lblAvailableButtons.FlatStyle = FlatStyle.System;
			this.lblAvailableButtons.Location = new Point(4, 8);
			this.lblAvailableButtons.Name = "lblAvailableButtons";
			this.lblAvailableButtons.Size = new Size(0x90, 0x10);
			this.lblAvailableButtons.TabIndex = 16;
			this.lblAvailableButtons.Text = "Available buttons:";
			this.timer.Tick += new EventHandler(this.timer_Tick);
			base.Controls.Add(this.picInsertArrow);
			base.Controls.Add(this.lstCurrentButtons);
			base.Controls.Add(this.lstAvailableButtons);
			base.Controls.Add(this.lblIconOptions);
			base.Controls.Add(this.lblTextOptions);
			base.Controls.Add(this.cboIconOptions);
			base.Controls.Add(this.cboTextOptions);
			base.Controls.Add(this.btnReset);
			base.Controls.Add(this.btnClose);
			base.Controls.Add(this.btnMoveDown);
			base.Controls.Add(this.btnMoveUp);
			base.Controls.Add(this.btnRemove);
			base.Controls.Add(this.btnAdd);
			base.Controls.Add(this.lblCurrentButtons);
			base.Controls.Add(this.lblAvailableButtons);
			base.Name = "RebarBandCustomizer";
			base.Size = new Size(0x21e, 260);
			base.ResumeLayout(false);
		}
		#endregion

		#region Band

		/// <summary>
		/// The band being edited; most members dereference it, so they require it to be non-null.
		/// </summary>
		private RebarBand band;

		/// <summary>
		/// Gets or sets the <see cref="RebarBand"/> being customized.
		/// </summary>
		[Browsable(false)]
		public RebarBand Band
		{
			get { return band; }

			set
			{
				// Assigning the same band again does nothing, so the lists are not rebuilt and the
				// selection is kept.
				if (band != value)
				{
					band = value;
					// Clearing the band empties both lists. UpdateButtonList then disables Add,
					// Remove and both Move buttons, because both selections are -1.
					if (value == null)
					{
						bandState = null;
						lstCurrentButtons.Items.Clear();
						lstAvailableButtons.Items.Clear();
						UpdateButtonList();
						return;
					}

					// InitializeStyles reads Band.Parent, which is why band is assigned above
					// before this call.
					InitializeStyles();

					// The band's entry in the parent's ResetState is looked up by band name.
					// NameComparer later uses its DefaultButtonOrder, and EndButtonEdit applies it
					// on Reset.
					RebarState state = value.Parent.ResetState;
					bandState = state.BandStates[value.Name];
					band = value;

					// Row height starts at 18 pixels and grows to the tallest button image. For
					// example, images 16 and 24 pixels high give rows 24 pixels high in both
					// lists.
					int height = 18;
					foreach (RebarButton tab in Band.Buttons)
					{
						if (tab.Image != null)
						{
							height = Math.Max(height, tab.Image.Height);
						}
					}
					lstCurrentButtons.ItemHeight = lstAvailableButtons.ItemHeight = height;
					ResetButtonLists();
					UpdateButtonList();
					if (lstAvailableButtons.Items.Count > 0)
					{
						lstAvailableButtons.SelectedIndex = 0;
					}
					if (lstCurrentButtons.Items.Count > 0)
					{
						lstCurrentButtons.SelectedIndex = 0;
					}

					// PopulateOptions fills each combo only once, so assigning another band does
					// not duplicate the entries.
					PopulateOptions();
					// Layout cases. With both option kinds, both rows show. With icons only, the
					// text row is hidden and the icon row moves into its place. With text only,
					// cboIconOptions is hidden. With neither, both combos are hidden. Each height
					// is the non-client height (Height minus ClientRectangle.Height) plus the
					// bottom of the last visible control plus a 4-pixel margin.
					if (Band.ShowIconOptions)
					{
						if (!Band.ShowTextOptions)
						{
							lblTextOptions.Visible = cboTextOptions.Visible = false;
							lblIconOptions.Location = lblTextOptions.Location;
							cboIconOptions.Location = cboTextOptions.Location;
							this.Height = (this.Height - this.ClientRectangle.Height) + cboIconOptions.Bottom + 4;
						}
						// Setting SelectedIndex raises SelectedIndexChanged, whose handler writes
						// the same value back to Band.UseLargeImages.
						cboIconOptions.SelectedIndex = (Band.UseLargeImages) ? 1 : 0;
					}
					else if (Band.ShowTextOptions)
					{
						cboIconOptions.Visible = false;
						this.Height = (this.Height - this.ClientRectangle.Height) + cboTextOptions.Bottom + 4;
					}
					else
					{
						cboTextOptions.Visible = false;
						cboIconOptions.Visible = false;
						this.Height = (this.Height - this.ClientRectangle.Height) + lstAvailableButtons.Bottom + 4;
					}
					if (Band.ShowTextOptions)
					{
						// The value from GetTextOptions is used directly as the combo index, so
						// the TextOptions entries must follow the RebarTextOptions order.
						cboTextOptions.SelectedIndex = (int)Band.GetTextOptions();
					}
				}
			}
		}

		private void PopulateOptions()
		{
			// An empty options array also leaves its combo unfilled.
			if (TextOptions.Length > 0 && cboTextOptions.Items.Count == 0)
			{
				cboTextOptions.Items.AddRange(TextOptions);
			}
			if (IconOptions.Length > 0 && cboIconOptions.Items.Count == 0)
			{
				cboIconOptions.Items.AddRange(IconOptions);
			}
		}

		#endregion

		#region ResetState

		/// <summary>
		/// Snapshot for this band taken from the rebar's ResetState. It supplies the default order
		/// for sorting the available list and the state that Reset applies to the band.
		/// </summary>
		private RebarState.RebarBandState bandState;

		internal RebarState.RebarBandState BandState
		{
			get { return bandState; }
		}

		/// <summary>
		/// Rebuilds both lists from Band.Buttons. Visible buttons, separators included, go to the
		/// current list in band order, and hidden non-separators go to the available list. Hidden
		/// separators are left out. One new separator placeholder always heads the available list,
		/// so the user can add any number of separators, and it keeps index 0 valid for the
		/// selection below.
		/// </summary>
		private void ResetButtonLists()
		{
			lstCurrentButtons.Items.Clear();
			lstAvailableButtons.Items.Clear();
			lstAvailableButtons.Items.Add(new RebarButton(SeparatorText, RebarButtonType.Separator));
			foreach (RebarButton button in Band.Buttons)
			{
				if (button.ButtonType == RebarButtonType.Separator)
				{
					if (button.Visible)
					{
						lstCurrentButtons.Items.Add(button);
					}
					continue;
				}
				(button.Visible ? lstCurrentButtons : lstAvailableButtons).Items.Add(button);
			}
			// ArrayList.Adapter wraps the list box's item collection as an ArrayList, so it is
			// sorted in place with nameComparer.
			ArrayList.Adapter(lstAvailableButtons.Items).Sort(nameComparer);

			if (lstCurrentButtons.Items.Count > 0)
			{
				lstCurrentButtons.SelectedIndex = 0;
			}
			lstAvailableButtons.SelectedIndex = 0;
		}

		#endregion

		#region CustomApplicationStates

		/// <summary>
		/// Obtains a ResourceHelper through TypeAdapter. If that helper produces a style for the
		/// parent rebar, the style is applied to every child control, nested ones included.
		/// </summary>
		internal void InitializeStyles()
		{
			ResourceHelper helper = (ResourceHelper)TypeAdapter.GetStaticAdapter(typeof(ResourceHelper));
			if (helper != null)
			{
				CustomStyle customStyle = helper.CreateStyle(Band.Parent);
				if (customStyle != null)
				{
					InitializeChildStyles(customStyle, this);
				}
			}
		}

		/// <summary>
		/// Recursive walk of all child controls. Buttons and other ButtonBase controls are switched
		/// from the designer's FlatStyle.System to FlatStyle.Standard after the style is applied.
		/// </summary>
		private void InitializeChildStyles(CustomStyle style, Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				style.SetStyle(child);
				if ((child as ButtonBase) != null)
				{
					(child as ButtonBase).FlatStyle = FlatStyle.Standard;
				}
				if (child.HasChildren)
				{
					InitializeChildStyles(style, child);
				}
			}
		}

		#endregion

		#region SeparatorText

		private string separatorText;

		/// <summary>
		/// Gets or sets the text used for separators.
		/// </summary>
		[Localizable(true)]
		[Description("The text displayed for separators in the list of available and current buttons.")]
		[Category("Appearance")]
		[DefaultValue("Separator")]
		public virtual string SeparatorText
		{
			get
			{
				// A null field falls back to "Separator", which matches DefaultValue, so assigning
				// null restores the default.
				return (separatorText != null) ? separatorText : "Separator";
			}
			set
			{
				separatorText = value;
			}
		}

		#endregion

		#region DialogTitle

		private string dialogTitle;

		/// <summary>
		/// Gets or sets a string used as the title of the dialog. This displays text such as "Customize Toolbars".
		/// </summary>
		[Localizable(true)]
		[Description("The text displayed for separators in the list of available and current buttons.")]
		[Category("Appearance")]
		[DefaultValue("Customize Toolbars")]
		public virtual string DialogTitle
		{
			get
			{
				// A null field falls back to "Customize Toolbars", which matches DefaultValue, so
				// assigning null restores the default.
				return (dialogTitle != null) ? dialogTitle : "Customize Toolbars";
			}
			set
			{
				dialogTitle = value;
			}
		}

		#endregion

		#region TextOptions

		private string[] textOptions;

		/// <summary>
		/// Gets or sets the options that appear in the text options combo box.
		/// </summary>
		[Localizable(true)]
		[Description("The items displayed in the text options combo box.")]
		[Category("Appearance")]
		[TypeConverter(typeof(TypeConverter))]
		public virtual string[] TextOptions
		{
			get
			{
				// With no custom array, a fresh copy of the defaults is returned, so changes to
				// the result cannot alter the shared static array; a custom array is returned as
				// it is.
				return (textOptions != null) ? textOptions : (string[])defaultTextOptions.Clone();
			}
			set
			{
				// Null resets to the defaults. Any other array must have exactly as many entries
				// as defaultTextOptions (three), or InvalidOperationException is thrown.
				if (value != null && value.Length != defaultTextOptions.Length)
				{
					throw new InvalidOperationException("TextOptions must be an array with three elements: Default Appearance, Show Selective Text on Right.");
				}
				textOptions = value;
			}
		}

		/// <summary>
		/// The designer finds ResetTextOptions and ShouldSerializeTextOptions by name for the
		/// TextOptions property.
		/// </summary>
		private void ResetTextOptions()
		{
			textOptions = null;
		}

		private bool ShouldSerializeTextOptions()
		{
			if (textOptions == null)
			{
				return false;
			}
			// Entries are compared by string value; the setter guarantees both arrays have the
			// same length.
			for (int i = 0; i < textOptions.Length; i++)
			{
				if (textOptions[i] != defaultTextOptions[i])
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region IconOptions

		private string[] iconOptions;

		/// <summary>
		/// Gets or sets the options that appear in the icon options combo box.
		/// </summary>
		[Localizable(true)]
		[Description("The items displayed in the icon options combo box.")]
		[Category("Appearance")]
		[TypeConverter(typeof(TypeConverter))]
		public virtual string[] IconOptions
		{
			get
			{
				return (iconOptions != null) ? iconOptions : (string[])defaultIconOptions.Clone();
			}
			set
			{
				// Null resets to the defaults. Any other array must have exactly two entries, or
				// InvalidOperationException is thrown.
				if (value != null && value.Length != defaultIconOptions.Length)
				{
					throw new InvalidOperationException("IconOptions must be an array with two elements: Small Icons, Large Icons.");
				}
				iconOptions = value;
			}
		}

		private void ResetIconOptions()
		{
			iconOptions = null;
		}

		private bool ShouldSerializeIconOptions()
		{
			if (iconOptions == null)
			{
				return false;
			}
			// Serialized only if some entry differs from its default; an array equal to the
			// defaults is not written.
			for (int i = 0; i < iconOptions.Length; i++)
			{
				if (iconOptions[i] != defaultIconOptions[i])
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region UpdateButtonList

		/// <summary>
		/// Example: with three current items and index 2 selected, Move Up is enabled and Move Down
		/// is not, because 2 &lt; 2 is false. With no selection (-1), Remove and both Move buttons
		/// are disabled.
		/// </summary>
		private void UpdateButtonList()
		{
			btnAdd.Enabled = lstAvailableButtons.SelectedIndex != -1;
			btnRemove.Enabled = lstCurrentButtons.SelectedIndex != -1;
			btnMoveUp.Enabled = lstCurrentButtons.SelectedIndex > 0;
			btnMoveDown.Enabled = lstCurrentButtons.SelectedIndex < (lstCurrentButtons.Items.Count - 1) && lstCurrentButtons.SelectedIndex > -1;
		}

		#endregion

		#region UpdateBand

		/// <summary>
		/// Applies the saved reset state to the band. Reset calls this before ResetButtonLists, so
		/// the rebuilt lists show the restored buttons.
		/// </summary>
		private void EndButtonEdit()
		{
			Band.ChangeState(BandState);
		}

		#endregion

		#region ButtonsModification

		/// <summary>
		/// The chosen button is inserted before the selected current item, or at the end when
		/// nothing is selected.
		/// </summary>
		private void btnAdd_Click(object sender, EventArgs e)
		{
			if (lstAvailableButtons.SelectedItem != null)
			{
				int targetIndex = lstCurrentButtons.SelectedIndex;
				if (targetIndex == -1)
				{
					targetIndex = lstCurrentButtons.Items.Count;
				}
				AddButton(lstAvailableButtons.SelectedItem as RebarButton, targetIndex);
			}
		}

		/// <summary>
		/// The list box and Band.Buttons are reordered separately. The band also holds hidden
		/// buttons, so the band index is looked up again instead of reusing the list index.
		/// </summary>
		private void btnMoveUp_Click(object sender, EventArgs e)
		{
			int index = lstCurrentButtons.SelectedIndex;
			if (index > 0)
			{
				RebarButton tab = lstCurrentButtons.SelectedItem as RebarButton;
				ChangeIndex(lstCurrentButtons.Items, tab, index - 1);
				ChangeIndex(tab, Band.Buttons.IndexOf(tab) - 1, true);
				// Removing and reinserting the item clears its selection, so it is reselected;
				// that also refreshes the button states.
				lstCurrentButtons.SelectedItem = tab;
			}
		}

		private void btnMoveDown_Click(object sender, EventArgs e)
		{
			int index = lstCurrentButtons.SelectedIndex;
			if (index < lstCurrentButtons.Items.Count - 1)
			{
				RebarButton tab = lstCurrentButtons.SelectedItem as RebarButton;
				ChangeIndex(lstCurrentButtons.Items, tab, index + 1);
				ChangeIndex(tab, Band.Buttons.IndexOf(tab) + 1, true);
				// Reselecting keeps the moved button selected after the remove and reinsert.
				lstCurrentButtons.SelectedItem = tab;
			}
		}

		/// <summary>
		/// A targetIndex of -1 means append. A separator entry is only a template: each add creates
		/// a new separator in Band.Buttons, and the template stays in the available list. Any other
		/// button is moved in the band, made visible, and then removed from the available list. The
		/// same targetIndex is used both for the band and for the list box.
		/// </summary>
		private void AddButton(RebarButton button, int targetIndex)
		{
			if (targetIndex == -1)
			{
				targetIndex = lstCurrentButtons.Items.Count;
			}
			if (button.ButtonType == RebarButtonType.Separator)
			{
				button = new RebarButton(SeparatorText, button.ButtonType);
				Band.Buttons.Insert(targetIndex, button);
			}
			else
			{
				ChangeIndex(button, targetIndex, true);
			}
			lstCurrentButtons.Items.Insert(targetIndex, button);
			if (button.ButtonType != RebarButtonType.Separator)
			{
				RemoveFromCollection(lstAvailableButtons, button);
			}
		}

		/// <summary>
		/// Separators are deleted from the band outright. Any other button is moved to the band's
		/// last position, hidden, put back in the available list in sorted order, and selected
		/// there. In both cases it then leaves the current list.
		/// </summary>
		private void RemoveButton(RebarButton button)
		{
			if (button.ButtonType == RebarButtonType.Separator)
			{
				Band.Buttons.Remove(button);
			}
			else
			{
				ChangeIndex(button, Band.Buttons.Count - 1, false);
				lstAvailableButtons.Items.Add(button);
				ArrayList.Adapter(lstAvailableButtons.Items).Sort(nameComparer);
				lstAvailableButtons.SelectedItem = button;
			}
			RemoveFromCollection(lstCurrentButtons, button);
		}

		private void ChangeIndex(RebarButton button, int index, bool visible)
		{
			Band.Buttons.SetIndex(button, index);
			button.Visible = visible;
		}

		/// <summary>
		/// Keeps a selection at the same position. Example with 4 items: removing index 1 selects
		/// the new index 1; removing index 3 gives 3 &gt;= 3, so index 2 is selected. An emptied
		/// list keeps no selection.
		/// </summary>
		private static void RemoveFromCollection(ListBox lst, RebarButton button)
		{
			int index = lst.Items.IndexOf(button);
			lst.Items.Remove(button);
			if (index < lst.Items.Count)
			{
				lst.SelectedIndex = index;
			}
			else if (lst.Items.Count > 0)
			{
				lst.SelectedIndex = lst.Items.Count - 1;
			}
		}

		private static RebarButton GetButtonFromListBox(ListBox lb, int x, int y)
		{
			// IndexFromPoint returns -1 when the point is not over an item, and the method then
			// returns null.
			int index = lb.IndexFromPoint(x, y);
			if (index != -1)
			{
				return lb.Items[index] as RebarButton;
			}
			return null;
		}

		/// <summary>
		/// Moves target within the list. An index of -1 moves it to the end, and the same position
		/// does nothing. The index counts after removal: for [A,B,C], moving A to 2 removes it to
		/// give [B,C] and then inserts to give [B,C,A].
		/// </summary>
		private static void ChangeIndex(IList list, object target, int index)
		{
			int targetIndex = list.IndexOf(target);
			if (index == -1)
			{
				list.RemoveAt(targetIndex);
				list.Add(target);
			}
			else if (targetIndex > index)
			{
				list.RemoveAt(targetIndex);
				list.Insert(index, target);
			}
			else if (targetIndex < index)
			{
				list.RemoveAt(targetIndex);
				list.Insert(index, target);
			}
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Orders the available list by each button's position in BandState.DefaultButtonOrder, so
		/// Band must already be set. Separators sort first, and a name missing from that order gets
		/// -1, so it sorts before the found names. Example: indexes 5 and 2 give 3, so x sorts
		/// after y.
		/// </summary>
		private class NameComparer : IComparer
		{
			private RebarBandCustomizer customizer;

			public NameComparer(RebarBandCustomizer customizer)
			{
				this.customizer = customizer;
			}

			int IComparer.Compare(object x, object y)
			{
				if (x == y)
				{
					return 0;
				}
				if (x is RebarButton && y is RebarButton)
				{
					if ((x as RebarButton).ButtonType == RebarButtonType.Separator)
					{
						return -1;
					}
					if ((y as RebarButton).ButtonType == RebarButtonType.Separator)
					{
						return 1;
					}
					int xIndex = customizer.BandState.DefaultButtonOrder.IndexOf((x as RebarButton).Name);
					int yIndex = customizer.BandState.DefaultButtonOrder.IndexOf((y as RebarButton).Name);
					return xIndex - yIndex;
				}
				return 0;
			}
		}

		private void lstButtons_DrawItem(object sender, DrawItemEventArgs e)
		{
			// An index of -1 happens when an empty list repaints, so only the background is
			// filled.
			if (e.Index < 0 || (sender as ListBox).Items.Count == 0)
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
				return;
			}

			ListBox lb = sender as ListBox;
			RebarButton tab = lb.Items[e.Index] as RebarButton;

			Color textColor = e.ForeColor;

			bool highlight = (e.State & DrawItemState.Selected) == DrawItemState.Selected;
			// While the left button is held during a drag, the dragged item is highlighted in
			// place of the list's selection.
			if (MouseButtons == MouseButtons.Left && dragButton != null && lb.Items.Contains(dragButton))
			{
				highlight = lb.Items[e.Index] == dragButton;
			}

			if (highlight)
			{
				// A focused list shows a filled highlight; an unfocused one shows only an outline
				// around the selected item.
				if (lb.Focused)
				{
					e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
					textColor = SystemColors.HighlightText;
				}
				else
				{
					e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
					e.Graphics.DrawRectangle(SystemPens.Highlight, e.Bounds.X, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height - 1);
					textColor = lb.ForeColor;
				}
			}
			else
			{
				e.Graphics.FillRectangle(SystemBrushes.Window, e.Bounds);
				textColor = lb.ForeColor;
			}

			Point location = e.Bounds.Location;
			// Text starts after a square area one row high, plus 2 pixels; for 18-pixel rows the
			// text begins 20 pixels in. Images are centered vertically 1 pixel from the left.
			location.X += (e.Bounds.Height + 2);
			if (tab.Image != null)
			{
				Point imageLocation = new Point(e.Bounds.X + 1, e.Bounds.Y + (e.Bounds.Height - tab.Image.Height) / 2);
				location.X = Math.Max(location.X, imageLocation.X + 3);
				e.Graphics.DrawImage(tab.Image, new Rectangle(imageLocation, tab.Image.Size));
			}

			bool isSeparator = tab.ButtonType == RebarButtonType.Separator;
			// Separators are drawn in grey with SeparatorText, whatever their own Text is.
			textColor = isSeparator ? SystemColors.GrayText : textColor;
			string text = isSeparator ? SeparatorText : tab.Text;

			// Default resolves to Rebar.DefaultTextMode. Only Standard mode adds ShowPrefix, so an
			// ampersand in the text marks a mnemonic instead of being drawn.
			RebarTextMode textMode = Band.Parent.TextMode == RebarTextMode.Default ? Rebar.DefaultTextMode : Band.Parent.TextMode;
			RTLAwareTextRenderer.DrawText(e.Graphics, text, e.Font, textColor, Rectangle.FromLTRB(location.X, location.Y, e.Bounds.Right - 1, e.Bounds.Bottom - 1), RTLAwareTextFormatFlags.EndEllipsis | RTLAwareTextFormatFlags.VerticalCenter | (textMode == RebarTextMode.Standard ? RTLAwareTextFormatFlags.ShowPrefix : 0));
		}

		#endregion

		#region Events

		/// <summary>
		/// A handler on the current list clicks Remove, and one on the available list clicks Add,
		/// each only if that button is enabled. dragButton, set by the preceding MouseDown, is then
		/// cleared so later mouse moves won't start a drag with it.
		/// </summary>
		private void OnDoubleClick(object sender, MouseEventArgs e)
		{
			if (sender == lstCurrentButtons)
			{
				if (btnRemove.Enabled)
				{
					btnRemove.PerformClick();
				}
			}
			else if (sender == lstAvailableButtons)
			{
				if (btnAdd.Enabled)
				{
					btnAdd.PerformClick();
				}
			}
			dragButton = null;
		}

		private void lstButtons_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateButtonList();
		}

		private void lstBaseButtons_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Escape cancels the drag; in every other case the default drag behavior goes on.
			if (e.EscapePressed)
			{
				e.Action = DragAction.Cancel;
			}
		}

		private void lstCurrentButtons_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Records the item under a left press, or null if there is none. The drag itself
				// starts later, in MouseMove.
				dragButton = GetButtonFromListBox(sender as ListBox, e.X, e.Y);
			}
		}

		private void lstAvailableButtons_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				dragButton = GetButtonFromListBox(sender as ListBox, e.X, e.Y);
			}
		}

		private void lstCurrentButtons_MouseMove(object sender, MouseEventArgs e)
		{
			// The drag begins only once the pointer leaves the pressed item's row; moving within
			// that row does nothing.
			if (e.Button == MouseButtons.Left && dragButton != null)
			{
				RebarButton lbTab = GetButtonFromListBox(lstCurrentButtons, e.X, e.Y);
				if (dragButton != lbTab)
				{
					lstCurrentButtons.SelectedItem = dragButton;
					StartDrag();
				}
			}
		}

		private void lstCurrentButtons_DragEnter(object sender, DragEventArgs e)
		{
			picInsertArrow.Visible = true;
		}

		private void lstAvailableButtons_MouseUp(object sender, MouseEventArgs e)
		{
			// Repaints the pressed item, because DrawItem highlighted it as dragButton while the
			// left button was down.
			if (dragButton != null && lstAvailableButtons.Items.Contains(dragButton))
			{
				int index = lstAvailableButtons.Items.IndexOf(dragButton);
				lstAvailableButtons.Invalidate(lstAvailableButtons.GetItemRectangle(index));
				dragButton = null;
			}
		}

		private void lstAvailableButtons_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && dragButton != null)
			{
				RebarButton lbTab = GetButtonFromListBox(sender as ListBox, e.X, e.Y);
				if (dragButton != lbTab)
				{
					lstAvailableButtons.SelectedItem = dragButton;
					StartDrag();
				}
			}
		}

		private void lstAvailableButtons_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(RebarButton)))
			{
				e.Effect = DragDropEffects.Move;
			}
		}

		private void lstAvailableButtons_DragDrop(object sender, DragEventArgs e)
		{
			// A drop on the available list acts only for items taken from the current list;
			// dropping an available item back onto its own list changes nothing.
			if (lstCurrentButtons.Items.Contains(dragButton))
			{
				RemoveButton(dragButton);
			}
		}

		private void lstCurrentButtons_DragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(RebarButton)))
			{
				e.Effect = DragDropEffects.Move;
				Point clientPoint = lstCurrentButtons.PointToClient(new Point(e.X, e.Y));
				UpdateInsertArrow(clientPoint.X, clientPoint.Y);
			}
		}

		/// <summary>
		/// Reorders within the current list or adds a button from the available list. When moving
		/// down, the target is decremented because removing the item shifts later rows up. Example:
		/// in [A,B,C,D], dropping A on D (index 3) gives 2, so A ends up as [B,C,A,D], just before
		/// D. Dropping below the last row gives -1, which appends in the list box.
		/// </summary>
		private void lstCurrentButtons_DragDrop(object sender, DragEventArgs e)
		{
			Point clientPoint = lstCurrentButtons.PointToClient(new Point(e.X, e.Y));
			RebarButton lbTab = GetButtonFromListBox(lstCurrentButtons, clientPoint.X, clientPoint.Y);
			if (lstCurrentButtons.Items.Contains(dragButton))
			{
				if (dragButton != lbTab)
				{
					int targetIndex = lstCurrentButtons.IndexFromPoint(clientPoint.X, clientPoint.Y);
					if (targetIndex > lstCurrentButtons.Items.IndexOf(dragButton))
					{
						targetIndex--;
					}
					ChangeIndex(dragButton, targetIndex, true);
					ChangeIndex(lstCurrentButtons.Items, dragButton, targetIndex);
					lstCurrentButtons.SelectedItem = dragButton;
				}
			}
			else
			{
				AddButton(dragButton, lstCurrentButtons.IndexFromPoint(clientPoint.X, clientPoint.Y));
			}
		}

		private void lstCurrentButtons_MouseUp(object sender, MouseEventArgs e)
		{
			dragButton = null;
		}

		private void lstCurrentButtons_DragLeave(object sender, EventArgs e)
		{
			picInsertArrow.Visible = false;
		}

		#endregion

		#region Drag'n Drop

		/// <summary>
		/// DoDragDrop blocks until the drop or cancel, so the auto-scroll timer runs only during
		/// the drag. Every drag is started from lstCurrentButtons with the button itself as data;
		/// targets accept it by checking for the RebarButton type.
		/// </summary>
		private void StartDrag()
		{
			timer.Start();
			lstCurrentButtons.DoDragDrop(dragButton, DragDropEffects.Move);
			timer.Stop();
			picInsertArrow.Visible = false;
			dragButton = null;
		}

		/// <summary>
		/// Set on a left press and cleared by double-click, mouse up on the current list, and the
		/// end of StartDrag.
		/// </summary>
		private RebarButton dragButton;

		/// <summary>
		/// x and y are client coordinates of the list. The arrow goes 3 pixels above the hovered
		/// row, below the last row when the pointer is past the end, or at the top of an empty
		/// list; adding the list's Top converts it to this control's coordinates.
		/// </summary>
		private void UpdateInsertArrow(int x, int y)
		{
			if (lstCurrentButtons.Items.Count == 0)
			{
				picInsertArrow.Top = lstCurrentButtons.Top + lstCurrentButtons.ClientRectangle.Y;
			}
			else if (lstCurrentButtons.IndexFromPoint(x, y) != -1)
			{
				picInsertArrow.Top = lstCurrentButtons.Top + lstCurrentButtons.GetItemRectangle(lstCurrentButtons.IndexFromPoint(x, y)).Y - 3;
			}
			else
			{
				Rectangle rect = lstCurrentButtons.GetItemRectangle(lstCurrentButtons.Items.Count - 1);
				picInsertArrow.Top = lstCurrentButtons.Top + rect.Bottom - 3;
			}
		}

		/// <summary>
		/// Auto-scrolls by one row per tick while the pointer is inside the list horizontally and
		/// within half a row of the top or bottom edge. With 18-pixel rows that edge band is 9
		/// pixels.
		/// </summary>
		private void timer_Tick(object sender, EventArgs e)
		{
			Rectangle rect = lstCurrentButtons.RectangleToScreen(lstCurrentButtons.ClientRectangle);
			if (MousePosition.X > rect.X && MousePosition.X < rect.Right)
			{
				if (MousePosition.Y < (rect.Y + lstCurrentButtons.ItemHeight / 2))
				{
					lstCurrentButtons.TopIndex--;
				}
				else if (MousePosition.Y > (rect.Bottom - lstCurrentButtons.ItemHeight / 2))
				{
					lstCurrentButtons.TopIndex++;
				}
			}
		}

		#endregion

		#region EventHandlers

		private void cboIconOptions_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 gives small images; any other index gives large ones.
			Band.UseLargeImages = cboIconOptions.SelectedIndex != 0;
		}

		private void cboTextOptions_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The combo index is cast directly, so TextOptions entries must follow the
			// RebarTextOptions order.
			Band.ApplyTextOptions((RebarTextOptions)cboTextOptions.SelectedIndex);
		}

		#endregion

		#region LocalizablePropertyDescriptor

		/// <summary>
		/// Wraps a descriptor and forwards every member to it; ShouldSerializeValue is the only
		/// member that changes behavior. C# forbids calling protected members through a reference
		/// of the base type, so protected members are reached by reflection on PropertyDescriptor's
		/// non-public members.
		/// </summary>
		private sealed class LocalizablePropertyDescriptor : PropertyDescriptor
		{
			private PropertyDescriptor innerDescriptor;

			public LocalizablePropertyDescriptor(PropertyDescriptor descriptor, Attribute[] attributes)
				: base(descriptor.Name, attributes)
			{
				innerDescriptor = descriptor;
				// Through the AttributeArray override, this writes the copied attributes into the
				// inner descriptor by reflection.
				base.AttributeArray = attributes;
			}

			private object GetInnerProperty(string name)
			{
				// The NonPublic flag finds PropertyDescriptor's protected members.
				PropertyInfo property = typeof(PropertyDescriptor).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
				return property.GetValue(innerDescriptor, null);
			}

			private void SetInnerProperty(string name, object value)
			{
				PropertyInfo property = typeof(PropertyDescriptor).GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic);
				property.SetValue(innerDescriptor, value, null);
			}

			private object InvokeInnerMethod(string name, Type[] parameterTypes, object[] arguments)
			{
				MethodInfo method = typeof(PropertyDescriptor).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic, Type.DefaultBinder, CallingConventions.Any, parameterTypes, null);
				return method.Invoke(innerDescriptor, arguments);
			}

			public override void AddValueChanged(object component, EventHandler handler)
			{
				innerDescriptor.AddValueChanged(component, handler);
			}

			protected override Attribute[] AttributeArray
			{
				get { return (Attribute[])GetInnerProperty("AttributeArray"); }
				set { SetInnerProperty("AttributeArray", value); }
			}

			public override AttributeCollection Attributes
			{
				get { return innerDescriptor.Attributes; }
			}

			public override bool CanResetValue(object component)
			{
				return innerDescriptor.CanResetValue(component);
			}

			public override string Category
			{
				get { return innerDescriptor.Category; }
			}

			public override Type ComponentType
			{
				get { return innerDescriptor.ComponentType; }
			}

			public override TypeConverter Converter
			{
				get { return innerDescriptor.Converter; }
			}

			protected override AttributeCollection CreateAttributeCollection()
			{
				return (AttributeCollection)InvokeInnerMethod("CreateAttributeCollection", Type.EmptyTypes, null);
			}

			public override string Description
			{
				get { return innerDescriptor.Description; }
			}

			public override bool DesignTimeOnly
			{
				get { return innerDescriptor.DesignTimeOnly; }
			}

			public override string DisplayName
			{
				get { return innerDescriptor.DisplayName; }
			}

			protected override void FillAttributes(IList attributeList)
			{
				InvokeInnerMethod("FillAttributes", new Type[] { typeof(IList) }, new object[] { attributeList });
			}

			public override PropertyDescriptorCollection GetChildProperties(object instance, Attribute[] filter)
			{
				return innerDescriptor.GetChildProperties(instance, filter);
			}

			public override object GetEditor(Type editorBaseType)
			{
				return innerDescriptor.GetEditor(editorBaseType);
			}

			public override object GetValue(object component)
			{
				return innerDescriptor.GetValue(component);
			}

			public override bool IsBrowsable
			{
				get { return innerDescriptor.IsBrowsable; }
			}

			public override bool IsLocalizable
			{
				get { return innerDescriptor.IsLocalizable; }
			}

			public override bool IsReadOnly
			{
				get { return innerDescriptor.IsReadOnly; }
			}

			public override string Name
			{
				get { return innerDescriptor.Name; }
			}

			protected override int NameHashCode
			{
				get { return (int)GetInnerProperty("NameHashCode"); }
			}

			protected override void OnValueChanged(object component, EventArgs e)
			{
				InvokeInnerMethod("OnValueChanged", new Type[] { typeof(object), typeof(EventArgs) }, new object[] { component, e });
			}

			public override Type PropertyType
			{
				get { return innerDescriptor.PropertyType; }
			}

			public override void RemoveValueChanged(object component, EventHandler handler)
			{
				innerDescriptor.RemoveValueChanged(component, handler);
			}

			public override void ResetValue(object component)
			{
				innerDescriptor.ResetValue(component);
			}

			public override void SetValue(object component, object value)
			{
				innerDescriptor.SetValue(component, value);
			}

			/// <summary>
			/// If the inner descriptor declines to serialize, the value is still serialized when
			/// the component is sited and the designer root's Localizable property is true. In that
			/// case even default values are written, so every localized resource has an entry.
			/// </summary>
			public override bool ShouldSerializeValue(object component)
			{
				bool shouldSerialize = innerDescriptor.ShouldSerializeValue(component);
				IComponent sitedComponent = component as IComponent;
				if (!shouldSerialize && sitedComponent != null && sitedComponent.Site != null)
				{
					IDesignerHost host = (IDesignerHost)sitedComponent.Site.GetService(typeof(IDesignerHost));
					if (host != null)
					{
						PropertyDescriptor localizable = TypeDescriptor.GetProperties(host.RootComponent)["Localizable"];
						if (localizable != null)
						{
							shouldSerialize |= (bool)localizable.GetValue(host.RootComponent);
						}
					}
				}
				return shouldSerialize;
			}
		}

		#endregion
	}
}
