/*
 * Stores the source and destination of an overwrite prompt in a model. It shows the overwrite
 * dialog modally over the given owner and disposes the dialog once it closes.
 */
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.UI
{
    internal class OverwriteFileController
    {
        public OverwriteFileModel Model { get; set; }

        public OverwriteFileController(object source, object destination)
        {
            this.Model = new OverwriteFileModel()
            {
                Source = source,
                Destination = destination
            };
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            using (var dialog = new OverwriteFileDialog(this))
            {
                return dialog.ShowDialog(owner);
            }
        }
    }
}
