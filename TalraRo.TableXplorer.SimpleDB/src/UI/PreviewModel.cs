/*
 * Wraps a list of table entities for preview; only the constructor assigns the list.
 */
using System.Collections.Generic;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class PreviewModel
    {
        public List<TableEntity> Entities { get; private set; }

        public PreviewModel(List<TableEntity> entities)
        {
            this.Entities = entities;
        }
    }
}
