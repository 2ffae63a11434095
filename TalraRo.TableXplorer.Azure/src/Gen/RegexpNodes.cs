using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.Gen
{
    /// <summary>
    /// Base Regexp node
    /// </summary>
    class RegexpNodeBase
    {
        /// <summary>
        /// '{' opens a repeat count. Reserved characters cannot appear bare in an expression or a
        /// set and must be written with a backslash, e.g. \$ for a literal dollar sign.
        /// </summary>
        protected static readonly char[] QuantifierChars = new[] { '*', '+', '?', '{' };
        protected static readonly char[] ReservedChars = QuantifierChars.Concat(new[] { '}', '$' }).ToArray();
        /// <summary>
        /// Upper limit for open-ended repeats: {n,} and larger maxima are capped here, and * or +
        /// produce at most this many copies.
        /// </summary>
        protected static readonly int RepeatMax = short.MaxValue;

        public RegexpQuantifier Quantifier { get; set; }
        public int MinQuantity { get; set; }
        public int MaxQuantity { get; set; }
        public IList<RegexpNodeBase> Nodes { get; set; }

        #region Parsing

        static bool IsHexDigit(char ch)
        {
            return char.IsDigit(ch) || (ch >= 'A' && ch <= 'F') || (ch >= 'a' && ch <= 'f');
        }

        static char ParseEscaped(RegexpStringReader reader)
        {
            // A backslash at the end of the text is an error.
            if (reader.Peek() <= 0)
                throw new ApplicationException(Error.RegexpInvalidEscapeSequence);

            if (reader.Peek() == 'x' || reader.Peek() == 'u')
            {
                var isUnicode = reader.Read() == 'u';
                var tmp = new char[isUnicode ? 4 : 2];
                if (reader.Read(tmp) < tmp.Length)
                    throw new ApplicationException(Error.RegexpUnexpectedEndOfString);
                for (var i = 0; i < tmp.Length; i++)
                { 
                    if (!IsHexDigit(tmp[i]))
                        throw new ApplicationException(string.Format(Error.RegexpWrongHexCharFormat, reader.Position - tmp.Length));
                }
                return Convert.ToChar(Convert.ToInt32(new string(tmp), 16));
            }
            return Convert.ToChar(reader.Read());            
        }
        
        static string GetNumber(RegexpStringReader reader)
        {
            var sb = new StringBuilder();
            while (reader.Peek() >= 0 && char.IsDigit(Convert.ToChar(reader.Peek())))
                sb.Append(Convert.ToChar(reader.Read()));
            return sb.ToString();
        }

        static void EatWhitespaces(RegexpStringReader reader)
        {
            while (reader.Peek() >= 0 && char.IsWhiteSpace(Convert.ToChar(reader.Peek())))
                reader.Read();
        }

        /// <summary>
        /// An empty digit run returns the given default, so {,5} has minimum 0 and {3,} has maximum
        /// RepeatMax. A run too long for an int returns -1, which callers reject.
        /// </summary>
        static int GetQuantifierNumber(RegexpStringReader reader, int value)
        {
            var tmp = GetNumber(reader);
            int res;
            if (tmp.Length == 0)
                return value;
            return int.TryParse(tmp, NumberStyles.None, NumberFormatInfo.InvariantInfo, out res) ? res : -1;
        }

        /// <summary>
        /// Leaves the reader untouched when no quantifier follows. Accepts *, +, ?, {n}, {n,}, {,m}
        /// and {n,m}, with whitespace allowed inside the braces.
        /// </summary>
        static void ParseQuantifier(RegexpStringReader reader, RegexpNodeBase node)
        {
            if (reader.Peek() < 0)
                return;

            var ch = Convert.ToChar(reader.Peek());
            if (!QuantifierChars.Contains(ch))
                return;
            reader.Read();

            if (ch == '*')
            {
                node.Quantifier = RegexpQuantifier.ZeroOrMore;
                return;
            }
            if (ch == '+')
            {
                node.Quantifier = RegexpQuantifier.OneOrMore;
                return;
            }
            if (ch == '?')
            {
                node.Quantifier = RegexpQuantifier.IncludeOrNot;
                return;
            }

            EatWhitespaces(reader);
            node.MinQuantity = GetQuantifierNumber(reader, 0);
            if (node.MinQuantity < 0)
                throw new ApplicationException(Error.RegexpInvalidQuantifierValues);
            
            EatWhitespaces(reader);
            if (reader.Peek() == '}')
            {
                reader.Read();
                node.MaxQuantity = node.MinQuantity;
            }
            else 
            if (reader.Peek() == ',')
            {
                reader.Read();
                EatWhitespaces(reader);
                node.MaxQuantity = GetQuantifierNumber(reader, RepeatMax);
                if (node.MaxQuantity < 0)
                    throw new ApplicationException(Error.RegexpInvalidQuantifierValues);
                // The upper bound is capped before the min/max check: {2,99999} becomes {2,32767},
                // while {40000,99999} is rejected.
                if (node.MaxQuantity > RepeatMax)
                    node.MaxQuantity = RepeatMax;
                if (node.MinQuantity > node.MaxQuantity)
                    throw new ApplicationException(Error.RegexpInvalidQuantifierValues);
                EatWhitespaces(reader);
                if (reader.Read() != '}')
                    throw new ApplicationException(Error.RegexpClosingCurlyBraceExpected);
            }
            else
                throw new ApplicationException(Error.RegexpInvalidQuantifierDefn);
            node.Quantifier = RegexpQuantifier.Repeat;
        }

        /// <summary>
        /// Called after '['. Whitespace between members is skipped, so a space must be escaped,
        /// e.g. \x20. Each character becomes its own child, so duplicates weight the choice: [aab]
        /// yields 'a' two times in three.
        /// </summary>
        static void ParseSet(RegexpStringReader reader, RegexpNodeBase node)
        {
            var sb = new StringBuilder();
            var escaped = new HashSet<int>();
            while (true)
            {
                EatWhitespaces(reader);
                if (reader.Peek() < 0)
                    throw new ApplicationException(Error.RegexpInvalidSetDefn);
                var ch = Convert.ToChar(reader.Read());
                if (ch == ']')
                    break;
                if (ReservedChars.Contains(ch))
                    throw new ApplicationException(string.Format(Error.RegexpInvalidUseOfReservedCharacter, ch));
                if (ch == '\\')
                {
                    ch = ParseEscaped(reader);
                    escaped.Add(sb.Length);
                }
                sb.Append(ch);
            }
            var set = sb.ToString();
            if (set.Length == 0)
                throw new ApplicationException(Error.RegexpInvalidSetDefn);

            // Ranges are found after escapes are resolved; an escaped '-' is literal. A '-' at the
            // start is literal, one at the end is an error, and a-c adds a, b and c.
            for (var i = 0; i < set.Length; i++)
            {
                if (i + 1 < set.Length && set[i + 1] == '-' && !escaped.Contains(i + 1))
                {
                    if (i + 2 < set.Length)
                    {
                        for (int ch = set[i]; ch <= set[i + 2]; ch++)
                        {
                            node.AddNode(new RegexpNode {Value = Convert.ToChar(ch).ToString()});
                        }
                        i += 2;
                    }
                    else
                        throw new ApplicationException(Error.RegexpInvalidSetDefn);
                }
                else
                    node.AddNode(new RegexpNode { Value = set[i].ToString() });
            }
            // The quantifier belongs to the whole set and each copy is drawn anew, so [0-9]{4}
            // gives four independent digits.
            ParseQuantifier(reader, node);
        }

        /// <summary>
        /// After '$' comes a double-quoted file name with no escapes, and the next quote ends it.
        /// No quantifier is read here, so a repeated word list must be wrapped in a group, e.g.
        /// ($"names.txt"){3}.
        /// </summary>
        static void ParseFileName(RegexpStringReader reader, RegexpFileNode node)
        {
            EatWhitespaces(reader);
            if (reader.Read() != '"')
                throw new ApplicationException(Error.RegexpQuoteCharExpected);
            var sb = new StringBuilder();
            while (true)
            {
                if (reader.Peek() < 0)
                    throw new ApplicationException(Error.RegexpInvalidFileDefn);
                var ch = Convert.ToChar(reader.Read());
                if (ch == '"')
                    break;
                sb.Append(ch);
            }
            node.FileName = sb.ToString();
        }

        /// <summary>
        /// node is passed by reference because '|' replaces it with a RegexpOrNode holding what was
        /// parsed so far. isGroup marks a call that must end at ')'.
        /// </summary>
        static void ParseExpression(RegexpStringReader reader, ref RegexpNodeBase node, bool isGroup, int groupLevel)
        {
            if (groupLevel > 32)
                throw new ApplicationException(Error.RegexpNestingTooDeep);
            while (true)
            {
                if (reader.Peek() < 0)
                {
                    if (isGroup)
                        throw new ApplicationException(Error.RegexpInvalidGroupDefn);
                    break;
                }
                var ch = Convert.ToChar(reader.Read());
                if (ch == '[')
                {
                    var group = new RegexpSetNode();
                    ParseSet(reader, group);
                    node.AddNode(group);
                }
                else
                if (ch == '$')
                {
                    var group = new RegexpFileNode();
                    ParseFileName(reader, group);
                    node.AddNode(group);
                }
                else
                if (ch == '(')
                {
                    RegexpNodeBase group = new RegexpGroupNode();
                    ParseExpression(reader, ref group, true, groupLevel + 1);
                    node.AddNode(group);
                }
                else
                if (ch == ')')
                {
                    // Inside a group ')' ends it. On the right side of '|' within a group it is
                    // pushed back so the enclosing group call consumes it. A ')' at top level has
                    // no matching '('.
                    if (isGroup)
                        break;
                    if (groupLevel > 0)
                    {
                        reader.UndoRead();
                        break;
                    }
                    throw new ApplicationException(string.Format(Error.RegexpInvalidUseOfReservedCharacter, ch));
                }
                else 
                if (ch == '|')
                {
                    // Everything parsed so far at this level becomes the first alternative. The
                    // rest, up to the end or the closing ')', becomes the next one. A group
                    // containing '|' is thus replaced by the RegexpOrNode itself, which then takes
                    // the quantifier after ')'.
                    var prevnode = node;
                    node = new RegexpOrNode();
                    node.AddNode(prevnode);
                    RegexpNodeBase group = new RegexpNodeBase();
                    ParseExpression(reader, ref group, false, groupLevel);
                    // Alternatives on the right are flattened into this node so all are equally
                    // likely: a|b|c gives each 1/3 instead of 1/2, 1/4, 1/4.
                    if (group is RegexpOrNode)
                    {
                        if (group.Nodes == null) 
                            continue;
                        // Add subnodes in order
                        foreach (RegexpNodeBase subgroup in group.Nodes)
                        {
                            node.AddNode(subgroup);
                        }
                    }
                    else node.AddNode(group);
                }
                else
                {
                    // A literal takes its own quantifier, so ab* repeats only b.
                    if (ReservedChars.Contains(ch))
                        throw new ApplicationException(string.Format(Error.RegexpInvalidUseOfReservedCharacter, ch));
                    if (ch == '\\')
                        ch = ParseEscaped(reader);
                    var subnode = new RegexpNode { Value = ch.ToString() };
                    node.AddNode(subnode);
                    ParseQuantifier(reader, subnode);
                }
            }
            // For a group this reads the quantifier after ')'.
            ParseQuantifier(reader, node);
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Convert tree back to expression string
        /// </summary>
        protected internal virtual void ToString(StringBuilder sb)
        {
            if (Nodes == null)
                return;
            foreach (RegexpNodeBase node in Nodes)
                node.ToString(sb);
        }

        protected void AppendQuantifier(StringBuilder sb)
        {
            switch (Quantifier)
            {
                case RegexpQuantifier.IncludeOrNot:
                    sb.Append('?');
                    break;
                case RegexpQuantifier.OneOrMore:
                    sb.Append('+');
                    break;
                case RegexpQuantifier.ZeroOrMore:
                    sb.Append('*');
                    break;
                case RegexpQuantifier.Repeat:
                    // A maximum equal to RepeatMax is written as {n,} because that re-parses to
                    // the same bounds.
                    if (MinQuantity == MaxQuantity)
                        sb.Append('{').Append(MinQuantity).Append('}');
                    else if (MaxQuantity == RepeatMax)
                        sb.Append('{').Append(MinQuantity).Append(',').Append('}');
                    else
                        sb.Append('{').Append(MinQuantity).Append(',').Append(MaxQuantity).Append('}');
                    break;
            }
        }

        /// <summary>
        /// Serialize node
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            ToString(sb);
            return sb.ToString();
        }
        #endregion

        #region Generation of random data specific to this node.

        protected internal virtual string Next(Random random)
        {
            if (Nodes != null)
            {
                var sb = new StringBuilder();
                foreach (var node in Nodes)
                {
                    sb.Append(Replicate(random, node));
                }
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Applies the node's quantifier. Every copy calls Next again, so sets and alternatives are
        /// redrawn for each copy.
        /// </summary>
        internal static string Replicate(Random random, RegexpNodeBase node)
        {
            switch (node.Quantifier)
            {
                case RegexpQuantifier.ExactlyOnce:
                    return node.Next(random);
                case RegexpQuantifier.IncludeOrNot:
                    // ? includes the node half the time.
                    return random.NextDouble() > 0.5 ? node.Next(random) : string.Empty;
                case RegexpQuantifier.ZeroOrMore:
                case RegexpQuantifier.OneOrMore:
                    var shouldReplicate = random.NextDouble() > 0.5;
                    if (shouldReplicate)
                    {
                        // Half the time this is a long run. Next's upper bound is exclusive, so *
                        // yields 1 to 32767 copies and + yields 2 to 32767. Otherwise * yields
                        // nothing and + one copy.
                        var count = random.Next(node.Quantifier == RegexpQuantifier.ZeroOrMore ? 0 : 1, RepeatMax) + 1;
                        var sb = new StringBuilder(short.MaxValue);
                        while (count-- > 0)
                            sb.Append(node.Next(random));
                        return sb.ToString();
                    }
                    else
                        return node.Quantifier == RegexpQuantifier.ZeroOrMore ? string.Empty : node.Next(random);
                case RegexpQuantifier.Repeat:
                    // Uniform over MinQuantity..MaxQuantity inclusive, hence the +1.
                    var rand = node.MinQuantity == node.MaxQuantity ? node.MaxQuantity : random.Next(node.MinQuantity, node.MaxQuantity + 1);
                    var repsb = new StringBuilder(short.MaxValue);
                    while (rand-- > 0)
                        repsb.Append(node.Next(random));
                    return repsb.ToString();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        #region Building up the tree

        /// <summary>
        /// Nodes stays null until the first child is added. Sets always get at least one child, and
        /// a RegexpOrNode starts with its left operand.
        /// </summary>
        protected void AddNode(RegexpNodeBase node)
        {
            if (Nodes == null)
            {
                Nodes = new List<RegexpNodeBase>();
            }
            Nodes.Add(node);
        }

        /// <summary>
        /// Null or empty input yields an empty root that generates an empty string. Line breaks are
        /// removed so a multi-line expression parses as one line, and NUL is removed because
        /// ParseEscaped treats it like end of input.
        /// </summary>
        public static RegexpNodeBase Parse(string expression)
        {
            var rootNode = new RegexpNodeBase();
            if (!string.IsNullOrEmpty(expression))
            {
                var rd = new RegexpStringReader(expression.Trim().Replace("\r", string.Empty).Replace("\n", string.Empty).Replace("\0", string.Empty));
                ParseExpression(rd, ref rootNode, false, 0);
            }
            return rootNode;
        }
        #endregion
    }

    /// <summary>
    /// Or operation
    /// </summary>
    class RegexpOrNode : RegexpNodeBase
    {
        protected internal override void ToString(StringBuilder sb)
        {
            sb.Append('(');
            for (var i = 0; i < Nodes.Count; i++)
            {
                if (i > 0)
                    sb.Append('|');
                Nodes[i].ToString(sb);
            }
            sb.Append(')');
            AppendQuantifier(sb);
        }

        protected internal override string Next(Random random)
        {
            var index = random.Next(Nodes.Count);
            return Nodes[index].Next(random);
        }
    }

    /// <summary>
    /// One character node
    /// </summary>
    class RegexpNode : RegexpNodeBase
    {
        public string Value { get; set; }

        protected internal override string Next(Random random)
        {
            return Value;
        }

        protected internal override void ToString(StringBuilder sb)
        {
            var value = Value;
            for (var i = 0; i < value.Length; i++)
            {
                var ch = value[i];
                if (char.IsWhiteSpace(ch))
                {
                    sb.Append("\\u").Append(((int)ch).ToString("X4", CultureInfo.InvariantCulture));
                    continue;
                }
                if (ReservedChars.Contains(ch) || "\\()[]|".IndexOf(ch) >= 0)
                    sb.Append('\\');
                sb.Append(ch);
            }
            AppendQuantifier(sb);
        }
    }

    /// <summary>
    /// Character set node
    /// </summary>
    class RegexpSetNode : RegexpNodeBase
    {
        /// <summary>
        /// Ranges were expanded at parse time, so [a-c] serializes as [abc].
        /// </summary>
        protected internal override void ToString(StringBuilder sb)
        {
            if (Nodes.Count <= 0)
                return;
            sb.Append('[');
            foreach (var node in Nodes)
                node.ToString(sb);
            sb.Append(']');
            AppendQuantifier(sb);
        }

        protected internal override string Next(Random random)
        {
            if (Nodes.Count <= 0)
                return string.Empty;
            var node = Nodes[random.Next(Nodes.Count)];
            return node.Next(random);
        }
    }

    /// <summary>
    /// Group expression of sub-nodes
    /// </summary>
    class RegexpGroupNode : RegexpNodeBase
    {
        protected internal override void ToString(StringBuilder sb)
        {
            if ((Nodes == null) || (Nodes.Count <= 0))
                return;
            sb.Append('(');
            foreach (var node in Nodes)
                node.ToString(sb);
            sb.Append(')');
            AppendQuantifier(sb);
        }
    }

    /// <summary>
    /// Each draw yields one whole line from the file, chosen uniformly.
    /// </summary>
    class RegexpFileNode : RegexpNodeBase
    {
        internal string FileName { get; set; }
        protected string[] Lines { get; private set; }

        protected internal override void ToString(StringBuilder sb)
        {
            sb.Append('$').Append('"').Append(FileName).Append('"');
        }

        protected internal override string Next(Random random)
        {
            // The file is read once, on the first draw, and kept for the node's lifetime.
            if (Lines == null)
            {
                var file = FileName;
                // Lookup order is the name as given, then its full path, then a Data folder beside
                // the calling assembly. Path errors from GetFullPath are swallowed so the Data
                // folder is still tried.
                if (!File.Exists(file))
                {
                    try
                    {
                        file = Path.GetFullPath(file);
                    }
                    catch (SystemException) { }
                    if (string.IsNullOrEmpty(file) || !File.Exists(file))
                        file = Path.Combine(Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "Data"), FileName);
                }
                Lines = Helpers.FileHelper.ReadTextLines(file);
            }
            // An empty file yields an empty string.
            return Lines.Length > 0 ? Lines[random.Next(Lines.Length)] : string.Empty;
        }
    }   
}
