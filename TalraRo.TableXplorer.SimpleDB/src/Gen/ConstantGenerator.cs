/*
 * Returns the configured Value on every Next call, read again from the parameters each time so an
 * edited value applies at once. IsValid always returns true, so Error is never set.
 */
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(Guid = "{59F0D423-4755-4276-AE76-DAC3D47DEE28}",
                          ResourceName = "ConstantGeneratorName",
                          ParametersType = typeof(ConstantGeneratorParameters))]
    class ConstantGenerator : BaseGenerator
    {
        public override bool IsValid()
        {
            return true;
        }

        public override string Next()
        {
            ConstantGeneratorParameters args = Parameters.As<ConstantGeneratorParameters>();
            return args.Value;
        }
    }
}
