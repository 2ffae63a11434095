/*
 * Adds a MaxLength setting to generator settings for the generators that produce text of varying
 * length.
 */
namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal abstract class VariableLengthGeneratorParameters : GeneratorParameters
    {
        /// <summary>
        /// 8 * 1024 is 8192 characters.
        /// </summary>
        private const int DefaultMaxLength = 8 * 1024;

        private int m_maxLength;

        public int MaxLength { get { return this.m_maxLength; } set { if (this.m_maxLength != value) { this.m_maxLength = value; this.NotifyPropertyChanged(); } } }

        public VariableLengthGeneratorParameters()
        {
            this.MaxLength = DefaultMaxLength;
        }
    }
}
