using System.ComponentModel;
using System.Drawing.Design;

namespace Skybound.Rebar
{
	/// <summary>
	/// Defines the type of the button.
	/// </summary>
	[Editor(typeof(EnumDescriptionTypeEditor), typeof(UITypeEditor))]
	public enum RebarButtonType
	{
		/// <summary>
		/// A normal push button.
		/// </summary>
		[Description("A normal push button.")]
		Push,

		/// <summary>
		/// A push button that can be checked and unchecked.
		/// </summary>
		[Description("A push button that can be checked and unchecked.")]
		Toggle,

		/// <summary>
		/// A toggle button in a group where only a single button in the group is checked at once.
		/// </summary>
		[Description("A toggle button in a group where only a single button in the group is checked at once.")]
		Group,

		/// <summary>
		/// Displays a menu when clicked.
		/// </summary>
		[Description("Displays a menu when clicked.")]
		Menu,

		/// <summary>
		/// Can be clicked like a normal push button, but also has an arrow that can be clicked to display a menu.
		/// </summary>
		[Description("Can be clicked like a normal push button, but also has an arrow that can be clicked to display a menu.")]
		MenuOrPush,

		/// <summary>
		/// A separator.
		/// </summary>
		[Description("A separator.")]
		Separator,

		/// <summary>
		/// A panel used to create space for any purpose.
		/// </summary>
		[Description("A panel used to create space for any purpose.")]
		Panel,
	}
}
