/*
 * String value generator that returns the configured constant on each Next call; the attribute
 * registers its id, target property type, display-name resource and parameter type.
 */
namespace TalraRo.TableXplorer.Azure.Gen
{
    using TalraRo.TableXplorer.Azure.Infrastructure;

    [GeneratorDescription(
        Guid = "{59F0D423-4755-4276-AE76-DAC3D47DEE28}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "ConstantGeneratorName",
        ParametersType = typeof(ConstantGeneratorParameters))]
    class ConstantGenerator: BaseGenerator
    {
        #region Base class overrides

        /// <summary>
        /// No parameter setting is rejected, so validation always passes.
        /// </summary>
        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            // Parameters are read on every call, so the result follows their current value.
            var @params = Parameters.As<ConstantGeneratorParameters>();
            return @params.Value;
        }

        #endregion
    }
}
