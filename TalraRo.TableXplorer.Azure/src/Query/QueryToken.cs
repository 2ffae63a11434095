/*
 * A token in a query. It wraps a required Symbol, exposing its name and type, and records where
 * the token was found, its length and its text.
 */
namespace TalraRo.TableXplorer.Azure.Query
{
    using System;
    using TalraRo.TableXplorer.Azure.Query.Engine;

    class QueryToken
    {
        public QueryToken(Symbol symbol)
        {
            // Rejecting null here lets Name and SymbolType read the symbol without their own
            // checks.
            if (symbol == null)
            {
                throw new ArgumentNullException("symbol");
            }

            this.Symbol = symbol;
        }

        public Symbol Symbol { get; private set; }

        public int LineNumber { get; set; }

        public int LinePosition { get; set; }
        
        public int Length { get; set; }

        public string Text { get; set; }

        public string Name { get { return this.Symbol.Name; } }
        
        public SymbolType SymbolType { get { return this.Symbol.SymbolType; } }

        public bool NameEquals(string name)
        {
            // The comparison is ordinal and ignores case, so it does not depend on culture. A null
            // on both sides counts as equal.
            return string.Equals(this.Name, name, StringComparison.OrdinalIgnoreCase);
        }

        public bool TextEquals(string text)
        {
            return string.Equals(this.Text, text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
