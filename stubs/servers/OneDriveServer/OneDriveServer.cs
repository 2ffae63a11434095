// Stand-in for the OneDrive service: the drive-item REST calls and an OAuth sign-in that issues tokens, on a store kept in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalraRo.Stubs.OneDriveServer
{
	/// <summary>
	/// Sign-in is a plain stand-in: the authorize page redirects at once with a code for the user
	/// named by login_hint (else "user"), and the token endpoint trades codes and refresh tokens
	/// for tokens. The drive API is real: each user has a drive of items (metadata in state.json,
	/// file bytes in data/), addressed by id or by path, with children paging, ranged downloads,
	/// uploads (simple and by upload session), copies run as jobs with a monitor address, moves,
	/// renames, deletes, and items shared into another user's drive (invite).
	/// </summary>
	public sealed class OneDriveServer : IDisposable
	{
		public const string ApiPath = "/v1.0";
		public const string AuthPath = "/oauth";
		private const int PageSize = 200;

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object sync = new object();
		private readonly Dictionary<string, Job> jobs = new Dictionary<string, Job>();
		private State state;

		public OneDriveServer(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			this.folder = folder;
			listener.Prefixes.Add(BaseUrl + "/");
		}

		public string BaseUrl { get; private set; }

		public string ApiUrl { get { return BaseUrl + ApiPath; } }

		public string AuthUrl { get { return BaseUrl + AuthPath; } }

		private class State
		{
			public Dictionary<string, string> Drives = new Dictionary<string, string>(); // user -> drive id
			public Dictionary<string, Token> AccessTokens = new Dictionary<string, Token>();
			public Dictionary<string, string> RefreshTokens = new Dictionary<string, string>(); // token -> user
			public Dictionary<string, string> Codes = new Dictionary<string, string>(); // code -> user
			public List<Node> Nodes = new List<Node>();
			public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
			public long NextId = 1;
		}

		private class Token
		{
			public string User;
			public DateTime ExpiresUtc;
		}

		private class Node
		{
			public string Id, DriveId, ParentId, Name, RemoteDriveId, RemoteId;
			public bool IsFolder;
			public long Size;
			public int Version;
			public DateTime CreatedUtc, ModifiedUtc;
		}

		private class Session
		{
			public string Id, DriveId, ParentId, Name, Conflict;
			public long Received;
			public DateTime ExpiresUtc;
		}

		private class Job
		{
			public string Status = "inProgress", ResourceId, Description;
			public int Percentage;
		}

		private class ApiException : Exception
		{
			public ApiException(int status, string code, string message) : base(message) { Status = status; Code = code; }
			public int Status { get; private set; }
			public string Code { get; private set; }
		}

		public void Start()
		{
			Directory.CreateDirectory(Path.Combine(folder, "data"));
			string file = Path.Combine(folder, "state.json");
			state = File.Exists(file) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(file)) : new State();
			listener.Start();
			Task.Run(() => Loop());
		}

		public void Dispose()
		{
			if (listener.IsListening) listener.Stop();
			listener.Close();
		}

		private void Save()
		{
			File.WriteAllText(Path.Combine(folder, "state.json"), JsonConvert.SerializeObject(state, Formatting.Indented));
		}

		private string DataFile(string id)
		{
			return Path.Combine(folder, "data", id.Replace('!', '_'));
		}

		private void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				Task.Run(() => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			var request = context.Request;
			var response = context.Response;
			try
			{
				string path = request.Url.AbsolutePath;
				if (path.StartsWith(AuthPath + "/")) SignIn(path.Substring(AuthPath.Length), request, response);
				else if (path.StartsWith("/monitor/")) Monitor(path.Substring("/monitor/".Length), response);
				else if (path.StartsWith("/upload/")) UploadFragment(path.Substring("/upload/".Length), request, response);
				else if (path.StartsWith(ApiPath + "/")) Api(path.Substring(ApiPath.Length), request, response);
				else throw new ApiException(404, "itemNotFound", "Unknown address " + path);
			}
			catch (ApiException e)
			{
				Reply(response, new JObject { ["error"] = new JObject { ["code"] = e.Code, ["message"] = e.Message } }, e.Status);
			}
			catch (Exception e)
			{
				Reply(response, new JObject { ["error"] = new JObject { ["code"] = "invalidRequest", ["message"] = e.Message } }, 400);
			}
		}

		private static void Reply(HttpListenerResponse response, JToken json, int status = 200)
		{
			try
			{
				response.StatusCode = status;
				if (json != null)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
					response.ContentType = "application/json; charset=utf-8";
					response.ContentLength64 = bytes.Length;
					response.OutputStream.Write(bytes, 0, bytes.Length);
				}
				response.Close();
			}
			catch (Exception)
			{
				// The client went away.
			}
		}

		private static JObject ReadJson(HttpListenerRequest request)
		{
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				string text = reader.ReadToEnd();
				return text.Length == 0 ? new JObject() : JObject.Parse(text);
			}
		}

		private string NewId(string driveId)
		{
			return driveId + "!" + (state.NextId++);
		}

		#region Sign-in

		private void SignIn(string path, HttpListenerRequest request, HttpListenerResponse response)
		{
			if (path == "/oauth20_authorize.srf")
			{
				string redirect = request.QueryString["redirect_uri"];
				if (string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(request.QueryString["client_id"]))
					throw new ApiException(400, "invalid_request", "client_id and redirect_uri are required");
				string code = "M" + Guid.NewGuid().ToString("N");
				lock (sync)
				{
					state.Codes[code] = string.IsNullOrEmpty(request.QueryString["login_hint"]) ? "user" : request.QueryString["login_hint"];
					Save();
				}
				response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code);
				response.Close();
			}
			else if (path == "/oauth20_token.srf" && request.HttpMethod == "POST")
			{
				NameValueForm form;
				using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = new NameValueForm(reader.ReadToEnd());
				string user;
				lock (sync)
				{
					switch (form["grant_type"])
					{
						case "authorization_code":
							if (form["code"] == null || !state.Codes.TryGetValue(form["code"], out user))
								throw new ApiException(400, "invalid_grant", "The code is not valid");
							state.Codes.Remove(form["code"]);
							break;
						case "refresh_token":
							if (form["refresh_token"] == null || !state.RefreshTokens.TryGetValue(form["refresh_token"], out user))
								throw new ApiException(400, "invalid_grant", "The refresh token is not valid");
							break;
						default:
							throw new ApiException(400, "unsupported_grant_type", "Unsupported grant_type");
					}
					string access = "EwA" + Guid.NewGuid().ToString("N");
					string refresh = "MCa" + Guid.NewGuid().ToString("N");
					state.AccessTokens[access] = new Token { User = user, ExpiresUtc = DateTime.UtcNow.AddHours(1) };
					state.RefreshTokens[refresh] = user;
					GetDrive(user);
					Save();
					Reply(response, new JObject
					{
						["token_type"] = "bearer", ["expires_in"] = 3600, ["scope"] = form["scope"] ?? "onedrive.readwrite offline_access",
						["access_token"] = access, ["refresh_token"] = refresh, ["user_id"] = user
					});
				}
			}
			else if (path == "/oauth20_logout.srf")
			{
				string redirect = request.QueryString["redirect_uri"];
				if (!string.IsNullOrEmpty(redirect)) response.Redirect(redirect);
				response.Close();
			}
			else throw new ApiException(404, "not_found", "Unknown sign-in address");
		}

		/// <summary>An application/x-www-form-urlencoded body.</summary>
		private class NameValueForm
		{
			private readonly Dictionary<string, string> values = new Dictionary<string, string>();
			public NameValueForm(string text)
			{
				foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					var parts = pair.Split(new[] { '=' }, 2);
					values[Decode(parts[0])] = parts.Length > 1 ? Decode(parts[1]) : string.Empty;
				}
			}
			public string this[string name] { get { string value; return values.TryGetValue(name, out value) ? value : null; } }
			private static string Decode(string value) { return Uri.UnescapeDataString(value.Replace('+', ' ')); }
		}

		private string GetDrive(string user)
		{
			string driveId;
			if (!state.Drives.TryGetValue(user, out driveId))
			{
				driveId = Guid.NewGuid().ToString("N").Substring(0, 16);
				state.Drives[user] = driveId;
				var now = DateTime.UtcNow;
				state.Nodes.Add(new Node { Id = driveId + "!0", DriveId = driveId, Name = "root", IsFolder = true, CreatedUtc = now, ModifiedUtc = now });
			}
			return driveId;
		}

		private string CheckToken(HttpListenerRequest request)
		{
			string header = request.Headers["Authorization"] ?? string.Empty;
			int space = header.IndexOf(' ');
			Token token;
			lock (sync)
			{
				if (space < 0 || !header.Substring(0, space).Equals("bearer", StringComparison.OrdinalIgnoreCase)
					|| !state.AccessTokens.TryGetValue(header.Substring(space + 1), out token) || token.ExpiresUtc < DateTime.UtcNow)
					throw new ApiException(401, "unauthenticated", "A valid access token is required");
			}
			return token.User;
		}

		#endregion

		#region Items

		private Node Find(string id)
		{
			return state.Nodes.FirstOrDefault(x => x.Id == id);
		}

		private Node Root(string driveId)
		{
			return state.Nodes.First(x => x.DriveId == driveId && x.ParentId == null);
		}

		private IEnumerable<Node> Children(Node node)
		{
			return state.Nodes.Where(x => x.ParentId == node.Id);
		}

		private Node Child(Node parent, string name)
		{
			return Children(parent).FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		private Node Walk(Node start, string relPath, bool createFolders)
		{
			var node = start;
			foreach (var segment in relPath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var child = Child(node, segment);
				if (child == null && createFolders && node.IsFolder) child = Create(node, segment, true);
				if (child == null) return null;
				node = child;
			}
			return node;
		}

		private Node Create(Node parent, string name, bool isFolder)
		{
			if (!parent.IsFolder) throw new ApiException(400, "invalidRequest", "The parent is not a folder");
			if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' }) >= 0)
				throw new ApiException(400, "invalidRequest", "Invalid name: " + name);
			var now = DateTime.UtcNow;
			var node = new Node { Id = NewId(parent.DriveId), DriveId = parent.DriveId, ParentId = parent.Id, Name = name, IsFolder = isFolder, CreatedUtc = now, ModifiedUtc = now, Version = 1 };
			state.Nodes.Add(node);
			return node;
		}

		private void Delete(Node node)
		{
			foreach (var child in Children(node).ToList()) Delete(child);
			state.Nodes.Remove(node);
			if (File.Exists(DataFile(node.Id))) File.Delete(DataFile(node.Id));
		}

		private string PathOf(Node node)
		{
			var names = new List<string>();
			for (var n = node; n != null && n.ParentId != null; n = Find(n.ParentId)) names.Insert(0, n.Name);
			return "/" + string.Join("/", names);
		}

		private long SizeOf(Node node)
		{
			if (node.RemoteId != null) return 0;
			return node.IsFolder ? Children(node).Sum(x => SizeOf(x)) : node.Size;
		}

		private bool IsWithin(Node node, Node ancestor)
		{
			for (var n = node; n != null; n = n.ParentId == null ? null : Find(n.ParentId)) if (n.Id == ancestor.Id) return true;
			return false;
		}

		private JObject ToJson(Node node)
		{
			var json = new JObject
			{
				["id"] = node.Id, ["name"] = node.Name,
				["eTag"] = "\"" + node.Id + "," + node.Version + "\"", ["cTag"] = "\"c:" + node.Id + "," + node.Version + "\"",
				["createdDateTime"] = node.CreatedUtc.ToString("o"), ["lastModifiedDateTime"] = node.ModifiedUtc.ToString("o"),
				["size"] = SizeOf(node), ["webUrl"] = BaseUrl + "/view/" + node.Id
			};
			if (node.ParentId != null)
			{
				var parent = Find(node.ParentId);
				json["parentReference"] = new JObject { ["driveId"] = node.DriveId, ["id"] = parent.Id, ["path"] = "/drive/root:" + (parent.ParentId == null ? string.Empty : PathOf(parent)) };
			}
			if (node.RemoteId != null)
			{
				var target = Find(node.RemoteId);
				if (target != null)
				{
					var remote = ToJson(target);
					remote["parentReference"] = new JObject { ["driveId"] = target.DriveId };
					json["remoteItem"] = remote;
					json["size"] = remote["size"];
				}
			}
			else if (node.IsFolder) json["folder"] = new JObject { ["childCount"] = Children(node).Count() };
			else json["file"] = new JObject { ["mimeType"] = MimeType(node.Name) };
			return json;
		}

		private static string MimeType(string name)
		{
			switch (Path.GetExtension(name).ToLowerInvariant())
			{
				case ".txt": return "text/plain";
				case ".zip": return "application/zip";
				case ".json": return "application/json";
				default: return "application/octet-stream";
			}
		}

		/// <summary>
		/// An item address: the drive part is "/drive" (the caller's) or "/drives/{id}"; then
		/// "root" or "items/{id}", an optional ":/relative/path" ended by ':', and an action.
		/// </summary>
		private class Address
		{
			public string DriveId, BaseId, RelPath, Action;
		}

		private Address Parse(string path, string user)
		{
			var address = new Address();
			string rest;
			if (path.StartsWith("/drive/")) { address.DriveId = GetDrive(user); rest = path.Substring("/drive/".Length); }
			else if (path.StartsWith("/drives/"))
			{
				rest = path.Substring("/drives/".Length);
				int slash = rest.IndexOf('/');
				if (slash < 0) throw new ApiException(400, "invalidRequest", "No item in " + path);
				address.DriveId = Uri.UnescapeDataString(rest.Substring(0, slash));
				rest = rest.Substring(slash + 1);
				var own = GetDrive(user);
				if (address.DriveId != own && !state.Nodes.Any(x => x.DriveId == own && x.RemoteDriveId == address.DriveId))
					throw new ApiException(403, "accessDenied", "The drive is not shared with you");
			}
			else throw new ApiException(404, "itemNotFound", "Unknown address " + path);

			if (rest.StartsWith("root")) { address.BaseId = Root(address.DriveId).Id; rest = rest.Substring(4); }
			else if (rest.StartsWith("items/"))
			{
				rest = rest.Substring(6);
				int end = rest.IndexOfAny(new[] { '/', ':' });
				address.BaseId = Uri.UnescapeDataString(end < 0 ? rest : rest.Substring(0, end));
				rest = end < 0 ? string.Empty : rest.Substring(end);
			}
			else throw new ApiException(404, "itemNotFound", "Unknown address " + path);

			if (rest.StartsWith(":"))
			{
				rest = rest.Substring(1);
				int colon = rest.IndexOf(':');
				address.RelPath = Uri.UnescapeDataString((colon < 0 ? rest : rest.Substring(0, colon)).Trim('/'));
				rest = colon < 0 ? string.Empty : rest.Substring(colon + 1);
			}
			address.Action = rest.TrimEnd('/');
			return address;
		}

		private Node GetBase(Address address)
		{
			var node = Find(address.BaseId);
			if (node == null || node.DriveId != address.DriveId) throw new ApiException(404, "itemNotFound", "Item not found: " + address.BaseId);
			return node;
		}

		private Node Resolve(Address address)
		{
			var node = GetBase(address);
			if (!string.IsNullOrEmpty(address.RelPath)) node = Walk(node, address.RelPath, false);
			if (node == null) throw new ApiException(404, "itemNotFound", "Item not found: " + address.RelPath);
			// A shared item in the caller's drive stands for the item it points at.
			if (node.RemoteId != null && !string.IsNullOrEmpty(address.Action)) node = Find(node.RemoteId) ?? node;
			return node;
		}

		/// <summary>The folder and name that a path-addressed new item goes to.</summary>
		private Node TargetParent(Address address, bool createFolders, out string name)
		{
			var start = GetBase(address);
			if (start.RemoteId != null) start = Find(start.RemoteId);
			string rel = address.RelPath ?? string.Empty;
			int slash = rel.LastIndexOf('/');
			name = slash < 0 ? rel : rel.Substring(slash + 1);
			var parent = slash < 0 ? start : Walk(start, rel.Substring(0, slash), createFolders);
			if (parent == null) throw new ApiException(404, "itemNotFound", "Parent not found: " + rel);
			return parent;
		}

		/// <summary>Applies a conflict behaviour to an existing item of the same name: fail, replace or rename.</summary>
		private string Conflict(Node parent, string name, string behavior, Node self = null)
		{
			var existing = Child(parent, name);
			if (existing == null || existing == self) return name;
			switch (behavior)
			{
				case "replace":
					Delete(existing);
					return name;
				case "rename":
					for (int i = 1; ; i++)
					{
						string candidate = Path.GetFileNameWithoutExtension(name) + " " + i + Path.GetExtension(name);
						if (Child(parent, candidate) == null) return candidate;
					}
				default:
					throw new ApiException(409, "nameAlreadyExists", "An item named " + name + " already exists");
			}
		}

		private Node ResolveReference(JToken reference, string user, Node fallback)
		{
			if (reference == null || reference.Type != JTokenType.Object) return fallback;
			string driveId = (string)reference["driveId"] ?? GetDrive(user);
			string id = (string)reference["id"];
			string path = (string)reference["path"];
			Node node;
			if (!string.IsNullOrEmpty(id)) node = Find(id);
			else if (!string.IsNullOrEmpty(path))
			{
				int colon = path.IndexOf(':');
				node = Walk(Root(driveId), colon < 0 ? string.Empty : Uri.UnescapeDataString(path.Substring(colon + 1)), false);
			}
			else node = fallback;
			if (node == null) throw new ApiException(404, "itemNotFound", "The parent reference was not found");
			if (node.RemoteId != null) node = Find(node.RemoteId);
			if (!node.IsFolder) throw new ApiException(400, "invalidRequest", "The parent reference is not a folder");
			return node;
		}

		private void Api(string path, HttpListenerRequest request, HttpListenerResponse response)
		{
			string user = CheckToken(request);
			string method = request.HttpMethod;
			string conflictQuery = request.QueryString["@name.conflictBehavior"];

			if (path == "/drive" || path == "/drive/")
			{
				lock (sync) Reply(response, new JObject { ["id"] = GetDrive(user), ["driveType"] = "personal", ["owner"] = new JObject { ["user"] = new JObject { ["displayName"] = user } } });
				return;
			}

			Address address;
			lock (sync) address = Parse(path, user);

			switch (address.Action)
			{
				case "":
					if (method == "GET" || method == "HEAD")
					{
						lock (sync) { var node = Resolve(address); Reply(response, method == "HEAD" ? null : ToJson(node)); }
					}
					else if (method == "PATCH") Patch(address, user, ReadJson(request), response);
					else if (method == "DELETE")
					{
						lock (sync) { Delete(Resolve(address)); Save(); }
						Reply(response, null, 204);
					}
					else throw new ApiException(405, "invalidRequest", method + " is not allowed here");
					break;
				case "/children":
					if (method == "GET") ListChildren(address, request, response);
					else if (method == "POST") CreateChild(address, user, request, ReadJson(request), response);
					else throw new ApiException(405, "invalidRequest", method + " is not allowed here");
					break;
				case "/content":
					if (method == "GET") Download(address, request, response);
					else if (method == "PUT") Upload(address, request, conflictQuery ?? "replace", response);
					else throw new ApiException(405, "invalidRequest", method + " is not allowed here");
					break;
				case "/action.copy":
				case "/copy":
					Copy(address, user, ReadJson(request), response);
					break;
				case "/createUploadSession":
					CreateSession(address, ReadJson(request), response);
					break;
				case "/invite":
					Invite(address, ReadJson(request), response);
					break;
				default:
					throw new ApiException(404, "itemNotFound", "Unknown action " + address.Action);
			}
		}

		private void ListChildren(Address address, HttpListenerRequest request, HttpListenerResponse response)
		{
			int skip = int.TryParse(request.QueryString["$skiptoken"], out skip) ? skip : 0;
			int top = int.TryParse(request.QueryString["$top"], out top) && top > 0 ? top : PageSize;
			lock (sync)
			{
				var node = Resolve(address);
				if (node.RemoteId != null) node = Find(node.RemoteId);
				if (!node.IsFolder) throw new ApiException(400, "invalidRequest", "The item is not a folder");
				var all = Children(node).OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase).ToList();
				var page = new JObject { ["value"] = new JArray(all.Skip(skip).Take(top).Select(ToJson)) };
				if (skip + top < all.Count)
				{
					var builder = new UriBuilder(request.Url) { Query = string.Format("$top={0}&$skiptoken={1}", top, skip + top) };
					page["@odata.nextLink"] = builder.Uri.AbsoluteUri;
				}
				Reply(response, page);
			}
		}

		private void CreateChild(Address address, string user, HttpListenerRequest request, JObject body, HttpListenerResponse response)
		{
			string name = (string)body["name"];
			string conflict = (string)body["@name.conflictBehavior"] ?? "fail";
			string sourceUrl = (string)body["@content.sourceUrl"] ?? (string)body["@microsoft.graph.sourceUrl"];
			Node parent;
			lock (sync)
			{
				parent = Resolve(address);
				if (parent.RemoteId != null) parent = Find(parent.RemoteId);
				if (sourceUrl == null)
				{
					if (body["folder"] == null) throw new ApiException(400, "invalidRequest", "Only folders are created here");
					var node = Create(parent, Conflict(parent, name, conflict), true);
					Save();
					Reply(response, ToJson(node), 201);
					return;
				}
			}

			// A file from a URL is fetched by a job; the caller follows it at the monitor address.
			if (!(request.Headers["Prefer"] ?? string.Empty).Contains("respond-async"))
				throw new ApiException(400, "invalidRequest", "Upload from a URL needs Prefer: respond-async");
			var source = new Uri(sourceUrl);
			if (!source.IsLoopback) throw new ApiException(400, "invalidRequest", "This stand-in fetches only from this machine");
			StartJob(response, async job =>
			{
				byte[] bytes;
				using (var client = new HttpClient()) bytes = await client.GetByteArrayAsync(source);
				lock (sync)
				{
					var node = Create(parent, Conflict(parent, name, conflict), false);
					File.WriteAllBytes(DataFile(node.Id), bytes);
					node.Size = bytes.Length;
					Save();
					return node.Id;
				}
			});
		}

		private void Download(Address address, HttpListenerRequest request, HttpListenerResponse response)
		{
			string file;
			long size;
			lock (sync)
			{
				var node = Resolve(address);
				if (node.IsFolder) throw new ApiException(400, "invalidRequest", "A folder has no content");
				file = DataFile(node.Id);
				size = node.Size;
				response.Headers["ETag"] = "\"" + node.Id + "," + node.Version + "\"";
			}
			long from = 0, to = size - 1;
			string range = request.Headers["Range"];
			if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes="))
			{
				var parts = range.Substring(6).Split('-');
				from = parts[0].Length > 0 ? long.Parse(parts[0]) : size - long.Parse(parts[1]);
				if (parts[0].Length > 0 && parts[1].Length > 0) to = Math.Min(long.Parse(parts[1]), size - 1);
				if (from >= size && size > 0) throw new ApiException(416, "invalidRange", "The range is outside the file");
				response.StatusCode = 206;
				response.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", from, to, size);
			}
			response.ContentType = "application/octet-stream";
			response.ContentLength64 = Math.Max(0, to - from + 1);
			if (size > 0)
			{
				using (var stream = File.OpenRead(file))
				{
					stream.Position = from;
					var buffer = new byte[65536];
					long left = to - from + 1;
					int read;
					while (left > 0 && (read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
					{
						response.OutputStream.Write(buffer, 0, read);
						left -= read;
					}
				}
			}
			response.Close();
		}

		private void Upload(Address address, HttpListenerRequest request, string conflict, HttpListenerResponse response)
		{
			string temp = Path.Combine(folder, "data", "put-" + Guid.NewGuid().ToString("N"));
			using (var target = File.Create(temp)) request.InputStream.CopyTo(target);
			lock (sync)
			{
				Node node;
				bool created = false;
				var existingById = string.IsNullOrEmpty(address.RelPath) ? GetBase(address) : null;
				if (existingById != null)
				{
					node = existingById.RemoteId != null ? Find(existingById.RemoteId) : existingById;
					if (node.IsFolder) throw new ApiException(400, "invalidRequest", "A folder has no content");
				}
				else
				{
					string name;
					var parent = TargetParent(address, true, out name);
					var existing = Child(parent, name);
					if (existing != null && existing.IsFolder) throw new ApiException(409, "nameAlreadyExists", "A folder named " + name + " exists");
					if (existing != null && conflict == "replace") node = existing;
					else { node = Create(parent, Conflict(parent, name, conflict), false); created = true; }
				}
				File.Copy(temp, DataFile(node.Id), true);
				File.Delete(temp);
				node.Size = new FileInfo(DataFile(node.Id)).Length;
				node.ModifiedUtc = DateTime.UtcNow;
				if (!created) node.Version++;
				Save();
				Reply(response, ToJson(node), created ? 201 : 200);
			}
		}

		private void CreateSession(Address address, JObject body, HttpListenerResponse response)
		{
			string conflict = (string)body.SelectToken("item['@name.conflictBehavior']") ?? "replace";
			lock (sync)
			{
				Node parent;
				string name;
				if (string.IsNullOrEmpty(address.RelPath))
				{
					var node = GetBase(address);
					parent = Find(node.ParentId);
					name = node.Name;
				}
				else parent = TargetParent(address, true, out name);
				var existing = Child(parent, name);
				if (existing != null && (existing.IsFolder || conflict == "fail")) throw new ApiException(409, "nameAlreadyExists", "An item named " + name + " already exists");
				var session = new Session { Id = Guid.NewGuid().ToString("N"), DriveId = parent.DriveId, ParentId = parent.Id, Name = name, Conflict = conflict, ExpiresUtc = DateTime.UtcNow.AddDays(1) };
				state.Sessions[session.Id] = session;
				File.Create(DataFile("session-" + session.Id)).Close();
				Save();
				Reply(response, new JObject
				{
					["uploadUrl"] = BaseUrl + "/upload/" + session.Id, ["expirationDateTime"] = session.ExpiresUtc.ToString("o"),
					["nextExpectedRanges"] = new JArray(session.Received + "-")
				});
			}
		}

		/// <summary>
		/// The upload address of a session needs no token: PUT a fragment with Content-Range,
		/// GET the ranges still expected, DELETE to cancel.
		/// </summary>
		private void UploadFragment(string id, HttpListenerRequest request, HttpListenerResponse response)
		{
			Session session;
			lock (sync)
			{
				if (!state.Sessions.TryGetValue(id, out session) || session.ExpiresUtc < DateTime.UtcNow)
					throw new ApiException(404, "itemNotFound", "The upload session was not found");
			}
			string file = DataFile("session-" + id);
			if (request.HttpMethod == "GET")
			{
				Reply(response, new JObject { ["expirationDateTime"] = session.ExpiresUtc.ToString("o"), ["nextExpectedRanges"] = new JArray(session.Received + "-") });
				return;
			}
			if (request.HttpMethod == "DELETE")
			{
				lock (sync) { state.Sessions.Remove(id); File.Delete(file); Save(); }
				Reply(response, null, 204);
				return;
			}
			if (request.HttpMethod != "PUT") throw new ApiException(405, "invalidRequest", "Use PUT");

			// Content-Range: bytes FROM-TO/TOTAL
			string header = request.Headers["Content-Range"] ?? string.Empty;
			var match = System.Text.RegularExpressions.Regex.Match(header, @"^bytes (\d+)-(\d+)/(\d+)$");
			if (!match.Success) throw new ApiException(400, "invalidRange", "Content-Range is required");
			long from = long.Parse(match.Groups[1].Value), to = long.Parse(match.Groups[2].Value), total = long.Parse(match.Groups[3].Value);
			lock (sync)
			{
				if (from != session.Received || to < from || to >= total)
					throw new ApiException(416, "invalidRange", "Expected a fragment from " + session.Received);
				using (var target = new FileStream(file, FileMode.Open, FileAccess.Write))
				{
					target.Position = from;
					request.InputStream.CopyTo(target);
					target.SetLength(target.Position);
					if (target.Length != to + 1) throw new ApiException(400, "invalidRange", "The fragment is shorter than its range");
				}
				session.Received = to + 1;
				if (session.Received < total)
				{
					Save();
					Reply(response, new JObject { ["expirationDateTime"] = session.ExpiresUtc.ToString("o"), ["nextExpectedRanges"] = new JArray(session.Received + "-") }, 202);
					return;
				}
				var parent = Find(session.ParentId);
				if (parent == null) throw new ApiException(404, "itemNotFound", "The target folder is gone");
				var existing = Child(parent, session.Name);
				Node node;
				if (existing != null && session.Conflict == "replace" && !existing.IsFolder) { node = existing; node.Version++; }
				else node = Create(parent, Conflict(parent, session.Name, session.Conflict), false);
				File.Copy(file, DataFile(node.Id), true);
				File.Delete(file);
				node.Size = total;
				node.ModifiedUtc = DateTime.UtcNow;
				state.Sessions.Remove(id);
				Save();
				Reply(response, ToJson(node), 201);
			}
		}

		private void Copy(Address address, string user, JObject body, HttpListenerResponse response)
		{
			Node source, parent;
			string name;
			lock (sync)
			{
				source = Resolve(address);
				if (source.RemoteId != null) source = Find(source.RemoteId);
				parent = ResolveReference(body["parentReference"], user, Find(source.ParentId));
				name = (string)body["name"] ?? source.Name;
				if (source.IsFolder && IsWithin(parent, source)) throw new ApiException(400, "invalidRequest", "A folder cannot be copied into itself");
				if (Child(parent, name) != null) throw new ApiException(409, "nameAlreadyExists", "An item named " + name + " already exists");
			}
			StartJob(response, job => Task.FromResult(CopyTree(source, parent, name, job)));
		}

		private string CopyTree(Node source, Node parent, string name, Job job)
		{
			lock (sync)
			{
				var total = Math.Max(1, CountOf(source));
				int done = 0;
				var copy = CopyNode(source, parent, name, job, total, ref done);
				Save();
				return copy.Id;
			}
		}

		private int CountOf(Node node)
		{
			return 1 + (node.IsFolder ? Children(node).Sum(x => CountOf(x)) : 0);
		}

		private Node CopyNode(Node source, Node parent, string name, Job job, int total, ref int done)
		{
			if (Child(parent, name) != null) throw new ApiException(409, "nameAlreadyExists", "An item named " + name + " already exists");
			var copy = Create(parent, name, source.IsFolder);
			copy.Size = source.Size;
			if (!source.IsFolder && File.Exists(DataFile(source.Id))) File.Copy(DataFile(source.Id), DataFile(copy.Id), true);
			job.Percentage = ++done * 100 / total;
			foreach (var child in Children(source).ToList()) CopyNode(child, copy, child.Name, job, total, ref done);
			return copy;
		}

		private void StartJob(HttpListenerResponse response, Func<Job, Task<string>> work)
		{
			var job = new Job();
			string id = Guid.NewGuid().ToString("N");
			lock (jobs) jobs[id] = job;
			Task.Run(async () =>
			{
				try
				{
					job.ResourceId = await work(job);
					job.Percentage = 100;
					job.Status = "completed";
				}
				catch (Exception e)
				{
					job.Description = e.Message;
					job.Status = "failed";
				}
			});
			response.Headers["Location"] = BaseUrl + "/monitor/" + id;
			Reply(response, null, 202);
		}

		/// <summary>The monitor address of a job needs no token.</summary>
		private void Monitor(string id, HttpListenerResponse response)
		{
			Job job;
			lock (jobs)
			{
				if (!jobs.TryGetValue(id, out job)) throw new ApiException(404, "itemNotFound", "No such operation");
			}
			var json = new JObject { ["operation"] = "itemCopy", ["percentageComplete"] = job.Percentage, ["status"] = job.Status };
			if (job.ResourceId != null) json["resourceId"] = job.ResourceId;
			if (job.Description != null) json["statusDescription"] = job.Description;
			Reply(response, json, job.Status == "inProgress" ? 202 : 200);
		}

		private void Patch(Address address, string user, JObject body, HttpListenerResponse response)
		{
			lock (sync)
			{
				var node = Resolve(address);
				if (node.ParentId == null) throw new ApiException(400, "invalidRequest", "The root cannot be changed");
				var parent = ResolveReference(body["parentReference"], user, Find(node.ParentId));
				if (parent.DriveId != node.DriveId) throw new ApiException(400, "invalidRequest", "Items move only within a drive");
				if (node.IsFolder && IsWithin(parent, node)) throw new ApiException(400, "invalidRequest", "A folder cannot be moved into itself");
				string name = (string)body["name"] ?? node.Name;
				name = Conflict(parent, name, (string)body["@name.conflictBehavior"] ?? "fail", node);
				node.ParentId = parent.Id;
				node.Name = name;
				node.ModifiedUtc = DateTime.UtcNow;
				node.Version++;
				Save();
				Reply(response, ToJson(node));
			}
		}

		/// <summary>Shares an item: each recipient (a user name as email) gets it in the root of their drive.</summary>
		private void Invite(Address address, JObject body, HttpListenerResponse response)
		{
			lock (sync)
			{
				var node = Resolve(address);
				var result = new JArray();
				foreach (var recipient in body["recipients"] ?? new JArray())
				{
					string other = (string)recipient["email"];
					var root = Root(GetDrive(other));
					var link = Children(root).FirstOrDefault(x => x.RemoteId == node.Id) ?? Create(root, Conflict(root, node.Name, "rename"), node.IsFolder);
					link.RemoteId = node.Id;
					link.RemoteDriveId = node.DriveId;
					result.Add(new JObject { ["id"] = link.Id, ["roles"] = body["roles"] ?? new JArray("write"), ["grantedTo"] = new JObject { ["user"] = new JObject { ["displayName"] = other } } });
				}
				Save();
				Reply(response, new JObject { ["value"] = result });
			}
		}

		#endregion
	}
}
