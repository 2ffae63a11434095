/*
 * Holds the settings of one export, shared by ExportForm's bindings and ExportController. Only
 * Account is fixed at construction; the others can be changed by the form.
 */
using System;
using System.Reflection;

using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.Export
{
    [Obfuscation(Feature = "properties renaming")]
    internal class ExportModel
    {
        public bool AsXml { get; set; }
        public string ExportPath { get; set; }
        public string[] Tables { get; set; }
        public string Table { get; set; }
        public string Separator { get; set; }
        public string FilterExpression { get; set; }

        public IStorageAccount Account { get; private set; }
        /// <summary>
        /// Rebuilt from Account on every read rather than stored.
        /// </summary>
        public Uri ServiceBaseUri
        {
            get { return UriHelper.ConstructTableUri(Account); }
        }

        public ExportModel(IStorageAccount account, string[] tables, string table)
        {
            Table = table;
            Tables = tables;
            Account = account;
        }
    }
}
