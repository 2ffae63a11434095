/*
 * Holds display data for one shell item: the icon and its key, the type and display names, the
 * last modified time and size as strings, and the attributes.
 */
using System.Drawing;
using System.IO;

namespace TalraRo.CloudXplorer.Common
{
	public class ShellInfo
	{
		public string IconKey { get; set; }

		public string TypeName { get; set; }

		public string DisplayName { get; set; }

		public string LastModified { get; set; }

		public string Size { get; set; }

		public Icon Icon { get; set; }

		public ShellInfoAttributes Attributes { get; set; }

		public FileAttributes FileAttributes { get; set; }
	}
}
