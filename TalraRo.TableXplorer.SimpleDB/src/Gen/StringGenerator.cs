/*
 * Produces random text values: a static character table of lowercase letters, uppercase letters
 * and spaces is built once. Next draws a random count of characters from that table and trims the
 * result, so values read like loose words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(
        Guid = "{FF9A919E-C451-48a4-A9D3-F40E9572621A}",
        ResourceName = "StringGeneratorName",
        ParametersType = typeof(StringGeneratorParameters))]
    class StringGenerator : BaseGenerator
    {
        /// <summary>
        /// Shared by all instances; filled once by the static constructor and only read afterwards.
        /// </summary>
        private static char[] _Characters;

        static StringGenerator()
        {
            _Characters = BuildCharacters();
        }

        private static char[] BuildCharacters()
        {
            List<char> list = new List<char>();

            // include spaces to increase the changes of multiple words

            list.Add(' ');

            for (int index = 97; index < 122; index++)
            {
                list.Add(Convert.ToChar(index));
            }

            list.Add(' ');

            for (int index = 65; index < 90; index++)
            {
                list.Add(Convert.ToChar(index));
            }

            list.Add(' ');

            return list.ToArray();
        }

        public override bool IsValid()
        {
            return true;
        }

        public override string Next()
        {
            var p = Parameters.As<StringGeneratorParameters>();

            StringBuilder sb = new StringBuilder(8192);
            // Random.Next(MaxLength) yields 0 to MaxLength-1, so with MaxLength 10 the count runs
            // from 1 to 10.
            int length = Random.Next(p.MaxLength) + 1;
            while (length-- > 0)
            {
                sb.Append(_Characters[Random.Next(_Characters.Length)]);
            }
            // Trim drops spaces at either end, so a draw such as " ab " returns "ab" and a draw of
            // only spaces returns an empty string.
            return sb.ToString().Trim();
        }
    }

    
}
