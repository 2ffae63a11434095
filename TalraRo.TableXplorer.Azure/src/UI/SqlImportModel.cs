using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// The destination of an SQL import, and the connection properties the wizard builds.
    /// </summary>
    internal class SqlImportModel
    {
        public SqlImportModel(IStorageAccount account, string table)
        {
            Account = account;
            Table = table;
        }

        public IStorageAccount Account { get; private set; }

        public string Table { get; private set; }

        /// <summary>
        /// Without a database the server's master database is used; SQL authentication without a
        /// user name logs in as sa.
        /// </summary>
        public static SqlConnectionProperties GetConnectionProperties(string serverName, string dbName, string userName, string password, bool useWindowsAuthentication = true)
        {
            var connectionProperties = new SqlConnectionProperties
            {
                DatabaseName = string.IsNullOrEmpty(dbName) ? "master" : dbName,
                ServerName = serverName
            };

            if (!useWindowsAuthentication)
            {
                connectionProperties.UserName = string.IsNullOrEmpty(userName) ? "sa" : userName;
                connectionProperties.Password = password;
            }

            return connectionProperties;
        }
    }
}
