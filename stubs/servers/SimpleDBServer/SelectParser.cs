// Stand-in for the Amazon SimpleDB service: the select expression grammar (output, from, where, order by, limit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace TalraRo.Stubs.SimpleDBServer
{
    public class SelectQuery
    {
        /// <summary>Asked attribute names; null for *.</summary>
        public List<string> Output { get; set; }
        public bool Count { get; set; }
        public string Domain { get; set; }
        public Func<SdbItem, bool> Where { get; set; }
        public string OrderBy { get; set; }
        public bool Descending { get; set; }
        public int? Limit { get; set; }
    }

    /// <summary>
    /// select output from domain [where expr] [order by attr [asc|desc]] [limit n].
    /// Values compare as strings (ordinal); a predicate on a multi-valued attribute holds when one value does,
    /// every(attr) when all do.
    /// </summary>
    public class SelectParser
    {
        private enum Kind { Word, Name, Value, Symbol, End }

        private struct Token
        {
            public Kind Kind;
            public string Text;
        }

        private readonly List<Token> m_tokens = new List<Token>();
        private int m_pos;

        private SelectParser(string expression)
        {
            Tokenize(expression);
        }

        public static SelectQuery Parse(string expression)
        {
            return new SelectParser(expression).ParseQuery();
        }

        private static SimpleDBException Invalid(string message)
        {
            return new SimpleDBException("InvalidQueryExpression", "The specified query expression syntax is not valid. " + message);
        }

        private void Tokenize(string s)
        {
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '`' || c == '\'' || c == '"')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= s.Length) throw Invalid("Unterminated quote.");
                        if (s[i] == c)
                        {
                            if (i + 1 < s.Length && s[i + 1] == c) { sb.Append(c); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(s[i++]);
                    }
                    m_tokens.Add(new Token { Kind = c == '`' ? Kind.Name : Kind.Value, Text = sb.ToString() });
                    continue;
                }
                if (char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '-' || c == '.')
                {
                    int start = i;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '-' || s[i] == '.')) i++;
                    m_tokens.Add(new Token { Kind = Kind.Word, Text = s.Substring(start, i - start) });
                    continue;
                }
                foreach (var op in new[] { "!=", "<>", ">=", "<=", "=", "<", ">", "(", ")", ",", "*" })
                {
                    if (string.CompareOrdinal(s, i, op, 0, op.Length) == 0)
                    {
                        m_tokens.Add(new Token { Kind = Kind.Symbol, Text = op == "<>" ? "!=" : op });
                        i += op.Length;
                        goto next;
                    }
                }
                throw Invalid("Unexpected character '" + c + "'.");
            next:;
            }
            m_tokens.Add(new Token { Kind = Kind.End, Text = "" });
        }

        private Token Peek { get { return m_tokens[m_pos]; } }

        private bool IsWord(string word, int offset = 0)
        {
            var t = m_tokens[Math.Min(m_pos + offset, m_tokens.Count - 1)];
            return t.Kind == Kind.Word && string.Equals(t.Text, word, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsSymbol(string symbol)
        {
            return Peek.Kind == Kind.Symbol && Peek.Text == symbol;
        }

        private bool Accept(string word)
        {
            if (IsWord(word) || IsSymbol(word)) { m_pos++; return true; }
            return false;
        }

        private void Expect(string word)
        {
            if (!Accept(word)) throw Invalid("Expected '" + word + "' near '" + Peek.Text + "'.");
        }

        private SelectQuery ParseQuery()
        {
            var q = new SelectQuery();
            Expect("select");
            if (Accept("*")) { }
            else if (IsWord("count") && m_tokens[m_pos + 1].Text == "(")
            {
                m_pos++; Expect("("); Expect("*"); Expect(")");
                q.Count = true;
            }
            else
            {
                q.Output = new List<string>();
                do { q.Output.Add(AttributeName()); } while (Accept(","));
            }
            Expect("from");
            if (Peek.Kind != Kind.Word && Peek.Kind != Kind.Name) throw Invalid("Domain name expected.");
            q.Domain = m_tokens[m_pos++].Text;
            if (Accept("where")) q.Where = Or();
            if (Accept("order"))
            {
                Expect("by");
                q.OrderBy = AttributeName();
                if (Accept("desc")) q.Descending = true; else Accept("asc");
            }
            if (Accept("limit"))
            {
                int limit;
                if (Peek.Kind != Kind.Word || !int.TryParse(Peek.Text, NumberStyles.None, CultureInfo.InvariantCulture, out limit) || limit < 1 || limit > 2500)
                    throw new SimpleDBException("InvalidParameterValue", "Value (" + Peek.Text + ") for parameter Limit is invalid. Value must be between 1 and 2500.");
                m_pos++;
                q.Limit = limit;
            }
            if (Peek.Kind != Kind.End) throw Invalid("Unexpected '" + Peek.Text + "'.");
            return q;
        }

        /// <summary>A name, a `quoted name` or itemName().</summary>
        private string AttributeName()
        {
            if (IsWord("itemName") && m_tokens[m_pos + 1].Text == "(")
            {
                m_pos++; Expect("("); Expect(")");
                return "itemName()";
            }
            if (Peek.Kind == Kind.Word || Peek.Kind == Kind.Name) return m_tokens[m_pos++].Text;
            throw Invalid("Attribute name expected near '" + Peek.Text + "'.");
        }

        private string Value()
        {
            if (Peek.Kind != Kind.Value) throw Invalid("Quoted value expected near '" + Peek.Text + "'.");
            return m_tokens[m_pos++].Text;
        }

        private Func<SdbItem, bool> Or()
        {
            var left = And();
            while (Accept("or"))
            {
                var l = left; var r = And();
                left = x => l(x) || r(x);
            }
            return left;
        }

        private Func<SdbItem, bool> And()
        {
            var left = Not();
            while (Accept("and") || Accept("intersection"))
            {
                var l = left; var r = Not();
                left = x => l(x) && r(x);
            }
            return left;
        }

        private Func<SdbItem, bool> Not()
        {
            if (Accept("not"))
            {
                var inner = Not();
                return x => !inner(x);
            }
            if (Accept("("))
            {
                var inner = Or();
                Expect(")");
                return inner;
            }
            return Predicate();
        }

        private Func<SdbItem, bool> Predicate()
        {
            bool every = false;
            string name;
            if (IsWord("every") && m_tokens[m_pos + 1].Text == "(")
            {
                m_pos++; Expect("(");
                name = AttributeName();
                Expect(")");
                every = true;
            }
            else
            {
                name = AttributeName();
            }
            Func<SdbItem, IList<string>> values = x => name == "itemName()" ? new[] { x.Name } : x.Values(name);
            if (Accept("is"))
            {
                bool not = Accept("not");
                Expect("null");
                return x => (values(x).Count == 0) != not;
            }
            Func<string, bool> test;
            if (IsWord("not") && IsWord("like", 1))
            {
                m_pos += 2;
                var regex = Like(Value());
                test = v => !regex.IsMatch(v);
            }
            else if (Accept("like"))
            {
                var regex = Like(Value());
                test = v => regex.IsMatch(v);
            }
            else if (Accept("between"))
            {
                var low = Value();
                Expect("and");
                var high = Value();
                test = v => string.CompareOrdinal(v, low) >= 0 && string.CompareOrdinal(v, high) <= 0;
            }
            else if (Accept("in"))
            {
                Expect("(");
                var set = new List<string>();
                do { set.Add(Value()); } while (Accept(","));
                Expect(")");
                test = v => set.Contains(v);
            }
            else if (Peek.Kind == Kind.Symbol && new[] { "=", "!=", ">", ">=", "<", "<=" }.Contains(Peek.Text))
            {
                var op = m_tokens[m_pos++].Text;
                var value = Value();
                switch (op)
                {
                    case "=": test = v => v == value; break;
                    case "!=": test = v => v != value; break;
                    case ">": test = v => string.CompareOrdinal(v, value) > 0; break;
                    case ">=": test = v => string.CompareOrdinal(v, value) >= 0; break;
                    case "<": test = v => string.CompareOrdinal(v, value) < 0; break;
                    default: test = v => string.CompareOrdinal(v, value) <= 0; break;
                }
            }
            else
            {
                throw Invalid("Comparison operator expected near '" + Peek.Text + "'.");
            }
            if (every) return x => values(x).Count > 0 && values(x).All(test);
            return x => values(x).Any(test);
        }

        /// <summary>% matches any run of characters; \% and \\ are literal.</summary>
        private static Regex Like(string pattern)
        {
            var sb = new StringBuilder("^");
            for (int i = 0; i < pattern.Length; i++)
            {
                if (pattern[i] == '\\' && i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString()));
                else if (pattern[i] == '%') sb.Append(".*");
                else sb.Append(Regex.Escape(pattern[i].ToString()));
            }
            return new Regex(sb.Append("$").ToString(), RegexOptions.Singleline);
        }
    }
}
