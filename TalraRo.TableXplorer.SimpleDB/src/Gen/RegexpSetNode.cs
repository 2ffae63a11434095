/*
 * A regexp character-set node whose printed form wraps its members in brackets and whose value is
 * one member chosen at random.
 */
using System.Text;
using TalraRo.TableXplorer.SimpleDB.Helpers;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class RegexpSetNode : RegexpNodeBase
    {
        protected internal override void ToString(StringBuilder sb)
        {
            if (this.Nodes.Count > 0)
            {
                sb.Append('[');
                foreach (RegexpNodeBase n in this.Nodes)
                {
                    n.ToString(sb);
                }
                sb.Append(']');
                this.AppendQuantifier(sb);
            }
        }

        protected internal override string Next(System.Random random)
        {
            // An empty set yields an empty string; otherwise each member has equal chance, e.g.
            // [abc] gives each one third.
            if (this.Nodes.Count > 0)
            {
                RegexpNodeBase n = this.Nodes[random.Next(this.Nodes.Count)];
                return n.Next(random);
            }
            return string.Empty;
        }
    }
}
