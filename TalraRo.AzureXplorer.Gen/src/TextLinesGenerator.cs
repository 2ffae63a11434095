/*
 * Returns lines from a text file, either in order and wrapping back to the first line, or picked
 * at random. Validity requires a non-empty file name for a file that exists. The lines are read
 * once on first use and kept, and Reset only rewinds the position.
 */
using System.IO;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Gen.Properties;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen
{
    [GeneratorDescription(
        Guid = "{1C73330D-701B-405f-A786-83979035A0E2}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "TextLinesGeneratorName",
        ParametersType = typeof(TextLinesGeneratorParameters)
    )]
    public class TextLinesGenerator : BaseGenerator
    {
        private int _SeqCounter;
        private string[] _Lines;

        private bool IsValid(TextLinesGeneratorParameters @params)
        {
            return !string.IsNullOrEmpty(@params.FileName) &&
                File.Exists(@params.FileName);
        }

        public override bool IsValid()
        {
            var @params = Parameters.As<TextLinesGeneratorParameters>();
            if (!IsValid(@params))
            {
                Error = Resources.SpecifiedFileDoesNotExist;
                return false;
            }
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            _SeqCounter = 0;
        }

        public override object Next()
        {
            var @params = Parameters.As<TextLinesGeneratorParameters>();
            if (!IsValid(@params))
            {
                return null;
            }

            if (_Lines == null)
            {
                _Lines = Utils.ReadTextLines(@params.FileName);
            }

            if (_Lines.Length == 0)
            {
                // An empty file yields an empty string instead of indexing into an empty array.
                return string.Empty;
            }

            var val = @params.IsSequential ? (_Lines[_SeqCounter++]) : 
                (_Lines[Random.Next(_Lines.Length)]);
            // Keeps the position inside the array: with 3 lines the counter goes 0, 1, 2, then 3
            // becomes 0; in random mode it stays 0.
            _SeqCounter %= _Lines.Length;
            return val;
            
        }

    }
}
