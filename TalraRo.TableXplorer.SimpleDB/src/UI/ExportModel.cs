/*
 * Holds the account and table name for an export. The account is fixed at construction, while the
 * table name can be changed later.
 */
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
	/// <summary>
	/// Export model.
	/// </summary>
	class ExportModel
	{
		#region Properties

		public string Table { get; set; }

		public IStorageAccount Account { get; private set; }

		#endregion

		#region CTORS

		public ExportModel(IStorageAccount account, string table)
		{
			Table = table;
			Account = account;
		}

		#endregion
	}
}
