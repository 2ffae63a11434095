/*
 * A regexp node that groups its child nodes in sequence, printed inside parentheses.
 */
using System.Text;
using TalraRo.TableXplorer.SimpleDB.Helpers;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class RegexpGroupNode : RegexpNodeBase
    {
        protected internal override void ToString(StringBuilder sb)
        {
            // With no children nothing is written, not even the quantifier; children a and b print
            // as (ab) plus any quantifier.
            if (this.Nodes != null && this.Nodes.Count > 0)
            {
                sb.Append('(');
                foreach (RegexpNodeBase n in this.Nodes)
                {
                    n.ToString(sb);
                }
                sb.Append(')');
                this.AppendQuantifier(sb);
            }
        }
    }
}
