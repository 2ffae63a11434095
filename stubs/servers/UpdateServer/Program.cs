// Stand-in for the vendor's update site: answers update checks from a folder of releases and serves their zips.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace TalraRo.Stubs.UpdateServer
{
    /// <summary>
    /// GET /update?product=P&amp;version=V answers &lt;update version="W" location="/releases/P/W.zip"/&gt; for
    /// the newest releases/P/W.zip with W above V, else &lt;update/&gt;; GET /releases/P/W.zip serves the zip.
    /// </summary>
    public class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string releasesFolder;

        public UpdateServer(string hostPort, string releasesFolder)
        {
            this.releasesFolder = releasesFolder;
            listener.Prefixes.Add("http://" + hostPort + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10081";
            string folder = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "releases");
            using (new UpdateServer(hostPort, folder))
            {
                Console.WriteLine("Update server on http://{0}/ serving {1}", hostPort, folder);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception e) { Console.Error.WriteLine(e); context.Response.StatusCode = 500; }
                context.Response.Close();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string[] segments = request.Url.AbsolutePath.Trim('/').Split('/');
            byte[] body;
            if (segments.Length == 1 && segments[0] == "update")
            {
                string product = request.QueryString["product"];
                Version current;
                if (string.IsNullOrEmpty(product) || product.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !Version.TryParse(request.QueryString["version"], out current))
                {
                    response.StatusCode = 400;
                    return;
                }
                string productFolder = Path.Combine(releasesFolder, product);
                var newest = (Directory.Exists(productFolder) ? Directory.GetFiles(productFolder, "*.zip") : new string[0])
                    .Select(path => { Version v; return Version.TryParse(Path.GetFileNameWithoutExtension(path), out v) ? v : null; })
                    .Where(v => v != null && v > current)
                    .OrderByDescending(v => v)
                    .FirstOrDefault();
                string xml = newest == null ? "<update />" : string.Format("<update version=\"{0}\" location=\"/releases/{1}/{0}.zip\" />", newest, SecurityElement.Escape(Uri.EscapeDataString(product)));
                body = Encoding.UTF8.GetBytes(xml);
                response.ContentType = "text/xml; charset=utf-8";
            }
            else if (segments.Length == 3 && segments[0] == "releases" && segments.Skip(1).All(s => s.Length > 0 && s != ".." && s.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
                     && File.Exists(Path.Combine(releasesFolder, Uri.UnescapeDataString(segments[1]), Uri.UnescapeDataString(segments[2]))))
            {
                body = File.ReadAllBytes(Path.Combine(releasesFolder, Uri.UnescapeDataString(segments[1]), Uri.UnescapeDataString(segments[2])));
                response.ContentType = "application/zip";
            }
            else
            {
                response.StatusCode = 404;
                return;
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
