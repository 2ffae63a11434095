/*
 * Defines an exception that records where in a source file a problem was found: the file path,
 * line, character offset and column. Its message is either given directly or built from those four
 * values. All five values are written to and read back from serialization data, so they survive
 * being serialized.
 */
using System;
using System.Globalization;
using System.Runtime.Serialization;

[Serializable]
internal class PositionedException : Exception
{
    /// <summary>
    /// Returned by Message in place of the base message, which both constructor chains set to
    /// empty.
    /// </summary>
    private string message;
    private string filePath;
    private int lineNumber;
    private long charNumber;
    private int badColumnIndex;

    public PositionedException()
        :this(null, null)
    {
    }

    public PositionedException(string message)
        :this(message, null)
    {
    }

    public PositionedException(string message, Exception innerException)
        : base(string.Empty, innerException)
    {
        this.message = message ?? string.Empty;

        this.filePath = string.Empty;
        // With only a message given, -1 in each position field marks that position as unknown, and
        // filePath is set to empty rather than null.
        this.badColumnIndex = -1;
        this.charNumber = -1;
        this.lineNumber = -1;
    }

    public PositionedException(string filePath, int lineNumber, long charNumber, int badColumnIndex)
        :this(filePath, lineNumber, charNumber, badColumnIndex, null)
    {
    }

    public PositionedException(string filePath, int lineNumber, long charNumber, int badColumnIndex, Exception innerException)
        : base(string.Empty, innerException)
    {
        this.filePath = filePath ?? string.Empty;
        this.lineNumber = lineNumber;
        this.charNumber = charNumber;
        this.badColumnIndex = badColumnIndex;

        // The format arguments are passed as offset, column, line, path, so placeholders 0 to 3 in
        // the format string must follow that order.
        this.message = string.Format(CultureInfo.InvariantCulture, MessageFormats.ImportExceptionSpecify(),
            this.charNumber, this.badColumnIndex, this.lineNumber, this.filePath);
    }

    protected PositionedException(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
        // Reads back the keys written by GetObjectData; the key names in both methods must stay
        // identical or reading a missing key throws.
        this.message           = info.GetString("PositionedMessage");
        this.filePath      = info.GetString("FilePath");
        this.lineNumber    = info.GetInt32( "LineNumber");
        this.charNumber    = info.GetInt64( "CharNumber");
        this.badColumnIndex = info.GetInt32( "BadColumnIndex");
    }

    public string GetSource()
    {
        return this.filePath;
    }

    public int GetLine()
    {
        return this.lineNumber;
    }

    public long GetOffset()
    {
        return this.charNumber;
    }

    public int GetColumn()
    {
        return this.badColumnIndex;
    }

    public override string Message
    {
        get { return this.message; }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // Base data is written first so that the inherited state is restored by the base
        // serialization constructor.
        base.GetObjectData(info, context);

        info.AddValue("PositionedMessage", this.message);
        info.AddValue("FilePath",      this.filePath);
        info.AddValue("LineNumber",    this.lineNumber);
        info.AddValue("CharNumber",    this.charNumber);
        info.AddValue("BadColumnIndex", this.badColumnIndex);
    }
}
