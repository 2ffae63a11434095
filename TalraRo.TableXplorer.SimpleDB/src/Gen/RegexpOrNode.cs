using System.Text;
using TalraRo.TableXplorer.SimpleDB.Helpers;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    /// <summary>
    /// Alternatives are joined with '|', e.g. a|b|c. No quantifier is printed for the whole.
    /// </summary>
    internal class RegexpOrNode : RegexpNodeBase
    {
        protected internal override void ToString(StringBuilder sb)
        {
            for (int i = 0; i < this.Nodes.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append('|');
                }
                this.Nodes[i].ToString(sb);
            }
        }

        /// <summary>
        /// Each alternative is equally likely: with three nodes, each has chance 1/3.
        /// </summary>
        protected internal override string Next(System.Random random)
        {
            int i = random.Next(this.Nodes.Count);
            RegexpNodeBase node = this.Nodes[i];
            return node.Next(random);
        }
    }
}
