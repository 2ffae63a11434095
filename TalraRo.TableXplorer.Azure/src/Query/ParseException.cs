using System;

namespace TalraRo.TableXplorer.Azure.Query
{
    /// <summary>
    /// A query syntax error, with the place of the offending token.
    /// </summary>
    [Serializable]
    internal class ParseException : ApplicationException
    {
        public ParseException(string message)
            : base(message)
        {
        }

        public int LineNumber { get; set; }

        public int LinePosition { get; set; }

        public int TokenLength { get; set; }
    }
}
