/*
 * Holds a single untyped folder reference supplied at construction; the property can be set only
 * inside the class.
 */
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class NewFolderModel
    {
        #region Properties

        public object CurrentFolder { get; private set; }

        #endregion

        public NewFolderModel(object currentFolder)
        {
            CurrentFolder = currentFolder;
        }
    }
}
