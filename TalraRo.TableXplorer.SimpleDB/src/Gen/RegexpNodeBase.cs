/*
 * Parses a small pattern language into a tree of nodes, then uses that tree to generate random
 * strings. Parse cleans the input and hands a reader to ParseExpression. ParseExpression recurses
 * to build literal, set, file, group and alternation nodes, and attaches each optional quantifier
 * through ParseQuantifier. Generation starts with Next on the root: each node joins the output of
 * Replicate for its children, and Replicate uses each child's Quantifier to decide how often to
 * call that child's Next. ToString walks the same tree to rebuild pattern text, and the shared
 * character tables and RepeatMax tie parsing, generation and output together.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TalraRo.TableXplorer.SimpleDB.Properties;

#endregion

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    class RegexpNodeBase
    {
        #region Constants

        /// <summary>
        /// Characters that begin a quantifier; ParseQuantifier checks the next character against
        /// this table to decide whether a quantifier follows.
        /// </summary>
        protected static readonly char[] QuantifierChars = new char[] { '*', '+', '?', '{' };

        /// <summary>
        /// Characters that may not appear as bare literals, either in an expression or inside a
        /// set: the quantifier starters plus '}' and '$'. A backslash escape is the only way to use
        /// one as text.
        /// </summary>
        protected static readonly char[] ReservedChars =
            QuantifierChars.Concat( new char[] { '}', '$' } ).ToArray();

        /// <summary>
        /// Upper bound for open-ended repetition. It is the default maximum for "{m,}", the cap for
        /// larger "{m,n}" values and the limit for random '*' and '+' counts. AppendQuantifier
        /// treats a maximum equal to this as unbounded.
        /// </summary>
        protected static readonly int RepeatMax = 32767; // short.MaxValue

        #endregion

        #region Static methods

        /// <summary>
        /// Produces the text for one child node by calling its Next zero or more times, as its
        /// Quantifier requires. Any quantifier not handled below throws.
        /// </summary>
        internal static string Replicate( Random random, RegexpNodeBase node )
        {
            switch ( node.Quantifier )
            {
                case RegexpQuantifier.ExactlyOnce:
                    return node.Next( random );
                case RegexpQuantifier.IncludeOrNot:
                    // '?' gives a roughly even chance of emitting the node once or emitting
                    // nothing.
                    if ( random.NextDouble() > 0.5 )
                    {
                        return node.Next( random );
                    }
                    return string.Empty;
                case RegexpQuantifier.ZeroOrMore:
                case RegexpQuantifier.OneOrMore:
                    // '*' and '+' first flip a coin between "many" and the minimal case. This
                    // keeps short results common instead of almost always producing thousands of
                    // copies.
                    bool one = random.NextDouble() > 0.5;
                    if ( one )
                    {
                        // random.Next excludes its upper bound, so the count is 1..32767 for '*'
                        // and 2..32767 for '+'. For example, a draw of 4 for '+' gives 5 copies.
                        int repeat = random.Next( ( node.Quantifier == RegexpQuantifier.ZeroOrMore ? 0 : 1 ),
                            RepeatMax ) + 1;
                        // The capacity is preallocated for up to 32767 appends, because a single
                        // copy is often one character.
                        var sb = new StringBuilder( short.MaxValue );
                        while ( repeat-- > 0 )
                        {
                            sb.Append( node.Next( random ) );
                        }
                        return sb.ToString();
                    }

                    // This is the minimal branch of the coin flip: nothing for '*' and exactly one
                    // copy for '+'.
                    if ( node.Quantifier == RegexpQuantifier.ZeroOrMore )
                    {
                        return string.Empty;
                    }

                    return node.Next( random );

                case RegexpQuantifier.Repeat:
                    // The range is inclusive at both ends. "{2,4}" calls Next(2, 5) and yields 2,
                    // 3 or 4 copies, while "{3}" always yields exactly 3.
                    int count = node.MinQuantity == node.MaxQuantity ? node.MaxQuantity
                            : random.Next( node.MinQuantity, node.MaxQuantity + 1 );
                    var sb2 = new StringBuilder( short.MaxValue );
                    while ( count-- > 0 )
                    {
                        sb2.Append( node.Next( random ) );
                    }
                    return sb2.ToString();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Interface

        /// <summary>
        /// Set by ParseQuantifier; it decides how Replicate repeats this node within its parent's
        /// output.
        /// </summary>
        public RegexpQuantifier Quantifier { get; set; }

        /// <summary>
        /// Lower repeat count; it is used only when Quantifier is Repeat.
        /// </summary>
        public int MinQuantity { get; set; }

        /// <summary>
        /// Upper repeat count; it is used only when Quantifier is Repeat, and after a comma form it
        /// is at most RepeatMax.
        /// </summary>
        public int MaxQuantity { get; set; }

        /// <summary>
        /// Child nodes in pattern order. It stays null until AddNode is first called, so a node
        /// without children generates an empty string.
        /// </summary>
        public IList<RegexpNodeBase> Nodes { get; set; }

        /// <summary>
        /// Default generation concatenates the replicated output of every child in order.
        /// Subclasses may override this to produce their own text.
        /// </summary>
        protected internal virtual string Next( Random random )
        {
            if ( this.Nodes != null )
            {
                var sb = new StringBuilder();
                foreach ( RegexpNodeBase t in Nodes )
                {
                    sb.Append( Replicate( random, t ) );
                }
                // Because of the trim, leading and trailing whitespace produced by the children
                // disappears from every composite node's result.
                return sb.ToString().Trim(); // .Trim() => plugs are not allowed.
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Creates the child list lazily, so nodes without children keep Nodes null.
        /// </summary>
        protected void AddNode( RegexpNodeBase node )
        {
            if ( this.Nodes == null )
            {
                this.Nodes = new List<RegexpNodeBase>();
            }
            this.Nodes.Add( node );
        }

        /// <summary>
        /// Appends this node's pattern text to a shared builder, so the whole tree can be written
        /// in one pass. The base version only recurses into the children and writes no quantifier
        /// of its own.
        /// </summary>
        protected internal virtual void ToString( StringBuilder sb )
        {
            if ( this.Nodes != null )
            {
                foreach ( RegexpNodeBase t in Nodes )
                {
                    t.ToString( sb );
                }
            }
        }

        /// <summary>
        /// Writes the suffix that matches Quantifier. ExactlyOnce falls through the switch and
        /// writes nothing.
        /// </summary>
        protected void AppendQuantifier( StringBuilder sb )
        {
            switch ( this.Quantifier )
            {
                case RegexpQuantifier.IncludeOrNot:
                    sb.Append( '?' );
                    break;
                case RegexpQuantifier.OneOrMore:
                    sb.Append( '+' );
                    break;
                case RegexpQuantifier.ZeroOrMore:
                    sb.Append( '*' );
                    break;
                case RegexpQuantifier.Repeat:
                    if ( this.MinQuantity == this.MaxQuantity )
                    {
                        sb.Append( '{' ).Append( MinQuantity ).Append( '}' );
                    }
                    else if ( this.MaxQuantity == RepeatMax )
                    {
                        // A maximum equal to RepeatMax is written as "{m,}". For example,
                        // "{2,40000}" is capped at parse time and is written back as "{2,}".
                        sb.Append( '{' ).Append( MinQuantity ).Append( ',' ).Append( '}' );
                    }
                    else
                    {
                        sb.Append( '{' ).Append( MinQuantity ).Append( ',' )
                                  .Append( MaxQuantity ).Append( '}' );
                    }
                    break;
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            this.ToString( sb );
            return sb.ToString();
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Accepts the ASCII letters A-F and a-f, plus anything char.IsDigit accepts.
        /// </summary>
        private static bool IsHexDigit( char ch )
        {
            return ( char.IsDigit( ch ) ||
                ( ch >= 'A' && ch <= 'F' ) ||
                ( ch >= 'a' && ch <= 'f' ) );
        }

        private static char ParseEscaped( RegexpStringReader reader )
        {
            // A Peek of zero or below, such as a trailing lone backslash, is rejected as an
            // invalid escape.
            if ( reader.Peek() > 0 )
            {
                var ch = ( char )reader.Peek();
                if ( ch == 'x' || ch == 'u' )
                {
                    // Read consumes the 'x' or 'u' at this point, so the buffer that follows holds
                    // only the digits.
                    var uchar = ( reader.Read() == 'u' );
                    char[] code = new char[ uchar ? 4 : 2 ];
                    int count = reader.Read( code );
                    if ( count < code.Length )
                    {
                        throw new ApplicationException( Error.RegexpUnexpectedEndOfString );
                    }

                    for ( int i = 0; i < code.Length; i++ )
                    {
                        if ( !IsHexDigit( code[i] ) )
                        {
                            throw new ApplicationException( string.Format(
                                Error.RegexpWrongHexCharFormat, reader.Position - code.Length ) );
                        }
                    }

                    // For example, "\x41" parses the hex text "41" as 65 and returns 'A'.
                    return Convert.ToChar( Convert.ToInt32( new string( code ), 16 ) );
                }
                else
                {
                    return Convert.ToChar( reader.Read() );
                }
            }
            else
            {
                throw new ApplicationException( Error.RegexpInvalidEscapeSequence );
            }
        }

        /// <summary>
        /// Collects a run of consecutive digits and leaves the reader on the first non-digit. It
        /// returns an empty string when none are present.
        /// </summary>
        private static string GetNumber( RegexpStringReader reader )
        {
            var sb = new StringBuilder();
            while ( reader.Peek() >= 0 && Char.IsDigit( Convert.ToChar( reader.Peek() ) ) )
            {
                sb.Append( Convert.ToChar( reader.Read() ) );
            }
            return sb.ToString();
        }

        private static void EatWhitespaces( RegexpStringReader reader )
        {
            while ( reader.Peek() >= 0 && char.IsWhiteSpace( Convert.ToChar( reader.Peek() ) ) )
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Returns the parsed number, or the supplied default when no digits follow.
        /// NumberStyles.None rejects signs and spaces, so a failed parse can only mean the value is
        /// too large for Int32; it is returned as -1 so the caller's negative check rejects it.
        /// </summary>
        private static int GetQuantifierNumber( RegexpStringReader reader, int value )
        {
            string number = GetNumber( reader );
            if ( number.Length != 0 )
            {
                // no sign
                int result;
                if ( int.TryParse( number, NumberStyles.None, NumberFormatInfo.InvariantInfo,
                    out result ) )
                {
                    return result;
                }
                return -1; // yep, Int32.MaxValue overflow
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Reads an optional quantifier right after a node and stores it on that node. If no
        /// quantifier character follows, the node keeps its existing Quantifier.
        /// </summary>
        private static void ParseQuantifier( RegexpStringReader reader, RegexpNodeBase node )
        {
            if ( reader.Peek() >= 0 )
            {
                var ch = Convert.ToChar( reader.Peek() );
                if ( QuantifierChars.Contains( ch ) )
                {
                    reader.Read();
                    if ( ch == '*' )
                    {
                        node.Quantifier = RegexpQuantifier.ZeroOrMore;
                    }
                    else if ( ch == '+' )
                    {
                        node.Quantifier = RegexpQuantifier.OneOrMore;
                    }
                    else if ( ch == '?' )
                    {
                        node.Quantifier = RegexpQuantifier.IncludeOrNot;
                    }
                    else
                    {
                        // {m}, {m,}, {m,n}
                        EatWhitespaces( reader );
                        // A missing minimum defaults to 0, so "{,5}" means 0..5 and "{}" means
                        // exactly 0 copies.
                        node.MinQuantity = GetQuantifierNumber( reader, 0 );
                        if ( node.MinQuantity < 0 )
                        {
                            throw new ApplicationException( Error.RegexpInvalidQuantifierValues );
                        }

                        EatWhitespaces( reader );
                        if ( reader.Peek() == '}' )
                        {
                            reader.Read();
                            // The "{m}" form sets both bounds equal, which Replicate turns into a
                            // fixed count.
                            node.MaxQuantity = node.MinQuantity;
                        }
                        else if ( reader.Peek() == ',' )
                        {
                            reader.Read();
                            EatWhitespaces( reader );

                            // A missing maximum after the comma means open-ended, so "{2,}"
                            // becomes 2..RepeatMax.
                            node.MaxQuantity = GetQuantifierNumber( reader, RepeatMax );
                            if ( node.MaxQuantity < 0 )
                            {
                                throw new ApplicationException( Error.RegexpInvalidQuantifierValues );
                            }

                            if ( node.MaxQuantity > RepeatMax )
                            {
                                node.MaxQuantity = RepeatMax;
                            }

                            // This check runs after capping, so "{40000,50000}" fails here: the
                            // maximum drops to 32767 and is then below the minimum.
                            if ( node.MinQuantity > node.MaxQuantity )
                            {
                                throw new ApplicationException( Error.RegexpInvalidQuantifierValues );
                            }

                            EatWhitespaces( reader );
                            if ( reader.Read() != '}' )
                            {
                                throw new ApplicationException( Error.RegexpClosingCurlyBraceExpected );
                            }
                        }
                        else
                        {
                            throw new ApplicationException( Error.RegexpInvalidQuantifierDefn );
                        }

                        node.Quantifier = RegexpQuantifier.Repeat;
                    }
                }
            }
        }

        /// <summary>
        /// Parses the body of a "[...]" set after the opening bracket. Each member character, or
        /// each character of an expanded range, becomes its own literal child node. The quantifier
        /// that follows applies to the whole set node.
        /// </summary>
        private static void ParseSet( RegexpStringReader reader, RegexpNodeBase node )
        {
            var sb = new StringBuilder();
            // Records the buffer positions of escaped characters, so an escaped "\-" counts as a
            // literal hyphen and not as a range marker.
            var escaped = new HashSet<int>();

            while ( true )
            {
                // Whitespace inside a set is skipped, so a literal space has to be escaped.
                EatWhitespaces( reader );
                if ( reader.Peek() < 0 )
                {
                    throw new ApplicationException( Error.RegexpInvalidSetDefn );
                }

                var ch = Convert.ToChar( reader.Read() );
                if ( ch == ']' )
                {
                    break;
                }
                else
                {
                    if ( ReservedChars.Contains( ch ) )
                    {
                        throw new ApplicationException( string.Format(
                            Error.RegexpInvalidUseOfReservedCharacter, ch ) );
                    }

                    if ( ch == '\\' )
                    {
                        ch = ParseEscaped( reader );
                        escaped.Add( sb.Length );
                    }

                    sb.Append( ch );
                }
            }

            var set = sb.ToString();
            // An empty set such as "[]" is rejected, because the set node would have no children
            // to generate from.
            if ( set.Length == 0 )
            {
                throw new ApplicationException( Error.RegexpInvalidSetDefn );
            }

            for ( int i = 0; i < set.Length; i++ )
            {
                // A hyphen forms a range only when it follows a character and was not escaped. A
                // range endpoint may itself be an escaped character.
                if ( ( i + 1 < set.Length ) && set[i + 1] == '-' && !escaped.Contains( i + 1 ) )
                {
                    // INCLUSIVE RANGE...
                    if ( ( i + 2 ) < set.Length )
                    {
                        // Each character code from start to end, inclusive, becomes a child node;
                        // "[a-c]" adds 'a', 'b' and 'c'. A reversed range such as "[c-a]" adds
                        // nothing, and both endpoints are still consumed.
                        for ( int code = set[i]; code <= set[i + 2]; code++ )
                        {
                            node.AddNode( new RegexpNode
                            {
                                Value = Convert.ToChar( code ).ToString()
                            } );
                        }
                        i += 2;
                    }
                    else
                    {
                        // [a-]
                        throw new ApplicationException( Error.RegexpInvalidSetDefn );
                    }
                }
                else
                {
                    node.AddNode( new RegexpNode { Value = set[i].ToString() } );
                }
            }

            ParseQuantifier( reader, node );
        }

        /// <summary>
        /// Reads the double-quoted name that follows '$'. Whitespace before the opening quote is
        /// allowed; the text between the quotes is kept exactly, with no escapes. No quantifier is
        /// parsed after a file node, so a following '*' is rejected as a reserved character.
        /// </summary>
        private static void ParseFileName( RegexpStringReader reader, RegexpFileNode node )
        {
            EatWhitespaces( reader );

            if ( reader.Read() != '\"' )
            {
                throw new ApplicationException( Error.RegexpQuoteCharExpected );
            }

            var sb = new StringBuilder();
            while ( true )
            {
                if ( reader.Peek() < 0 )
                {
                    throw new ApplicationException( Error.RegexpInvalidFileDefn );
                }

                var ch = Convert.ToChar( reader.Read() );
                if ( ch == '\"' )
                {
                    break;
                }

                sb.Append( ch );
            }
            node.FileName = sb.ToString();
        }

        /// <summary>
        /// Parses items into node until the input ends or a ')' is reached. Because node is passed
        /// by reference, a '|' replaces the caller's node with an Or node. isGroup marks a call
        /// that opened a '(' and must consume the matching ')'. groupLevel counts the groups
        /// enclosing this call.
        /// </summary>
        private static void ParseExpression( RegexpStringReader reader, ref RegexpNodeBase node,
            bool isGroup, int groupLevel )
        {
            // Up to 32 nested groups are allowed; a 33rd '(' throws.
            if ( groupLevel > 32 )
            {
                throw new ApplicationException( Error.RegexpNestingTooDeep );
            }

            while ( true )
            {
                if ( reader.Peek() < 0 )
                {
                    if ( isGroup )
                    {
                        throw new ApplicationException( Error.RegexpInvalidGroupDefn );
                    }
                    else
                    {
                        return;
                    }
                }

                RegexpNodeBase temp;
                var ch = Convert.ToChar( reader.Read() );

                if ( ch == '[' )
                {
                    temp = new RegexpSetNode();
                    ParseSet( reader, temp );
                    node.AddNode( temp );
                }
                else if ( ch == '$' )
                {
                    temp = new RegexpFileNode();
                    ParseFileName( reader, ( RegexpFileNode )temp );
                    node.AddNode( temp );
                }
                else if ( ch == '(' )
                {
                    temp = new RegexpGroupNode();
                    ParseExpression( reader, ref temp, true, groupLevel + 1 );
                    node.AddNode( temp );
                }
                else if ( ch == ')' )
                {
                    // Only the call that opened the group consumes ')'. A right-hand alternation
                    // branch inside a group pushes the ')' back and returns, so the group's own
                    // loop reads it next and finishes the group.
                    if ( isGroup )
                    {
                        // end of the group
                        break;
                    }
                    else if ( groupLevel > 0 )
                    {
                        // end of a containing group
                        reader.UndoRead();
                        return;
                    }
                    else
                    {
                        throw new ApplicationException( string.Format(
                            Error.RegexpInvalidUseOfReservedCharacter, ')' ) );
                    }
                }
                else if ( ch == '|' )
                {
                    // Everything parsed so far becomes the first alternative. The remainder of the
                    // current level is then parsed as a new alternative, so '|' binds more loosely
                    // than concatenation.
                    temp = node; // on stack....
                    node = new RegexpOrNode();
                    node.AddNode( temp ); // on stack....

                    temp = new RegexpNodeBase();
                    ParseExpression( reader, ref temp, false, groupLevel );
                    // When the right side contained its own '|', its alternatives are pulled up
                    // into this node. For example, "a|b|c" ends as one Or node with three
                    // children, not as nested Or nodes.
                    if ( temp is RegexpOrNode )
                    {
                        // promote each alternation to this level...
                        if ( temp.Nodes != null )
                        {
                            foreach ( RegexpNodeBase tnext in temp.Nodes )
                            {
                                node.AddNode( tnext );
                            }
                        }
                    }
                    else
                    {
                        node.AddNode( temp );
                    }
                }
                else
                {
                    if ( ReservedChars.Contains( ch ) )
                    {
                        throw new ApplicationException( string.Format(
                            Error.RegexpInvalidUseOfReservedCharacter, ch ) );
                    }

                    // A backslash lets a reserved character be a literal; the reserved check above
                    // runs before this and only sees the backslash itself.
                    if ( ch == '\\' )
                    {
                        ch = ParseEscaped( reader );
                    }

                    temp = new RegexpNode { Value = ch.ToString() };
                    node.AddNode( temp );

                    // A quantifier after a literal applies to that single character, so in "ab*"
                    // only 'b' repeats.
                    ParseQuantifier( reader, temp );
                }
            }
            // This is reached only after a group's ')', so a trailing quantifier applies to the
            // whole group, or to the Or node that replaced it.
            ParseQuantifier( reader, node );
        }

        /// <summary>
        /// Returns a root node even for null or empty input. That root has no children, so
        /// generating from it yields an empty string. Malformed patterns throw ApplicationException
        /// with a message from the Error resources.
        /// </summary>
        public static RegexpNodeBase Parse( string expression )
        {
            var result = new RegexpNodeBase();
            if ( !string.IsNullOrEmpty( expression ) )
            {
                // CR, LF and NUL are removed everywhere, so a pattern written over several lines
                // parses as one line. Surrounding whitespace is trimmed first.
                var reader = new RegexpStringReader( expression.Trim()
                    .Replace( "\r", string.Empty )
                    .Replace( "\n", string.Empty )
                    .Replace( "\0", string.Empty ) );

                ParseExpression( reader, ref result, false, 0 );
            }
            return result;
        }
        #endregion
    }
}
