/*
 * Int32 range settings plus a .NET numeric format string, so generated integers can be rendered as
 * padded text.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class FormattedInt32GeneratorParameters : Int32GeneratorParameters
    {
        /// <summary>
        /// Decimal padded with zeros to ten digits, e.g. 42 becomes "0000000042".
        /// </summary>
        private const string DefaultFormat = "D10";

        private string m_format;

        public string Format { get { return this.m_format; } set { if (false == string.Equals(this.m_format, value, StringComparison.CurrentCulture)) { this.m_format = value; this.NotifyPropertyChanged(); } } }

        /// <summary>
        /// The base constructor runs first, so Low 1 and High 9999999 are already set when Format
        /// is assigned.
        /// </summary>
        public FormattedInt32GeneratorParameters()
        {
            this.Format = DefaultFormat;
        }

        public override Type GetDesignerType()
        {
            return typeof(FormattedInt32Designer);
        }

        public override Type GetGeneratorType()
        {
            return typeof(FormattedInt32Generator);
        }
    }
}
