/*
 * Turns each Int64 value from the base generator into a string using the Format parameter, passing
 * null through when the base parameters are invalid.
 */
using System;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen {
    [GeneratorDescription(
        Guid = "{6D62FC49-1001-41a2-8C6C-29EFB3884C63}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "FormattedInt64GeneratorName",
        ParametersType = typeof(FormattedInt64GeneratorParameters))]
    class FormattedInt64Generator : Int64Generator {

        public override object Next() {
            var value = base.Next();
            if (value != null) {
                var p = Parameters.As<FormattedInt64GeneratorParameters>();
                try {
                    value = ((long)value).ToString(p.Format);
                } catch (FormatException) {
                    value = value.ToString();
                }
            }
            return value;
        }
    }
}
