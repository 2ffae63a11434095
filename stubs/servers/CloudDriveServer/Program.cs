// Stand-in for the Amazon Cloud Drive node API: serves the API and the sign-in from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.CloudDriveServer
{
	public static class Program
	{
		/// <summary>CloudDriveServer [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10095";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "clouddrive-store");
			using (var server = new CloudDriveServer(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("Cloud Drive stand-in on {0}/drive/v1/, {0}/cdproxy/ and {0}/auth/o2/token, keeping its store in {1}", server.BaseUrl, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
