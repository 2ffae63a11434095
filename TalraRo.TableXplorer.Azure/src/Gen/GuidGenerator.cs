using System;


namespace TalraRo.TableXplorer.Azure.Gen
{
    [GeneratorDescription(Guid = "{C910755C-44B1-45de-8A6D-C1691AC82B3E}", ResourceName = "GuidGeneratorName",
        ParametersType = typeof (GuidGeneratorParameters),
        AppliesTo =  EntityPropertyType.Guid
        )]
    internal class GuidGenerator : BaseGenerator
    {
        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            GuidGeneratorParameters generatorParameters = Parameters.As<GuidGeneratorParameters>();
            if (generatorParameters.IsSequential)
            {
                NativeMethods.GUIDDATA g;
                // A negative return is an error code; a positive non-zero status still yields a
                // usable value.
                int ret = NativeMethods.UuidCreateSequential(out g);
                if (ret < 0)
                {
                    // Falls back to a random value so generation continues even when the
                    // sequential call fails.
                    return Guid.NewGuid();
                }
                return new Guid(g.Data1, g.Data2, g.Data3, g.Data4);
            }
            return Guid.NewGuid();
        }
    }
}
