// Stand-in for the Service Bus: serves the entity management calls of its namespaces from a folder on disk.
using System;
using System.IO;
using System.Threading;

namespace TalraRo.Stubs.ServiceBusServer
{
	public static class Program
	{
		/// <summary>ServiceBusServer [host:port] [store folder]; runs until stopped.</summary>
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10125";
			string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "servicebus-store");
			using (var server = new ServiceBusServer(hostPort, folder))
			{
				server.Start();
				Console.WriteLine("Service Bus stand-in on {0} keeping its store in {1}", server.BaseUrl, folder);
				Thread.Sleep(Timeout.Infinite);
			}
		}
	}
}
