/*
 * Adds the IsSequential flag, false by default, to the generator settings base; it notifies only
 * on change.
 */
namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal abstract class SeqGeneratorParameters : GeneratorParameters
    {
        private bool m_isSequential;

        public bool IsSequential { get { return this.m_isSequential; } set { if (this.m_isSequential != value) { this.m_isSequential = value; this.NotifyPropertyChanged(); } } }
    }
}
