// Stand-in for the OneDrive service: serves the drive API and its sign-in from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.OneDriveServer
{
	public static class Program
	{
		/// <summary>OneDriveServer [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10094";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "onedrive-store");
			using (var server = new OneDriveServer(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("OneDrive stand-in on {0} (API {1}, sign-in {2}) keeping its store in {3}", server.BaseUrl, server.ApiUrl, server.AuthUrl, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
