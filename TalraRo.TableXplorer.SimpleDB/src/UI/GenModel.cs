/*
 * Holds the inputs for code generation: the storage account, the table name and a property list
 * that starts empty. The property references are fixed after construction, but the list's contents
 * can still change.
 */
using System.Collections.Generic;

using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Gen;

namespace TalraRo.TableXplorer.SimpleDB.UI {
  internal class GenModel {
    public IStorageAccount Account { get; private set; }
    public string Table { get; private set; }
    public List<GenProperty> Properties { get; private set; }

    public GenModel(IStorageAccount account, string table) {
      this.Table = table;
      this.Account = account;

      this.Properties = new List<GenProperty>();
    }
  }
}
