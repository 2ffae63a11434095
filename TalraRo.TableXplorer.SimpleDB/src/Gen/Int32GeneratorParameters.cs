/*
 * Int32 range settings for the integer generator, with its generator and designer types.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class Int32GeneratorParameters : MinMaxGeneratorParameters<int>
    {
        public Int32GeneratorParameters()
        {
            // Default range is 1 to 9999999, seven nines; Increment 1 comes from the base.
            this.Low = 1;
            this.High = 9999999;
        }

        public override Type GetGeneratorType()
        {
            return typeof(Int32Generator);
        }

        public override Type GetDesignerType()
        {
            return typeof(Int32Designer);
        }
    }
}
