// Stand-in for the SQL Azure management service: serves its server and firewall-rule calls from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.SqlAzureServer
{
	public static class Program
	{
		/// <summary>SqlAzureServer [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10124";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sqlazure-store");
			using (var server = new SqlAzureServer(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("SQL Azure management stand-in on {0} keeping its store in {1}", server.BaseUrl, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
