// Stand-in for Google Drive (REST v2): files, uploads, downloads, trash, properties, permissions and revisions on a folder, and a sign-in that issues tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalraRo.Stubs.GoogleDriveServer
{
	/// <summary>
	/// {base}/drive/v2/files[...], {base}/upload/drive/v2/files (multipart and resumable; PUT .../files/{id} for new content) and {base}/batch work on the
	/// items kept in {store}/state.json and their contents in {store}/blobs; each call needs a bearer token this server
	/// issued. Sign-in is a plain stand-in: {base}/o/oauth2/v2/auth signs anyone in and hands a code to the redirect
	/// address (or to {base}/o/oauth2/approval, whose title carries it), {base}/oauth2/v4/token redeems codes and
	/// refresh tokens, {base}/o/oauth2/revoke forgets a token. Errors are answered with {"error": {"code", "message"}}.
	/// </summary>
	public sealed class GoogleDriveServer : IDisposable
	{
		private const string FolderMime = "application/vnd.google-apps.folder";
		private const string Root = "root";

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object sync = new object();
		private State state;

		public GoogleDriveServer(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			this.folder = folder;
			listener.Prefixes.Add(BaseUrl + "/");
		}

		public string BaseUrl { get; private set; }

		private class State
		{
			public Dictionary<string, Entry> Items = new Dictionary<string, Entry>();
			public Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
			public HashSet<string> Codes = new HashSet<string>();
			public Dictionary<string, DateTime> Access = new Dictionary<string, DateTime>();
			public HashSet<string> Refresh = new HashSet<string>();
			public long Next = 1;
		}

		private class Entry
		{
			public string Id, Title, MimeType, Description;
			public List<string> Parents = new List<string>();
			public bool Trashed, ExplicitlyTrashed;
			public DateTime Created, Modified;
			public List<JObject> Properties = new List<JObject>();
			public List<JObject> Permissions = new List<JObject>();
			public List<Revision> Revisions = new List<Revision>();
		}

		private class Revision
		{
			public string Id, Md5;
			public long Size;
			public DateTime Modified;
		}

		/// <summary>An open resumable upload: the metadata, the total length and the bytes received so far (in a blob).</summary>
		private class Session
		{
			public JObject Metadata;
			public long Length, Received;
			public string MimeType;
		}

		private class DriveException : Exception
		{
			public DriveException(int status, string message) : base(message) { Status = status; }
			public int Status { get; private set; }
		}

		/// <summary>What a handled call answers: a status, headers and a JSON or byte body.</summary>
		private class Answer
		{
			public int Status = 200;
			public JToken Json;
			public byte[] Bytes;
			public string ContentType;
			public Dictionary<string, string> Headers = new Dictionary<string, string>();
		}

		public void Start()
		{
			Directory.CreateDirectory(Path.Combine(folder, "blobs"));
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
			var request = context.Request;
			var response = context.Response;
			Answer answer;
			try
			{
				var path = request.Url.AbsolutePath;
				var query = ParseQuery(request.Url.Query);
				if (path.StartsWith("/o/oauth2/", StringComparison.Ordinal) || path == "/oauth2/v4/token")
				{
					answer = SignIn(path, query, request);
				}
				else
				{
					CheckToken(request.Headers["Authorization"]);
					var headers = request.Headers.AllKeys.ToDictionary(x => x, x => request.Headers[x], StringComparer.OrdinalIgnoreCase);
					answer = Operate(request.HttpMethod, path, query, headers, ReadBody(request));
				}
			}
			catch (Exception ex)
			{
				answer = Error(ex);
			}

			try
			{
				Write(response, answer);
			}
			catch (Exception) { }
			finally
			{
				try { response.Close(); } catch (Exception) { }
			}
		}

		private static Answer Error(Exception ex)
		{
			var drive = ex as DriveException ?? new DriveException(500, ex.Message);
			return new Answer { Status = drive.Status, Json = new JObject { ["error"] = new JObject { ["code"] = drive.Status, ["message"] = drive.Message } } };
		}

		private static void Write(HttpListenerResponse response, Answer answer)
		{
			var bytes = answer.Bytes ?? (answer.Json == null ? new byte[0] : Encoding.UTF8.GetBytes(answer.Json.ToString(Formatting.None)));
			response.StatusCode = answer.Status;
			foreach (var header in answer.Headers) response.Headers[header.Key] = header.Value;
			if (answer.Json != null || answer.ContentType != null) response.ContentType = answer.ContentType ?? "application/json; charset=UTF-8";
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

		private static Dictionary<string, string> ParseQuery(string query)
		{
			var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
				values[key] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
			}

			return values;
		}

		private void Save()
		{
			File.WriteAllText(Path.Combine(folder, "state.json"), JsonConvert.SerializeObject(state));
		}

		private string Blob(string name)
		{
			return Path.Combine(folder, "blobs", name);
		}

		#region Sign-in

		private static string NewToken()
		{
			return Convert.ToBase64String(Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		private void CheckToken(string authorization)
		{
			const string bearer = "Bearer ";
			DateTime expires;
			lock (sync)
			{
				if (authorization == null || !authorization.StartsWith(bearer, StringComparison.OrdinalIgnoreCase)
					|| !state.Access.TryGetValue(authorization.Substring(bearer.Length), out expires) || expires < DateTime.UtcNow)
				{
					throw new DriveException(401, "Invalid Credentials");
				}
			}
		}

		private Answer SignIn(string path, Dictionary<string, string> query, HttpListenerRequest request)
		{
			if (path == "/o/oauth2/v2/auth")
			{
				string code = NewToken();
				lock (sync) { state.Codes.Add(code); Save(); }
				string redirect;
				query.TryGetValue("redirect_uri", out redirect);
				var answer = new Answer { Status = 302 };
				answer.Headers["Location"] = redirect != null && redirect.StartsWith("http", StringComparison.OrdinalIgnoreCase)
					? redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(code)
					: BaseUrl + "/o/oauth2/approval?code=" + Uri.EscapeDataString(code);
				return answer;
			}

			if (path == "/o/oauth2/approval")
			{
				// An installed application reads the code from the page title.
				string code;
				query.TryGetValue("code", out code);
				return new Answer { ContentType = "text/html", Bytes = Encoding.UTF8.GetBytes("<html><head><title>Success code=" + WebUtility.HtmlEncode(code) + "</title></head><body>Signed in.</body></html>") };
			}

			if (path == "/o/oauth2/revoke")
			{
				string token;
				query.TryGetValue("token", out token);
				lock (sync)
				{
					if (token == null || !(state.Access.Remove(token) | state.Refresh.Remove(token))) throw new DriveException(400, "invalid_token");
					Save();
				}

				return new Answer();
			}

			// The token endpoint: a code or a refresh token for a new pair.
			var form = ParseQuery(Encoding.UTF8.GetString(ReadBody(request)));
			string grant, value;
			form.TryGetValue("grant_type", out grant);
			lock (sync)
			{
				if (grant == "authorization_code" && form.TryGetValue("code", out value) && state.Codes.Remove(value)
					|| grant == "refresh_token" && form.TryGetValue("refresh_token", out value) && state.Refresh.Contains(value))
				{
					string access = NewToken(), refresh = grant == "refresh_token" ? form["refresh_token"] : NewToken();
					state.Access[access] = DateTime.UtcNow.AddHours(1);
					state.Refresh.Add(refresh);
					Save();
					return new Answer { Json = new JObject { ["access_token"] = access, ["refresh_token"] = refresh, ["token_type"] = "Bearer", ["expires_in"] = 3600 } };
				}
			}

			return new Answer { Status = 400, Json = new JObject { ["error"] = "invalid_grant", ["error_description"] = "Bad code or refresh token." } };
		}

		#endregion

		#region Drive

		private Answer Operate(string method, string path, Dictionary<string, string> query, Dictionary<string, string> headers, byte[] body)
		{
			if (path == "/batch" && method == "POST")
			{
				return Batch(headers, body);
			}

			if (path == "/upload/drive/v2/files")
			{
				return Upload(method, query, headers, body);
			}

			var update = Regex.Match(path, @"^/upload/drive/v2/files/([^/]+)$");
			if (update.Success && method == "PUT")
			{
				// files.update with uploadType=media: the content becomes the file's new head revision.
				lock (sync)
				{
					var entry = Get(Uri.UnescapeDataString(update.Groups[1].Value));
					if (entry.MimeType == FolderMime) throw new DriveException(400, "A folder has no content.");
					AddRevision(entry, body);
					Save();
					return Item(entry, 200);
				}
			}

			var m = Regex.Match(path, @"^/drive/v2/files(?:/([^/]+))?(?:/(copy|trash|untrash|properties|permissions|revisions|export)(?:/([^/]+))?)?/?$");
			if (!m.Success)
			{
				throw new DriveException(404, "Not Found");
			}

			string id = m.Groups[1].Success ? Uri.UnescapeDataString(m.Groups[1].Value) : null;
			string sub = m.Groups[2].Success ? m.Groups[2].Value : null;
			string subId = m.Groups[3].Success ? Uri.UnescapeDataString(m.Groups[3].Value) : null;
			lock (sync)
			{
				if (id == null)
				{
					if (method == "GET") return List(query);
					if (method == "POST") return Item(Create(JObject.Parse(Text(body)), null, null), 200);
				}
				else if (id == "trash" && sub == null && method == "DELETE")
				{
					foreach (var entry in state.Items.Values.Where(x => x.Trashed).ToList()) Remove(entry);
					Save();
					return new Answer { Status = 204 };
				}
				else
				{
					var entry = Get(id);
					switch (sub)
					{
						case null:
							if (method == "GET") return query.ContainsKey("alt") && query["alt"] == "media" ? Media(entry, query, headers) : Item(entry, 200);
							if (method == "PATCH" || method == "PUT") return Item(Patch(entry, JObject.Parse(Text(body))), 200);
							if (method == "DELETE") { Remove(entry); Save(); return new Answer { Status = 204 }; }
							break;
						case "copy":
							if (method == "POST") return Item(Copy(entry, JObject.Parse(Text(body))), 200);
							break;
						case "trash":
						case "untrash":
							if (method == "POST")
							{
								entry.Trashed = entry.ExplicitlyTrashed = sub == "trash";
								Save();
								return Item(entry, 200);
							}
							break;
						case "export":
							if (method == "GET") return Export(entry, query);
							break;
						case "properties":
							return Properties(entry, method, subId, body);
						case "permissions":
							return Permissions(entry, method, subId, body);
						case "revisions":
							return Revisions(entry, method, subId);
					}
				}
			}

			throw new DriveException(405, "Method not allowed.");
		}

		private static string Text(byte[] body)
		{
			return body == null || body.Length == 0 ? "{}" : Encoding.UTF8.GetString(body);
		}

		private Entry Get(string id)
		{
			Entry entry;
			if (!state.Items.TryGetValue(id, out entry)) throw new DriveException(404, "File not found: " + id);
			return entry;
		}

		private bool IsGoogleDoc(Entry entry)
		{
			return entry.MimeType.StartsWith("application/vnd.google-apps.", StringComparison.Ordinal) && entry.MimeType != FolderMime;
		}

		/// <summary>The query forms the service is sent: "trashed=false and 'ID' in parents" and "trashed=true and explicitlyTrashed=true".</summary>
		private Answer List(Dictionary<string, string> query)
		{
			string q;
			query.TryGetValue("q", out q);
			IEnumerable<Entry> items = state.Items.Values;
			foreach (var term in Regex.Split(q ?? string.Empty, @"\s+and\s+", RegexOptions.IgnoreCase).Where(x => x.Trim().Length > 0))
			{
				var t = term.Trim();
				Match m;
				if ((m = Regex.Match(t, @"^trashed\s*=\s*(true|false)$", RegexOptions.IgnoreCase)).Success)
				{
					bool trashed = bool.Parse(m.Groups[1].Value);
					items = items.Where(x => x.Trashed == trashed);
				}
				else if ((m = Regex.Match(t, @"^explicitlyTrashed\s*=\s*(true|false)$", RegexOptions.IgnoreCase)).Success)
				{
					bool trashed = bool.Parse(m.Groups[1].Value);
					items = items.Where(x => x.ExplicitlyTrashed == trashed);
				}
				else if ((m = Regex.Match(t, @"^'([^']*)'\s+in\s+parents$", RegexOptions.IgnoreCase)).Success)
				{
					string parent = m.Groups[1].Value;
					items = items.Where(x => x.Parents.Contains(parent));
				}
				else
				{
					throw new DriveException(400, "Invalid query: " + t);
				}
			}

			// Pages of 100, the page token being the index of the next item.
			var all = items.OrderBy(x => x.Title, StringComparer.Ordinal).ToList();
			string token;
			int start = query.TryGetValue("pageToken", out token) ? int.Parse(token) : 0;
			var page = new JObject { ["kind"] = "drive#fileList", ["items"] = new JArray(all.Skip(start).Take(100).Select(ToJson)) };
			if (start + 100 < all.Count) page["nextPageToken"] = (start + 100).ToString();
			return new Answer { Json = page };
		}

		private Answer Item(Entry entry, int status)
		{
			return new Answer { Status = status, Json = ToJson(entry) };
		}

		private JObject ToJson(Entry entry)
		{
			var user = new JObject { ["displayName"] = "Drive User", ["emailAddress"] = "user@example.com" };
			var json = new JObject
			{
				["kind"] = "drive#file",
				["id"] = entry.Id,
				["title"] = entry.Title,
				["mimeType"] = entry.MimeType,
				["etag"] = "\"" + entry.Id + "/" + (entry.Revisions.Count > 0 ? entry.Revisions.Last().Id : entry.Modified.Ticks.ToString()) + "\"",
				["createdDate"] = entry.Created.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
				["modifiedDate"] = entry.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
				["owners"] = new JArray(user),
				["lastModifyingUser"] = user.DeepClone(),
				["parents"] = new JArray(entry.Parents.Select(x => new JObject { ["id"] = x, ["isRoot"] = x == Root })),
				["labels"] = new JObject { ["trashed"] = entry.Trashed },
				["explicitlyTrashed"] = entry.ExplicitlyTrashed,
				["webViewLink"] = BaseUrl + "/file/d/" + entry.Id,
				["shared"] = entry.Permissions.Count > 1,
			};
			if (entry.Description != null) json["description"] = entry.Description;
			if (entry.MimeType != FolderMime)
			{
				var head = entry.Revisions.LastOrDefault();
				json["headRevisionId"] = head == null ? null : head.Id;
				if (IsGoogleDoc(entry))
				{
					json["exportLinks"] = ExportLinks(entry, null);
				}
				else
				{
					json["originalFilename"] = entry.Title;
					json["fileSize"] = (head == null ? 0 : head.Size).ToString();
					json["md5Checksum"] = head == null ? null : head.Md5;
					json["downloadUrl"] = BaseUrl + "/drive/v2/files/" + entry.Id + "?alt=media";
				}
			}

			return json;
		}

		/// <summary>A document exports to the formats the program asks for; each export hands back the document's stored content.</summary>
		private JObject ExportLinks(Entry entry, string revision)
		{
			var links = new JObject();
			foreach (var mime in new[] { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
				"application/vnd.openxmlformats-officedocument.presentationml.presentation", "image/png", "application/pdf", "text/plain" })
			{
				links[mime] = BaseUrl + "/drive/v2/files/" + entry.Id + "/export?mimeType=" + Uri.EscapeDataString(mime) + (revision == null ? string.Empty : "&revision=" + revision);
			}

			return links;
		}

		private string NewId()
		{
			return "gd" + (state.Next++).ToString("x8");
		}

		private Entry Create(JObject metadata, byte[] content, string contentType)
		{
			var now = DateTime.UtcNow;
			var entry = new Entry
			{
				Id = NewId(),
				Title = (string)metadata["title"] ?? "Untitled",
				MimeType = (string)metadata["mimeType"] ?? contentType ?? "application/octet-stream",
				Description = (string)metadata["description"],
				Created = now,
				Modified = now,
			};
			entry.Parents = Parents(metadata) ?? new List<string> { Root };
			foreach (var parent in entry.Parents.Where(x => x != Root)) Get(parent);
			entry.Permissions.Add(new JObject { ["id"] = "owner", ["name"] = "Drive User", ["emailAddress"] = "user@example.com", ["role"] = "owner", ["type"] = "user" });
			if (entry.MimeType != FolderMime)
			{
				AddRevision(entry, content ?? new byte[0]);
			}

			state.Items[entry.Id] = entry;
			Save();
			return entry;
		}

		private static List<string> Parents(JObject metadata)
		{
			var parents = metadata["parents"] as JArray;
			return parents == null ? null : parents.Select(x => (string)x["id"]).ToList();
		}

		private void AddRevision(Entry entry, byte[] content)
		{
			var revision = new Revision { Id = NewId(), Size = content.Length, Modified = DateTime.UtcNow };
			using (var md5 = MD5.Create()) revision.Md5 = BitConverter.ToString(md5.ComputeHash(content)).Replace("-", string.Empty).ToLowerInvariant();
			File.WriteAllBytes(Blob(revision.Id), content);
			entry.Revisions.Add(revision);
			entry.Modified = revision.Modified;
		}

		private Entry Patch(Entry entry, JObject metadata)
		{
			if (metadata["title"] != null) entry.Title = (string)metadata["title"];
			if (metadata["description"] != null) entry.Description = (string)metadata["description"];
			var parents = Parents(metadata);
			if (parents != null)
			{
				foreach (var parent in parents.Where(x => x != Root))
				{
					// A folder can't be moved below itself.
					for (var p = Get(parent); p != null; p = p.Parents.Where(x => x != Root).Select(Get).FirstOrDefault())
					{
						if (p == entry) throw new DriveException(400, "A folder cannot be moved into itself.");
					}
				}

				entry.Parents = parents;
			}

			entry.Modified = DateTime.UtcNow;
			Save();
			return entry;
		}

		private Entry Copy(Entry source, JObject metadata)
		{
			if (source.MimeType == FolderMime) throw new DriveException(400, "Folders cannot be copied.");
			var copy = Create(new JObject
			{
				["title"] = metadata["title"] ?? ("Copy of " + source.Title),
				["mimeType"] = source.MimeType,
				["parents"] = metadata["parents"] ?? new JArray(source.Parents.Select(x => new JObject { ["id"] = x })),
			}, File.ReadAllBytes(Blob(source.Revisions.Last().Id)), null);
			copy.Properties = source.Properties.Select(x => (JObject)x.DeepClone()).ToList();
			Save();
			return copy;
		}

		/// <summary>Deletes an item for good, with everything below it.</summary>
		private void Remove(Entry entry)
		{
			if (!state.Items.Remove(entry.Id)) return;
			foreach (var revision in entry.Revisions) File.Delete(Blob(revision.Id));
			foreach (var child in state.Items.Values.Where(x => x.Parents.Contains(entry.Id)).ToList())
			{
				child.Parents.Remove(entry.Id);
				if (child.Parents.Count == 0) Remove(child);
			}
		}

		/// <summary>The content (of the head or a given revision), honouring Range and If-Match.</summary>
		private Answer Media(Entry entry, Dictionary<string, string> query, Dictionary<string, string> headers)
		{
			if (entry.MimeType == FolderMime || IsGoogleDoc(entry)) throw new DriveException(403, "Only files with binary content can be downloaded. Use Export with Google Docs files.");
			string revisionId, ifMatch, range;
			var revision = query.TryGetValue("revisionId", out revisionId) ? entry.Revisions.FirstOrDefault(x => x.Id == revisionId) : entry.Revisions.Last();
			if (revision == null) throw new DriveException(404, "Revision not found: " + revisionId);
			if (headers.TryGetValue("If-Match", out ifMatch) && ifMatch != (string)ToJson(entry)["etag"]) throw new DriveException(412, "Precondition Failed");
			var content = File.ReadAllBytes(Blob(revision.Id));
			var answer = new Answer { ContentType = "application/octet-stream", Bytes = content };
			Match m;
			if (headers.TryGetValue("Range", out range) && (m = Regex.Match(range, @"^bytes=(\d+)-(\d*)$")).Success)
			{
				long from = long.Parse(m.Groups[1].Value);
				long to = m.Groups[2].Value.Length > 0 ? Math.Min(long.Parse(m.Groups[2].Value), content.Length - 1) : content.Length - 1;
				if (from >= content.Length || to < from) throw new DriveException(416, "Requested range not satisfiable");
				answer.Status = 206;
				answer.Bytes = new byte[to - from + 1];
				Array.Copy(content, from, answer.Bytes, 0, answer.Bytes.Length);
				answer.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", from, to, content.Length);
			}

			return answer;
		}

		private Answer Export(Entry entry, Dictionary<string, string> query)
		{
			if (!IsGoogleDoc(entry)) throw new DriveException(400, "Export only supports Google Docs.");
			string mime, revisionId;
			query.TryGetValue("mimeType", out mime);
			if (mime == null || ExportLinks(entry, null)[mime] == null) throw new DriveException(400, "The requested conversion is not supported.");
			var revision = query.TryGetValue("revision", out revisionId) ? entry.Revisions.FirstOrDefault(x => x.Id == revisionId) : entry.Revisions.Last();
			if (revision == null) throw new DriveException(404, "Revision not found.");
			return new Answer { ContentType = mime, Bytes = File.ReadAllBytes(Blob(revision.Id)) };
		}

		private Answer Properties(Entry entry, string method, string key, byte[] body)
		{
			if (method == "GET" && key == null)
			{
				return new Answer { Json = new JObject { ["kind"] = "drive#propertyList", ["items"] = new JArray(entry.Properties) } };
			}

			if (method == "DELETE" && key != null)
			{
				if (entry.Properties.RemoveAll(x => (string)x["key"] == key) == 0) throw new DriveException(404, "Property not found: " + key);
				Save();
				return new Answer { Status = 204 };
			}

			if (method == "POST" || method == "PUT" || method == "PATCH")
			{
				// Insert, or update by key (an update of a missing key inserts it).
				var property = JObject.Parse(Text(body));
				key = key ?? (string)property["key"];
				if (string.IsNullOrEmpty(key)) throw new DriveException(400, "Required: key.");
				var value = new JObject { ["kind"] = "drive#property", ["key"] = key, ["value"] = property["value"], ["visibility"] = property["visibility"] ?? "private" };
				entry.Properties.RemoveAll(x => (string)x["key"] == key);
				entry.Properties.Add(value);
				Save();
				return new Answer { Json = value };
			}

			throw new DriveException(405, "Method not allowed.");
		}

		private Answer Permissions(Entry entry, string method, string id, byte[] body)
		{
			if (method == "GET" && id == null)
			{
				return new Answer { Json = new JObject { ["kind"] = "drive#permissionList", ["items"] = new JArray(entry.Permissions) } };
			}

			var existing = id == null ? null : entry.Permissions.FirstOrDefault(x => (string)x["id"] == id);
			if (id != null && existing == null) throw new DriveException(404, "Permission not found: " + id);
			if (method == "DELETE" && existing != null)
			{
				if ((string)existing["role"] == "owner") throw new DriveException(403, "The owner of a file cannot be removed.");
				entry.Permissions.Remove(existing);
				Save();
				return new Answer { Status = 204 };
			}

			var permission = JObject.Parse(Text(body));
			if (method == "POST" && id == null)
			{
				string type = (string)permission["type"], role = (string)permission["role"], value = (string)permission["value"];
				if (!new[] { "user", "group", "domain", "anyone" }.Contains(type) || !new[] { "reader", "commenter", "writer", "owner" }.Contains(role)
					|| type != "anyone" && string.IsNullOrEmpty(value))
				{
					throw new DriveException(400, "Invalid permission.");
				}

				var added = new JObject { ["kind"] = "drive#permission", ["id"] = NewId(), ["type"] = type, ["role"] = role, ["name"] = (string)permission["name"] ?? value };
				if (type == "user" || type == "group") added["emailAddress"] = value;
				if (type == "domain") added["domain"] = value;
				entry.Permissions.Add(added);
				Save();
				return new Answer { Json = added };
			}

			if ((method == "PUT" || method == "PATCH") && existing != null)
			{
				if (permission["role"] != null) existing["role"] = permission["role"];
				Save();
				return new Answer { Json = existing };
			}

			throw new DriveException(405, "Method not allowed.");
		}

		private Answer Revisions(Entry entry, string method, string id)
		{
			if (method == "GET" && id == null)
			{
				var items = entry.Revisions.Select(x =>
				{
					var json = new JObject
					{
						["kind"] = "drive#revision",
						["id"] = x.Id,
						["etag"] = "\"" + entry.Id + "/" + x.Id + "\"",
						["mimeType"] = entry.MimeType,
						["modifiedDate"] = x.Modified.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
						["lastModifyingUser"] = new JObject { ["displayName"] = "Drive User", ["emailAddress"] = "user@example.com" },
					};
					if (IsGoogleDoc(entry))
					{
						json["exportLinks"] = ExportLinks(entry, x.Id);
					}
					else
					{
						json["originalFilename"] = entry.Title;
						json["fileSize"] = x.Size.ToString();
						json["md5Checksum"] = x.Md5;
						json["downloadUrl"] = BaseUrl + "/drive/v2/files/" + entry.Id + "?alt=media&revisionId=" + x.Id;
					}

					return json;
				});
				return new Answer { Json = new JObject { ["kind"] = "drive#revisionList", ["items"] = new JArray(items) } };
			}

			if (method == "DELETE" && id != null)
			{
				var revision = entry.Revisions.FirstOrDefault(x => x.Id == id);
				if (revision == null) throw new DriveException(404, "Revision not found: " + id);
				if (entry.Revisions.Count == 1) throw new DriveException(400, "The last revision of a file cannot be deleted.");
				entry.Revisions.Remove(revision);
				File.Delete(Blob(revision.Id));
				Save();
				return new Answer { Status = 204 };
			}

			throw new DriveException(405, "Method not allowed.");
		}

		/// <summary>
		/// uploadType=multipart (multipart/related: JSON metadata, then content) or media (content only) create a file;
		/// uploadType=resumable opens a session (answered with its Location), into which PUTs with Content-Range append.
		/// </summary>
		private Answer Upload(string method, Dictionary<string, string> query, Dictionary<string, string> headers, byte[] body)
		{
			string type, contentType, uploadId;
			query.TryGetValue("uploadType", out type);
			headers.TryGetValue("Content-Type", out contentType);
			lock (sync)
			{
				if (method == "POST" && type == "multipart")
				{
					var parts = Multipart(contentType, body);
					if (parts.Count != 2) throw new DriveException(400, "A multipart upload has a metadata and a media part.");
					return Item(Create(JObject.Parse(Encoding.UTF8.GetString(parts[0].Item2)), parts[1].Item2, Header(parts[1].Item1, "Content-Type")), 200);
				}

				if (method == "POST" && type == "media")
				{
					return Item(Create(new JObject(), body, contentType), 200);
				}

				if (method == "POST" && type == "resumable")
				{
					string length, mime;
					headers.TryGetValue("X-Upload-Content-Length", out length);
					headers.TryGetValue("X-Upload-Content-Type", out mime);
					var metadata = JObject.Parse(Text(body));
					foreach (var parent in (Parents(metadata) ?? new List<string>()).Where(x => x != Root)) Get(parent);
					string id = NewId();
					state.Sessions[id] = new Session { Metadata = metadata, Length = length == null ? -1 : long.Parse(length), MimeType = mime };
					File.WriteAllBytes(Blob("upload-" + id), new byte[0]);
					Save();
					var answer = new Answer();
					answer.Headers["Location"] = BaseUrl + "/upload/drive/v2/files?uploadType=resumable&upload_id=" + id;
					return answer;
				}

				if (method == "PUT" && type == "resumable" && query.TryGetValue("upload_id", out uploadId))
				{
					Session session;
					if (!state.Sessions.TryGetValue(uploadId, out session)) throw new DriveException(404, "Upload session not found.");
					string range;
					headers.TryGetValue("Content-Range", out range);
					Match m;
					if (range != null && (m = Regex.Match(range, @"^bytes (\d+)-(\d+)/(\d+|\*)$")).Success)
					{
						long from = long.Parse(m.Groups[1].Value), to = long.Parse(m.Groups[2].Value);
						if (m.Groups[3].Value != "*") session.Length = long.Parse(m.Groups[3].Value);
						if (to - from + 1 != body.Length) throw new DriveException(400, "The Content-Range does not match the body.");
						if (from > session.Received) throw new DriveException(400, "Chunk starts after the bytes received.");
						// A resent chunk overlapping what is already there appends only the new bytes.
						int skip = (int)(session.Received - from);
						if (skip < body.Length)
						{
							using (var file = new FileStream(Blob("upload-" + uploadId), FileMode.Append))
							{
								file.Write(body, skip, body.Length - skip);
							}

							session.Received = to + 1;
						}
					}
					else if (range == null || !Regex.IsMatch(range, @"^bytes \*/(\d+|\*)$"))
					{
						throw new DriveException(400, "Bad Content-Range.");
					}

					if (session.Length >= 0 && session.Received >= session.Length)
					{
						state.Sessions.Remove(uploadId);
						var content = File.ReadAllBytes(Blob("upload-" + uploadId));
						File.Delete(Blob("upload-" + uploadId));
						return Item(Create(session.Metadata, content, session.MimeType), 200);
					}

					Save();
					var answer = new Answer { Status = 308 };
					if (session.Received > 0) answer.Headers["Range"] = "bytes=0-" + (session.Received - 1);
					return answer;
				}
			}

			throw new DriveException(400, "Unsupported upload.");
		}

		private static string Header(string headers, string name)
		{
			var m = Regex.Match(headers, "^" + name + @":\s*(.*)$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
			return m.Success ? m.Groups[1].Value.Trim() : null;
		}

		/// <summary>The parts of a multipart body as (header text, content bytes).</summary>
		private static List<Tuple<string, byte[]>> Multipart(string contentType, byte[] body)
		{
			var m = Regex.Match(contentType ?? string.Empty, "boundary=\"?([^\";]+)\"?");
			if (!m.Success) throw new DriveException(400, "No multipart boundary.");
			var delimiter = Encoding.ASCII.GetBytes("--" + m.Groups[1].Value);
			var parts = new List<Tuple<string, byte[]>>();
			int at = IndexOf(body, delimiter, 0);
			while (at >= 0)
			{
				int start = at + delimiter.Length;
				if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-') break;
				start += 2; // CRLF after the delimiter
				int next = IndexOf(body, delimiter, start);
				if (next < 0) break;
				int end = next - 2; // CRLF before the next delimiter
				int split = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
				if (split < 0 || split > end) split = end;
				string head = Encoding.UTF8.GetString(body, start, split - start);
				int contentStart = Math.Min(split + 4, end);
				parts.Add(Tuple.Create(head, body.Skip(contentStart).Take(Math.Max(0, end - contentStart)).ToArray()));
				at = next;
			}

			return parts;
		}

		private static int IndexOf(byte[] data, byte[] pattern, int from)
		{
			for (int i = from; i <= data.Length - pattern.Length; i++)
			{
				int j = 0;
				while (j < pattern.Length && data[i + j] == pattern[j]) j++;
				if (j == pattern.Length) return i;
			}

			return -1;
		}

		/// <summary>Runs each application/http part ("METHOD path", headers, body) and answers them in a multipart/mixed body.</summary>
		private Answer Batch(Dictionary<string, string> headers, byte[] body)
		{
			string contentType;
			headers.TryGetValue("Content-Type", out contentType);
			var boundary = "batch_" + Guid.NewGuid().ToString("N");
			var output = new StringBuilder();
			int index = 0;
			foreach (var part in Multipart(contentType, body))
			{
				var text = Encoding.UTF8.GetString(part.Item2);
				int split = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
				var head = (split < 0 ? text : text.Substring(0, split)).Split(new[] { "\r\n" }, StringSplitOptions.None);
				var inner = split < 0 ? string.Empty : text.Substring(split + 4).TrimEnd('\r', '\n');
				var line = head[0].Split(' ');
				Answer answer;
				try
				{
					var uri = new Uri(new Uri(BaseUrl), line[1]);
					var innerHeaders = head.Skip(1).Where(x => x.Contains(":")).ToDictionary(x => x.Substring(0, x.IndexOf(':')).Trim(), x => x.Substring(x.IndexOf(':') + 1).Trim(), StringComparer.OrdinalIgnoreCase);
					answer = Operate(line[0], uri.AbsolutePath, ParseQuery(uri.Query), innerHeaders, Encoding.UTF8.GetBytes(inner));
				}
				catch (Exception ex)
				{
					answer = Error(ex);
				}

				output.Append("--").Append(boundary).Append("\r\nContent-Type: application/http\r\nContent-ID: response-").Append(++index).Append("\r\n\r\n");
				output.Append("HTTP/1.1 ").Append(answer.Status).Append("\r\n");
				if (answer.Json != null) output.Append("Content-Type: application/json; charset=UTF-8\r\n\r\n").Append(answer.Json.ToString(Formatting.None));
				output.Append("\r\n\r\n");
			}

			output.Append("--").Append(boundary).Append("--\r\n");
			return new Answer { ContentType = "multipart/mixed; boundary=" + boundary, Bytes = Encoding.UTF8.GetBytes(output.ToString()) };
		}

		#endregion
	}
}
