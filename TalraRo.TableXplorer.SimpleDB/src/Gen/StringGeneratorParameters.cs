/*
 * String generator settings: the inherited MaxLength and Seed, mapped to the string generator and
 * designer.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class StringGeneratorParameters : VariableLengthGeneratorParameters
    {
        public override Type GetGeneratorType()
        {
            return typeof(StringGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(StringDesigner);
        }
    }
}
