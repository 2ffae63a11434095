using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines how bands are drawn on the control.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum BandDrawMode
	{
		/// <summary>
		/// Bands are drawn using the selected theme.
		/// </summary>
		[Description("Bands are drawn using the selected theme.")]
		Normal,

		/// <summary>
		/// Bands are drawn by handling the DrawBand event.
		/// </summary>
		[Description("Bands are drawn by handling the DrawBand event.")]
		OwnerDraw,
	}
}
