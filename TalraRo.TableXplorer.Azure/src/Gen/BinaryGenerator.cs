/*
 * Produces random byte arrays as values for Binary entity properties, with length bounded by the
 * configured maximum; validation always succeeds.
 */
using TalraRo.TableXplorer.Azure.Gen;
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Gen
{
    [GeneratorDescription(Guid = "{611B529D-2ACB-41c3-9CB0-91E1C8C2CC4C}",
        AppliesTo = EntityPropertyType.Binary,
        ResourceName = "BinaryGeneratorName", ParametersType = typeof(BinaryGeneratorParameters))]
    class BinaryGenerator : BaseGenerator
    {
        /// <see cref="IGenerator.IsValid"/>
        public override bool IsValid()
        {
            return true;
        }

        /// <see cref="IGenerator.Next"/>
        public override object Next()
        {
            var parameters = Parameters.As<BinaryGeneratorParameters>();

            // Adding one keeps every array non-empty: since Random.Next's upper bound is
            // exclusive, MaxLength 4 gives lengths 1 to 4.
            byte[] bytes = new byte[Random.Next(parameters.MaxLength) + 1];
            Random.NextBytes(bytes);
            return bytes;
        }
    }
}
