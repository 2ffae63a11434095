/*
 * Tokenizes a query once with Grammar and Parser into a list of QueryTokens, dropping whitespace.
 * It then hands the tokens out in order through a cursor that Undo moves back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TalraRo.TableXplorer.Azure.Query.Engine;


namespace TalraRo.TableXplorer.Azure.Query {
    internal class TokenReader {
        private int m_pos;
        private readonly List<QueryToken> m_tokens;

        public TokenReader() {
            m_tokens = new List<QueryToken>();
        }

        public static TokenReader Parse(string query) {
            // An empty query also throws ArgumentNullException.
            if (string.IsNullOrEmpty(query))
                throw new ArgumentNullException("query");
            {
                var grammar = new Grammar();
                var parser = new Parser(new StringReader(query), grammar);

                var reader = new TokenReader();

                while (true) {
                    var symbol = parser.ReadToken();
                    // Stops at the End symbol or when the parser yields nothing.
                    if (symbol == null || symbol.SymbolType == SymbolType.End)
                        break;
                    if (symbol.SymbolType == SymbolType.WhiteSpace)
                        continue;

                    reader.AddToken(new QueryToken(symbol) {
                        Text = parser.TokenText,
                        LineNumber = parser.TokenLineNumber,
                        LinePosition = parser.TokenLinePosition,
                        Length = parser.TokenLength
                    });
                }

                return reader;
            }
        }

        private void AddToken(QueryToken token) {
            m_tokens.Add(token);
        }

        public void Undo() {
            // An Undo at the start stays at the first token.
            if (--m_pos < 0)
                m_pos = 0;
        }

        public QueryToken Read() {
            // At the end, Read returns null without advancing, so an Undo after that null steps
            // back onto the last token. With tokens a and b, reads give a, b, null, and after an
            // Undo the next read gives b again.
            return m_pos == m_tokens.Count ? null : m_tokens[m_pos++];
        }
    }
}
