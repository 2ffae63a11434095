/*
 * Builds a PreviewModel from the given list of table entities once, at construction, and exposes
 * it through Model.
 */
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using System.Collections.Generic;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal class PreviewController
    {
        public PreviewModel Model { get; private set; }

        public PreviewController(List<TableEntity> entities)
        {
            Model = new PreviewModel(entities);
        }
    }
}
