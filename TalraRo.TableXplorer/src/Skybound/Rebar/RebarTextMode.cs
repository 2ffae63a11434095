using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Skybound.Rebar
{
	/// <summary>
	/// Determines the text rendering method.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum RebarTextMode
	{
		/// <summary>
		/// Text is drawn using the mode defined by the Rebar.DefaultTextMode property.
		/// </summary>
		[Description("Text is drawn using the mode defined by the Rebar.DefaultTextMode property.")]
		Default,

		/// <summary>
		/// Text is drawn by the Graphics.DrawString method.
		/// </summary>
		[Description("Text is drawn by the Graphics.DrawString method.")]
		Standard,

		/// <summary>
		/// Text is drawn by the operating system (Windows GDI).
		/// </summary>
		[Description("Text is drawn by the operating system (Windows GDI).")]
		System
	}
}
