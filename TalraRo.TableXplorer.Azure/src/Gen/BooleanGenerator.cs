/*
 * Produces random values for Boolean entity properties; it has no settings to check, so IsValid
 * always returns true.
 */
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Gen
{
    [GeneratorDescription(Guid = "{5859BF65-7989-4bea-BF9F-5717F85761AB}", AppliesTo = EntityPropertyType.Boolean, ResourceName = "BooleanGeneratorName", ParametersType = typeof(BooleanGeneratorParameters))]
    internal class BooleanGenerator : BaseGenerator
    {
        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            // NextDouble lies in [0, 1), so about half of the calls give true, and exactly 0.5
            // gives false.
            return Random.NextDouble() > 0.5 ? true : false;
        }

    }
}
