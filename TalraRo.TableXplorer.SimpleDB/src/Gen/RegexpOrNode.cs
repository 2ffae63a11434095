/*
 * A regexp node for alternation that yields one of its child nodes chosen at random.
 */
using System.Text;
using TalraRo.TableXplorer.SimpleDB.Helpers;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    /// <summary>
    /// Alternatives are joined with '|' inside parentheses, then the quantifier, e.g. (a|b|c)+.
    /// </summary>
    internal class RegexpOrNode : RegexpNodeBase
    {
        protected internal override void ToString(StringBuilder sb)
        {
            sb.Append('(');
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append('|');
                }
                this.Nodes[i].ToString(sb);
            }
            sb.Append(')');
            this.AppendQuantifier(sb);
        }

        protected internal override string Next(System.Random random)
        {
            // Every alternative has the same chance regardless of its content, e.g. (a|bc|d) gives
            // each one third.
            int i = random.Next(this.Nodes.Count);
            RegexpNodeBase node = this.Nodes[i];
            return node.Next(random);
        }
    }
}
