// Stand-in for Azure Data Lake Store Gen1: serves the WebHDFS REST calls and the sign-in from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.DataLakeServer
{
	public static class Program
	{
		/// <summary>DataLakeServer [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10093";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datalake-store");
			using (var server = new DataLakeServer(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("Data Lake stand-in on {0}/{{account}}/webhdfs/v1/ and {0}/{{tenant}}/oauth2/, keeping its store in {1}", server.BaseUrl, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
