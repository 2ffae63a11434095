using System.Linq;
using System.Text;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class RegexpNode : RegexpNodeBase
    {
        public string Value { get; set; }

        protected internal override string Next(System.Random random)
        {
            return this.Value;
        }

        /// <summary>
        /// A reserved or special character c is written as \c, and whitespace as \uXXXX, so the
        /// printed pattern reads it as a literal, not as syntax.
        /// </summary>
        protected internal override void ToString(StringBuilder sb)
        {
            string s = this.Value;
            foreach (char c in s)
            {
                if (char.IsWhiteSpace(c))
                {
                    sb.Append("\\u").Append(((int)c).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    continue;
                }
                if (ReservedChars.Contains(c) || "\\()[]|".IndexOf(c) >= 0)
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            this.AppendQuantifier(sb);
        }
    }
}
