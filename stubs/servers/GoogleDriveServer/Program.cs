// Stand-in for Google Drive: serves the Drive v2 REST calls and the sign-in from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.GoogleDriveServer
{
	public static class Program
	{
		/// <summary>GoogleDriveServer [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10099";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "googledrive-store");
			using (var server = new GoogleDriveServer(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("Google Drive stand-in on {0}/drive/v2/, {0}/upload/drive/v2/, {0}/batch, {0}/oauth2/v4/token and {0}/o/oauth2/, keeping its store in {1}", server.BaseUrl, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
