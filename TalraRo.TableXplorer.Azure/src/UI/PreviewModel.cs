/*
 * Wraps the table entities shown in a preview; the list reference is stored as given, so changes
 * to it show through.
 */
using System.Collections.Generic;
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class PreviewModel
    {
        public List<TableEntity> Entities { get; private set; }

        public PreviewModel(List<TableEntity> entities)
        {
            Entities = entities;
        }
    }
}
