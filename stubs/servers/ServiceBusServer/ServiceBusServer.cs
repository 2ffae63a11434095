// Stand-in for the Service Bus entity management of the namespaces: queues, topics, subscriptions and rules, kept in a folder with the issuer credentials of each namespace.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TalraRo.Stubs.ServiceBusServer
{
	/// <summary>
	/// Plain REST over XML under /{namespace}/ (each further segment URL-escaped, so entity paths
	/// may hold slashes): GET queues, PUT/DELETE queues/{path}; GET topics, PUT/DELETE topics/{path};
	/// GET topics/{topic}/subscriptions, PUT/DELETE topics/{topic}/subscriptions/{name} (a new
	/// subscription gets the $Default rule that passes every message); GET .../{name}/rules,
	/// PUT/DELETE .../rules/{rule}. PUT bodies are the entity's description element, kept as sent;
	/// lists answer an Entities element of them, each marked with its path attributes. Every request
	/// carries "Authorization: SharedSecret base64(issuer:secret)"; the first credentials a namespace
	/// sees become its own (the portal's part), later ones must match (else 401). Answers: 201
	/// created, 200, 404 not found, 409 already there. Each namespace is one file {namespace}.xml.
	/// </summary>
	public sealed class ServiceBusServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object sync = new object();

		public ServiceBusServer(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			listener.Prefixes.Add(BaseUrl + "/");
			this.folder = folder;
			Directory.CreateDirectory(folder);
		}

		public string BaseUrl { get; private set; }

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try
					{
						context = listener.GetContext();
					}
					catch (Exception)
					{
						return;
					}
					ThreadPool.QueueUserWorkItem(_ => Handle(context));
				}
			}) { IsBackground = true }.Start();
		}

		public void Dispose()
		{
			listener.Close();
		}

		private void Handle(HttpListenerContext context)
		{
			var response = context.Response;
			try
			{
				XElement reply;
				lock (sync)
				{
					response.StatusCode = Answer(context.Request, out reply);
				}
				if (reply != null)
				{
					var bytes = Encoding.UTF8.GetBytes(reply.ToString());
					response.ContentType = "application/xml; charset=utf-8";
					response.ContentLength64 = bytes.Length;
					response.OutputStream.Write(bytes, 0, bytes.Length);
				}
			}
			catch (Exception e)
			{
				response.StatusCode = 500;
				Console.Error.WriteLine(e);
			}
			finally
			{
				response.Close();
			}
		}

		private int Answer(HttpListenerRequest request, out XElement reply)
		{
			reply = null;
			var raw = request.RawUrl.Split('?')[0];
			var parts = raw.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
			if (parts.Length < 2 || parts[0].Length == 0 || parts[0].IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
			{
				return 404;
			}

			// The namespace and its credentials.
			var file = Path.Combine(folder, parts[0] + ".xml");
			var ns = File.Exists(file) ? XElement.Load(file) : null;
			var credentials = (request.Headers["Authorization"] ?? string.Empty).Split(' ');
			string issuer = null, secret = null;
			if (credentials.Length == 2 && credentials[0] == "SharedSecret")
			{
				var pair = Encoding.UTF8.GetString(Convert.FromBase64String(credentials[1])).Split(new[] { ':' }, 2);
				issuer = pair[0];
				secret = pair.Length > 1 ? pair[1] : null;
			}
			if (string.IsNullOrEmpty(issuer) || string.IsNullOrEmpty(secret))
			{
				return 401;
			}
			if (ns == null)
			{
				ns = new XElement("Namespace", new XAttribute("Issuer", issuer), new XAttribute("Secret", secret));
				ns.Save(file);
			}
			else if ((string)ns.Attribute("Issuer") != issuer || (string)ns.Attribute("Secret") != secret)
			{
				return 401;
			}

			// The entity kind, its keys (path attributes) and the parent that must exist.
			string kind;
			XAttribute[] keys;
			Func<XElement, bool> parentExists = x => true;
			var route = string.Join("/", parts.Skip(1).Where((p, i) => i % 2 == 0));
			switch (route)
			{
				case "queues":
					kind = "Queue";
					keys = parts.Length > 2 ? new[] { new XAttribute("Path", parts[2]) } : new XAttribute[0];
					break;
				case "topics":
					kind = "Topic";
					keys = parts.Length > 2 ? new[] { new XAttribute("Path", parts[2]) } : new XAttribute[0];
					break;
				case "topics/subscriptions":
					kind = "Subscription";
					keys = new[] { new XAttribute("Topic", parts[2]) }.Concat(parts.Length > 4 ? new[] { new XAttribute("Name", parts[4]) } : new XAttribute[0]).ToArray();
					parentExists = x => Find(x, "Topic", new XAttribute("Path", parts[2])).Any();
					break;
				case "topics/subscriptions/rules":
					kind = "Rule";
					keys = new[] { new XAttribute("Topic", parts[2]), new XAttribute("Subscription", parts[4]) }.Concat(parts.Length > 6 ? new[] { new XAttribute("Name", parts[6]) } : new XAttribute[0]).ToArray();
					parentExists = x => Find(x, "Subscription", new XAttribute("Topic", parts[2]), new XAttribute("Name", parts[4])).Any();
					break;
				default:
					return 404;
			}
			if (!parentExists(ns))
			{
				return 404;
			}
			var found = Find(ns, kind, keys).ToList();
			var single = parts.Length % 2 == 1;

			if (!single)
			{
				if (request.HttpMethod != "GET")
				{
					return 405;
				}
				reply = new XElement("Entities", found);
				return 200;
			}
			if (request.HttpMethod == "DELETE")
			{
				if (found.Count == 0)
				{
					return 404;
				}
				found[0].Remove();
				// A topic takes its subscriptions and their rules with it, a subscription its rules.
				if (kind == "Topic")
				{
					ns.Elements().Where(x => (string)x.Attribute("Topic") == parts[2]).Remove();
				}
				if (kind == "Subscription")
				{
					Find(ns, "Rule", new XAttribute("Topic", parts[2]), new XAttribute("Subscription", parts[4])).Remove();
				}
				ns.Save(file);
				return 200;
			}
			if (request.HttpMethod == "PUT")
			{
				// Queues and topics share one set of names.
				if (found.Count > 0 || (kind == "Queue" && Find(ns, "Topic", keys).Any()) || (kind == "Topic" && Find(ns, "Queue", keys).Any()))
				{
					return 409;
				}
				var entity = XElement.Load(request.InputStream);
				entity.Name = kind;
				entity.Add(keys);
				ns.Add(entity);
				if (kind == "Subscription")
				{
					ns.Add(new XElement("Rule", new XAttribute("Topic", parts[2]), new XAttribute("Subscription", parts[4]), new XAttribute("Name", "$Default"),
						new XElement("Name", "$Default"), new XElement("Filter", new XAttribute("Type", "SqlFilter"), "1=1")));
				}
				ns.Save(file);
				reply = entity;
				return 201;
			}
			return 405;
		}

		private static System.Collections.Generic.IEnumerable<XElement> Find(XElement ns, string kind, params XAttribute[] keys)
		{
			return ns.Elements(kind).Where(x => keys.All(k => string.Equals((string)x.Attribute(k.Name), k.Value, StringComparison.OrdinalIgnoreCase)));
		}
	}
}
