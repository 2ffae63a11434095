/*
 * Guid generator settings: inherits Seed and IsSequential and adds only the generator and designer
 * types.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class GuidGeneratorParameters : SeqGeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof(GuidGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(GuidDesigner);
        }
    }
}
