/*
 * Holds a PreviewModel built from the given table entities and adds no behavior of its own.
 */
namespace TalraRo.TableXplorer.Azure.UI
{
    using System.Collections.Generic;
    using TalraRo.TableXplorer.Azure.Infrastructure;

    class PreviewController
    {
        public PreviewController(List<TableEntity> entities)
        {
            this.Model = new PreviewModel(entities);
        }

        public PreviewModel Model { get; private set; }
    }
}
