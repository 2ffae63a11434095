// Stand-in for the LumenWorks CsvReader (not served), with the members the file import calls; CsvHelper's parser does the reading.
using System;
using System.Globalization;
using System.IO;

using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>
	/// Reads a delimited file record by record. With headers, the first record names the fields
	/// and FieldCount is its length; fields missing from a shorter record follow MissingFieldAction.
	/// </summary>
	internal sealed class CsvReader : IDisposable
	{
		private readonly CsvParser _Parser;
		private readonly string[] _Headers;
		private string[] _Record;

		public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
		{
			_Parser = new CsvParser(reader, new CsvConfiguration(CultureInfo.InvariantCulture)
			{
				Delimiter = delimiter.ToString(),
				HasHeaderRecord = hasHeaders,
				BadDataFound = null,
			});
			// the importer always reads a header row; without one there are no field names
			_Headers = hasHeaders && _Parser.Read() ? _Parser.Record : new string[0];
			FieldCount = _Headers.Length;
		}

		public MissingFieldAction MissingFieldAction { get; set; }

		public int FieldCount { get; private set; }

		public string[] GetFieldHeaders()
		{
			return (string[])_Headers.Clone();
		}

		public bool ReadNextRecord()
		{
			_Record = _Parser.Read() ? _Parser.Record : null;
			return _Record != null;
		}

		public string this[int field]
		{
			get
			{
				if (_Record == null)
				{
					throw new InvalidOperationException("No current record.");
				}
				if (field < _Record.Length)
				{
					return _Record[field];
				}
				switch (MissingFieldAction)
				{
					case MissingFieldAction.ReplaceByNull:
						return null;
					case MissingFieldAction.ReplaceByEmpty:
						return string.Empty;
					default:
						throw new FormatException(string.Format(CultureInfo.InvariantCulture,
							"Record {0} has no field {1}.", _Parser.Row, field));
				}
			}
		}

		public void Dispose()
		{
			_Parser.Dispose();
		}
	}
}
