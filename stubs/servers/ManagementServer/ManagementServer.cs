// Stand-in for the Azure Service Management API (management.core.windows.net) as AzureXplorer.Services' client calls it:
// locations, affinity groups, storage services and keys, hosted services, their certificates and deployments per slot,
// role instances, operation status and Traffic Manager profiles, kept in one XML store on disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;

namespace TalraRo.Stubs.ManagementServer
{
	class ServiceException : Exception
	{
		public HttpStatusCode Status;
		public string Code;
		public ServiceException(HttpStatusCode status, string code, string message) : base(message) { Status = status; Code = code; }
	}

	class Resp
	{
		public HttpStatusCode Status = HttpStatusCode.OK;
		public XElement Body;
		public string RequestId = Guid.NewGuid().ToString("N");
	}

	public static class Program
	{
		static readonly XNamespace W = "http://schemas.microsoft.com/windowsazure";
		static readonly XNamespace Cscfg = "http://schemas.microsoft.com/ServiceHosting/2008/10/ServiceConfiguration";
		/// <summary>The regions the service offers.</summary>
		static readonly string[] Locations = { "Anywhere US", "West US", "East US", "North Europe", "West Europe", "East Asia", "Southeast Asia" };
		static readonly object Gate = new object();
		static readonly Dictionary<string, string[]> StorageKeys = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		static XElement Store;
		static string StoreFile;

