/*
 * Wraps the preview entities in an ImportPreviewModel and shows them in a modal ImportPreviewForm,
 * which receives this controller and is disposed once the dialog closes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Import
{
    internal class ImportPreviewController
    {
        public ImportPreviewModel Model { get; private set; }

        public ImportPreviewController(List<TableEntity> entities)
        {
            Model = new ImportPreviewModel(entities);
        }

        public void ShowDialog()
        {
            using (var form = new ImportPreviewForm(this))
            {
                form.ShowDialog();
            }
        }
    }
}
