namespace LumenWorks.Framework.IO.Csv
{
    /// <summary>
    /// Specificies action on encountering missing fields with an attempt to read a raw record.
    /// </summary>
    public enum MissingFieldAction
    {
        /// <summary>
        /// On missing field, throw a <see cref="MissingFieldCsvException"/> exception.
        /// </summary>
        ParseError = 0,

        /// <summary>
        /// Silently replace missing fields by an empty string.
        /// </summary>
        ReplaceByEmpty = 1,

        /// <summary>
        /// Silently replace missing fields by a <see langword="null">null</see> reference.
        /// </summary>
        ReplaceByNull = 2
    }

    /// <summary>
    /// Specifies action on encountering a parse error while reading a field.
    /// A parse error can occur when (but not only) a quoted field has characters after the closing quote.
    /// Example: "ABC"D,GHI
    /// </summary>
    /// <remarks>
    /// A typical action is to attempt to recover the structure by finding the next delimiter.
    /// With the example above, this would result in the current field being "ABCD" and the next one being "GHI".
    /// </remarks>
    public enum ParseErrorAction
    {
        /// <summary>
        /// Raises the <see cref="CsvReader.ParseError" /> event.
        /// </summary>
        RaiseEvent = 0,

        /// <summary>
        /// Advance the reader to the next line and resume parsing.
        /// </summary>
        AdvanceToNextLine = 1,

        /// <summary>
        /// Throws a <see cref="MalformedCsvException" />.
        /// </summary>
        ThrowException = 2
    }
}
