/*
 * Carries state for a table storage command: an optional array of entities, fixed when
 * constructed, and a freely settable context object.
 */
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Commands
{
    class TableStorageCommandState
    {
        public TableStorageCommandState()
        {
        }

        public TableStorageCommandState(TableEntity[] entities)
        {
            Entities = entities;
        }

        public object Context { get; set; }

        public TableEntity[] Entities { get; private set; }
    }
}
