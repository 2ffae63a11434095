/*
 * State edited by the generation dialog: the target account and table, fixed at construction, plus
 * an ordered, initially empty property list that GenController fills and reads by position.
 */
namespace TalraRo.AzureXplorer.Gen
{
    using System.Collections.Generic;
    using System.Reflection;

    using TalraRo.AzureXplorer.Common;

    [Obfuscation(Feature = "properties renaming")]
    internal class GenModel
    {
        public IStorageAccount Account { get; private set; }

        public string Table { get; private set; }

        public List<GenProperty> Properties { get; private set; }

        public GenModel(IStorageAccount account, string table)
        {
            this.Table = table;
            this.Account = account;
            this.Properties = new List<GenProperty>();
        }
    }
}
