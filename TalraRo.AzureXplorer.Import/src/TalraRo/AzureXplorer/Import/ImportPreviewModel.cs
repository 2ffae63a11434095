/*
 * Holds the entities shown in the import preview; the list reference is stored as given, so later
 * changes to that list show through Entities.
 */
using System.Collections.Generic;

using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;

using System.Reflection;
using System.ComponentModel.Design;


using System.Diagnostics.CodeAnalysis;

using TalraRo.AzureXplorer.Common;
using TableService = TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Import
{
  [Obfuscation(Feature = "properties renaming")]
  internal class ImportPreviewModel
  {
    public List<TableService.TableEntity> Entities { get; private set; }

    public ImportPreviewModel(List<TableService.TableEntity> entities)
    {
      Entities = entities;
    }
  }
}
