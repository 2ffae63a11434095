using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines how images are displayed when the button is hot tracked by the mouse.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum HotLightEffect
	{
		/// <summary>
		/// The image does not change when the button is hot.
		/// </summary>
		[Description("The image does not change when the button is hot.")]
		None,

		/// <summary>
		/// The image is drawn in grayscale, but in color when the button is hot.
		/// </summary>
		[Description("The image is drawn in grayscale, but in color when the button is hot.")]
		Colorize,

		/// <summary>
		/// The color of the image is slightly desaturated, but normal when the button is hot.
		/// </summary>
		[Description("The color of the image is slightly desaturated, but normal when the button is hot.")]
		Saturate,

		/// <summary>
		/// The image gamma level is increased when it is hot.
		/// </summary>
		[Description("The image gamma level is increased when it is hot.")]
		Intensify,
	}
}
