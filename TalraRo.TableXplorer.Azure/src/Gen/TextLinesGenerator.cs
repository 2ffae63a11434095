/*
 * Supplies string values for generated entity properties by drawing lines from a text file named
 * in the generator's parameters. IsValid reports a missing file through Error, while Next quietly
 * returns null in that case. On the first valid Next call the file's lines are read and kept in
 * m_lines. Later calls either walk those lines in order, wrapping at the end, or pick one at
 * random. Reset only rewinds the sequential position, so the cached lines stay loaded.
 */
namespace TalraRo.TableXplorer.Azure.Gen
{
    using System.IO;

    using Helpers;
    using Infrastructure;
    using Properties;

    [GeneratorDescription(
        Guid = "{1C73330D-701B-405f-A786-83979035A0E2}",
        AppliesTo = EntityPropertyType.String,
        ResourceName = "TextLinesGeneratorName",
        ParametersType = typeof(TextLinesGeneratorParameters))]
    internal class TextLinesGenerator : BaseGenerator
    {
        /// <summary>
        /// Index of the next line to return in sequential mode, kept within 0..m_lines.Length-1 by
        /// the modulo in Next.
        /// </summary>
        private int m_seqCounter;
        private string[] m_lines;

        /// <summary>
        /// Needs a non-empty file name that exists on disk; a null or empty name fails before the
        /// disk is checked.
        /// </summary>
        private bool IsValid(TextLinesGeneratorParameters @params)
        {
            return !string.IsNullOrEmpty(@params.FileName) && File.Exists(@params.FileName);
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
            m_seqCounter = 0;
        }

        public override object Next()
        {
            var @params = Parameters.As<TextLinesGeneratorParameters>();
            if (!IsValid(@params))
            {
                return null;
            }

            if (m_lines == null)
            {
                m_lines = FileHelper.ReadTextLines(@params.FileName);
            }

            if (m_lines.Length == 0)
            {
                // An empty file yields an empty string rather than null, which is kept apart from
                // the invalid-parameters case.
                return string.Empty;
            }

            string log;
            if (@params.IsSequential)
            {
                log = m_lines[m_seqCounter++];
                // Wraps after each read, so with 3 lines the indices go 0, 1, 2, 0, 1.
                m_seqCounter %= m_lines.Length;
            }
            else
            {
                log = m_lines[Random.Next(m_lines.Length)];
            }
            return log;
        }
    }
}
