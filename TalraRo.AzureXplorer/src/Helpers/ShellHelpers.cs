/*
 * Declares a combinable set of shell item attribute flags and a sort order that gives each of five
 * keys an ascending and a descending member.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace TalraRo.AzureXplorer.Helpers
{
	/// <summary>
	/// Each member is a distinct bit, so several can be combined with | and tested with &amp;.
	/// </summary>
	[Flags]
	internal enum ShellInfoAttributes
	{
		None = 0,
		SysIconIndex = 0x000000001,
		TypeName = 0x000000002,
		DisplayName = 0x000000004,
		Icon = 0x000000008,
		SmallIcon = 0x000000010,
		UseFileAttributes = 0x000000020,
		LastModified = 0x000000040,
		Size = 0x000000080,
		LinkOverlay = 0x000008000
	}

	internal enum SortType
	{
		NameAscending,
		NameDescending,
		SizeAscending,
		SizeDescending,
		DateAscending,
		DateDescending,
		TypeAscending,
		TypeDescending,
		AttributesAscending,
		AttributesDescending
	}
}
