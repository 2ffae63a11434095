using System.Data.SqlClient;

namespace TalraRo.TableXplorer.Common.Infrastructure
{
    /// <summary>
    /// Where an SQL import reads from: a table or view, or a query.
    /// </summary>
    public enum SqlImportSourceType
    {
        TableView,
        Query
    }

    /// <summary>
    /// The SQL Server connection of an import: ToString gives the connection string, with Windows
    /// authentication when no user name is set.
    /// </summary>
    public class SqlConnectionProperties
    {
        public string ServerName { get; set; }

        public string DatabaseName { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public override string ToString()
        {
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = string.IsNullOrEmpty(ServerName) ? "." : ServerName
            };
            if (!string.IsNullOrEmpty(DatabaseName))
            {
                builder.InitialCatalog = DatabaseName;
            }
            if (string.IsNullOrEmpty(UserName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = UserName;
                builder.Password = Password ?? string.Empty;
            }
            return builder.ConnectionString;
        }
    }
}
