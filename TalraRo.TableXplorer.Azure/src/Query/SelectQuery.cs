/*
 * Turns the query text a user types into a top count, a column list, a table name and a filter
 * string. Parse first tries the SQL-like form SELECT [TOP n] columns FROM table [WHERE ...]
 * through a chain of methods that share one TokenReader, each one reading its part and calling the
 * next. The WHERE part is rewritten into OData-style operators such as eq and ne. If the first
 * token is not SELECT, the text is read as '&'-separated options ($top=, $select=, $filter=) or as
 * a bare filter. Errors in the SQL form raise ParseException, and errors in the option form raise
 * ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalraRo.TableXplorer.Azure.Query.Engine;
using TalraRo.TableXplorer.Azure.Properties;
using System.Globalization;

namespace TalraRo.TableXplorer.Azure.Query
{
    internal class SelectQuery : QueryBase
    {
        public int? TopRows { get; private set; }
        public List<string> Columns { get; private set; }
        public string Where { get; private set; }

        /// <summary>
        /// Copies the token's line, position and length into the exception so the error can be
        /// located; when input has ended there is no token, and only the message is set. It always
        /// throws.
        /// </summary>
        private void ThrowParseException(string message, QueryToken token = null)
        {
            var ex = new ParseException(message);
            if (token != null)
            {
                ex.LineNumber = token.LineNumber;
                ex.LinePosition = token.LinePosition;
                ex.TokenLength = token.Length;
            }
            throw ex;
        }

        public static SelectQuery Parse(string query)
        {
            var reader = TokenReader.Parse(query);
            var tableQuery = new SelectQuery();
            var isValid = tableQuery.Parse(reader);

            // Option form, for example "$top=10&$select=A,B&$filter=A eq 1", which gives TopRows
            // 10, Columns [A, B] and Where "A eq 1". Each option may appear at most once, and an
            // empty query leaves every property null.
            if (!isValid)
            {
                var terms = query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);

                if (terms.Length > 0)
                {
                    var topTerms = terms.Where(x => x.StartsWith("$top=", StringComparison.OrdinalIgnoreCase)).ToList();

                    if (topTerms.Count > 1)
                    {
                        throw new ApplicationException(Error.InvalidQueryExpression);
                    }

                    if (topTerms.Count > 0)
                    {
                        var top = topTerms[0].Substring("$top=".Length);

                        // An empty "$top=" leaves TopRows null, and a value that is not an int
                        // throws.
                        if (!string.IsNullOrEmpty(top))
                        {
                            int topRows;

                            if (!int.TryParse(top, out topRows))
                            {
                                throw new ApplicationException(Error.InvalidQueryExpression);
                            }

                            tableQuery.TopRows = topRows;
                        }
                    }

                    var columnsTerms = terms.Where(x => x.StartsWith("$select=", StringComparison.OrdinalIgnoreCase)).ToList();

                    if (columnsTerms.Count > 1)
                    {
                        throw new ApplicationException(Error.InvalidQueryExpression);
                    }

                    if (columnsTerms.Count > 0)
                    {
                        // Commas may be plain or URL-encoded as %2C, names are trimmed and empty
                        // entries dropped, so "$select=A%2C B," gives [A, B].
                        tableQuery.Columns = columnsTerms[0].Substring("$select=".Length).Split(new[] { ",", "%2C" }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToList();
                    }

                    var filterTerms = terms.Where(x => x.StartsWith("$filter=", StringComparison.OrdinalIgnoreCase)).ToList();

                    if (filterTerms.Count > 1)
                    {
                        throw new ApplicationException(Error.InvalidQueryExpression);
                    }

                    if (filterTerms.Count > 0)
                    {
                        tableQuery.Where = filterTerms[0].Substring("$filter=".Length);
                    }
                    else if (!terms[0].StartsWith("$", StringComparison.Ordinal))
                    {
                        // Without $filter, a first term that does not begin with '$' is taken as
                        // the filter itself, so "PartitionKey eq 'x'&$top=5" gives that Where and
                        // TopRows 5.
                        tableQuery.Where = terms[0];
                    }
                    else if (!terms[0].StartsWith("$top=", StringComparison.OrdinalIgnoreCase) && !terms[0].StartsWith("$select=", StringComparison.OrdinalIgnoreCase))
                    {
                        // A first term that is a '$' word other than $top or $select is rejected;
                        // a later term that matches none of the three options is ignored.
                        throw new ApplicationException(Error.InvalidQueryExpression);
                    }
                }
            }

            return tableQuery;
        }

        private bool Parse(TokenReader reader)
        {
            var token = reader.Read();
            // A false result sends Parse to the option form; once SELECT has been read, every
            // syntax error throws instead.
            if (token == null || token.SymbolType != SymbolType.Terminal || !token.NameEquals("SELECT"))
            {
                return false;
            }

            ParseSelect(reader);
            return true;
        }

        private void ParseSelect(TokenReader reader)
        {
            var token = reader.Read();

            // A missing or non-terminal token after SELECT is reported as a missing TOP.
            if (token != null && token.SymbolType == SymbolType.Terminal)
            {
                if (token.NameEquals("TOP"))
                {
                    ParseTop(reader);
                }
                else
                {
                    // Undo puts the token back so that ParseColumns reads it as the first column
                    // or '*'.
                    reader.Undo();
                    ParseColumns(reader);
                }
            }
            else
            {
                ThrowParseException(Error.TopExpected, token);
            }
        }

        private void ParseTop(TokenReader reader)
        {
            var token = reader.Read();

            int top;
            // TOP must be followed by an integer literal that fits in an int before the columns
            // are read.
            if (token != null && token.NameEquals("IntegerLiteral") && int.TryParse(token.Text, out top))
            {
                TopRows = top;
                ParseColumns(reader);
            }
            else
            {
                ThrowParseException(Error.TopNumberExpected, token);
            }
        }

        private void ParseColumns(TokenReader reader)
        {
            var token = reader.Read();

            if (token == null)
            {
                ThrowParseException(Error.ListOfColumnsExpected);
            }

            // Accepts either '*', which leaves Columns null, or a comma-separated list of
            // identifiers; "A, [B] FROM" gives [A, B]. After a column, only ',' or FROM may
            // follow, and FROM is put back for the check below.
            while (true)
            {
                if (token.NameEquals("*"))
                {
                    break;
                }

                if (token.NameEquals("Id"))
                {
                    if (Columns == null)
                    {
                        Columns = new List<string>();
                    }
                    var text = token.Text;
                    // Surrounding square brackets are stripped, so [Row Key] is stored as Row Key.
                    Columns.Add(text.TrimStart('[').TrimEnd(']'));

                    token = reader.Read();

                    if (token != null)
                    {
                        if (token.NameEquals(","))
                        {
                            token = reader.Read();
                            if (token == null)
                            {
                                ThrowParseException(Error.ListOfColumnsExpected);
                            }
                            continue;
                        }

                        if (token.NameEquals("FROM"))
                        {
                            reader.Undo();
                            break;
                        }
                    }
                    // Reached when the token after a column is neither ',' nor FROM, or when input
                    // ends.
                    ThrowParseException(Error.FromExpected, token);
                }
                else
                {
                    ThrowParseException(Error.ListOfColumnsExpected, token);
                }
            }

            // FROM is read here in both cases: after '*' it has not been checked yet, and after a
            // list Undo has put it back.
            token = reader.Read();
            if (token == null || !token.NameEquals("FROM"))
            {
                ThrowParseException(Error.FromExpected, token);
            }

            ParseFrom(reader);
        }

        private void ParseFrom(TokenReader reader)
        {
            var token = reader.Read();

            bool isReference = false;

            // A '$' before the name is kept on Table, so "$[T]" gives "$T".
            if (token != null && token.SymbolType == SymbolType.Terminal && token.NameEquals("$"))
            {
                isReference = true;
                token = reader.Read();
            }

            if (token == null || !token.NameEquals("Id"))
            {
                ThrowParseException(Error.TableNameExpected, token);
            }

            var text = token.Text;
            Table = text.TrimStart('[').TrimEnd(']');

            if (isReference)
            {
                Table = '$' + Table;
            }

            // After the table name only WHERE or the end of input may follow.
            token = reader.Read();
            if (token != null)
            {
                if (!token.NameEquals("WHERE"))
                {
                    ThrowParseException(Error.WhereExpected, token);
                }
                else
                {
                    ParseWhere(reader);
                }
            }
        }

        private static bool IsWordChar(char c)
        {
            // Between two word characters ParseWhere inserts a space, so that names, values and
            // keywords stay apart.
            return char.IsLetterOrDigit(c) || c == '_' || c == '\'' || c == '"';
        }

        private void ParseWhere(TokenReader reader)
        {
            var token = reader.Read();

            // An empty WHERE clause throws without a position.
            if (token == null)
            {
                ThrowParseException(Error.FilterDefinitionExpected);
            }

            // Tokens are appended in order, with comparison operators turned into OData words and
            // literals normalised, so "A = 1 AND B <> 'x'" becomes "A eq 1 and B ne 'x'". The
            // operators bring their own spaces, so no extra space is added next to them.
            var sb = new StringBuilder();
            while (token != null)
            {
                // Whitespace is not read: a word or value kept as typed (eq, not, a name) stands
                // apart from the word or value before it.
                if (sb.Length > 0 && !string.IsNullOrEmpty(token.Text) && IsWordChar(sb[sb.Length - 1]) && IsWordChar(token.Text[0]) &&
                    !token.TextEquals("AND") && !token.TextEquals("OR"))
                {
                    sb.Append(' ');
                }
                if (token.NameEquals("StringLiteral"))
                {
                    var text = token.Text;
                    if (text != null)
                    {
                        // Either quote style is accepted, and the output always uses single
                        // quotes, so "x" becomes 'x'.
                        text = text.Trim('\'', '"');
                    }
                    sb.Append('\'').Append(text).Append('\'');
                }
                else if (token.NameEquals("IntegerLiteral") || token.NameEquals("RealLiteral"))
                {
                    sb.Append(token.Text);
                }
                else if (token.NameEquals("DateTimeLiteral"))
                {
                    var text = token.Text;
                    if (text != null && text.StartsWith("datetime", StringComparison.OrdinalIgnoreCase))
                    {
                        text = text.Substring("datetime".Length).Trim('\'', '"');
                        DateTime result;
                        // The value is read with invariant culture, taken as UTC when no zone is
                        // given and converted to UTC. It is then written in the fixed form
                        // datetime'yyyy-MM-ddTHH:mm:ssZ', which drops fractions of a second.
                        if (!DateTime.TryParse(text, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
                        {
                            ThrowParseException(Error.InvalidDateTimeValue1, token);
                        }
                        sb.Append("datetime").Append('\'').Append(result.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'")).Append('\'');
                    }
                    else
                    {
                        // A literal without the datetime prefix is copied as it is.
                        sb.Append(text);
                    }
                }
                else if (token.NameEquals("GuidLiteral"))
                {
                    var text = token.Text;
                    if (text != null && text.StartsWith("guid", StringComparison.OrdinalIgnoreCase))
                    {
                        text = text.Substring("guid".Length).Trim('\'', '"');
                        Guid result;
                        if (!Guid.TryParse(text, out result))
                        {
                            ThrowParseException(Error.InvalidGuidValue1, token);
                        }
                        // Any form that Guid.TryParse accepts is written back in the hyphenated
                        // "D" form inside guid'...'.
                        sb.Append("guid").Append('\'').Append(result.ToString("D")).Append('\'');
                    }
                    else
                    {
                        sb.Append(text);
                    }
                }
                else if (token.TextEquals("AND"))
                {
                    sb.Append(" and ");
                }
                else if (token.TextEquals("OR"))
                {
                    sb.Append(" or ");
                }
                else if (token.TextEquals("="))
                {
                    sb.Append(" eq ");
                }
                else if (token.TextEquals("<>") || token.TextEquals("!="))
                {
                    sb.Append(" ne ");
                }
                else if (token.TextEquals(">"))
                {
                    sb.Append(" gt ");
                }
                else if (token.TextEquals(">="))
                {
                    sb.Append(" ge ");
                }
                else if (token.TextEquals("<"))
                {
                    sb.Append(" lt ");
                }
                else if (token.TextEquals("<="))
                {
                    sb.Append(" le ");
                }
                else
                {
                    // Names, parentheses and every other token are copied unchanged.
                    sb.Append(token.Text);
                }
                token = reader.Read();
            }

            Where = sb.ToString();
            // One outer pair of parentheses is removed, so "(A eq 1)" becomes "A eq 1". The pair
            // is removed only when the first parenthesis closes at the last character, so
            // "(a) and (b)" is kept as it is.
            if (Where.StartsWith("(", StringComparison.Ordinal) && Where.EndsWith(")", StringComparison.Ordinal) && HasOuterParentheses(Where))
            {
                Where = Where.Substring(1, Where.Length - 2);
            }
        }

        private static bool HasOuterParentheses(string text)
        {
            // Counts depth while skipping text inside single quotes, and returns false as soon as
            // depth reaches zero before the last character. For "(a) and (b)" depth is 0 at index
            // 2, which gives false; for "(a and (b))" it first reaches 0 at the end, which gives
            // true.
            var depth = 0;
            var inQuote = false;
            for (var i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (c == '\'')
                {
                    inQuote = !inQuote;
                }
                else if (!inQuote && c == '(')
                {
                    depth++;
                }
                else if (!inQuote && c == ')')
                {
                    depth--;
                    if (depth == 0 && i < text.Length - 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

    }
}
