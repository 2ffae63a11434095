/*
 * Builds strings of random words drawn from the Text parameter, reusing the word list split on the
 * first call; empty or missing text yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen {
    [GeneratorDescription(
        Guid = "{B6EC27F3-1411-44c6-8465-0EA5CC44A77D}",
        AppliesTo = EntityPropertyType.String, 
        ResourceName="TextShuffleGeneratorName",
        ParametersType=typeof(TextShuffleGeneratorParameters))]
    class TextShuffleGenerator : BaseGenerator {

        private string[] _Words;
        
        public override bool IsValid() {
            return true;
        }

        public override object Next() {
            var p = Parameters.As<TextShuffleGeneratorParameters>();

            if (_Words == null) {
                string text = p.Text;
                if (string.IsNullOrEmpty(text)) {
                    text = string.Empty;
                }
                // Only spaces separate words; Reset does not clear _Words, so later changes to
                // Text are not seen by this instance.
                _Words = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }

            if (_Words.Length > 0) {
                // Random.Next(255) returns 0 to 254, so each string holds 1 to 255 words, picked
                // with repetition.
                int count = Random.Next(255) + 1;
                var list = new List<string>(count);
                for (int i = 0; i < count; i++) {
                    var word = _Words[Random.Next(_Words.Length)];
                    list.Add(word);
                }
                return string.Join(" ", list.ToArray());
            }

            return String.Empty;
        }
    }
}