		/// <summary>
		/// Arguments: host:port and the store folder. Storage accounts named in AZURITE_ACCOUNTS (name:key1:key2;...) get
		/// the keys the storage stand-ins check, others new random keys.
		/// It listens on plain http: Mono's HttpListener serves https only from a certificate and key pair installed in
		/// the user's profile (.mono/httplistener), which the runs here do not set up, so the client certificate that
		/// AzureXplorer.Services loads from its store or file and attaches to every request is not checked here.
		/// </summary>
		public static void Main(string[] args)
		{
			var endpoint = args.Length > 0 ? args[0] : "127.0.0.1:10020";
			StoreFile = Path.Combine(args.Length > 1 ? args[1] : ".", "management.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StoreFile)));
			foreach (var account in (Environment.GetEnvironmentVariable("AZURITE_ACCOUNTS") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = account.Split(':');
				StorageKeys[parts[0]] = new[] { parts.ElementAtOrDefault(1), parts.ElementAtOrDefault(2) ?? parts.ElementAtOrDefault(1) };
			}
			Store = File.Exists(StoreFile) ? XElement.Load(StoreFile) : new XElement("Store");
			var listener = new HttpListener();
			listener.Prefixes.Add("http://" + endpoint + "/");
			listener.Start();
			Console.WriteLine("Service management stand-in listening at http://" + endpoint + "/");
			while (true)
			{
				var context = listener.GetContext();
				System.Threading.ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		static void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			Resp resp;
			try
			{
				string body;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				if (request.Headers["x-ms-version"] == null)
				{
					throw new ServiceException(HttpStatusCode.BadRequest, "MissingOrIncorrectVersionHeader", "The versioning header is not specified or was specified incorrectly.");
				}
				var segments = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
				var input = body.Length == 0 ? null : XElement.Parse(body);
				lock (Gate)
				{
					resp = Dispatch(request.HttpMethod, segments, request.QueryString, input);
					// Written beside it and put in its place, so that a reader never sees the store half written.
					var written = StoreFile + ".new";
					Store.Save(written);
					if (File.Exists(StoreFile)) File.Replace(written, StoreFile, null); else File.Move(written, StoreFile);
				}
			}
			catch (ServiceException e)
			{
				resp = new Resp { Status = e.Status, Body = new XElement(W + "Error", new XElement(W + "Code", e.Code), new XElement(W + "Message", e.Message)) };
			}
			catch (Exception e)
			{
				resp = new Resp { Status = HttpStatusCode.BadRequest, Body = new XElement(W + "Error", new XElement(W + "Code", "BadRequest"), new XElement(W + "Message", e.Message)) };
			}
			Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " " + (int)resp.Status);
			try
			{
				var response = context.Response;
				response.StatusCode = (int)resp.Status;
				response.Headers["x-ms-request-id"] = resp.RequestId;
				if (resp.Body != null)
				{
					var bytes = Encoding.UTF8.GetBytes(resp.Body.ToString(SaveOptions.DisableFormatting));
					response.ContentType = "application/xml; charset=utf-8";
					response.ContentLength64 = bytes.Length;
					response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				response.Close();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}

		static Resp Dispatch(string method, string[] s, System.Collections.Specialized.NameValueCollection query, XElement input)
		{
			if (s.Length < 2) throw NotFound();
			var sub = Store.Elements("Subscription").SingleOrDefault(x => (string)x.Attribute("Id") == s[0]);
			if (sub == null) Store.Add(sub = new XElement("Subscription", new XAttribute("Id", s[0])));
			var route = string.Join("/", s.Skip(1).Take(2));
			if (s[1] == "locations" && s.Length == 2 && method == "GET")
				return Ok(new XElement(W + "Locations", Locations.Select(l => new XElement(W + "Location", new XElement(W + "Name", l), new XElement(W + "DisplayName", l)))));
			if (s[1] == "operations" && s.Length == 3 && method == "GET")
				return Ok(Find(Folder(sub, "Operations"), "ID", s[2]));
			if (s[1] == "affinitygroups")
				return AffinityGroups(method, sub, s.Skip(2).ToArray(), input);
			if (route == "services/storageservices")
				return StorageServices(method, sub, s.Skip(3).ToArray(), query, input);
			if (route == "services/hostedservices")
				return HostedServices(method, sub, s.Skip(3).ToArray(), query, input);
			if (route == "services/WATM" && s.Length > 3 && s[3] == "profiles")
				return Profiles(method, sub, s.Skip(4).ToArray(), input);
			throw NotFound();
		}

		static Resp AffinityGroups(string method, XElement sub, string[] s, XElement input)
		{
			var groups = Folder(sub, "AffinityGroups");
			if (s.Length == 0 && method == "GET")
				return Ok(new XElement(W + "AffinityGroups", groups.Elements()));
			if (s.Length == 0 && method == "POST")
			{
				var name = Required(input, "Name");
				if (Find(groups, "Name", name, false) != null) throw Conflict("An affinity group named " + name + " already exists.");
				groups.Add(new XElement(W + "AffinityGroup", new XElement(W + "Name", name), new XElement(W + "Label", Required(input, "Label")),
					new XElement(W + "Description", (string)input.Element(W + "Description")), new XElement(W + "Location", Location(Required(input, "Location")))));
				return new Resp { Status = HttpStatusCode.Created };
			}
			var group = Find(groups, "Name", s.Length == 1 ? s[0] : null);
			if (method == "GET")
			{
				Func<string, XElement> members = kind => new XElement(W + kind + "s", Folder(sub, kind + "s").Elements()
					.Where(x => (string)x.Element(W + kind + "Properties").Element(W + "AffinityGroup") == s[0])
					.Select(x => new XElement(W + kind, x.Element(W + "Url"), x.Element(W + "ServiceName"))));
				return Ok(new XElement(W + "AffinityGroup", group.Elements(), members("HostedService"), members("StorageService")));
			}
			if (method == "DELETE")
			{
				if (new[] { "HostedServices", "StorageServices" }.Any(f => Folder(sub, f).Descendants(W + "AffinityGroup").Any(x => x.Value == s[0])))
					throw Conflict("The affinity group is in use.");
				group.Remove();
				return new Resp();
			}
			throw NotFound();
		}

		static Resp StorageServices(string method, XElement sub, string[] s, System.Collections.Specialized.NameValueCollection query, XElement input)
		{
			var services = Folder(sub, "StorageServices");
			if (s.Length == 0 && method == "GET")
				return Ok(new XElement(W + "StorageServices", services.Elements().Select(x => new XElement(W + "StorageService", x.Element(W + "Url"), x.Element(W + "ServiceName")))));
			if (s.Length == 0 && method == "POST")
			{
				var name = Required(input, "ServiceName");
				if (Find(services, "ServiceName", name, false) != null) throw Conflict("A storage account named " + name + " already exists.");
				string[] keys;
				if (!StorageKeys.TryGetValue(name, out keys)) keys = new[] { NewKey(), NewKey() };
				services.Add(new XElement(W + "StorageService", new XElement(W + "Url", Url(sub, "storageservices", name)), new XElement(W + "ServiceName", name),
					new XElement(W + "StorageServiceProperties", new XElement(W + "Description", (string)input.Element(W + "Description")), Placement(sub, input),
						new XElement(W + "Label", Required(input, "Label")), new XElement(W + "Status", "Created"),
						new XElement(W + "Endpoints", new[] { "blob", "queue", "table" }.Select(e => new XElement(W + "Endpoint", "http://" + name + "." + e + ".core.windows.net/")))),
					new XElement(W + "StorageServiceKeys", new XElement(W + "Primary", keys[0]), new XElement(W + "Secondary", keys[1]))));
				return Accepted(sub);
			}
			var service = Find(services, "ServiceName", s[0]);
			if (s.Length == 1 && method == "GET")
				return Ok(new XElement(W + "StorageService", service.Element(W + "Url"), service.Element(W + "ServiceName"), service.Element(W + "StorageServiceProperties")));
			if (s.Length == 1 && method == "DELETE")
			{
				service.Remove();
				return new Resp();
			}
			if (s.Length == 2 && s[1] == "keys")
			{
				var keys = service.Element(W + "StorageServiceKeys");
				if (method == "POST" && query["action"] == "regenerate")
					keys.Element(W + Required(input, "KeyType")).Value = NewKey();
				else if (method != "GET") throw NotFound();
				return Ok(new XElement(W + "StorageService", service.Element(W + "Url"), keys));
			}
			throw NotFound();
		}

		static Resp HostedServices(string method, XElement sub, string[] s, System.Collections.Specialized.NameValueCollection query, XElement input)
		{
			var services = Folder(sub, "HostedServices");
			if (s.Length == 0 && method == "GET")
				return Ok(new XElement(W + "HostedServices", services.Elements().Select(x => new XElement(W + "HostedService", x.Element(W + "Url"), x.Element(W + "ServiceName")))));
			if (s.Length == 0 && method == "POST")
			{
				var name = Required(input, "ServiceName");
				if (Find(services, "ServiceName", name, false) != null) throw Conflict("A hosted service named " + name + " already exists.");
				services.Add(new XElement(W + "HostedService", new XElement(W + "Url", Url(sub, "hostedservices", name)), new XElement(W + "ServiceName", name),
					new XElement(W + "HostedServiceProperties", new XElement(W + "Description", (string)input.Element(W + "Description")), Placement(sub, input),
						new XElement(W + "Label", (string)input.Element(W + "Label"))),
					new XElement(W + "Certificates"), new XElement(W + "Deployments")));
				return new Resp { Status = HttpStatusCode.Created };
			}
			var service = Find(services, "ServiceName", s[0]);
			var deployments = service.Element(W + "Deployments");
			if (s.Length == 1 && method == "DELETE")
			{
				if (deployments.HasElements) throw Conflict("The hosted service has deployments; delete them first.");
				service.Remove();
				return new Resp();
			}
			if (s.Length == 1 && method == "POST" && input != null && input.Name == W + "Swap")
			{
				var production = Slot(deployments, "Production", false);
				var source = deployments.Elements().FirstOrDefault(d => (string)d.Element(W + "Name") == Required(input, "SourceDeployment"));
				if (source == null || (production != null && (string)production.Element(W + "Name") != (string)input.Element(W + "Production")))
					throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "The deployments named in the swap are not in this hosted service.");
				if (production != null) SetSlot(service, production, "Staging");
				SetSlot(service, source, "Production");
				return Accepted(sub);
			}
			if (s.Length >= 2 && s[1] == "certificates")
				return Certificates(method, sub, service, s.Skip(2).ToArray(), input);
			if (s.Length >= 3 && s[1] == "deploymentslots")
				return DeploymentSlot(method, sub, service, s[2], s.Skip(3).ToArray(), query["comp"], input);
			throw NotFound();
		}

		static Resp Certificates(string method, XElement sub, XElement service, string[] s, XElement input)
		{
			var certificates = service.Element(W + "Certificates");
			if (s.Length == 0 && method == "GET")
				return Ok(certificates);
			if (s.Length == 0 && method == "POST")
			{
				X509Certificate2 certificate;
				try
				{
					certificate = new X509Certificate2(Convert.FromBase64String(Required(input, "Data")), (string)input.Element(W + "Password"));
				}
				catch (CryptographicException e)
				{
					throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "The certificate could not be read: " + e.Message);
				}
				var key = "sha1-" + certificate.Thumbprint;
				var old = certificates.Elements().FirstOrDefault(c => (string)c.Element(W + "ThumbprintAlgorithm") + "-" + (string)c.Element(W + "Thumbprint") == key);
				if (old != null) old.Remove();
				certificates.Add(new XElement(W + "Certificate", new XElement(W + "CertificateUrl", (string)service.Element(W + "Url") + "/certificates/" + key),
					new XElement(W + "Thumbprint", certificate.Thumbprint), new XElement(W + "ThumbprintAlgorithm", "sha1"),
					new XElement(W + "Data", Convert.ToBase64String(certificate.Export(X509ContentType.Cert)))));
				return Accepted(sub);
			}
			if (s.Length == 1 && method == "DELETE")
			{
				var certificate = certificates.Elements().FirstOrDefault(c => ((string)c.Element(W + "ThumbprintAlgorithm") + "-" + (string)c.Element(W + "Thumbprint")).Equals(s[0], StringComparison.OrdinalIgnoreCase));
				if (certificate == null) throw NotFound();
				certificate.Remove();
				return Accepted(sub);
			}
			throw NotFound();
		}

		/// <summary>
		/// A deployment's roles and instance counts come from its service configuration (.cscfg); an upgrade or a new
		/// configuration keeps the one before it, which a rollback brings back.
		/// </summary>
		static Resp DeploymentSlot(string method, XElement sub, XElement service, string slotName, string[] s, string comp, XElement input)
		{
			var slot = slotName.Equals("staging", StringComparison.OrdinalIgnoreCase) ? "Staging" : slotName.Equals("production", StringComparison.OrdinalIgnoreCase) ? "Production" : null;
			if (slot == null) throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "Unknown deployment slot " + slotName + ".");
			var deployments = service.Element(W + "Deployments");
			if (s.Length == 0 && method == "POST" && comp == null)
			{
				if (Slot(deployments, slot, false) != null) throw Conflict("The " + slot + " slot already holds a deployment.");
				var name = Required(input, "Name");
				var privateId = Guid.NewGuid().ToString("N");
				var deployment = new XElement(W + "Deployment", new XElement(W + "Name", name), new XElement(W + "DeploymentSlot", slot), new XElement(W + "PrivateID", privateId),
					new XElement(W + "Status", "true".Equals((string)input.Element(W + "StartDeployment"), StringComparison.OrdinalIgnoreCase) ? "Running" : "Suspended"),
					new XElement(W + "Label", Required(input, "Label")), new XElement(W + "Url"), new XElement(W + "Configuration"), new XElement(W + "PackageUrl"),
					new XElement(W + "RoleInstanceList"), new XElement(W + "UpgradeDomainCount", 1), new XElement(W + "RoleList"),
					new XElement(W + "Locked", false), new XElement(W + "RollbackAllowed", false));
				Configure(deployment, Required(input, "Configuration"), Required(input, "PackageUrl"));
				deployments.Add(deployment);
				SetSlot(service, deployment, slot);
				return Accepted(sub);
			}
			var current = Slot(deployments, slot, true);
			if (s.Length == 0 && method == "GET")
				return Ok(new XElement(W + "Deployment", current.Elements().Where(e => e.Name != W + "PackageUrl" && e.Name != W + "Previous")));
			if (s.Length == 0 && method == "DELETE")
			{
				current.Remove();
				return Accepted(sub);
			}
			if (s.Length == 2 && s[0] == "roleinstances" && method == "POST" && (comp == "reboot" || comp == "reimage"))
			{
				var instance = current.Element(W + "RoleInstanceList").Elements().FirstOrDefault(i => (string)i.Element(W + "InstanceName") == s[1]);
				if (instance == null) throw NotFound();
				// The instance comes back at once: ready if the deployment runs, stopped if it is suspended.
				instance.Element(W + "InstanceStatus").Value = (string)current.Element(W + "Status") == "Running" ? "ReadyRole" : "StoppedVM";
				return Accepted(sub);
			}
			if (s.Length == 0 && method == "POST")
			{
				switch (comp)
				{
					case "status":
						var status = Required(input, "Status");
						if (status != "Running" && status != "Suspended") throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "Unknown status " + status + ".");
						current.Element(W + "Status").Value = status;
						Configure(current, current.Element(W + "Configuration").Value, current.Element(W + "PackageUrl").Value);
						return Accepted(sub);
					case "upgrade":
					case "config":
						current.Elements(W + "Previous").Remove();
						current.Add(new XElement(W + "Previous", current.Element(W + "Configuration").Value, new XAttribute("PackageUrl", current.Element(W + "PackageUrl").Value),
							new XAttribute("Label", current.Element(W + "Label").Value)));
						if (comp == "upgrade") current.Element(W + "Label").Value = Required(input, "Label");
						Configure(current, Required(input, "Configuration"), comp == "upgrade" ? Required(input, "PackageUrl") : current.Element(W + "PackageUrl").Value);
						current.Element(W + "RollbackAllowed").Value = "true";
						return Accepted(sub);
					case "rollback":
						var previous = current.Element(W + "Previous");
						if (previous == null) throw Conflict("There is no upgrade or configuration change to roll back.");
						previous.Remove();
						current.Element(W + "Label").Value = (string)previous.Attribute("Label");
						Configure(current, previous.Value, (string)previous.Attribute("PackageUrl"));
						current.Element(W + "RollbackAllowed").Value = "false";
						return Accepted(sub);
				}
			}
			throw NotFound();
		}

