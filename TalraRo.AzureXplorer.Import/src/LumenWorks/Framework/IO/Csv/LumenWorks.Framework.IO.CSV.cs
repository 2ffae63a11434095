/*
 * Options for handling parse errors and short records while reading CSV; the importer selects
 * ReplaceByNull.
 */
namespace LumenWorks.Framework.IO.Csv
{
	#region "Enumerations"

  internal enum ParseErrorAction
	{
		RaiseEvent = 0,
		AdvanceToNextLine = 1,
		ThrowException = 2
	}

  internal enum MissingFieldAction
  {
    ParseError = 0,
    ReplaceByEmpty = 1,
    ReplaceByNull = 2,
  }
	#endregion 
}
