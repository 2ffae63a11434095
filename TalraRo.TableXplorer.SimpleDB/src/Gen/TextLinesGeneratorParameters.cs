/*
 * Settings for the text-lines generator: a file name plus the inherited sequential flag and seed.
 */
using System;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class TextLinesGeneratorParameters : SeqGeneratorParameters
    {
        private string m_fileName;

        /// <summary>
        /// Compared ignoring case, so a change only in letter case is neither stored nor reported.
        /// </summary>
        public string FileName { get { return this.m_fileName; } set { if (false == string.Equals(this.m_fileName, value, StringComparison.CurrentCultureIgnoreCase)) { this.m_fileName = value; this.NotifyPropertyChanged(); } } }

        public override Type GetGeneratorType()
        {
            return typeof(TextLinesGenerator);
        }

        public override Type GetDesignerType()
        {
            return typeof(TextLinesDesigner);
        }
    }
}
