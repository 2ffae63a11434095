// Stand-in for the Backblaze B2 service: serves the B2 native API (v1) from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.B2Server
{
	public static class Program
	{
		/// <summary>B2Server [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10005";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "b2-store");
			using (var server = new B2Server(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("B2 stand-in on {0}{1} keeping its store in {2}", server.BaseUrl, B2Server.AuthorizePath, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
