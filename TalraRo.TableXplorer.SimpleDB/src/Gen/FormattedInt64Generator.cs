/*
 * Produces the next value of the base 64-bit integer sequence and reformats it in the current
 * culture, using the format string from its parameters.
 */
using System;
using System.Globalization;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    /// <summary>
    /// A generator class that creates formatted 64-bit integers of successively greater values.
    /// </summary>
    [GeneratorDescription(Guid = "{6D62FC49-1001-41a2-8C6C-29EFB3884C63}", ResourceName = "FormattedInt64GeneratorName", ParametersType = typeof(FormattedInt64GeneratorParameters))]
    internal class FormattedInt64Generator : Int64Generator
    {
        public override string Next()
        {
            string text = base.Next();

            if (text != null)
            {
                var p = Parameters.As<FormattedInt64GeneratorParameters>();

                try
                {
                    // A FormatException from the text or the format string leaves the base text
                    // unchanged; otherwise a format of N0 turns 1234567 into 1,234,567 in an
                    // English culture.
                    text = long.Parse(text).ToString(p.Format, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                }
            }

            return text;
        }
    }
}
