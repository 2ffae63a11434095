/*
 * Shows the preview form for entities that have already been read: the constructor wraps the list
 * in an ImportPreviewModel, and ShowDialog runs ImportPreviewForm modally and disposes it on
 * close.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;

using System.ComponentModel.Design;


using System.Diagnostics.CodeAnalysis;

using VSXtra.Shell;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TableService = TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Import
{
  internal class ImportPreviewController
  {
    public ImportPreviewModel Model { get; private set; }

    public ImportPreviewController(List<TableService.TableEntity> entities)
    {
      Model = new ImportPreviewModel(entities);
    }

    /// <summary>
    /// Returns nothing to the caller, whatever the user does in the form.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
    public void ShowDialog()
    {
      using (var form = new ImportPreviewForm(this))
      {
        form.ShowDialog();
      }
    }
  }
}
