// Stand-in for the Azure Table service's AtomPub (WCF Data Services) interface, for AzureXplorer's table client (AzureXplorer.Services).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace TalraRo.Stubs.AtomTableServer
{
	/// <summary>One stored property: its Edm type and its text as the Atom payload carries it.</summary>
	class Property
	{
		public string Name, Type, Value;
	}

	class Entity
	{
		public string PartitionKey, RowKey;
		public DateTime Timestamp;
		public List<Property> Properties = new List<Property>();
		public string ETag { get { return "W/\"datetime'" + XmlConvert.ToString(Timestamp, XmlDateTimeSerializationMode.Utc) + "'\""; } }
	}

	class Table
	{
		public string Name;
		public string Acl;
		public SortedDictionary<string, Entity> Entities = new SortedDictionary<string, Entity>(StringComparer.Ordinal);
		public static string Key(string pk, string rk) { return pk + "\u0001" + rk; }
	}

	class ServiceException : Exception
	{
		public HttpStatusCode Status;
		public string Code;
		public ServiceException(HttpStatusCode status, string code, string message) : base(message) { Status = status; Code = code; }
	}

	/// <summary>A request as the service sees it, whether it came alone or inside a batch.</summary>
	class Req
	{
		public string Method, Path, Query, Body, ContentId;
		public Func<string, string> Header;
	}

	class Resp
	{
		public int Status = 200;
		public string ContentType, Body;
		public Dictionary<string, string> Headers = new Dictionary<string, string>();
	}

	static class Program
	{
		const string Atom = "http://www.w3.org/2005/Atom";
		const string D = "http://schemas.microsoft.com/ado/2007/08/dataservices";
		const string M = "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata";
		const string Scheme = "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme";
		const string WellKnownDevAccounts = "devstoreaccount1:Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
		const int MaxPage = 1000;

		static readonly object Gate = new object();
		static readonly Dictionary<string, List<byte[]>> Keys = new Dictionary<string, List<byte[]>>();
		static Dictionary<string, Dictionary<string, Table>> Accounts = new Dictionary<string, Dictionary<string, Table>>();
		static Dictionary<string, string> ServiceProperties = new Dictionary<string, string>();
		static string StoreFile;
		static bool InBatch;
		static string BaseAddress;

		/// <summary>Arguments: host:port and the store folder. Accounts and keys as azurite reads them, from AZURITE_ACCOUNTS.</summary>
		static void Main(string[] args)
		{
			var endpoint = args.Length > 0 ? args[0] : "127.0.0.1:10012";
			StoreFile = Path.Combine(args.Length > 1 ? args[1] : ".", "tables.xml");
			foreach (var account in (Environment.GetEnvironmentVariable("AZURITE_ACCOUNTS") ?? WellKnownDevAccounts).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var parts = account.Split(':');
				Keys[parts[0]] = parts.Skip(1).Select(Convert.FromBase64String).ToList();
			}
			Load();
			BaseAddress = "http://" + endpoint + "/";
			var listener = new HttpListener();
			listener.Prefixes.Add(BaseAddress);
			listener.Start();
			Console.WriteLine("Atom table service listening at " + BaseAddress);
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
				var raw = request.RawUrl;
				var q = raw.IndexOf('?');
				var req = new Req
				{
					Method = request.HttpMethod,
					Path = q < 0 ? raw : raw.Substring(0, q),
					Query = q < 0 ? "" : raw.Substring(q),
					Body = body,
					Header = name => request.Headers[name]
				};
				lock (Gate)
				{
					var account = HttpUtility.ParseQueryString(req.Query)["sig"] != null ? AuthenticateSignature(req) : Authenticate(req);
					resp = Dispatch(account, req);
				}
			}
			catch (ServiceException e)
			{
				resp = Error(e);
			}
			catch (Exception e)
			{
				resp = Error(new ServiceException(HttpStatusCode.BadRequest, "InvalidInput", e.Message));
			}
			Console.WriteLine(request.HttpMethod + " " + request.RawUrl + " " + resp.Status);
			try
			{
				var response = context.Response;
				response.StatusCode = resp.Status;
				response.Headers["x-ms-request-id"] = Guid.NewGuid().ToString();
				response.Headers["x-ms-version"] = request.Headers["x-ms-version"] ?? "2009-09-19";
				foreach (var h in resp.Headers)
				{
					response.Headers[h.Key] = h.Value;
				}
				if (resp.Body != null)
				{
					var bytes = Encoding.UTF8.GetBytes(resp.Body);
					response.ContentType = resp.ContentType;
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

		/// <summary>
		/// Shared Key Lite (entity and table requests) signs the date and the resource; Shared Key
		/// (ACL and service properties) also signs the verb, Content-MD5 and Content-Type. The
		/// resource is /account plus the path as sent, and ?comp= when the query has it.
		/// </summary>
		static string Authenticate(Req req)
		{
			var auth = req.Header("Authorization") ?? "";
			var m = Regex.Match(auth, @"^(SharedKey|SharedKeyLite) ([^:]+):(.+)$");
			var segments = req.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			var account = segments.Length > 0 ? segments[0] : "";
			List<byte[]> keys;
			if (!m.Success || m.Groups[2].Value != account || !Keys.TryGetValue(account, out keys))
			{
				throw new ServiceException(HttpStatusCode.Forbidden, "AuthenticationFailed", "Server failed to authenticate the request.");
			}
			var comp = HttpUtility.ParseQueryString(req.Query)["comp"];
			var resource = "/" + account + req.Path + (comp != null ? "?comp=" + comp : "");
			var date = req.Header("x-ms-date") ?? req.Header("Date") ?? "";
			var toSign = m.Groups[1].Value == "SharedKeyLite"
				? date + "\n" + resource
				: req.Method + "\n" + (req.Header("Content-MD5") ?? "") + "\n" + (req.Header("Content-Type") ?? "") + "\n" + date + "\n" + resource;
			foreach (var key in keys)
			{
				using (var hmac = new HMACSHA256(key))
				{
					if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign))) == m.Groups[3].Value)
					{
						return account;
					}
				}
			}
			Console.WriteLine("signature mismatch, string to sign: " + toSign.Replace("\n", "\\n"));
			throw new ServiceException(HttpStatusCode.Forbidden, "AuthenticationFailed", "Server failed to authenticate the request.");
		}

		/// <summary>
		/// A shared access signature (version 2012-02-12) signs the permissions, start, expiry,
		/// /account/table, the policy id, the version and the key range; a stored policy (si) gives
		/// what the URL leaves out. The verb needs its letter: r query, a insert, u update, d delete.
		/// </summary>
		static string AuthenticateSignature(Req req)
		{
			var query = HttpUtility.ParseQueryString(req.Query);
			var segments = req.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			var account = segments.Length > 1 ? segments[0] : "";
			var table = segments.Length > 1 ? Regex.Replace(Uri.UnescapeDataString(segments[1]), @"\(.*$", "") : "";
			Func<string, string> v = name => query[name] ?? "";
			var toSign = string.Join("\n", v("sp"), v("st"), v("se"), "/" + account + "/" + v("tn").ToLowerInvariant(), v("si"), v("sv"), v("startpk"), v("startrk"), v("endpk"), v("endrk"));
			List<byte[]> keys;
			Dictionary<string, Table> tables;
			Table stored;
			if (!Keys.TryGetValue(account, out keys) || !string.Equals(table, v("tn"), StringComparison.OrdinalIgnoreCase)
				|| !keys.Any(key => { using (var hmac = new HMACSHA256(key)) return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(toSign))) == v("sig"); }))
			{
				throw new ServiceException(HttpStatusCode.Forbidden, "AuthenticationFailed", "Server failed to authenticate the request.");
			}
			string permissions = v("sp"), expiry = v("se");
			if (v("si") != "")
			{
				var policy = Accounts.TryGetValue(account, out tables) && tables.TryGetValue(table, out stored) && stored.Acl != null
					? XDocument.Parse(stored.Acl).Descendants("SignedIdentifier").FirstOrDefault(e => (string)e.Element("Id") == v("si")) : null;
				if (policy == null)
				{
					throw new ServiceException(HttpStatusCode.Forbidden, "AuthenticationFailed", "Server failed to authenticate the request.");
				}
				permissions = permissions == "" ? (string)policy.Descendants("Permission").FirstOrDefault() ?? "" : permissions;
				expiry = expiry == "" ? (string)policy.Descendants("Expiry").FirstOrDefault() ?? "" : expiry;
			}
			var letter = req.Method == "GET" ? "r" : req.Method == "POST" ? "a" : req.Method == "DELETE" ? "d" : "u";
			if (!permissions.Contains(letter) || expiry == "" || DateTime.Parse(expiry, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) < DateTime.UtcNow)
			{
				throw new ServiceException(HttpStatusCode.Forbidden, "AuthorizationFailure", "This request is not authorized to perform this operation.");
			}
			return account;
		}

		static Resp Dispatch(string account, Req req)
		{
			Dictionary<string, Table> tables;
			if (!Accounts.TryGetValue(account, out tables))
			{
				Accounts[account] = tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
			}
			var query = HttpUtility.ParseQueryString(req.Query);
			var resource = Uri.UnescapeDataString(req.Path.Substring(account.Length + 1).TrimStart('/'));
			var baseUri = BaseAddress + account + "/";

			if (resource == "" && query["comp"] == "properties")
			{
				return ServicePropertiesRequest(account, req);
			}
			if (resource == "$batch" && req.Method == "POST")
			{
				return Batch(account, req, tables, baseUri);
			}
			var m = Regex.Match(resource, @"^([^(]+)(?:\((.*)\))?$");
			if (!m.Success)
			{
				throw new ServiceException(HttpStatusCode.BadRequest, "InvalidUri", "The requested URI does not represent any resource on the server.");
			}
			var set = m.Groups[1].Value;
			var keys = m.Groups[2].Success ? m.Groups[2].Value : null;
			if (set == "Tables")
			{
				return TablesRequest(account, req, tables, keys, query, baseUri);
			}
			var table = GetTable(tables, set);
			if (query["comp"] == "acl")
			{
				return AclRequest(req, table);
			}
			return EntityRequest(account, req, table, keys, query, baseUri);
		}

		static Table GetTable(Dictionary<string, Table> tables, string name)
		{
			Table table;
			if (!tables.TryGetValue(name, out table))
			{
				throw new ServiceException(HttpStatusCode.NotFound, "TableNotFound", "The table specified does not exist.");
			}
			return table;
		}

		#region Tables, ACL, service properties

		static Resp TablesRequest(string account, Req req, Dictionary<string, Table> tables, string keys, System.Collections.Specialized.NameValueCollection query, string baseUri)
		{
			switch (req.Method)
			{
				case "GET":
				{
					if (keys != null && keys.Length > 0)
					{
						var one = GetTable(tables, ParseQuoted(keys));
						return AtomResp(200, TableEntry(account, one.Name, baseUri, true));
					}
					var top = query["$top"] != null ? Math.Min(int.Parse(query["$top"], CultureInfo.InvariantCulture), MaxPage) : MaxPage;
					var next = query["NextTableName"];
					var names = tables.Keys.OrderBy(n => n, StringComparer.Ordinal).Where(n => next == null || string.CompareOrdinal(n, next) >= 0).ToList();
					var feed = Feed("Tables", baseUri);
					foreach (var name in names.Take(top))
					{
						feed.Add(TableEntry(account, tables[name].Name, baseUri, false));
					}
					var resp = AtomResp(200, feed);
					if (names.Count > top)
					{
						resp.Headers["x-ms-continuation-NextTableName"] = names[top];
					}
					return resp;
				}
				case "POST":
				{
					var name = ReadProperties(req.Body).Elements(XName.Get("TableName", D)).Select(e => e.Value).FirstOrDefault();
					if (string.IsNullOrEmpty(name) || !Regex.IsMatch(name, "^[A-Za-z][A-Za-z0-9]{2,62}$"))
					{
						throw new ServiceException(HttpStatusCode.BadRequest, "InvalidResourceName", "The specifed resource name contains invalid characters.");
					}
					if (tables.ContainsKey(name))
					{
						throw new ServiceException(HttpStatusCode.Conflict, "TableAlreadyExists", "The table specified already exists.");
					}
					tables[name] = new Table { Name = name };
					Save();
					var resp = AtomResp(201, TableEntry(account, name, baseUri, true));
					resp.Headers["Location"] = baseUri + "Tables('" + name + "')";
					return resp;
				}
				case "DELETE":
				{
					var name = ParseQuoted(keys ?? "");
					GetTable(tables, name);
					tables.Remove(name);
					Save();
					return new Resp { Status = 204 };
				}
			}
			throw new ServiceException(HttpStatusCode.MethodNotAllowed, "UnsupportedHttpVerb", "The resource doesn't support the specified HTTP verb.");
		}

		static Resp AclRequest(Req req, Table table)
		{
			if (req.Method == "GET")
			{
				return new Resp { ContentType = "application/xml", Body = table.Acl ?? "<?xml version=\"1.0\" encoding=\"utf-8\"?><SignedIdentifiers />" };
			}
			if (req.Method == "PUT")
			{
				var acl = string.IsNullOrWhiteSpace(req.Body) ? null : XDocument.Parse(req.Body);
				// The service keeps the policy times as it answers them: UTC with seven decimals.
				foreach (var time in acl == null ? new XElement[0] : acl.Descendants().Where(e => (e.Name.LocalName == "Start" || e.Name.LocalName == "Expiry") && e.Value != ""))
				{
					time.Value = DateTime.Parse(time.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal).ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'", CultureInfo.InvariantCulture);
				}
				table.Acl = acl == null ? null : acl.ToString();
				Save();
				return new Resp { Status = 204 };
			}
			throw new ServiceException(HttpStatusCode.MethodNotAllowed, "UnsupportedHttpVerb", "The resource doesn't support the specified HTTP verb.");
		}

		static Resp ServicePropertiesRequest(string account, Req req)
		{
			if (req.Method == "GET")
			{
				string xml;
				return new Resp
				{
					ContentType = "application/xml",
					Body = ServiceProperties.TryGetValue(account, out xml) ? xml :
						"<?xml version=\"1.0\" encoding=\"utf-8\"?><StorageServiceProperties><Logging><Version>1.0</Version><Delete>false</Delete><Read>false</Read><Write>false</Write>" +
						"<RetentionPolicy><Enabled>false</Enabled></RetentionPolicy></Logging><Metrics><Version>1.0</Version><Enabled>false</Enabled>" +
						"<RetentionPolicy><Enabled>false</Enabled></RetentionPolicy></Metrics></StorageServiceProperties>"
				};
			}
			if (req.Method == "PUT")
			{
				ServiceProperties[account] = XDocument.Parse(req.Body).ToString();
				Save();
				return new Resp { Status = 202 };
			}
			throw new ServiceException(HttpStatusCode.MethodNotAllowed, "UnsupportedHttpVerb", "The resource doesn't support the specified HTTP verb.");
		}

		#endregion

		#region Entities

		static Resp EntityRequest(string account, Req req, Table table, string keys, System.Collections.Specialized.NameValueCollection query, string baseUri)
		{
			string pk = null, rk = null;
			if (!string.IsNullOrEmpty(keys))
			{
				var km = Regex.Match(keys, @"^PartitionKey='((?:[^']|'')*)',RowKey='((?:[^']|'')*)'$");
				if (!km.Success)
				{
					throw new ServiceException(HttpStatusCode.BadRequest, "InvalidInput", "The key in the request URI is not valid.");
				}
				pk = km.Groups[1].Value.Replace("''", "'");
				rk = km.Groups[2].Value.Replace("''", "'");
			}
			Entity entity;
			switch (req.Method)
			{
				case "GET":
					if (pk != null)
					{
						if (!table.Entities.TryGetValue(Table.Key(pk, rk), out entity))
						{
							throw new ServiceException(HttpStatusCode.NotFound, "ResourceNotFound", "The specified resource does not exist.");
						}
						return AtomResp(200, EntityEntry(account, table.Name, baseUri, entity, true));
					}
					return Query(account, table, query, baseUri);
				case "POST":
					entity = ReadEntity(req.Body);
					if (table.Entities.ContainsKey(Table.Key(entity.PartitionKey, entity.RowKey)))
					{
						throw new ServiceException(HttpStatusCode.Conflict, "EntityAlreadyExists", "The specified entity already exists.");
					}
					entity.Timestamp = DateTime.UtcNow;
					table.Entities[Table.Key(entity.PartitionKey, entity.RowKey)] = entity;
					Save();
					var created = AtomResp(201, EntityEntry(account, table.Name, baseUri, entity, true));
					created.Headers["ETag"] = entity.ETag;
					created.Headers["Location"] = baseUri + EditLink(table.Name, entity);
					return created;
				case "PUT":
				case "MERGE":
				{
					var stored = Existing(table, pk, rk, req.Header("If-Match"));
					entity = ReadEntity(req.Body);
					entity.PartitionKey = pk;
					entity.RowKey = rk;
					if (req.Method == "MERGE")
					{
						foreach (var p in stored.Properties.Where(p => !entity.Properties.Any(n => n.Name == p.Name)))
						{
							entity.Properties.Add(p);
						}
					}
					entity.Timestamp = DateTime.UtcNow;
					table.Entities[Table.Key(pk, rk)] = entity;
					Save();
					var updated = new Resp { Status = 204 };
					updated.Headers["ETag"] = entity.ETag;
					return updated;
				}
				case "DELETE":
					Existing(table, pk, rk, req.Header("If-Match"));
					table.Entities.Remove(Table.Key(pk, rk));
					Save();
					return new Resp { Status = 204 };
			}
			throw new ServiceException(HttpStatusCode.MethodNotAllowed, "UnsupportedHttpVerb", "The resource doesn't support the specified HTTP verb.");
		}

		static Entity Existing(Table table, string pk, string rk, string ifMatch)
		{
			Entity entity;
			if (pk == null || !table.Entities.TryGetValue(Table.Key(pk, rk), out entity))
			{
				throw new ServiceException(HttpStatusCode.NotFound, "ResourceNotFound", "The specified resource does not exist.");
			}
			if (!string.IsNullOrEmpty(ifMatch) && ifMatch != "*" && ifMatch != entity.ETag)
			{
				throw new ServiceException(HttpStatusCode.PreconditionFailed, "UpdateConditionNotSatisfied", "The update condition specified in the request was not satisfied.");
			}
			return entity;
		}

		/// <summary>
		/// Entities in PartitionKey, RowKey order, filtered, at most $top (and 1000) a page; the
		/// continuation headers name the first entity of the next page.
		/// </summary>
		static Resp Query(string account, Table table, System.Collections.Specialized.NameValueCollection query, string baseUri)
		{
			var filter = query["$filter"] != null ? new Filter(query["$filter"]) : null;
			var top = query["$top"] != null ? Math.Min(int.Parse(query["$top"], CultureInfo.InvariantCulture), MaxPage) : MaxPage;
			var nextPk = Decode(query["NextPartitionKey"]);
			var nextRk = Decode(query["NextRowKey"]);
			IEnumerable<Entity> all = table.Entities.Values;
			if (nextPk != null)
			{
				var start = Table.Key(nextPk, nextRk ?? "");
				all = all.Where(e => string.CompareOrdinal(Table.Key(e.PartitionKey, e.RowKey), start) >= 0);
			}
			var page = all.Where(e => filter == null || filter.Matches(e)).Take(top + 1).ToList();
			var feed = Feed(table.Name, baseUri);
			foreach (var e in page.Take(top))
			{
				feed.Add(EntityEntry(account, table.Name, baseUri, e, false));
			}
			var resp = AtomResp(200, feed);
			if (page.Count > top)
			{
				resp.Headers["x-ms-continuation-NextPartitionKey"] = Encode(page[top].PartitionKey);
				resp.Headers["x-ms-continuation-NextRowKey"] = Encode(page[top].RowKey);
			}
			return resp;
		}

		// Continuation tokens are opaque to the client: the key's UTF-8 bytes in base64, which any header carries.
		static string Encode(string key) { return "1!" + Convert.ToBase64String(Encoding.UTF8.GetBytes(key)); }

		static string Decode(string token)
		{
			return token == null ? null : Encoding.UTF8.GetString(Convert.FromBase64String(token.StartsWith("1!", StringComparison.Ordinal) ? token.Substring(2) : token));
		}

		#endregion

		#region Batch

		/// <summary>
		/// An entity group transaction: each change set runs on a copy of the tables and is kept
		/// only when every operation in it succeeds; otherwise the first error is returned for it.
		/// </summary>
		static Resp Batch(string account, Req req, Dictionary<string, Table> tables, string baseUri)
		{
			var batchBoundary = Boundary(req.Header("Content-Type"));
			var responseBoundary = "batchresponse_" + Guid.NewGuid();
			var sb = new StringBuilder();
			InBatch = true;
			try
			{
				BatchParts(account, req, tables, batchBoundary, sb, responseBoundary);
			}
			finally
			{
				InBatch = false;
				Save();
			}
			var resp = new Resp { Status = 202, ContentType = "multipart/mixed; boundary=" + responseBoundary, Body = sb.ToString() };
			resp.Headers["DataServiceVersion"] = "1.0;";
			return resp;
		}

		static void BatchParts(string account, Req req, Dictionary<string, Table> tables, string batchBoundary, StringBuilder sb, string responseBoundary)
		{
			foreach (var part in Parts(req.Body, batchBoundary))
			{
				var split = SplitHead(part);
				var changesetBoundary = Boundary(HeaderOf(split.Item1, "Content-Type"));
				var changesetResponse = "changesetresponse_" + Guid.NewGuid();
				var results = new List<Tuple<Req, Resp>>();
				var snapshot = Copy(tables);
				Resp failure = null;
				Req failed = null;
				foreach (var operation in Parts(split.Item2, changesetBoundary))
				{
					var op = ParseOperation(SplitHead(operation).Item2, account);
					Resp r;
					try
					{
						r = Dispatch(account, op);
					}
					catch (ServiceException e)
					{
						r = Error(e);
					}
					if (r.Status >= 400)
					{
						failure = r;
						failed = op;
						break;
					}
					results.Add(Tuple.Create(op, r));
				}
				if (failure != null)
				{
					Accounts[account] = snapshot;
					results = new List<Tuple<Req, Resp>> { Tuple.Create(failed, failure) };
				}
				sb.Append("--").Append(responseBoundary).Append("\r\nContent-Type: multipart/mixed; boundary=").Append(changesetResponse).Append("\r\n\r\n");
				foreach (var result in results)
				{
					var r = result.Item2;
					sb.Append("--").Append(changesetResponse).Append("\r\nContent-Type: application/http\r\nContent-Transfer-Encoding: binary\r\n\r\n");
					sb.Append("HTTP/1.1 ").Append(r.Status).Append(' ').Append(StatusText(r.Status)).Append("\r\n");
					if (result.Item1.ContentId != null)
					{
						sb.Append("Content-ID: ").Append(result.Item1.ContentId).Append("\r\n");
					}
					if (r.Body != null)
					{
						sb.Append("Content-Type: ").Append(r.ContentType).Append("\r\n");
					}
					foreach (var h in r.Headers)
					{
						sb.Append(h.Key).Append(": ").Append(h.Value).Append("\r\n");
					}
					sb.Append("\r\n");
					if (r.Body != null)
					{
						sb.Append(r.Body).Append("\r\n");
					}
				}
				sb.Append("--").Append(changesetResponse).Append("--\r\n");
				tables = Accounts[account];
			}
			sb.Append("--").Append(responseBoundary).Append("--\r\n");
		}

		static Req ParseOperation(string text, string account)
		{
			var split = SplitHead(text);
			var lines = split.Item1.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
			var requestLine = lines[0].Split(' ');
			var uri = new Uri(requestLine[1], UriKind.RelativeOrAbsolute);
			var pathAndQuery = uri.IsAbsoluteUri ? uri.PathAndQuery : "/" + account + "/" + requestLine[1];
			var q = pathAndQuery.IndexOf('?');
			return new Req
			{
				Method = requestLine[0],
				Path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q),
				Query = q < 0 ? "" : pathAndQuery.Substring(q),
				Body = split.Item2,
				ContentId = HeaderOf(split.Item1, "Content-ID"),
				Header = name => HeaderOf(split.Item1, name)
			};
		}

		static string Boundary(string contentType)
		{
			var m = Regex.Match(contentType ?? "", @"boundary=([^;\s]+)");
			if (!m.Success)
			{
				throw new ServiceException(HttpStatusCode.BadRequest, "InvalidInput", "A multipart body needs a boundary.");
			}
			return m.Groups[1].Value.Trim('"');
		}

		static IEnumerable<string> Parts(string body, string boundary)
		{
			var pieces = body.Split(new[] { "--" + boundary }, StringSplitOptions.None);
			// the text before the first boundary is the preamble; the piece after the closing one begins with "--"
			return pieces.Skip(1).Where(p => !p.StartsWith("--", StringComparison.Ordinal)).Select(p => p.Trim('\r', '\n'));
		}

		static Tuple<string, string> SplitHead(string text)
		{
			var m = Regex.Match(text, @"\r?\n\r?\n");
			return m.Success ? Tuple.Create(text.Substring(0, m.Index), text.Substring(m.Index + m.Length)) : Tuple.Create(text, "");
		}

		static string HeaderOf(string head, string name)
		{
			var m = Regex.Match(head, "^" + Regex.Escape(name) + @":\s*(.*?)\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value : null;
		}

		static Dictionary<string, Table> Copy(Dictionary<string, Table> tables)
		{
			var copy = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
			foreach (var t in tables.Values)
			{
				copy[t.Name] = new Table { Name = t.Name, Acl = t.Acl, Entities = new SortedDictionary<string, Entity>(t.Entities, StringComparer.Ordinal) };
			}
			return copy;
		}

		static string StatusText(int status)
		{
			return HttpWorkerRequest.GetStatusDescription(status);
		}

		#endregion

		#region Atom payloads

		static XElement Feed(string title, string baseUri)
		{
			return new XElement(XName.Get("feed", Atom),
				new XAttribute(XNamespace.Xml + "base", baseUri),
				new XAttribute(XNamespace.Xmlns + "d", D),
				new XAttribute(XNamespace.Xmlns + "m", M),
				new XElement(XName.Get("title", Atom), new XAttribute("type", "text"), title),
				new XElement(XName.Get("id", Atom), baseUri + title),
				new XElement(XName.Get("updated", Atom), XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc)),
				new XElement(XName.Get("link", Atom), new XAttribute("rel", "self"), new XAttribute("title", title), new XAttribute("href", title)));
		}

		static XElement Entry(string id, string set, string edit, string term, string baseUri, bool top, XElement properties)
		{
			var entry = new XElement(XName.Get("entry", Atom),
				new XElement(XName.Get("id", Atom), baseUri + edit),
				new XElement(XName.Get("title", Atom), new XAttribute("type", "text")),
				new XElement(XName.Get("updated", Atom), XmlConvert.ToString(DateTime.UtcNow, XmlDateTimeSerializationMode.Utc)),
				new XElement(XName.Get("author", Atom), new XElement(XName.Get("name", Atom))),
				new XElement(XName.Get("link", Atom), new XAttribute("rel", "edit"), new XAttribute("title", set), new XAttribute("href", edit)),
				new XElement(XName.Get("category", Atom), new XAttribute("term", term), new XAttribute("scheme", Scheme)),
				new XElement(XName.Get("content", Atom), new XAttribute("type", "application/xml"), properties));
			if (top)
			{
				entry.Add(new XAttribute(XNamespace.Xml + "base", baseUri), new XAttribute(XNamespace.Xmlns + "d", D), new XAttribute(XNamespace.Xmlns + "m", M));
			}
			return entry;
		}

		static XElement TableEntry(string account, string name, string baseUri, bool top)
		{
			return Entry(name, "Tables", "Tables('" + name + "')", account + ".Tables", baseUri, top,
				new XElement(XName.Get("properties", M), new XElement(XName.Get("TableName", D), name)));
		}

		static string EditLink(string table, Entity e)
		{
			return table + "(PartitionKey='" + Uri.EscapeDataString(e.PartitionKey.Replace("'", "''")) + "',RowKey='" + Uri.EscapeDataString(e.RowKey.Replace("'", "''")) + "')";
		}

		static XElement EntityEntry(string account, string table, string baseUri, Entity e, bool top)
		{
			var properties = new XElement(XName.Get("properties", M),
				new XElement(XName.Get("PartitionKey", D), e.PartitionKey),
				new XElement(XName.Get("RowKey", D), e.RowKey),
				new XElement(XName.Get("Timestamp", D), new XAttribute(XName.Get("type", M), "Edm.DateTime"), XmlConvert.ToString(e.Timestamp, XmlDateTimeSerializationMode.Utc)));
			foreach (var p in e.Properties)
			{
				var element = new XElement(XName.Get(p.Name, D));
				if (p.Type != "Edm.String")
				{
					element.Add(new XAttribute(XName.Get("type", M), p.Type));
				}
				element.Value = p.Value;
				properties.Add(element);
			}
			var entry = Entry(null, table, EditLink(table, e), account + "." + table, baseUri, top, properties);
			entry.Add(new XAttribute(XName.Get("etag", M), e.ETag));
			return entry;
		}

		static XElement ReadProperties(string body)
		{
			var properties = XDocument.Parse(body).Descendants(XName.Get("properties", M)).FirstOrDefault();
			if (properties == null)
			{
				throw new ServiceException(HttpStatusCode.BadRequest, "InvalidInput", "The entry holds no properties.");
			}
			return properties;
		}

		static Entity ReadEntity(string body)
		{
			var entity = new Entity();
			foreach (var element in ReadProperties(body).Elements())
			{
				var name = element.Name.LocalName;
				if (name == "PartitionKey") entity.PartitionKey = element.Value;
				else if (name == "RowKey") entity.RowKey = element.Value;
				else if (name == "Timestamp") { }
				else
				{
					var type = (string)element.Attribute(XName.Get("type", M)) ?? "Edm.String";
					var isNull = (string)element.Attribute(XName.Get("null", M)) == "true";
					// like the service, a null property is not stored
					if (isNull) continue;
					Typed(type, element.Value);
					entity.Properties.Add(new Property { Name = name, Type = type, Value = element.Value });
				}
			}
			if (entity.PartitionKey == null || entity.RowKey == null)
			{
				throw new ServiceException(HttpStatusCode.BadRequest, "PropertiesNeedValue", "The values are not specified for all properties in the entity.");
			}
			return entity;
		}

		/// <summary>The stored text as a comparable value of its Edm type; a bad value is refused.</summary>
		internal static IComparable Typed(string type, string value)
		{
			try
			{
				switch (type)
				{
					case "Edm.Int32": return (double)int.Parse(value, CultureInfo.InvariantCulture);
					case "Edm.Int64": return (double)long.Parse(value, CultureInfo.InvariantCulture);
					case "Edm.Double": return XmlConvert.ToDouble(value);
					case "Edm.Boolean": return XmlConvert.ToBoolean(value);
					case "Edm.DateTime": return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Utc);
					case "Edm.Guid": return new Guid(value).ToString();
					case "Edm.Binary": return BitConverter.ToString(Convert.FromBase64String(value));
					default: return value;
				}
			}
			catch (FormatException)
			{
				throw new ServiceException(HttpStatusCode.BadRequest, "InvalidInput", "The value '" + value + "' is not a valid " + type + ".");
			}
		}

		static Resp AtomResp(int status, XElement element)
		{
			var resp = new Resp
			{
				Status = status,
				ContentType = "application/atom+xml;charset=utf-8",
				Body = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>" + element.ToString(SaveOptions.DisableFormatting)
			};
			resp.Headers["DataServiceVersion"] = "1.0;";
			return resp;
		}

		static Resp Error(ServiceException e)
		{
			var xml = new XElement(XName.Get("error", M), new XElement(XName.Get("code", M), e.Code),
				new XElement(XName.Get("message", M), new XAttribute(XNamespace.Xml + "lang", "en-US"), e.Message));
			var resp = new Resp { Status = (int)e.Status, ContentType = "application/xml", Body = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>" + xml.ToString(SaveOptions.DisableFormatting) };
			resp.Headers["DataServiceVersion"] = "1.0;";
			return resp;
		}

		static string ParseQuoted(string keys)
		{
			var m = Regex.Match(keys, @"^'((?:[^']|'')*)'$");
			return m.Success ? m.Groups[1].Value.Replace("''", "'") : keys;
		}

		#endregion

		#region Store

		static void Save()
		{
			if (InBatch) return;
			var root = new XElement("Store");
			foreach (var account in Accounts)
			{
				var a = new XElement("Account", new XAttribute("Name", account.Key));
				string props;
				if (ServiceProperties.TryGetValue(account.Key, out props)) a.Add(new XElement("ServiceProperties", props));
				foreach (var t in account.Value.Values)
				{
					var te = new XElement("Table", new XAttribute("Name", t.Name));
					if (t.Acl != null) te.Add(new XElement("Acl", t.Acl));
					foreach (var e in t.Entities.Values)
					{
						te.Add(new XElement("Entity", new XAttribute("PartitionKey", e.PartitionKey), new XAttribute("RowKey", e.RowKey), new XAttribute("Timestamp", e.Timestamp.Ticks),
							e.Properties.Select(p => new XElement("Property", new XAttribute("Name", p.Name), new XAttribute("Type", p.Type), p.Value))));
					}
					a.Add(te);
				}
				root.Add(a);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StoreFile)));
			root.Save(StoreFile);
		}

		static void Load()
		{
			if (!File.Exists(StoreFile)) return;
			foreach (var a in XElement.Load(StoreFile).Elements("Account"))
			{
				var tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
				foreach (var te in a.Elements("Table"))
				{
					var t = new Table { Name = (string)te.Attribute("Name"), Acl = (string)te.Element("Acl") };
					foreach (var e in te.Elements("Entity"))
					{
						var entity = new Entity { PartitionKey = (string)e.Attribute("PartitionKey"), RowKey = (string)e.Attribute("RowKey"), Timestamp = new DateTime((long)e.Attribute("Timestamp"), DateTimeKind.Utc) };
						entity.Properties.AddRange(e.Elements("Property").Select(p => new Property { Name = (string)p.Attribute("Name"), Type = (string)p.Attribute("Type"), Value = p.Value }));
						t.Entities[Table.Key(entity.PartitionKey, entity.RowKey)] = entity;
					}
					tables[t.Name] = t;
				}
				Accounts[(string)a.Attribute("Name")] = tables;
				if (a.Element("ServiceProperties") != null) ServiceProperties[(string)a.Attribute("Name")] = (string)a.Element("ServiceProperties");
			}
		}

		#endregion
	}
}
