/*
 * Generates random strings of letters and spaces from a character table built once in the static
 * constructor and shared by all instances. IsValid always succeeds, so parameters are never
 * checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.TableService;
using TalraRo.AzureXplorer.Gen.Properties;

namespace TalraRo.AzureXplorer.Gen
{
    [GeneratorDescription(Guid = "{FF9A919E-C451-48a4-A9D3-F40E9572621A}",
       AppliesTo = EntityPropertyType.String,
       ResourceName = "StringGeneratorName",
       ParametersType = typeof(StringGeneratorParameters))]
    public class StringGenerator : BaseGenerator
    {
        static private char[] _Characters;


        static StringGenerator()
        {
            _Characters = BuildCharacters();
        }


        static private char[] BuildCharacters()
        {
            var list = new List<char>();

            // Three spaces among 52 letters make about one character in 18 a space, splitting
            // output into word-like runs.
            list.Add(' ');
            for (int i = 97; i <= 122; ++i) // a-z
                list.Add(Convert.ToChar(i));

            list.Add(' ');
            for (int i = 65; i <= 90; ++i) // A-Z
                list.Add(Convert.ToChar(i));

            list.Add(' ');

            return list.ToArray();
        }


        public override bool IsValid()
        {
            return true;
        }

        public override object Next()
        {
            var @params = Parameters.As<StringGeneratorParameters>();

            var sb = new StringBuilder(8192);
            // Length runs from 1 to MaxLength; a MaxLength of 0 still gives one character, and a
            // negative one makes Random.Next throw.
            int len = Random.Next(@params.MaxLength) + 1;
            while (len-- > 0)
                sb.Append(_Characters[Random.Next(_Characters.Length)]);

            // Trim can make the result shorter than the drawn length, or empty when every
            // character drawn was a space.
            return sb.ToString().Trim();
        }
    }
}
