/*
 * Int64 generator for string properties that renders each base value with the configured .NET
 * format string.
 */
using System;

namespace TalraRo.TableXplorer.Azure.Gen {
    [GeneratorDescription(
        Guid= "{6D62FC49-1001-41a2-8C6C-29EFB3884C63}", 
        ResourceName = "FormattedInt64GeneratorName",
        ParametersType = typeof(FormattedInt64GeneratorParameters),
        AppliesTo = EntityPropertyType.String)]
    class FormattedInt64Generator : Int64Generator {
        public override object Next() {
            var value = base.Next();
            if (value != null) {
                var param = Parameters.As<FormattedInt64GeneratorParameters>();
                try {
                    // For example, 42 with format "D8" gives "00000042"; an invalid format string
                    // throws FormatException and falls back to plain ToString, while a null base
                    // value is returned unchanged.
                    value = ((long)value).ToString(param.Format);
                }
                catch (FormatException) {
                    value = value.ToString();
                }
            }
            return value;
        }
    }
}
