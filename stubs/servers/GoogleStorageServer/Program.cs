// Stand-in for the Google Cloud Storage XML API: serves buckets and objects from memory, and issues sign-in tokens.
using System;
using System.Linq;
using System.Threading;

namespace TalraRo.Stubs.GoogleStorageServer
{
	public static class Program
	{
		/// <summary>GoogleStorageServer [host:port] [accessId=secret ...] (the signed-URL keys); runs until stopped.</summary>
		public static void Main(string[] args)
		{
			using (var server = new GoogleStorageServer(args.Length > 0 ? args[0] : "127.0.0.1:10096"))
			{
				foreach (var key in args.Skip(1).Select(x => x.Split(new[] { '=' }, 2)).Where(x => x.Length == 2))
					server.AddHmacKey(key[0], key[1]);
				server.Start();
				Console.WriteLine("Google Cloud Storage stand-in on {0}", server.BaseUrl);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
