using System.Drawing.Design;
using System.Windows.Forms;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines the type of a <see cref="Rebar"/> control band.
	/// </summary>
	public enum RebarBandType
	{
		/// <summary>
		/// The band is a menu bar.
		/// </summary>
		MenuBar,

		/// <summary>
		/// The band is a tool bar
		/// </summary>
		ToolBar,
	}
}
