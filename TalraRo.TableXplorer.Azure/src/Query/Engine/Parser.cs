// The query tokenizer: a hand-written scanner for the symbols SelectQuery reads (the grammar table it once loaded is not in the tree).
using System;
using System.IO;
using System.Text;

namespace TalraRo.TableXplorer.Azure.Query.Engine
{
    internal enum SymbolType
    {
        NonTerminal,
        Terminal,
        WhiteSpace,
        End,
        Error
    }

    internal class Symbol
    {
        public Symbol(string name, SymbolType type)
        {
            Name = name;
            SymbolType = type;
        }

        public string Name { get; private set; }

        public SymbolType SymbolType { get; private set; }
    }

    /// <summary>
    /// The symbols of the query language: keywords, identifiers, literals, operators and punctuation.
    /// </summary>
    internal class Grammar
    {
        private static readonly string[] Keywords = { "SELECT", "TOP", "FROM", "WHERE", "AND", "OR", "NOT" };
        private static readonly string[] Operators = { "<>", "!=", "<=", ">=", "=", "<", ">", "*", ",", "$", "(", ")", "+", "-", "/" };

        public string MatchKeyword(string word)
        {
            foreach (var keyword in Keywords)
            {
                if (string.Equals(keyword, word, StringComparison.OrdinalIgnoreCase))
                {
                    return keyword;
                }
            }
            return null;
        }

        public string MatchOperator(string text, int pos)
        {
            foreach (var op in Operators)
            {
                if (string.CompareOrdinal(text, pos, op, 0, op.Length) == 0)
                {
                    return op;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Reads one token at a time; whitespace is returned as a WhiteSpace symbol and an unknown
    /// character as an Error symbol, so reading never fails.
    /// </summary>
    internal class Parser
    {
        private readonly string m_text;
        private readonly Grammar m_grammar;
        private int m_pos;
        private int m_line = 1;
        private int m_lineStart;

        public Parser(TextReader reader, Grammar grammar)
        {
            m_text = reader.ReadToEnd();
            m_grammar = grammar;
        }

        public string TokenText { get; private set; }

        public int TokenLineNumber { get; private set; }

        public int TokenLinePosition { get; private set; }

        public int TokenLength { get; private set; }

        public Symbol ReadToken()
        {
            TokenLineNumber = m_line;
            TokenLinePosition = m_pos - m_lineStart;
            int start = m_pos;
            Symbol symbol = Scan();
            TokenText = m_text.Substring(start, m_pos - start);
            TokenLength = m_pos - start;
            for (int i = start; i < m_pos; i++)
            {
                if (m_text[i] == '\n')
                {
                    m_line++;
                    m_lineStart = i + 1;
                }
            }
            return symbol;
        }

        private Symbol Scan()
        {
            if (m_pos >= m_text.Length)
            {
                return new Symbol("EOF", SymbolType.End);
            }

            char c = m_text[m_pos];
            if (char.IsWhiteSpace(c))
            {
                while (m_pos < m_text.Length && char.IsWhiteSpace(m_text[m_pos]))
                {
                    m_pos++;
                }
                return new Symbol("Whitespace", SymbolType.WhiteSpace);
            }

            if (c == '\'' || c == '"')
            {
                return ScanQuoted("StringLiteral");
            }

            if (c == '[')
            {
                int end = m_text.IndexOf(']', m_pos);
                if (end < 0)
                {
                    m_pos = m_text.Length;
                    return new Symbol("Error", SymbolType.Error);
                }
                m_pos = end + 1;
                return new Symbol("Id", SymbolType.Terminal);
            }

            if (char.IsDigit(c) || (c == '.' && m_pos + 1 < m_text.Length && char.IsDigit(m_text[m_pos + 1])))
            {
                return ScanNumber();
            }

            if (char.IsLetter(c) || c == '_')
            {
                int start = m_pos;
                while (m_pos < m_text.Length && (char.IsLetterOrDigit(m_text[m_pos]) || m_text[m_pos] == '_'))
                {
                    m_pos++;
                }
                string word = m_text.Substring(start, m_pos - start);

                // datetime'...' and guid'...' are typed literals.
                if (m_pos < m_text.Length && (m_text[m_pos] == '\'' || m_text[m_pos] == '"'))
                {
                    if (string.Equals(word, "datetime", StringComparison.OrdinalIgnoreCase))
                    {
                        return ScanQuoted("DateTimeLiteral");
                    }
                    if (string.Equals(word, "guid", StringComparison.OrdinalIgnoreCase))
                    {
                        return ScanQuoted("GuidLiteral");
                    }
                }

                string keyword = m_grammar.MatchKeyword(word);
                return new Symbol(keyword ?? "Id", SymbolType.Terminal);
            }

            string op = m_grammar.MatchOperator(m_text, m_pos);
            if (op != null)
            {
                m_pos += op.Length;
                return new Symbol(op, SymbolType.Terminal);
            }

            m_pos++;
            return new Symbol("Error", SymbolType.Error);
        }

        /// <summary>
        /// A quoted literal; a doubled quote stands for one quote inside it.
        /// </summary>
        private Symbol ScanQuoted(string name)
        {
            while (m_pos < m_text.Length && m_text[m_pos] != '\'' && m_text[m_pos] != '"')
            {
                m_pos++;
            }
            char quote = m_text[m_pos++];
            while (m_pos < m_text.Length)
            {
                if (m_text[m_pos] == quote)
                {
                    if (m_pos + 1 < m_text.Length && m_text[m_pos + 1] == quote)
                    {
                        m_pos += 2;
                        continue;
                    }
                    m_pos++;
                    return new Symbol(name, SymbolType.Terminal);
                }
                m_pos++;
            }
            return new Symbol("Error", SymbolType.Error);
        }

        private Symbol ScanNumber()
        {
            bool real = false;
            while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
            {
                m_pos++;
            }
            if (m_pos + 1 < m_text.Length && m_text[m_pos] == '.' && char.IsDigit(m_text[m_pos + 1]))
            {
                real = true;
                m_pos++;
                while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
                {
                    m_pos++;
                }
            }
            if (m_pos < m_text.Length && (m_text[m_pos] == 'e' || m_text[m_pos] == 'E'))
            {
                int save = m_pos++;
                if (m_pos < m_text.Length && (m_text[m_pos] == '+' || m_text[m_pos] == '-'))
                {
                    m_pos++;
                }
                if (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
                {
                    real = true;
                    while (m_pos < m_text.Length && char.IsDigit(m_text[m_pos]))
                    {
                        m_pos++;
                    }
                }
                else
                {
                    m_pos = save;
                }
            }
            // OData type suffixes: 10L (Int64), 1.5d / 1.5m / 1.5f.
            if (m_pos < m_text.Length && "LlDdMmFf".IndexOf(m_text[m_pos]) >= 0 && (m_pos + 1 >= m_text.Length || !char.IsLetterOrDigit(m_text[m_pos + 1])))
            {
                real |= char.ToUpperInvariant(m_text[m_pos]) != 'L';
                m_pos++;
            }
            return new Symbol(real ? "RealLiteral" : "IntegerLiteral", SymbolType.Terminal);
        }
    }
}
