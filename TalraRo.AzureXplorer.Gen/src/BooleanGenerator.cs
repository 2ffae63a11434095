/*
 * Supplies random values for Boolean properties: every parameter set counts as valid, and Next
 * returns true when the base class's Random yields a double above 0.5.
 */
namespace TalraRo.AzureXplorer.Gen
{
    using TalraRo.AzureXplorer.Services.TableService;

    [GeneratorDescription(Guid = "{5859BF65-7989-4bea-BF9F-5717F85761AB}", AppliesTo = EntityPropertyType.Boolean, ResourceName = "BooleanGeneratorName", ParametersType = typeof(BooleanGeneratorParameters))]
    internal class BooleanGenerator : BaseGenerator
    {
        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            return (Random.NextDouble() > 0.5);
        }
    }
}
