/*
 * Int64 range settings for the long integer generator, with its generator and designer types.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class Int64GeneratorParameters : MinMaxGeneratorParameters<long>
    {
        public Int64GeneratorParameters()
        {
            this.Low = 1;
            // 9999999999, ten nines, is above int.MaxValue, so this default needs the long range.
            this.High = 9999999999;
        }

        public override Type GetGeneratorType()
        {
            return typeof(Int64Generator);
        }

        public override Type GetDesignerType()
        {
            return typeof(Int64Designer);
        }
    }
}
