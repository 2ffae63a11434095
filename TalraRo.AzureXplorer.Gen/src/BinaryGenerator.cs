/*
 * Produces random binary property values: each Next call returns a new array of random bytes whose
 * length is drawn from the configured MaxLength.
 */
using System;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen
{
    [GeneratorDescription(
        Guid = "{611B529D-2ACB-41c3-9CB0-91E1C8C2CC4C}",
        AppliesTo = EntityPropertyType.Binary,
        ResourceName = "BinaryGeneratorName",
        ParametersType = typeof(BinaryGeneratorParameters))
    ]
    class BinaryGenerator : BaseGenerator
    {
        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            var uuidgenparam = Parameters.As<BinaryGeneratorParameters>();
            // Random.Next(n) yields 0 to n-1, so MaxLength 16 gives 1 to 16 bytes, and MaxLength 0
            // still gives one byte.
            var buf = new byte[Random.Next(uuidgenparam.MaxLength) + 1];
            Random.NextBytes(buf);
            return buf;
        }
    }
}
