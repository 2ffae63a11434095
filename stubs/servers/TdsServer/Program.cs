// Stand-in for SQL Server: a TDS server whose queries SQLite answers from the data files named on the command line.
using System;
using System.Collections.Generic;
using System.Threading;

namespace TalraRo.Stubs.TdsServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: TdsServer host:port file... [--login user:password]... Each .sql (a script) or .db (a SQLite file) becomes a
        /// database named after the file. Without --login any SQL login is taken; integrated logins are always taken.
        /// </summary>
        public static int Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "127.0.0.1:10433";
            var files = new List<string>();
            var logins = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--login" && i + 1 < args.Length)
                {
                    var login = args[++i];
                    logins[login.Substring(0, login.IndexOf(':'))] = login.Substring(login.IndexOf(':') + 1);
                }
                else
                {
                    files.Add(args[i]);
                }
            }
            var server = new TdsServer(address, new SqliteEngine(files), logins);
            server.Start();
            Console.WriteLine("SQL Server stand-in (TDS) listening on {0}", address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
