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
        /// A reserved character c is written as \c so the printed pattern reads it as a literal,
        /// not as syntax.
        /// </summary>
        protected internal override void ToString(StringBuilder sb)
        {
            string s = this.Value;
            foreach (char c in s)
            {
                if (ReservedChars.Contains(c))
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            this.AppendQuantifier(sb);
        }
    }
}
