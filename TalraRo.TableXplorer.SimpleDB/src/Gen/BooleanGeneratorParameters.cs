/*
 * Boolean generator settings: nothing of its own beyond the inherited Seed, only the generator and
 * designer types it maps to.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class BooleanGeneratorParameters : GeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof(BooleanGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(BooleanDesigner);
        }
    }
}
