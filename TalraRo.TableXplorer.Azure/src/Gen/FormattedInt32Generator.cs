/*
 * Generator for string properties that takes each Int32 from the base generator and turns it into
 * text using the configured format.
 */
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Gen
{
    [GeneratorDescription(
        Guid = "{4E4D559B-3CFD-4619-AAE0-320F30BF3B23}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "FormattedInt32GeneratorName",
        ParametersType = typeof(FormattedInt32GeneratorParameters))
    ]
    internal class FormattedInt32Generator : Int32Generator
    {
        public override object Next()
        {
            object result = base.Next();

            // A null from the base generator is returned unchanged, without formatting.
            if (result != null)
            {
                var p = Parameters.As<FormattedInt32GeneratorParameters>();

                try
                {
                    result = ((int)result).ToString(p.Format);
                }
                catch (System.FormatException)
                {
                    // An invalid format string falls back to plain ToString, so generation goes on
                    // instead of throwing.
                    result = result.ToString();
                }
            }

            return result;
        }
    }
}
