/*
 * Settings for the regexp generator: the pattern text plus the inherited MaxLength.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class RegexpGeneratorParameters : VariableLengthGeneratorParameters
    {
        /// <summary>
        /// One to 255 characters, each a letter, digit or underscore.
        /// </summary>
        private const string DefaultExpression = "[A-Za-z0-9_]{1,255}";

        private string m_expression;

        public string Expression { get { return this.m_expression; } set { if (false == string.Equals(this.m_expression, value, StringComparison.CurrentCulture)) { this.m_expression = value; this.NotifyPropertyChanged(); } } }

        public RegexpGeneratorParameters()
        {
            this.Expression = DefaultExpression;
        }

        public override Type GetGeneratorType()
        {
            return typeof(RegexpGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(RegexpDesigner);
        }
    }
}
