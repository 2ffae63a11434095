using System;

namespace TalraRo.CloudXplorer.Common
{
	/// <summary>What ShellInfoHelper.GetShellInfo fills in.</summary>
	[Flags]
	public enum ShellInfoAttributes
	{
		None = 0,
		SysIconIndex = 0x1,
		TypeName = 0x2,
		DisplayName = 0x4,
		Icon = 0x8,
		SmallIcon = 0x10,
		/// <summary>Looks up by name and ShellInfo.FileAttributes instead of an existing file.</summary>
		UseFileAttributes = 0x20,
		LastModified = 0x40,
		Size = 0x80,
		LinkOverlay = 0x8000,
	}
}
