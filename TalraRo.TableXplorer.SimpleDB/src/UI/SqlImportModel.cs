/*
 * Holds the account and table for a SQL import, and builds SqlConnectionProperties from the values
 * entered for the source server. An empty database name falls back to master. With Windows
 * authentication, which is the default, user name and password are ignored; otherwise an empty
 * user name becomes sa. For example, ("srv", "", null, "pw", false) gives database master, user sa
 * and password pw.
 */
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class SqlImportModel
    {
        public IStorageAccount Account { get; private set; }
        public string Table { get; private set; }

        public SqlImportModel(IStorageAccount account, string table)
        {
            Table = table;
            Account = account;
        }

        public static SqlConnectionProperties GetConnectionProperties(string serverName, string dbName,
                                                                      string userName, string password, bool useWindowsAuthentication = true)
        {
            var connectionProperties = new SqlConnectionProperties()
                                       {
                                           DatabaseName = string.IsNullOrEmpty(dbName) ? "master" : dbName,
                                           ServerName = serverName
                                       };

            if (!useWindowsAuthentication)
            {
                connectionProperties.UserName = userName;
                if (string.IsNullOrEmpty(connectionProperties.UserName))
                {
                    connectionProperties.UserName = "sa";
                }
                connectionProperties.Password = password;
            }

            return connectionProperties;
        }
    }
}
