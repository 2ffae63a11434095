/*
 * A regexp tree leaf that stands for one line chosen from a text file.
 */
using System.IO;
using System.Reflection;
using TalraRo.TableXplorer.SimpleDB.Helpers;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    using System.Text;

    internal class RegexpFileNode : RegexpNodeBase
    {
        internal string FileName { get; set; }

        protected string[] Lines { get; private set; }

        protected internal override void ToString(StringBuilder sb)
        {
            // Printed as a dollar sign and the quoted name, e.g. $"names.txt".
            sb.Append('$').Append('"').Append(this.FileName).Append('"');
        }

        protected internal override string Next(System.Random random)
        {
            // Lines are loaded on the first call and cached, so later changes to FileName or to
            // the file are not picked up.
            if (null == this.Lines)
            {
                string fileName = this.FileName;
                if (!File.Exists(fileName))
                {
                    // An unusable path makes GetFullPath throw; the error is swallowed and the
                    // name is kept as it was.
                    try { fileName = Path.GetFullPath(fileName); }
                    catch (System.SystemException) { }
                    if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                    {
                        // Last resort: the name resolved under a Data folder beside the assembly
                        // that called this method.
                        fileName = Path.Combine(
                            Path.Combine(
                                Path.GetDirectoryName(
                                    Assembly.GetCallingAssembly().Location), "Data"), this.FileName);
                    }
                }
                this.Lines = FileHelper.ReadTextLines(fileName);
            }
            // An empty file yields an empty string; otherwise each line has equal chance, since
            // Next(n) returns 0 to n-1.
            if (0 == this.Lines.Length)
            {
                return string.Empty;
            }
            return this.Lines[random.Next(this.Lines.Length)];
        }
    }
}
