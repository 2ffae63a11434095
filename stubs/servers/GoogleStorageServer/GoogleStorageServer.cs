// Stand-in for the Google Cloud Storage XML API (buckets, objects, generations, bucket and object settings) and its OAuth sign-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace TalraRo.Stubs.GoogleStorageServer
{
	/// <summary>
	/// Sign-in is a plain stand-in: the authorize page approves at once and hands out a code, the
	/// token endpoint trades a code or any refresh token for an access token, and storage calls
	/// must carry an issued one. Buckets, object generations (versioning keeps noncurrent ones),
	/// copies, ranged reads and the per-bucket settings are real and kept in memory.
	/// </summary>
	public sealed class GoogleStorageServer : IDisposable
	{
		private static readonly XNamespace Ns = "http://doc.s3.amazonaws.com/2006-03-01";
		private readonly HttpListener listener = new HttpListener();
		private readonly object sync = new object();
		private readonly Dictionary<string, Bucket> buckets = new Dictionary<string, Bucket>(StringComparer.Ordinal);
		private readonly HashSet<string> codes = new HashSet<string>();
		private readonly HashSet<string> tokens = new HashSet<string>();
		private readonly Dictionary<string, string> hmacKeys = new Dictionary<string, string>(StringComparer.Ordinal);
		private long lastGeneration;

		public GoogleStorageServer(string hostPort)
		{
			BaseUrl = "http://" + hostPort;
			listener.Prefixes.Add(BaseUrl + "/");
		}

		public string BaseUrl { get; private set; }

		private class Bucket
		{
			public string Name, Project, Location = "US", StorageClass = "STANDARD", Versioning = "";
			public DateTime Created = DateTime.UtcNow;
			public string Acl, Lifecycle, Logging, Website;
			public List<Obj> Objects = new List<Obj>();
		}

		private class Obj
		{
			public string Key, ETag, Acl;
			public long Generation;
			public byte[] Data;
			public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public Dictionary<string, string> Meta = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			public DateTime LastModified;
			public DateTime? DeletedTime;
			public bool IsLive { get { return DeletedTime == null; } }
		}

		private class GsError : Exception
		{
			public readonly int Status;
			public readonly string Code;
			public GsError(int status, string code, string message) : base(message) { Status = status; Code = code; }
		}

		private static readonly string[] ContentHeaders = { "Content-Type", "Content-Encoding", "Content-Language", "Cache-Control", "Content-Disposition" };

		public void Start()
		{
			listener.Start();
			Task.Run(async () =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext ctx;
					try { ctx = await listener.GetContextAsync(); }
					catch { return; }
					var _ = Task.Run(() => Handle(ctx));
				}
			});
		}

		public void Dispose()
		{
			try { listener.Stop(); listener.Close(); } catch { }
		}

		/// <summary>An access token as the token endpoint gives it, for callers that seed a session.</summary>
		public string IssueToken()
		{
			var token = Guid.NewGuid().ToString("N");
			lock (sync) tokens.Add(token);
			return token;
		}

		/// <summary>Registers the secret that signed URLs of this GoogleAccessId (the project) are checked with.</summary>
		public void AddHmacKey(string accessId, string secret)
		{
			lock (sync) hmacKeys[accessId] = secret;
		}

		/// <summary>
		/// A signed URL stands for a token: HMAC-SHA1 with the access id's secret over the verb,
		/// empty MD5 and content type, Expires and /bucket/object, not yet expired.
		/// </summary>
		private bool IsSignedUrl(HttpListenerRequest req, Dictionary<string, string> query)
		{
			string id, expires, signature, secret;
			if (!query.TryGetValue("GoogleAccessId", out id) || !query.TryGetValue("Expires", out expires) || !query.TryGetValue("Signature", out signature))
				return false;
			lock (sync)
				if (id == null || !hmacKeys.TryGetValue(id, out secret)) throw new GsError(403, "AccessDenied", "Unknown GoogleAccessId.");
			long seconds;
			if (!long.TryParse(expires, out seconds) || DateTimeOffset.FromUnixTimeSeconds(seconds) < DateTimeOffset.UtcNow)
				throw new GsError(400, "ExpiredToken", "The signed URL has expired.");
			var text = req.HttpMethod + "\n\n\n" + expires + "\n" + Uri.UnescapeDataString(req.Url.AbsolutePath);
			using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secret)))
				if (Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))) != signature)
					throw new GsError(403, "SignatureDoesNotMatch", "The signature does not match.");
			return true;
		}

		private void Handle(HttpListenerContext ctx)
		{
			var req = ctx.Request;
			var res = ctx.Response;
			try
			{
				var path = req.Url.AbsolutePath;
				var query = ParseQuery(req.Url.Query);
				if (path.StartsWith("/o/oauth2/", StringComparison.Ordinal) || path.StartsWith("/oauth2/", StringComparison.Ordinal))
				{
					HandleAuth(req, res, path, query);
					return;
				}

				var auth = req.Headers["Authorization"] ?? "";
				var space = auth.IndexOf(' ');
				lock (sync)
				{
					if ((space < 0 || !tokens.Contains(auth.Substring(space + 1))) && auth.Length > 0)
						throw new GsError(401, "AuthenticationRequired", "Authentication required.");
				}
				if (auth.Length == 0 && !IsSignedUrl(req, query))
					throw new GsError(401, "AuthenticationRequired", "Authentication required.");

				var parts = path.TrimStart('/').Split(new[] { '/' }, 2);
				var bucket = Uri.UnescapeDataString(parts[0]);
				var key = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
				if (bucket.Length == 0)
				{
					if (req.HttpMethod != "GET") throw new GsError(405, "MethodNotAllowed", "Only GET lists buckets.");
					ListBuckets(req, res);
				}
				else if (key.Length == 0)
					HandleBucket(req, res, bucket, query);
				else
					HandleObject(req, res, bucket, key, query);
			}
			catch (GsError e)
			{
				Send(res, e.Status, new XElement("Error", new XElement("Code", e.Code), new XElement("Message", e.Message), new XElement("Details", req.Url.AbsolutePath)));
			}
			catch (Exception e)
			{
				Send(res, 500, new XElement("Error", new XElement("Code", "InternalError"), new XElement("Message", e.Message)));
			}
		}

		// ---- sign-in ----

		private void HandleAuth(HttpListenerRequest req, HttpListenerResponse res, string path, Dictionary<string, string> query)
		{
			if (path.EndsWith("/auth", StringComparison.Ordinal))
			{
				var code = Guid.NewGuid().ToString("N");
				lock (sync) codes.Add(code);
				res.Redirect(BaseUrl + "/o/oauth2/approval?code=" + code);
				res.Close();
			}
			else if (path.EndsWith("/approval", StringComparison.Ordinal))
			{
				string code;
				query.TryGetValue("code", out code);
				SendText(res, 200, "text/html", "<html><head><title>Success code=" + code + "</title></head><body>Approved.</body></html>");
			}
			else if (path.EndsWith("/revoke", StringComparison.Ordinal))
			{
				string token;
				lock (sync) if (query.TryGetValue("token", out token)) tokens.Remove(token);
				SendText(res, 200, "application/json", "{}");
			}
			else if (path.EndsWith("/token", StringComparison.Ordinal) && req.HttpMethod == "POST")
			{
				string body;
				using (var reader = new StreamReader(req.InputStream)) body = reader.ReadToEnd();
				var form = ParseQuery("?" + body);
				string grant, value;
				form.TryGetValue("grant_type", out grant);
				bool ok;
				lock (sync)
				{
					ok = grant == "authorization_code" ? form.TryGetValue("code", out value) && codes.Remove(value)
						: grant == "refresh_token" && form.TryGetValue("refresh_token", out value) && !string.IsNullOrEmpty(value);
				}
				if (!ok)
				{
					SendText(res, 400, "application/json", "{\"error\":\"invalid_grant\",\"error_description\":\"Bad code or refresh token.\"}");
					return;
				}
				var refresh = grant == "refresh_token" ? form["refresh_token"] : Guid.NewGuid().ToString("N");
				SendText(res, 200, "application/json", "{\"access_token\":\"" + IssueToken() + "\",\"token_type\":\"Bearer\",\"expires_in\":3600,\"refresh_token\":\"" + refresh + "\"}");
			}
			else
				SendText(res, 404, "text/plain", "Not found");
		}

		// ---- service and buckets ----

		private void ListBuckets(HttpListenerRequest req, HttpListenerResponse res)
		{
			var project = req.Headers["x-goog-project-id"];
			XElement list;
			lock (sync)
			{
				list = new XElement(Ns + "Buckets", buckets.Values.Where(b => project == null || b.Project == project).OrderBy(b => b.Name, StringComparer.Ordinal)
					.Select(b => new XElement(Ns + "Bucket", new XElement(Ns + "Name", b.Name), new XElement(Ns + "CreationDate", Iso(b.Created)))));
			}
			Send(res, 200, new XElement(Ns + "ListAllMyBucketsResult", new XElement(Ns + "Owner", new XElement(Ns + "ID", OwnerId(project))), list));
		}

		private void HandleBucket(HttpListenerRequest req, HttpListenerResponse res, string name, Dictionary<string, string> query)
		{
			var body = ReadBody(req);
			lock (sync)
			{
				Bucket b;
				buckets.TryGetValue(name, out b);
				if (req.HttpMethod == "PUT" && query.Count == 0)
				{
					if (b != null) throw new GsError(409, "BucketAlreadyExists", "The bucket already exists.");
					if (!System.Text.RegularExpressions.Regex.IsMatch(name, "^[a-z0-9][a-z0-9._-]{1,61}[a-z0-9]$")) throw new GsError(400, "InvalidBucketName", "Invalid bucket name.");
					b = new Bucket { Name = name, Project = req.Headers["x-goog-project-id"] };
					if (body.Length > 0)
					{
						var config = XElement.Parse(Encoding.UTF8.GetString(body));
						b.Location = (string)config.Element("LocationConstraint") ?? b.Location;
						b.StorageClass = (string)config.Element("StorageClass") ?? b.StorageClass;
					}
					b.Acl = DefaultAcl(b.Project);
					buckets[name] = b;
					SendText(res, 200, "text/plain", "");
					return;
				}
				if (b == null) throw new GsError(404, "NoSuchBucket", "The bucket does not exist.");

				if (req.HttpMethod == "DELETE")
				{
					if (b.Objects.Count > 0) throw new GsError(409, "BucketNotEmpty", "The bucket you tried to delete is not empty. You must delete all versions in the bucket.");
					buckets.Remove(name);
					SendText(res, 204, "text/plain", "");
					return;
				}

				var setting = new[] { "acl", "lifecycle", "logging", "websiteConfig", "versioning", "storageClass", "location" }.FirstOrDefault(query.ContainsKey);
				if (req.HttpMethod == "PUT" && setting != null)
				{
					var xml = XElement.Parse(Encoding.UTF8.GetString(body));
					switch (setting)
					{
						case "acl": b.Acl = xml.ToString(); break;
						case "lifecycle": b.Lifecycle = xml.ToString(); break;
						case "logging":
							var logBucket = (string)xml.Element("LogBucket");
							if (!string.IsNullOrEmpty(logBucket) && !buckets.ContainsKey(logBucket)) throw new GsError(400, "InvalidTargetBucketForLogging", "The log bucket does not exist.");
							b.Logging = xml.ToString(); break;
						case "websiteConfig": b.Website = xml.ToString(); break;
						case "versioning": b.Versioning = (string)xml.Element("Status") ?? ""; break;
						default: throw new GsError(405, "MethodNotAllowed", "Read only.");
					}
					SendText(res, 200, "text/plain", "");
					return;
				}
				if (req.HttpMethod != "GET") throw new GsError(405, "MethodNotAllowed", "Method not allowed.");
				switch (setting)
				{
					case "acl": SendText(res, 200, "application/xml", b.Acl); return;
					case "lifecycle": SendText(res, 200, "application/xml", b.Lifecycle ?? "<LifecycleConfiguration/>"); return;
					case "logging": SendText(res, 200, "application/xml", b.Logging ?? "<Logging/>"); return;
					case "websiteConfig": SendText(res, 200, "application/xml", b.Website ?? "<WebsiteConfiguration/>"); return;
					case "versioning": Send(res, 200, new XElement("VersioningConfiguration", b.Versioning.Length > 0 ? new XElement("Status", b.Versioning) : null)); return;
					case "storageClass": Send(res, 200, new XElement("StorageClass", b.StorageClass)); return;
					case "location": Send(res, 200, new XElement("LocationConstraint", b.Location)); return;
				}
				ListObjects(res, b, query);
			}
		}

		private void ListObjects(HttpListenerResponse res, Bucket b, Dictionary<string, string> query)
		{
			string prefix, delimiter, marker;
			query.TryGetValue("prefix", out prefix);
			query.TryGetValue("delimiter", out delimiter);
			query.TryGetValue("marker", out marker);
			prefix = prefix ?? "";
			var versions = query.ContainsKey("versions");
			var owner = new XElement(Ns + "Owner", new XElement(Ns + "ID", OwnerId(b.Project)), new XElement(Ns + "DisplayName", b.Project ?? ""));
			var result = new XElement(Ns + "ListBucketResult", new XElement(Ns + "Name", b.Name), new XElement(Ns + "Prefix", prefix));
			var prefixes = new SortedSet<string>(StringComparer.Ordinal);
			foreach (var o in b.Objects.Where(x => (versions || x.IsLive) && x.Key.StartsWith(prefix, StringComparison.Ordinal)
				&& (marker == null || string.CompareOrdinal(x.Key, marker) > 0)).OrderBy(x => x.Key, StringComparer.Ordinal).ThenByDescending(x => x.Generation))
			{
				var rest = o.Key.Substring(prefix.Length);
				var cut = string.IsNullOrEmpty(delimiter) ? -1 : rest.IndexOf(delimiter, StringComparison.Ordinal);
				if (cut >= 0)
				{
					prefixes.Add(prefix + rest.Substring(0, cut + delimiter.Length));
					continue;
				}
				var entry = new XElement(Ns + (versions ? "Version" : "Contents"),
					new XElement(Ns + "Key", o.Key), new XElement(Ns + "Generation", o.Generation),
					new XElement(Ns + "LastModified", Iso(o.LastModified)), new XElement(Ns + "ETag", o.ETag),
					new XElement(Ns + "Size", o.Data.Length), new XElement(owner));
				if (versions)
				{
					entry.Add(new XElement(Ns + "IsLatest", o.IsLive ? "true" : "false"));
					if (o.DeletedTime.HasValue) entry.Add(new XElement(Ns + "DeletedTime", Iso(o.DeletedTime.Value)));
				}
				result.Add(entry);
			}
			result.Add(prefixes.Select(p => new XElement(Ns + "CommonPrefixes", new XElement(Ns + "Prefix", p))));
			Send(res, 200, result);
		}

		// ---- objects ----

		private void HandleObject(HttpListenerRequest req, HttpListenerResponse res, string bucketName, string key, Dictionary<string, string> query)
		{
			var body = ReadBody(req);
			lock (sync)
			{
				Bucket b;
				if (!buckets.TryGetValue(bucketName, out b)) throw new GsError(404, "NoSuchBucket", "The bucket does not exist.");
				string generation;
				query.TryGetValue("generation", out generation);

				if (req.HttpMethod == "PUT" && query.ContainsKey("acl"))
				{
					Find(b, key, generation).Acl = XElement.Parse(Encoding.UTF8.GetString(body)).ToString();
					SendText(res, 200, "text/plain", "");
					return;
				}
				if (req.HttpMethod == "PUT")
				{
					Put(req, res, b, key, body);
					return;
				}
				if (req.HttpMethod == "DELETE")
				{
					var o = Find(b, key, generation);
					if (generation != null || b.Versioning != "Enabled") b.Objects.Remove(o);
					else o.DeletedTime = DateTime.UtcNow;
					SendText(res, 204, "text/plain", "");
					return;
				}
				var obj = Find(b, key, generation);
				if (query.ContainsKey("acl"))
				{
					SendText(res, 200, "application/xml", obj.Acl ?? b.Acl);
					return;
				}
				var ifMatch = req.Headers["If-Match"];
				if (!string.IsNullOrEmpty(ifMatch) && ifMatch != obj.ETag) throw new GsError(412, "PreconditionFailed", "The object changed.");

				SetObjectHeaders(res, obj);
				long from = 0, to = obj.Data.Length - 1;
				var range = req.Headers["Range"];
				if (!string.IsNullOrEmpty(range) && range.StartsWith("bytes=", StringComparison.Ordinal))
				{
					var r = range.Substring(6).Split('-');
					from = long.Parse(r[0]);
					if (r[1].Length > 0) to = Math.Min(long.Parse(r[1]), to);
					if (from > to && obj.Data.Length > 0) throw new GsError(416, "InvalidRange", "The range is not satisfiable.");
					res.StatusCode = 206;
					res.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", from, to, obj.Data.Length);
				}
				var length = Math.Max(0, to - from + 1);
				res.ContentLength64 = length;
				if (req.HttpMethod == "GET" && length > 0) res.OutputStream.Write(obj.Data, (int)from, (int)length);
				res.Close();
			}
		}

		private void Put(HttpListenerRequest req, HttpListenerResponse res, Bucket b, string key, byte[] body)
		{
			var obj = new Obj { Key = key, Generation = NextGeneration(), LastModified = DateTime.UtcNow };
			var source = req.Headers["x-goog-copy-source"];
			Obj from = null;
			if (!string.IsNullOrEmpty(source))
			{
				var parts = Uri.UnescapeDataString(source.TrimStart('/')).Split(new[] { '/' }, 2);
				Bucket sourceBucket;
				if (!buckets.TryGetValue(parts[0], out sourceBucket)) throw new GsError(404, "NoSuchBucket", "The source bucket does not exist.");
				from = Find(sourceBucket, parts[1], req.Headers["x-goog-copy-source-generation"]);
				obj.Data = from.Data;
			}
			else
			{
				obj.Data = body;
				var hash = req.Headers["x-goog-hash"];
				if (hash != null && hash.StartsWith("md5=", StringComparison.Ordinal) && hash.Substring(4) != Convert.ToBase64String(Md5(body)))
					throw new GsError(400, "BadDigest", "The MD5 of the body does not match x-goog-hash.");
			}
			var copyMeta = from != null && !"REPLACE".Equals(req.Headers["x-goog-metadata-directive"], StringComparison.OrdinalIgnoreCase);
			foreach (var h in ContentHeaders)
			{
				var value = copyMeta && from.Headers.ContainsKey(h) ? from.Headers[h] : req.Headers[h];
				if (!string.IsNullOrEmpty(value)) obj.Headers[h] = value;
			}
			if (copyMeta)
				foreach (var m in from.Meta) obj.Meta[m.Key] = m.Value;
			else
				foreach (string h in req.Headers.AllKeys.Where(x => x.StartsWith("x-goog-meta-", StringComparison.OrdinalIgnoreCase)))
					obj.Meta[h.Substring(12)] = req.Headers[h];
			obj.ETag = "\"" + BitConverter.ToString(Md5(obj.Data)).Replace("-", "").ToLowerInvariant() + "\"";

			var live = b.Objects.FirstOrDefault(x => x.Key == key && x.IsLive);
			if (live != null)
			{
				obj.Acl = live.Acl;
				if (b.Versioning == "Enabled") live.DeletedTime = obj.LastModified;
				else b.Objects.Remove(live);
			}
			b.Objects.Add(obj);

			res.Headers["ETag"] = obj.ETag;
			res.Headers["x-goog-generation"] = obj.Generation.ToString();
			res.Headers["x-goog-stored-content-length"] = obj.Data.Length.ToString();
			if (from != null)
				Send(res, 200, new XElement("CopyObjectResult", new XElement("LastModified", Iso(obj.LastModified)), new XElement("ETag", obj.ETag)));
			else
				SendText(res, 200, "text/plain", "");
		}

		private static Obj Find(Bucket b, string key, string generation)
		{
			var obj = b.Objects.FirstOrDefault(x => x.Key == key && (generation == null ? x.IsLive : x.Generation.ToString() == generation));
			if (obj == null) throw new GsError(404, "NoSuchKey", "The object does not exist.");
			return obj;
		}

		private static void SetObjectHeaders(HttpListenerResponse res, Obj obj)
		{
			foreach (var h in obj.Headers)
			{
				if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) res.ContentType = h.Value;
				else res.Headers[h.Key] = h.Value;
			}
			foreach (var m in obj.Meta) res.Headers["x-goog-meta-" + m.Key] = m.Value;
			res.Headers["ETag"] = obj.ETag;
			res.Headers["Last-Modified"] = obj.LastModified.ToString("R");
			res.Headers["x-goog-generation"] = obj.Generation.ToString();
			res.Headers["x-goog-stored-content-length"] = obj.Data.Length.ToString();
			res.Headers["Accept-Ranges"] = "bytes";
		}

		// ---- helpers ----

		private long NextGeneration()
		{
			var now = DateTime.UtcNow.Ticks / 10;
			lastGeneration = Math.Max(lastGeneration + 1, now);
			return lastGeneration;
		}

		private static string OwnerId(string project)
		{
			return "00b4903a97" + (project ?? "owner");
		}

		private static string DefaultAcl(string project)
		{
			return new XElement("AccessControlList",
				new XElement("Owner", new XElement("ID", OwnerId(project)), new XElement("Name", project ?? "")),
				new XElement("Entries", new XElement("Entry", new XElement("Scope", new XAttribute("type", "UserById"), new XElement("ID", OwnerId(project))), new XElement("Permission", "FULL_CONTROL")))).ToString();
		}

		private static byte[] Md5(byte[] data)
		{
			using (var md5 = MD5.Create()) return md5.ComputeHash(data);
		}

		private static string Iso(DateTime value)
		{
			return value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
		}

		private static byte[] ReadBody(HttpListenerRequest req)
		{
			using (var ms = new MemoryStream())
			{
				req.InputStream.CopyTo(ms);
				return ms.ToArray();
			}
		}

		private static Dictionary<string, string> ParseQuery(string query)
		{
			var result = new Dictionary<string, string>(StringComparer.Ordinal);
			foreach (var pair in query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				var i = pair.IndexOf('=');
				var name = Uri.UnescapeDataString((i < 0 ? pair : pair.Substring(0, i)).Replace('+', ' '));
				result[name] = i < 0 ? null : Uri.UnescapeDataString(pair.Substring(i + 1).Replace('+', ' '));
			}
			return result;
		}

		private static void Send(HttpListenerResponse res, int status, XElement xml)
		{
			SendText(res, status, "application/xml", new XDeclaration("1.0", "UTF-8", null) + xml.ToString(SaveOptions.DisableFormatting));
		}

		private static void SendText(HttpListenerResponse res, int status, string contentType, string text)
		{
			try
			{
				var bytes = Encoding.UTF8.GetBytes(text);
				res.StatusCode = status;
				res.ContentType = contentType;
				if (status != 204) res.ContentLength64 = bytes.Length;
				if (status != 204) res.OutputStream.Write(bytes, 0, bytes.Length);
				res.Close();
			}
			catch (Exception) { }
		}
	}
}
