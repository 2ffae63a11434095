/*
 * Produces values from the lines of a text file, in order or at random. Validation requires a
 * non-empty file name that exists, checked again on every Next call, which returns null when it
 * fails. The lines are read once and cached in m_lines. Reset rewinds only the sequential counter
 * and keeps the cached lines.
 */
using System;
using System.IO;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    [GeneratorDescription(Guid = "{1C73330D-701B-405f-A786-83979035A0E2}",
                          ResourceName = "TextLinesGeneratorName",
                          ParametersType = typeof(TextLinesGeneratorParameters))]
    class TextLinesGenerator : BaseGenerator
    {
        private int m_seqCounter = 0;
        private string[] m_lines;

        private bool IsValid(TextLinesGeneratorParameters @params)
        {
            return !string.IsNullOrEmpty(@params.FileName) && File.Exists(@params.FileName);
        }

        public override bool IsValid()
        {
            TextLinesGeneratorParameters args = Parameters.As<TextLinesGeneratorParameters>();
            if (!IsValid(args))
            {
                Error = Resources.SpecifiedFileDoesNotExist;
                return false;
            }
            return true;
        }

        public override void Reset()
        {
            base.Reset();
            m_seqCounter = 0;
        }

        public override string Next()
        {
            TextLinesGeneratorParameters args = Parameters.As<TextLinesGeneratorParameters>();
            if (!IsValid(args))
            {
                return null;
            }

            if (m_lines == null)
            {
                m_lines = FileHelper.ReadTextLines(args.FileName);
            }

            if (m_lines.Length == 0)
            {
                // An empty file yields an empty string rather than null.
                return string.Empty;
            }

            string value;
            if (args.IsSequential)
            {
                value = m_lines[m_seqCounter++];
                m_seqCounter %= m_lines.Length;
            }
            else
            {
                // Next(n) returns 0 to n - 1, so any line may repeat.
                value = m_lines[Random.Next(m_lines.Length)];
            }

            return value;
        }
    }
}
