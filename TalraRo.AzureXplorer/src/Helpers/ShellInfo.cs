using System.Drawing;
using System.IO;

namespace TalraRo.AzureXplorer.Helpers
{
    /// <summary>
    /// Display data for one blob item; Attributes says which fields ShellInfoHelper fills. Size and
    /// LastModified hold already-formatted text.
    /// </summary>
    internal class ShellInfo
    {
        public string TypeName { get; set; }

        public string DisplayName { get; set; }

        public string LastModified { get; set; }

        public string Size { get; set; }

        public Icon Icon { get; set; }

        public int IconIndex { get; set; }

        public ShellInfoAttributes Attributes { get; set; }

        public FileAttributes FileAttributes { get; set; }

        public bool HasAttribute(ShellInfoAttributes attribute)
        {
            return (Attributes & attribute) == attribute;
        }
    }
}
