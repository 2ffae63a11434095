using System.ComponentModel;
using System.Drawing.Design;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines how buttons are measured and drawn on the control.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum ButtonDrawMode
	{
		/// <summary>
		/// Buttons are drawn using the selected theme.
		/// </summary>
		[Description("Buttons are drawn using the selected theme.")]
		Normal,

		/// <summary>
		/// Buttons are drawn by handling the DrawButton event.
		/// </summary>
		[Description("Buttons are drawn by handling the DrawButton event.")]
		OwnerDraw,

		/// <summary>
		/// Buttons are drawn and measured by handling the DrawButton and MeasureButton events.
		/// </summary>
		[Description("Buttons are drawn and measured by handling the DrawButton and MeasureButton events.")]
		OwnerDrawAndMeasure
	}
}
