/*
 * Produces the same integers as its base generator but returns them as strings formatted with the
 * user's numeric format string, so it serves string properties instead of numeric ones.
 */
using System;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen
{
    [GeneratorDescription(
        Guid = "{4E4D559B-3CFD-4619-AAE0-320F30BF3B23}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "FormattedInt32GeneratorName",
        ParametersType = typeof(FormattedInt32GeneratorParameters)
    )]
    class FormattedInt32Generator : Int32Generator
    {
        public override object Next()
        {
            var val = base.Next();
            if (val != null)
            {
                var @params = Parameters.As<FormattedInt32GeneratorParameters>();
                try
                {
                    // For example, 42 with format D5 becomes 00042; a format string that ToString
                    // rejects throws FormatException, and the plain digits are used instead.
                    val = ((int)val).ToString(@params.Format);
                }
                catch (FormatException)
                {
                    val = val.ToString(); //fallback
                }
            }
            return val;
        }
    }
}
