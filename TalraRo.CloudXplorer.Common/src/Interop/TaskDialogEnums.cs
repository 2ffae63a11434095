using System;

namespace TalraRo.CloudXplorer.Common.Interop
{
	public enum TaskDialogResult
	{
		None = 0,
		Ok = 1,
		Cancel = 2,
		Retry = 4,
		Yes = 6,
		No = 7,
		Close = 8,
	}

	[Flags]
	public enum TaskDialogStandardButton
	{
		None = 0,
		Ok = 0x1,
		Yes = 0x2,
		No = 0x4,
		Cancel = 0x8,
		Retry = 0x10,
		Close = 0x20,
	}

	public enum TaskDialogStandardIcon
	{
		None = 0,
		Information,
		Question,
		Warning,
		Error,
		Shield,
	}

	/// <summary>Where the expanded details (here: the footer check box) are shown.</summary>
	public enum TaskDialogExpandedDetailsLocation
	{
		Hide,
		ExpandFooter,
	}
}
