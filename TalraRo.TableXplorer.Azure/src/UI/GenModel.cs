/*
 * Holds the account and table that the data generation form works on. Its property list starts
 * empty and is never null, and only the class itself can reassign it.
 */
using System.Collections.Generic;
using TalraRo.TableXplorer.Azure.Gen;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class GenModel
    {
        public IStorageAccount Account { get; private set; }
        public string Table { get; private set; }
        public List<GenProperty> Properties { get; private set; }

        public GenModel(IStorageAccount account, string table)
        {
            Table = table;
            Account = account;
            Properties = new List<GenProperty>();
        }
    }
}
