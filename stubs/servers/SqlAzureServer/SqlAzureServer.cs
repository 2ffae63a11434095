// Stand-in for the SQL Azure management API (version 1.0): servers, their administrator password and firewall rules per subscription, kept in a folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TalraRo.Stubs.SqlAzureServer
{
	/// <summary>
	/// Answers the calls under /{subscription}/servers: list, create (the server gets a new name),
	/// delete, ?op=ResetPassword, and the firewall rules of a server: list, create or replace (PUT),
	/// ?op=AutoDetectClientIP (a rule for the caller's own address) and delete. Bodies are XML in the
	/// SQL Azure namespace; every request must carry x-ms-version 1.0. The store is store.xml in the
	/// folder. The real service asks for the subscription's management certificate over HTTPS; this
	/// stand-in listens on plain http (Mono's HttpListener needs its server certificate installed in
	/// the user's profile for https), so client certificates are not seen and not checked.
	/// </summary>
	public sealed class SqlAzureServer : IDisposable
	{
		private static readonly XNamespace Ns = "http://schemas.microsoft.com/sqlazure/2010/12/";
		private readonly HttpListener listener = new HttpListener();
		private readonly string file;
		private readonly object sync = new object();
		private readonly XElement store;

		public SqlAzureServer(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			listener.Prefixes.Add(BaseUrl + "/");
			Directory.CreateDirectory(folder);
			file = Path.Combine(folder, "store.xml");
			store = File.Exists(file) ? XElement.Load(file) : new XElement("Store");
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
				int status;
				lock (sync)
				{
					status = Answer(context.Request, out reply);
				}
				response.StatusCode = status;
				if (reply != null)
				{
					var bytes = Encoding.UTF8.GetBytes(new XDocument(reply).ToString());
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

		private static XElement Error(string code, string message)
		{
			return new XElement(Ns + "Error", new XElement(Ns + "Code", code), new XElement(Ns + "Message", message), new XElement(Ns + "Severity", 16), new XElement(Ns + "State", 1));
		}

		private int Answer(HttpListenerRequest request, out XElement reply)
		{
			reply = null;
			var parts = request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
			if (parts.Length < 2 || parts[1] != "servers" || parts.Length > 5 || (parts.Length >= 4 && parts[3] != "firewallrules"))
			{
				reply = Error("40000", "The resource was not found.");
				return 404;
			}
			if (request.Headers["x-ms-version"] != "1.0")
			{
				reply = Error("40001", "The x-ms-version header is missing or not 1.0.");
				return 400;
			}
			var method = request.HttpMethod;
			var op = request.QueryString["op"];
			var body = request.HasEntityBody ? XElement.Load(request.InputStream) : null;
			var subscription = store.Elements("Subscription").FirstOrDefault(x => (string)x.Attribute("Id") == parts[0]);
			if (subscription == null)
			{
				store.Add(subscription = new XElement("Subscription", new XAttribute("Id", parts[0])));
			}

			if (parts.Length == 2)
			{
				if (method == "GET")
				{
					reply = new XElement(Ns + "Servers", subscription.Elements("Server").Select(x =>
						new XElement(Ns + "Server", new XElement(Ns + "Name", (string)x.Attribute("Name")), new XElement(Ns + "AdministratorLogin", (string)x.Attribute("Login")), new XElement(Ns + "Location", (string)x.Attribute("Location")))));
					return 200;
				}
				if (method == "POST" && body != null)
				{
					var login = (string)body.Element(Ns + "AdministratorLogin");
					var password = (string)body.Element(Ns + "AdministratorLoginPassword");
					var location = (string)body.Element(Ns + "Location");
					if (string.IsNullOrEmpty(login) || string.IsNullOrEmpty(password) || string.IsNullOrEmpty(location))
					{
						reply = Error("40002", "AdministratorLogin, AdministratorLoginPassword and Location are required.");
						return 400;
					}
					var name = Guid.NewGuid().ToString("N").Substring(0, 10);
					subscription.Add(new XElement("Server", new XAttribute("Name", name), new XAttribute("Login", login), new XAttribute("Password", password), new XAttribute("Location", location)));
					Save();
					reply = new XElement(Ns + "ServerName", name);
					return 201;
				}
				return 405;
			}

			var server = subscription.Elements("Server").FirstOrDefault(x => (string)x.Attribute("Name") == parts[2]);
			if (server == null)
			{
				reply = Error("40640", "The server '" + parts[2] + "' was not found.");
				return 404;
			}
			if (parts.Length == 3)
			{
				if (method == "DELETE")
				{
					server.Remove();
					Save();
					return 200;
				}
				if (method == "POST" && op == "ResetPassword" && body != null && body.Name == Ns + "AdministratorLoginPassword" && body.Value.Length > 0)
				{
					server.SetAttributeValue("Password", body.Value);
					Save();
					return 200;
				}
				reply = Error("40002", "The request is not supported.");
				return 400;
			}

			if (parts.Length == 4)
			{
				if (method != "GET")
				{
					return 405;
				}
				reply = new XElement(Ns + "FirewallRules", server.Elements("FirewallRule").Select(x =>
					new XElement(Ns + "FirewallRule", new XElement(Ns + "Name", (string)x.Attribute("Name")), new XElement(Ns + "StartIpAddress", (string)x.Attribute("Start")), new XElement(Ns + "EndIpAddress", (string)x.Attribute("End")))));
				return 200;
			}

			var rule = server.Elements("FirewallRule").FirstOrDefault(x => (string)x.Attribute("Name") == parts[4]);
			if (method == "DELETE")
			{
				if (rule == null)
				{
					reply = Error("40645", "The firewall rule '" + parts[4] + "' was not found.");
					return 404;
				}
				rule.Remove();
				Save();
				return 200;
			}
			string start, end;
			if (method == "POST" && op == "AutoDetectClientIP")
			{
				start = end = request.RemoteEndPoint.Address.ToString();
				reply = new XElement(Ns + "IpAddress", start);
			}
			else if (method == "PUT" && body != null)
			{
				start = (string)body.Element(Ns + "StartIpAddress");
				end = (string)body.Element(Ns + "EndIpAddress");
				IPAddress startAddress, endAddress;
				if (!IPAddress.TryParse(start ?? string.Empty, out startAddress) || !IPAddress.TryParse(end ?? string.Empty, out endAddress))
				{
					reply = Error("40002", "StartIpAddress and EndIpAddress must be IP addresses.");
					return 400;
				}
			}
			else
			{
				return 405;
			}
			var created = rule == null;
			if (created)
			{
				server.Add(rule = new XElement("FirewallRule", new XAttribute("Name", parts[4])));
			}
			rule.SetAttributeValue("Start", start);
			rule.SetAttributeValue("End", end);
			Save();
			return created ? 201 : 200;
		}

		private void Save()
		{
			store.Save(file);
		}
	}
}