		/// <summary>Sets the configuration and package and lays out the roles and their instances as the configuration says.</summary>
		static void Configure(XElement deployment, string configuration, string packageUrl)
		{
			XElement cscfg;
			try
			{
				cscfg = XElement.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(configuration)));
			}
			catch (Exception e)
			{
				throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "The service configuration is not valid: " + e.Message);
			}
			if (cscfg.Name != Cscfg + "ServiceConfiguration" || !cscfg.Elements(Cscfg + "Role").Any())
				throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "The service configuration names no roles.");
			deployment.Element(W + "Configuration").Value = configuration;
			deployment.Element(W + "PackageUrl").Value = packageUrl;
			var running = (string)deployment.Element(W + "Status") == "Running";
			var os = (string)cscfg.Attribute("osVersion") ?? "*";
			deployment.Element(W + "RoleList").ReplaceNodes(cscfg.Elements(Cscfg + "Role").Select(r =>
				new XElement(W + "Role", new XElement(W + "RoleName", (string)r.Attribute("name")), new XElement(W + "OsVersion", os))));
			deployment.Element(W + "RoleInstanceList").ReplaceNodes(cscfg.Elements(Cscfg + "Role").SelectMany(r =>
				Enumerable.Range(0, (int?)r.Element(Cscfg + "Instances")?.Attribute("count") ?? 1).Select(i =>
					new XElement(W + "RoleInstance", new XElement(W + "RoleName", (string)r.Attribute("name")), new XElement(W + "InstanceName", (string)r.Attribute("name") + "_IN_" + i),
						new XElement(W + "InstanceStatus", running ? "ReadyRole" : "StoppedVM"), new XElement(W + "InstanceSize", "Small")))));
		}

		static XElement Slot(XElement deployments, string slot, bool required)
		{
			var deployment = deployments.Elements().FirstOrDefault(d => (string)d.Element(W + "DeploymentSlot") == slot);
			if (deployment == null && required) throw NotFound("No deployment is in the " + slot + " slot.");
			return deployment;
		}

		/// <summary>Production answers at the service's own name, staging at the deployment's private id.</summary>
		static void SetSlot(XElement service, XElement deployment, string slot)
		{
			deployment.Element(W + "DeploymentSlot").Value = slot;
			deployment.Element(W + "Url").Value = "http://" + (slot == "Production" ? (string)service.Element(W + "ServiceName") : (string)deployment.Element(W + "PrivateID")) + ".cloudapp.net/";
		}

		static Resp Profiles(string method, XElement sub, string[] s, XElement input)
		{
			var profiles = Folder(sub, "Profiles");
			if (s.Length == 0 && method == "GET")
				return Ok(new XElement(W + "Profiles", profiles.Elements().Select(p => new XElement(W + "Profile", p.Elements().Where(e => e.Name != W + "Definitions")))));
			if (s.Length == 0 && method == "POST")
			{
				var name = Required(input, "Name");
				var domain = Required(input, "DomainName");
				if (!domain.EndsWith(".trafficmanager.net", StringComparison.OrdinalIgnoreCase))
					throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "The domain name must end in .trafficmanager.net.");
				if (Find(profiles, "Name", name, false) != null || Store.Descendants(W + "Profile").Any(p => ((string)p.Element(W + "DomainName")).Equals(domain, StringComparison.OrdinalIgnoreCase)))
					throw Conflict("The profile name or its domain name is taken.");
				profiles.Add(new XElement(W + "Profile", new XElement(W + "DomainName", domain), new XElement(W + "Name", name), new XElement(W + "Status", "Disabled"),
					new XElement(W + "StatusDetails", new XElement(W + "EnabledVersion", 0)), new XElement(W + "Definitions")));
				return new Resp { Status = HttpStatusCode.Created };
			}
			var profile = Find(profiles, "Name", s[0]);
			if (s.Length == 1 && method == "DELETE")
			{
				profile.Remove();
				return new Resp();
			}
			var definitions = profile.Element(W + "Definitions");
			if (s.Length == 2 && s[1] == "definitions" && method == "GET")
				return Ok(definitions);
			if (s.Length == 2 && s[1] == "definitions" && method == "POST")
			{
				// A new definition becomes the profile's enabled version; the monitors check the endpoints from here, so
				// their status is not known yet.
				var version = definitions.Elements().Count() + 1;
				foreach (var old in definitions.Elements()) old.Element(W + "Status").Value = "Disabled";
				var definition = new XElement(W + "Definition", input.Element(W + "DnsOptions"), new XElement(W + "Status", "Enabled"), new XElement(W + "Version", version),
					input.Element(W + "Monitors"), new XElement(input.Element(W + "Policy")));
				foreach (var endpoint in definition.Descendants(W + "Endpoint")) endpoint.Add(new XElement(W + "MonitorStatus", "CheckingEndpoint"));
				definition.Element(W + "Policy").Add(new XElement(W + "MonitorStatus", "CheckingEndpoints"));
				definitions.Add(definition);
				profile.Element(W + "Status").Value = "Enabled";
				profile.Element(W + "StatusDetails").Element(W + "EnabledVersion").Value = version.ToString();
				return Ok(new XElement(W + "Definition", new XElement(W + "Version", version)));
			}
			throw NotFound();
		}

		static XElement Placement(XElement sub, XElement input)
		{
			var group = (string)input.Element(W + "AffinityGroup");
			if (!string.IsNullOrEmpty((string)input.Element(W + "Location")) || string.IsNullOrEmpty(group))
				return new XElement(W + "Location", Location(Required(input, "Location")));
			Find(Folder(sub, "AffinityGroups"), "Name", group);
			return new XElement(W + "AffinityGroup", group);
		}

		static string Location(string name)
		{
			if (!Locations.Contains(name)) throw new ServiceException(HttpStatusCode.BadRequest, "BadRequest", "The location " + name + " is not valid.");
			return name;
		}

		static string Url(XElement sub, string kind, string name)
		{
			return "https://management.core.windows.net/" + (string)sub.Attribute("Id") + "/services/" + kind + "/" + name;
		}

		/// <summary>Operations finish as they are accepted; their status is kept for the client to poll.</summary>
		static Resp Accepted(XElement sub)
		{
			var resp = new Resp { Status = HttpStatusCode.Accepted };
			Folder(sub, "Operations").Add(new XElement(W + "Operation", new XElement(W + "ID", resp.RequestId), new XElement(W + "Status", "Succeeded"), new XElement(W + "HttpStatusCode", 200)));
			return resp;
		}

		static Resp Ok(XElement body)
		{
			return new Resp { Body = body };
		}

		static XElement Folder(XElement sub, string name)
		{
			var folder = sub.Element(W + name);
			if (folder == null) sub.Add(folder = new XElement(W + name));
			return folder;
		}

		static XElement Find(XElement folder, string key, string value, bool required = true)
		{
			var found = folder.Elements().FirstOrDefault(x => string.Equals((string)x.Element(W + key), value, StringComparison.OrdinalIgnoreCase));
			if (found == null && required) throw NotFound();
			return found;
		}

		static string Required(XElement input, string name)
		{
			var value = input == null ? null : (string)input.Element(W + name);
			if (string.IsNullOrEmpty(value)) throw new ServiceException(HttpStatusCode.BadRequest, "MissingOrInvalidRequiredQueryParameter", "The element " + name + " is required.");
			return value;
		}

		static string NewKey()
		{
			var bytes = new byte[64];
			using (var random = RandomNumberGenerator.Create()) random.GetBytes(bytes);
			return Convert.ToBase64String(bytes);
		}

		static ServiceException NotFound(string message = "The requested resource does not exist.")
		{
			return new ServiceException(HttpStatusCode.NotFound, "ResourceNotFound", message);
		}

		static ServiceException Conflict(string message)
		{
			return new ServiceException(HttpStatusCode.Conflict, "ConflictError", message);
		}
	}
}
