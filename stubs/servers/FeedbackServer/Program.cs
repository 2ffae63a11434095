// Stand-in for the vendor's feedback and error-report address: keeps each posted form as one line of a file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace TalraRo.Stubs.FeedbackServer
{
	/// <summary>
	/// POST /contact (application/x-www-form-urlencoded) appends the decoded fields, as one tab-separated
	/// line of name=value pairs, to the messages file and answers 200; anything else answers 404.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			string hostPort = args.Length > 0 ? args[0] : "127.0.0.1:10090";
			string file = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "feedback.txt");
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add("http://" + hostPort + "/");
				listener.Start();
				Console.WriteLine("Feedback server on http://{0}/contact writing {1}", hostPort, file);
				while (true)
				{
					var context = listener.GetContext();
					if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/contact")
					{
						string body;
						using (var reader = new StreamReader(context.Request.InputStream))
						{
							body = reader.ReadToEnd();
						}
						var fields = body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
							.Select(x => x.Split(new[] { '=' }, 2))
							.Select(x => WebUtility.UrlDecode(x[0]) + "=" + (x.Length > 1 ? WebUtility.UrlDecode(x[1]) : string.Empty).Replace("\r", "\\r").Replace("\n", "\\n"));
						File.AppendAllText(file, DateTime.UtcNow.ToString("o") + "\t" + string.Join("\t", fields) + Environment.NewLine);
					}
					else
					{
						context.Response.StatusCode = 404;
					}
					context.Response.Close();
				}
			}
		}
	}
}
