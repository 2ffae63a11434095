/*
 * Carries the parent item under which a new directory is to be created and the name typed for it.
 * Parent is fixed at construction, and DirectoryName starts as an empty string rather than null.
 */
using System.Reflection;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    // CreateNewModel

    [Obfuscation(Feature = "properties renaming")]
    internal class CreateNewModel
    {
        public ICloudItem Parent
        {
            get;
            private set;
        }

        public string DirectoryName
        {
            get;
            set;
        }

        public CreateNewModel(ICloudItem parent)
        {
            this.Parent = parent;
            this.DirectoryName = string.Empty;
        }
    }
}
