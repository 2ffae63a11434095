/*
 * Generates random strings from a fixed set of lowercase letters, uppercase letters and spaces.
 * The set is built once in the static constructor and shared by all instances. Next picks each
 * character at random and trims the result.
 */
using System.Collections.Generic;
using System.Text;

using M = TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.Infrastructure;
using System;

namespace TalraRo.TableXplorer.Azure.Gen {

  [GeneratorDescriptionAttribute(
    Guid = "{FF9A919E-C451-48a4-A9D3-F40E9572621A}",
    AppliesTo = EntityPropertyType.String,
    ResourceName = "StringGeneratorName",
    ParametersType = typeof(StringGeneratorParameters))]
  class StringGenerator : BaseGenerator {

    private static char[] _Characters;

    static StringGenerator() {
      _Characters = BuildCharacters();
    }

    private static char[] BuildCharacters() {
      var list = new List<char>();
      // The three spaces in the set make a space three times as likely as any one letter.
      list.Add(' ');
      for (int i = 'a'; i < 'z'; i++) {
        list.Add(Convert.ToChar(i));
      }
      list.Add(' ');
      for (int i = 'A'; i < 'Z'; i++) {
        list.Add(Convert.ToChar(i));
      }
      list.Add(' ');
      return list.ToArray();
    }

    public override bool IsValid() {
      return true;
    }

    public override object Next() {
      var p = Parameters.As<StringGeneratorParameters>();
      var builder = new StringBuilder(1024 * 8);
      // Length runs from 1 to MaxLength before trimming; trimming leading and trailing spaces can
      // shorten the result, even to an empty string.
      int length = Random.Next(p.MaxLength) + 1;
      while (length-- > 0) {
        builder.Append(_Characters[Random.Next(_Characters.Length)]);
      }
      return builder.ToString().Trim();
    }
  }
}
