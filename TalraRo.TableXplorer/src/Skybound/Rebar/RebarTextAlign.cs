using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines the layout of text on a <see cref="Button"/>.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum RebarTextAlign
	{
		/// <summary>
		/// Text is aligned beside the button image.
		/// </summary>
		[Description("Text is aligned beside the button image.")]
		Beside,

		/// <summary>
		/// Text is aligned below the button image.
		/// </summary>
		[Description("Text is aligned below the button image.")]
		Below
	}
}
