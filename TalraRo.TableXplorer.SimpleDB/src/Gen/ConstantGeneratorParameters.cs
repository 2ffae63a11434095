/*
 * Holds the constant generator's single setting, Value, which defaults to "1", and maps to the
 * constant generator and designer types.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class ConstantGeneratorParameters : GeneratorParameters
    {
        private string m_value;

        /// <summary>
        /// Compared with the current culture; only text that compares unequal is stored and raises
        /// PropertyChanged, so reassigning the same string is silent.
        /// </summary>
        public string Value { get { return this.m_value; } set { if (false == string.Equals(this.m_value, value, StringComparison.CurrentCulture)) { this.m_value = value; this.NotifyPropertyChanged(); } } }

        public ConstantGeneratorParameters()
        {
            this.Value = "1";
        }

        public override Type GetGeneratorType()
        {
            return typeof(ConstantGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(ConstantDesigner);
        }
    }
}
