using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines the text display options for <see cref="Button"/> controls.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum RebarTextOptions
	{
		/// <summary>
		/// Displays the text of each button below its icon.
		/// </summary>
		[Description("Displays the text of each button below its icon.")]
		ShowText,

		/// <summary>
		/// Displays a button's text beside its icon when its TextSelective
		/// property is <b>true</b>.
		/// </summary>
		[Description("Displays a button's text beside its icon when its TextSelective property is true.")]
		SelectiveText,

		/// <summary>
		/// Only icons are shown on the band.
		/// </summary>
		[Description("Only icons are shown on the band.")]
		NoText,
	}
}
