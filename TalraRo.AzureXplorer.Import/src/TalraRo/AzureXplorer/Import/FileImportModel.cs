using System.ComponentModel;
using System.Reflection;

using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Import
{
    /// <summary>
    /// Settings of one file import: the target account and table, the source file and its format,
    /// and the options. ImportPath tells the bound form when the browse button sets it.
    /// </summary>
    [Obfuscation(Feature = "properties renaming")]
    internal class FileImportModel : INotifyPropertyChanged
    {
        private string _ImportPath;

        public event PropertyChangedEventHandler PropertyChanged;

        public IStorageAccount Account { get; private set; }
        public string[] Tables { get; private set; }
        public string Table { get; set; }
        public bool AsXml { get; set; }
        public string Separator { get; set; }
        public bool DeleteExistingData { get; set; }
        public bool IgnoreErrors { get; set; }

        public string ImportPath
        {
            get { return _ImportPath; }
            set
            {
                _ImportPath = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImportPath"));
            }
        }

        public FileImportModel(IStorageAccount account, string[] tables, string table)
        {
            Account = account;
            Tables = tables;
            Table = table;
            Separator = ",";
        }
    }
}
