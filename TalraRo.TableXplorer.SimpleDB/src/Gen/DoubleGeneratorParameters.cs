/*
 * Settings for the double generator: a numeric range with increment, mapped to its generator and
 * designer.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class DoubleGeneratorParameters : MinMaxGeneratorParameters<double>
    {
        public DoubleGeneratorParameters()
        {
            // Low is left at its field default of 0.0, so the default range is 0.0 to 1.0 with
            // Increment 1.
            this.High = 1.0;
        }

        public override Type GetGeneratorType()
        {
            return typeof(DoubleGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(DoubleDesigner);
        }
    }
}
