// Stand-in for the Amazon SimpleDB service: the query API (2009-04-15) on HttpListener over an in-memory store.
using System;
using System.Threading;

namespace TalraRo.Stubs.SimpleDBServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: SimpleDBServer [host:port] [accessKey:secretKey]. With a key pair, requests must carry its signature.
        /// </summary>
        public static int Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : "127.0.0.1:10085";
            var server = new SimpleDBServer(address);
            if (args.Length > 1 && args[1].Contains(":"))
            {
                var i = args[1].IndexOf(':');
                server.Credentials[args[1].Substring(0, i)] = args[1].Substring(i + 1);
            }
            server.Start();
            Console.WriteLine("SimpleDB stand-in listening on http://{0}/", address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
