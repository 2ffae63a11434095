/*
 * Int64 range settings plus a .NET numeric format string, so generated longs can be rendered as
 * padded text.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class FormattedInt64GeneratorParameters : Int64GeneratorParameters
    {
        /// <summary>
        /// Decimal padded to nineteen digits, e.g. 42 becomes seventeen zeros then "42";
        /// long.MaxValue also has nineteen digits.
        /// </summary>
        private const string DefaultFormat = "D19";

        private string m_format;

        public string Format { get { return this.m_format; } set { if (false == string.Equals(this.m_format, value, StringComparison.CurrentCulture)) { this.m_format = value; this.NotifyPropertyChanged(); } } }

        /// <summary>
        /// The base constructor runs first, so Low 1 and High 9999999999 are already set when
        /// Format is assigned.
        /// </summary>
        public FormattedInt64GeneratorParameters()
        {
            this.Format = DefaultFormat;
        }

        public override Type GetDesignerType()
        {
            return typeof(FormattedInt64Designer);
        }

        public override Type GetGeneratorType()
        {
            return typeof(FormattedInt64Generator);
        }
    }
}
