// Stand-in for the Amazon Cloud Drive v1 node API (endpoint, nodes, children, upload, download, rename, move, trash) and its sign-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalraRo.Stubs.CloudDriveServer
{
	/// <summary>
	/// {base}/drive/v1/account/endpoint names the metadata ({base}/drive/v1/) and content ({base}/cdproxy/) addresses.
	/// Metadata: GET nodes?filters=isRoot:true, GET nodes/{id}, GET nodes/{id}/children[?filters=name:X][&amp;startToken=N],
	/// POST nodes (folder), PATCH nodes/{id} (rename), POST nodes/{parent}/children {fromParent, childId} (move),
	/// PUT trash/{id}. Content: POST nodes (multipart metadata + content), GET nodes/{id}/content (with Range).
	/// Nodes are kept in {store}/nodes.json and file bytes in {store}/content/{id}. Every API call needs a bearer token
	/// this server issued. Sign-in is a plain stand-in: {base}/ap/oa signs anyone in and sends a code to the redirect
	/// address; {base}/auth/o2/token redeems codes and refresh tokens (kept in tokens.json). Errors: {"code","message"}.
	/// </summary>
	public sealed class CloudDriveServer : IDisposable
	{
		private const int PageSize = 200;

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object sync = new object();
		private Dictionary<string, Node> nodes;
		private Tokens tokens;

		public CloudDriveServer(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			this.folder = folder;
			listener.Prefixes.Add(BaseUrl + "/");
		}

		public string BaseUrl { get; private set; }

		private class Node
		{
			public string Id, Name, Kind, Status = "AVAILABLE", ETag, ContentType, Md5;
			public List<string> Parents = new List<string>();
			public bool IsRoot;
			public long Size;
			public DateTime Created, Modified;
		}

		private class Tokens
		{
			public HashSet<string> Codes = new HashSet<string>();
			public Dictionary<string, DateTime> Access = new Dictionary<string, DateTime>();
			public HashSet<string> Refresh = new HashSet<string>();
		}

		private class DriveException : Exception
		{
			public DriveException(int status, string code, string message) : base(message) { Status = status; Code = code; }
			public int Status { get; private set; }
			public string Code { get; private set; }
		}

		public void Start()
		{
			Directory.CreateDirectory(Path.Combine(folder, "content"));
			string tokenFile = Path.Combine(folder, "tokens.json"), nodeFile = Path.Combine(folder, "nodes.json");
			tokens = File.Exists(tokenFile) ? JsonConvert.DeserializeObject<Tokens>(File.ReadAllText(tokenFile)) : new Tokens();
			nodes = File.Exists(nodeFile) ? JsonConvert.DeserializeObject<Dictionary<string, Node>>(File.ReadAllText(nodeFile)) : new Dictionary<string, Node>();
			if (!nodes.Values.Any(x => x.IsRoot))
			{
				var root = new Node { Id = NewId(), Kind = "FOLDER", IsRoot = true, Created = DateTime.UtcNow, Modified = DateTime.UtcNow, ETag = NewId() };
				nodes[root.Id] = root;
				SaveNodes();
			}
			listener.Start();
			Task.Run(() => Loop());
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Stop();
			listener.Close();
		}

		private async Task Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await listener.GetContextAsync(); }
				catch (Exception) { return; }
				var task = Task.Run(() => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			var response = context.Response;
			try
			{
				var path = context.Request.Url.AbsolutePath;
				if (path == "/ap/oa") Authorize(context);
				else if (path == "/auth/o2/token") Token(context);
				else
				{
					CheckToken(context.Request.Headers["Authorization"]);
					if (path == "/drive/v1/account/endpoint")
						Json(response, 200, new JObject { ["contentUrl"] = BaseUrl + "/cdproxy/", ["metadataUrl"] = BaseUrl + "/drive/v1/", ["customerExists"] = true });
					else if (path.StartsWith("/drive/v1/", StringComparison.Ordinal)) Metadata(context, path.Substring("/drive/v1/".Length));
					else if (path.StartsWith("/cdproxy/", StringComparison.Ordinal)) Content(context, path.Substring("/cdproxy/".Length));
					else throw new DriveException(404, "NOT_FOUND", "Unknown address " + path);
				}
			}
			catch (Exception ex)
			{
				var drive = ex as DriveException ?? new DriveException(500, "INTERNAL_SERVER_ERROR", ex.Message);
				try { Json(response, drive.Status, new JObject { ["code"] = drive.Code, ["message"] = drive.Message }); }
				catch (Exception) { }
			}
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		private static void Json(HttpListenerResponse response, int status, JToken body)
		{
			var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
			response.StatusCode = status;
			response.ContentType = "application/json; charset=utf-8";
			response.ContentLength64 = bytes.Length;
			response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		private static byte[] ReadBody(HttpListenerRequest request)
		{
			using (var memory = new MemoryStream())
			{
				request.InputStream.CopyTo(memory);
				return memory.ToArray();
			}
		}

		private static string NewId()
		{
			return Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		#region Sign-in

		private void SaveTokens()
		{
			File.WriteAllText(Path.Combine(folder, "tokens.json"), JsonConvert.SerializeObject(tokens));
		}

		private void CheckToken(string authorization)
		{
			const string bearer = "Bearer ";
			DateTime expires;
			lock (sync)
			{
				if (authorization == null || !authorization.StartsWith(bearer, StringComparison.Ordinal)
					|| !tokens.Access.TryGetValue(authorization.Substring(bearer.Length), out expires) || expires < DateTime.UtcNow)
					throw new DriveException(401, "UNAUTHORIZED", "Token has expired or is not valid.");
			}
		}

		/// <summary>Signs anyone in: sends a new code to redirect_uri.</summary>
		private void Authorize(HttpListenerContext context)
		{
			var query = context.Request.QueryString;
			string redirect = query["redirect_uri"];
			if (string.IsNullOrEmpty(query["client_id"]) || string.IsNullOrEmpty(redirect) || query["response_type"] != "code")
				throw new DriveException(400, "invalid_request", "client_id, redirect_uri and response_type=code are required.");
			string code = NewId();
			lock (sync) { tokens.Codes.Add(code); SaveTokens(); }
			context.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code) + "&scope=" + Uri.EscapeDataString(query["scope"] ?? ""));
		}

		/// <summary>Redeems a code or a refresh token for a new access and refresh token.</summary>
		private void Token(HttpListenerContext context)
		{
			// Parsed here: System.Web's HttpUtility would swap Mono's configuration system of a process that hosts this server.
			var form = new System.Collections.Specialized.NameValueCollection();
			foreach (var pair in Encoding.UTF8.GetString(ReadBody(context.Request)).Split('&').Select(x => x.Split(new[] { '=' }, 2)))
				form[Uri.UnescapeDataString(pair[0].Replace('+', ' '))] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
			string grant = form["grant_type"];
			lock (sync)
			{
				bool valid = !string.IsNullOrEmpty(form["client_id"]) && !string.IsNullOrEmpty(form["client_secret"]) &&
					(grant == "authorization_code" ? tokens.Codes.Remove(form["code"] ?? "") :
					 grant == "refresh_token" && tokens.Refresh.Remove(form["refresh_token"] ?? ""));
				if (!valid)
				{
					Json(context.Response, 400, new JObject { ["error"] = "invalid_grant", ["error_description"] = "The code or refresh token is not valid." });
					return;
				}
				string access = NewId() + NewId(), refresh = NewId() + NewId();
				tokens.Access[access] = DateTime.UtcNow.AddHours(1);
				tokens.Refresh.Add(refresh);
				SaveTokens();
				Json(context.Response, 200, new JObject { ["access_token"] = access, ["refresh_token"] = refresh, ["token_type"] = "bearer", ["expires_in"] = 3600 });
			}
		}

		#endregion

		#region Nodes

		private void SaveNodes()
		{
			File.WriteAllText(Path.Combine(folder, "nodes.json"), JsonConvert.SerializeObject(nodes));
		}

		private Node Get(string id)
		{
			Node node;
			if (id == null || !nodes.TryGetValue(id, out node) || node.Status != "AVAILABLE")
				throw new DriveException(404, "NOT_FOUND", "Node " + id + " does not exist.");
			return node;
		}

		private Node Folder(string id)
		{
			var node = Get(id);
			if (node.Kind != "FOLDER") throw new DriveException(400, "INVALID_PARENT", "Node " + id + " is not a folder.");
			return node;
		}

		private IEnumerable<Node> Children(string id)
		{
			return nodes.Values.Where(x => x.Status == "AVAILABLE" && x.Parents.Contains(id));
		}

		private void CheckName(string parentId, string name, string exceptId)
		{
			if (string.IsNullOrEmpty(name) || name.Contains("/")) throw new DriveException(400, "INVALID_NAME", "The name is not valid.");
			var conflict = Children(parentId).FirstOrDefault(x => x.Id != exceptId && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
			if (conflict != null)
				throw new DriveException(409, "NAME_ALREADY_EXISTS", "Node with the name " + name + " already exists under parentId " + parentId + " conflicting NodeId: " + conflict.Id);
		}

		private JObject ToJson(Node node)
		{
			var json = new JObject
			{
				["id"] = node.Id, ["kind"] = node.Kind, ["status"] = node.Status, ["parents"] = new JArray(node.Parents),
				["isRoot"] = node.IsRoot, ["eTagResponse"] = node.ETag,
				["createdDate"] = node.Created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"), ["modifiedDate"] = node.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
			};
			if (node.Name != null) json["name"] = node.Name;
			if (node.Kind == "FILE")
				json["contentProperties"] = new JObject { ["size"] = node.Size, ["contentType"] = node.ContentType, ["md5"] = node.Md5 };
			return json;
		}

		private JObject List(IEnumerable<Node> items, string startToken)
		{
			var all = items.OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToList();
			int start = string.IsNullOrEmpty(startToken) ? 0 : int.Parse(startToken);
			var page = all.Skip(start).Take(PageSize).ToList();
			var json = new JObject { ["count"] = all.Count, ["data"] = new JArray(page.Select(ToJson)) };
			if (start + page.Count < all.Count) json["nextToken"] = (start + page.Count).ToString();
			return json;
		}

		/// <summary>Filters of the form key:value joined by " AND " (isRoot, name, kind).</summary>
		private static IEnumerable<Node> Filter(IEnumerable<Node> items, string filters)
		{
			if (string.IsNullOrEmpty(filters)) return items;
			foreach (var filter in filters.Split(new[] { " AND " }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = filter.IndexOf(':');
				if (colon < 0) throw new DriveException(400, "INVALID_FILTER", "Filter " + filter + " is not valid.");
				string key = filter.Substring(0, colon), value = filter.Substring(colon + 1);
				if (key == "isRoot") items = items.Where(x => x.IsRoot == (value == "true"));
				else if (key == "name") items = items.Where(x => string.Equals(x.Name, value, StringComparison.OrdinalIgnoreCase));
				else if (key == "kind") items = items.Where(x => x.Kind == value);
				else throw new DriveException(400, "INVALID_FILTER", "Filter " + key + " is not supported.");
			}
			return items;
		}

		private void Metadata(HttpListenerContext context, string path)
		{
			var request = context.Request;
			var parts = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
			string method = request.HttpMethod;
			lock (sync)
			{
				if (parts[0] == "nodes" && parts.Length == 1 && method == "GET")
				{
					Json(context.Response, 200, List(Filter(nodes.Values.Where(x => x.Status == "AVAILABLE"), request.QueryString["filters"]), request.QueryString["startToken"]));
				}
				else if (parts[0] == "nodes" && parts.Length == 1 && method == "POST")
				{
					var body = JObject.Parse(Encoding.UTF8.GetString(ReadBody(request)));
					if ((string)body["kind"] != "FOLDER") throw new DriveException(400, "INVALID_KIND", "Only folders are created here; files go to the content address.");
					var node = Create(body, "FOLDER");
					SaveNodes();
					Json(context.Response, 201, ToJson(node));
				}
				else if (parts[0] == "nodes" && parts.Length == 2 && method == "GET")
				{
					Json(context.Response, 200, ToJson(Get(parts[1])));
				}
				else if (parts[0] == "nodes" && parts.Length == 2 && method == "PATCH")
				{
					var node = Get(parts[1]);
					var name = (string)JObject.Parse(Encoding.UTF8.GetString(ReadBody(request)))["name"];
					if (name != null)
					{
						foreach (var parent in node.Parents) CheckName(parent, name, node.Id);
						node.Name = name;
					}
					node.Modified = DateTime.UtcNow;
					node.ETag = NewId();
					SaveNodes();
					Json(context.Response, 200, ToJson(node));
				}
				else if (parts[0] == "nodes" && parts.Length == 3 && parts[2] == "children" && method == "GET")
				{
					Folder(parts[1]);
					Json(context.Response, 200, List(Filter(Children(parts[1]), request.QueryString["filters"]), request.QueryString["startToken"]));
				}
				else if (parts[0] == "nodes" && parts.Length == 3 && parts[2] == "children" && method == "POST")
				{
					var body = JObject.Parse(Encoding.UTF8.GetString(ReadBody(request)));
					var target = Folder(parts[1]);
					var node = Get((string)body["childId"]);
					string from = (string)body["fromParent"];
					if (!node.Parents.Contains(from)) throw new DriveException(400, "INVALID_PARENT", "Node is not a child of " + from + ".");
					for (var ancestor = target; ancestor != null; ancestor = ancestor.Parents.Count == 0 ? null : Get(ancestor.Parents[0]))
						if (ancestor.Id == node.Id) throw new DriveException(400, "INVALID_PARENT", "A folder cannot move into itself.");
					if (from != target.Id)
					{
						CheckName(target.Id, node.Name, node.Id);
						node.Parents[node.Parents.IndexOf(from)] = target.Id;
						node.Modified = DateTime.UtcNow;
						SaveNodes();
					}
					Json(context.Response, 200, ToJson(node));
				}
				else if (parts[0] == "trash" && parts.Length == 2 && method == "PUT")
				{
					var node = Get(parts[1]);
					if (node.IsRoot) throw new DriveException(400, "INVALID_OPERATION", "The root cannot be trashed.");
					node.Status = "TRASH";
					node.Modified = DateTime.UtcNow;
					SaveNodes();
					Json(context.Response, 200, ToJson(node));
				}
				else throw new DriveException(404, "NOT_FOUND", "Unknown call " + method + " " + path);
			}
		}

		private Node Create(JObject metadata, string kind)
		{
			var parents = metadata["parents"] as JArray;
			string parentId = parents != null && parents.Count > 0 ? (string)parents[0] : nodes.Values.First(x => x.IsRoot).Id;
			Folder(parentId);
			string name = (string)metadata["name"];
			CheckName(parentId, name, null);
			var node = new Node { Id = NewId(), Name = name, Kind = kind, Created = DateTime.UtcNow, Modified = DateTime.UtcNow, ETag = NewId() };
			node.Parents.Add(parentId);
			nodes[node.Id] = node;
			return node;
		}

		#endregion

		#region Content

		private void Content(HttpListenerContext context, string path)
		{
			var request = context.Request;
			var parts = path.Split('/').Select(Uri.UnescapeDataString).ToArray();
			if (parts[0] == "nodes" && parts.Length == 1 && request.HttpMethod == "POST")
				Upload(context);
			else if (parts[0] == "nodes" && parts.Length == 3 && parts[2] == "content" && request.HttpMethod == "GET")
				Download(context, parts[1]);
			else throw new DriveException(404, "NOT_FOUND", "Unknown call " + request.HttpMethod + " " + path);
		}

		private static int IndexOf(byte[] data, byte[] pattern, int start)
		{
			for (int i = start; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}
			return -1;
		}

		/// <summary>multipart/form-data: a "metadata" part (JSON name, kind FILE, parents) and a "content" part.</summary>
		private void Upload(HttpListenerContext context)
		{
			var request = context.Request;
			string contentType = request.ContentType ?? "";
			int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			if (!contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase) || at < 0)
				throw new DriveException(400, "INVALID_CONTENT_TYPE", "multipart/form-data with a boundary is required.");
			var delimiter = Encoding.ASCII.GetBytes("\r\n--" + contentType.Substring(at + 9).Trim('"'));
			var body = ReadBody(request);
			var data = new byte[body.Length + 2];
			data[0] = (byte)'\r'; data[1] = (byte)'\n';
			Buffer.BlockCopy(body, 0, data, 2, body.Length);

			JObject metadata = null;
			byte[] content = null;
			string partType = null;
			int position = IndexOf(data, delimiter, 0);
			while (position >= 0)
			{
				int headerStart = position + delimiter.Length;
				if (headerStart + 2 <= data.Length && data[headerStart] == '-' && data[headerStart + 1] == '-') break;
				int headerEnd = IndexOf(data, Encoding.ASCII.GetBytes("\r\n\r\n"), headerStart);
				int next = headerEnd < 0 ? -1 : IndexOf(data, delimiter, headerEnd + 4);
				if (next < 0) throw new DriveException(400, "INVALID_MULTIPART", "The multipart body is not complete.");
				string headers = Encoding.UTF8.GetString(data, headerStart, headerEnd - headerStart);
				var value = new byte[next - headerEnd - 4];
				Buffer.BlockCopy(data, headerEnd + 4, value, 0, value.Length);
				if (headers.Contains("name=\"metadata\"")) metadata = JObject.Parse(Encoding.UTF8.GetString(value));
				else if (headers.Contains("name=\"content\""))
				{
					content = value;
					var line = headers.Split(new[] { "\r\n" }, StringSplitOptions.None).FirstOrDefault(x => x.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase));
					partType = line == null ? null : line.Substring("Content-Type:".Length).Trim();
				}
				position = next;
			}
			if (metadata == null || content == null) throw new DriveException(400, "INVALID_MULTIPART", "The metadata and content parts are required.");
			if ((string)metadata["kind"] != "FILE") throw new DriveException(400, "INVALID_KIND", "Uploads must be of kind FILE.");

			lock (sync)
			{
				var node = Create(metadata, "FILE");
				File.WriteAllBytes(Path.Combine(folder, "content", node.Id), content);
				node.Size = content.Length;
				node.ContentType = partType ?? "application/octet-stream";
				using (var md5 = MD5.Create()) node.Md5 = BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "").ToLowerInvariant();
				SaveNodes();
				Json(context.Response, 201, ToJson(node));
			}
		}

		/// <summary>The file bytes; a "Range: bytes=a-b" header gives 206 with that part.</summary>
		private void Download(HttpListenerContext context, string id)
		{
			Node node;
			lock (sync) node = Get(id);
			if (node.Kind != "FILE") throw new DriveException(400, "INVALID_KIND", "Only files have content.");
			using (var stream = new FileStream(Path.Combine(folder, "content", node.Id), FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				long start = 0, end = stream.Length - 1;
				var response = context.Response;
				string range = context.Request.Headers["Range"];
				if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes=", StringComparison.Ordinal))
				{
					var bounds = range.Substring(6).Split('-');
					start = bounds[0].Length > 0 ? long.Parse(bounds[0]) : Math.Max(0, stream.Length - long.Parse(bounds[1]));
					if (bounds[0].Length > 0 && bounds[1].Length > 0) end = Math.Min(end, long.Parse(bounds[1]));
					if (start > end)
					{
						response.AddHeader("Content-Range", "bytes */" + stream.Length);
						throw new DriveException(416, "RANGE_NOT_SATISFIABLE", "The range is outside the file.");
					}
					response.StatusCode = 206;
					response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", start, end, stream.Length));
				}
				response.ContentType = node.ContentType ?? "application/octet-stream";
				response.AddHeader("ETag", node.ETag);
				response.ContentLength64 = end - start + 1;
				stream.Position = start;
				var buffer = new byte[81920];
				long left = end - start + 1;
				while (left > 0)
				{
					int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
					if (read <= 0) break;
					response.OutputStream.Write(buffer, 0, read);
					left -= read;
				}
			}
		}

		#endregion
	}
}
