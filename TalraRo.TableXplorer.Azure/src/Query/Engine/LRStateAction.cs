/*
 * Holds an index, a Symbol, an LRAction and an integer value, all set once in the constructor and
 * exposed through read-only properties.
 */
using System;

namespace TalraRo.TableXplorer.Azure.Query.Engine
{
    internal class LRStateAction
    {
        private int m_index;
        private Symbol m_symbol;
        private LRAction m_action;
        /// <summary>
        /// Unlike the other fields this one is internal, so code in the same assembly can change it
        /// after construction even though Value has no setter.
        /// </summary>
        internal int m_value;

        public LRStateAction(int index, Symbol symbol, LRAction action, int value)
        {
            m_index = index;
            m_symbol = symbol;
            m_action = action;
            m_value = value;
        }
        public int Index
        {
            get { return m_index; }
        }

        public Symbol Symbol
        {
            get { return m_symbol; }
        }

        public LRAction Action
        {
            get { return m_action; }
        }

        public int Value
        {
            get { return m_value; }
        }
    }
}
