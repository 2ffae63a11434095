/*
 * Produces random text by picking words, with repeats allowed, from the space-separated Text
 * parameter and joining them with single spaces.
 */
using System.Collections.Generic;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription
    (
        Guid = "{B6EC27F3-1411-44c6-8465-0EA5CC44A77D}",
        ResourceName = "TextShuffleGeneratorName",
        ParametersType = typeof(TextShuffleGeneratorParameters)
    )]
    internal class TextShuffleGenerator : BaseGenerator
    {
        private string[] m_words;

        public override bool IsValid()
        {
            return true;
        }

        public override string Next()
        {
            TextShuffleGeneratorParameters parameters = Parameters.As<TextShuffleGeneratorParameters>();
            // The words are split out only on the first call and then cached, so changes to the
            // Text parameter after that are not seen.
            if (m_words == null)
            {
                string txt = parameters.Text;
                if (string.IsNullOrEmpty(txt)) txt = string.Empty;
                m_words = txt.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            }

            if (m_words.Length > 0)
            {
                // Adding one keeps the count from ever being zero, so a non-empty word list always
                // gives at least one word.
                int count = Random.Next(255) + 1;
                List<string> words = new List<string>(count);
                
                for (int i = 0; i < count; i++)
                {
                    string word = m_words[Random.Next(m_words.Length)];
                    words.Add(word);
                }

                return string.Join(" ", words.ToArray());
            }

            // Reached when Text is null, empty or only spaces, since splitting then yields no
            // words.
            return string.Empty;
        }
    }
}
