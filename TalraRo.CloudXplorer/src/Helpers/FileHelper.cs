/*
 * Replaces every occurrence of each given character in a string with an underscore, so for example
 * "a:b?c" with ':' and '?' becomes "a_b_c".
 */
using System.Text;

namespace TalraRo.CloudXplorer.Helpers
{
    internal static class FileHelper
    {
        public static string ReplaceInvalidChars(string value, char[] charsToReplace)
        {
            StringBuilder builder = new StringBuilder(value);

            foreach (char c in charsToReplace)
            {
                builder.Replace(c, '_');
            }

            return builder.ToString();
        }
    }
}
