/*
 * Collects the user's choices for importing SQL data into one storage table: target account and
 * table, source (table/view or query), server and credentials, key columns and import options.
 * GetConnectionProperties turns the server settings into a ConnectionProperties, either for the
 * chosen database or for "master".
 */
using System;
using System.Collections.Generic;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Import
{
    internal class ImportModel
    {
        public IStorageAccount Account { get; private set; }
        public string Table { get; private set; }
        public List<string> Properties { get; private set; }
        public string Query { get; set; }
        public ImportSourceType Type { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public bool UseWindowsAuthentication { get; set; }
        public string PartitionKey { get; set; }
        public string RowKey { get; set; }
        public bool DeleteExistingData { get; set; }
        public bool IgnoreErrors { get; set; }
        public bool UseBatching { get; set; }

        public ImportModel(IStorageAccount account, string table)
        {
            Table = table;
            Account = account;
            Properties = new List<string>();
        }

        /// <summary>
        /// Copies the items into the model's own list, so later changes to the caller's list do not
        /// reach the model.
        /// </summary>
        public void SetProperties(List<string> properties)
        {
            Properties.Clear();
            Properties.AddRange(properties);
        }

        /// <summary>
        /// useMaster swaps the database name for "master" while keeping server and credentials.
        /// </summary>
        public ConnectionProperties GetConnectionProperties(bool useMaster)
        {
            var cp = new ConnectionProperties()
            {
                DatabaseName = useMaster ? "master" : DatabaseName,
                ServerName = ServerName,
            };

            // Under Windows authentication UserName stays unset, so ConnectionProperties.ToString
            // falls back to integrated security.
            if (!UseWindowsAuthentication)
            {
                cp.UserName = UserName;
                // An empty user name means SQL login as "sa", e.g. blank user with password "x"
                // gives User Id "sa".
                if (String.IsNullOrEmpty(cp.UserName))
                {
                    cp.UserName = "sa";
                }
                cp.Password = Password;
            }

            return cp;
        }
    }

    internal enum ImportSourceType
    {
        TableView,
        Query
    }
}
