/*
 * Produces GUID strings in the hyphenated "D" format. They are random by default, or taken from
 * the native sequential UUID call when the generator's parameters ask for sequential values.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(Guid = "{C910755C-44B1-45de-8A6D-C1691AC82B3E}",
        ResourceName = "GuidGeneratorName", ParametersType = typeof(GuidGeneratorParameters))]
    class GuidGenerator : BaseGenerator
    {
        #region IGenerator Members

        public override bool IsValid()
        {
            return true;
        }

        public override string Next()
        {
            GuidGeneratorParameters parameters = Parameters.As<GuidGeneratorParameters>();
            if (parameters.IsSequential)
            {
                NativeMethods.GUIDDATA guid;

                // A status with bit 31 set is treated as failure, and a random GUID is returned
                // instead of the struct the call was meant to fill.
                if ((NativeMethods.UuidCreateSequential(out guid) & (1 << 31)) != 0)
                {
                    Guid tmp = Guid.NewGuid();
                    return tmp.ToString("D");
                }
                else
                    return new Guid(guid.Data1, guid.Data2, guid.Data3, guid.Data4).ToString("D");
            }
            return Guid.NewGuid().ToString("D");
        }

        #endregion
    }
}
