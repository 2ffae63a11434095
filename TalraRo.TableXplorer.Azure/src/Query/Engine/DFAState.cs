/*
 * One state of a deterministic finite automaton in the query engine, holding its index, accept
 * symbol and transition map.
 */
namespace TalraRo.TableXplorer.Azure.Query.Engine {
    internal class DfaState {
        private int m_index;
        internal Symbol m_acceptSymbol;
        /// <summary>
        /// The internal fields let engine code read the transitions directly, since only the index
        /// and accept symbol have properties.
        /// </summary>
        internal ObjectMap m_transitionVector;

        public DfaState(int index, Symbol acceptSymbol, ObjectMap transitionVector) {
            m_index = index;
            m_acceptSymbol = acceptSymbol;
            m_transitionVector = transitionVector;
        }

        public int Index {
            get { return m_index; }
        }

        public Symbol AcceptSymbol {
            get { return m_acceptSymbol; }
        }
    }
}
