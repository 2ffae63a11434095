// Stand-in for the Backblaze B2 service: the native API (v1) calls, on buckets and file versions kept in a folder.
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

namespace TalraRo.Stubs.B2Server
{
	/// <summary>
	/// Sign-in is a plain stand-in: an account ID signs in first with any key, which it must give
	/// from then on, and gets a token. Buckets, file versions (metadata in state.json, bytes in
	/// data/) and tokens are real: names are checked, uploads are checked against their SHA-1,
	/// listings page by name and version, downloads honour Range.
	/// </summary>
	public sealed class B2Server : IDisposable
	{
		public const string AuthorizePath = "/b2api/v1/b2_authorize_account";

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object sync = new object();
		private readonly Dictionary<string, string> tokens = new Dictionary<string, string>(); // token -> account
		private readonly Dictionary<string, string> uploadTokens = new Dictionary<string, string>(); // token -> bucket
		private State state;

		public B2Server(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			this.folder = folder;
			listener.Prefixes.Add(BaseUrl + "/");
		}

		public string BaseUrl { get; private set; }

		private class State
		{
			public Dictionary<string, string> Accounts = new Dictionary<string, string>(); // account -> key
			public List<BucketInfo> Buckets = new List<BucketInfo>();
			public List<FileInfo> Files = new List<FileInfo>();
		}

		private class BucketInfo
		{
			public string AccountId, BucketId, BucketName, BucketType;
		}

		private class FileInfo
		{
			public string FileId, BucketId, FileName, ContentType, ContentSha1;
			public long ContentLength, UploadTimestamp;
		}

		private class B2Exception : Exception
		{
			public B2Exception(int status, string code, string message) : base(message) { Status = status; Code = code; }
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
			var response = context.Response;
			try
			{
				string path = context.Request.Url.AbsolutePath;
				if (path == AuthorizePath) Reply(response, Authorize(context.Request));
				else if (path.StartsWith("/b2api/v1/b2_upload_file/")) Reply(response, Upload(context.Request, path));
				else if (path == "/b2api/v1/b2_download_file_by_id") Download(context.Request, response);
				else if (path.StartsWith("/b2api/v1/") && context.Request.HttpMethod == "POST")
				{
					string account = CheckToken(context.Request);
					JObject body;
					using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						body = JObject.Parse(reader.ReadToEnd() is string s && s.Length > 0 ? s : "{}");
					}
					Reply(response, Call(path.Substring("/b2api/v1/".Length), account, body));
				}
				else throw new B2Exception(404, "not_found", "Unknown call " + path);
			}
			catch (B2Exception e)
			{
				Reply(response, new JObject { ["status"] = e.Status, ["code"] = e.Code, ["message"] = e.Message }, e.Status);
			}
			catch (Exception e)
			{
				Reply(response, new JObject { ["status"] = 400, ["code"] = "bad_request", ["message"] = e.Message }, 400);
			}
		}

		private static void Reply(HttpListenerResponse response, JToken json, int status = 200)
		{
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(json.ToString(Formatting.None));
				response.StatusCode = status;
				response.ContentType = "application/json; charset=utf-8";
				response.ContentLength64 = bytes.Length;
				response.OutputStream.Write(bytes, 0, bytes.Length);
				response.Close();
			}
			catch (Exception)
			{
				// The client went away.
			}
		}

		private JObject Authorize(HttpListenerRequest request)
		{
			string header = request.Headers["Authorization"] ?? string.Empty;
			if (!header.StartsWith("Basic ")) throw new B2Exception(401, "unauthorized", "Basic authorization is required");
			string[] parts = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(new[] { ':' }, 2);
			if (parts.Length != 2 || parts[0].Length == 0 || parts[1].Length == 0) throw new B2Exception(401, "unauthorized", "Account ID and key are required");
			string token = "4_" + Guid.NewGuid().ToString("N");
			lock (sync)
			{
				string key;
				if (state.Accounts.TryGetValue(parts[0], out key) && key != parts[1]) throw new B2Exception(401, "unauthorized", "Invalid application key");
				if (key == null) { state.Accounts[parts[0]] = parts[1]; Save(); }
				tokens[token] = parts[0];
			}
			return new JObject
			{
				["accountId"] = parts[0], ["authorizationToken"] = token, ["apiUrl"] = BaseUrl, ["downloadUrl"] = BaseUrl,
				["recommendedPartSize"] = 100000000, ["absoluteMinimumPartSize"] = 5000000
			};
		}

		private string CheckToken(HttpListenerRequest request)
		{
			string account;
			lock (sync)
			{
				if (!tokens.TryGetValue(request.Headers["Authorization"] ?? string.Empty, out account))
					throw new B2Exception(401, "bad_auth_token", "Invalid authorization token");
			}
			return account;
		}

		private static JObject ToJson(BucketInfo b)
		{
			return new JObject { ["accountId"] = b.AccountId, ["bucketId"] = b.BucketId, ["bucketName"] = b.BucketName, ["bucketType"] = b.BucketType };
		}

		private static JObject ToJson(FileInfo f)
		{
			return new JObject
			{
				["fileId"] = f.FileId, ["fileName"] = f.FileName, ["bucketId"] = f.BucketId, ["contentLength"] = f.ContentLength, ["size"] = f.ContentLength,
				["contentSha1"] = f.ContentSha1, ["contentType"] = f.ContentType, ["uploadTimestamp"] = f.UploadTimestamp, ["action"] = "upload"
			};
		}

		private BucketInfo GetBucket(string account, string bucketId)
		{
			var bucket = state.Buckets.FirstOrDefault(x => x.BucketId == bucketId);
			if (bucket == null || (account != null && bucket.AccountId != account)) throw new B2Exception(400, "bad_request", "Invalid bucketId: " + bucketId);
			return bucket;
		}

		private JObject Call(string call, string account, JObject body)
		{
			lock (sync)
			{
				switch (call)
				{
					case "b2_list_buckets":
						return new JObject { ["buckets"] = new JArray(state.Buckets.Where(x => x.AccountId == account).OrderBy(x => x.BucketName, StringComparer.Ordinal).Select(ToJson)) };
					case "b2_create_bucket":
					{
						string name = (string)body["bucketName"], type = (string)body["bucketType"];
						if (name == null || !Regex.IsMatch(name, "^[A-Za-z0-9-]{6,50}$") || name.StartsWith("b2-", StringComparison.OrdinalIgnoreCase))
							throw new B2Exception(400, "bad_request", "Invalid bucketName: " + name);
						if (type != "allPublic" && type != "allPrivate") throw new B2Exception(400, "bad_request", "Invalid bucketType: " + type);
						if (state.Buckets.Any(x => string.Equals(x.BucketName, name, StringComparison.OrdinalIgnoreCase)))
							throw new B2Exception(400, "duplicate_bucket_name", "Bucket name is already in use.");
						var bucket = new BucketInfo { AccountId = account, BucketId = Guid.NewGuid().ToString("N").Substring(0, 24), BucketName = name, BucketType = type };
						state.Buckets.Add(bucket);
						Save();
						return ToJson(bucket);
					}
					case "b2_delete_bucket":
					{
						var bucket = GetBucket(account, (string)body["bucketId"]);
						if (state.Files.Any(x => x.BucketId == bucket.BucketId)) throw new B2Exception(400, "cannot_delete_non_empty_bucket", "Cannot delete non-empty bucket");
						state.Buckets.Remove(bucket);
						Save();
						return ToJson(bucket);
					}
					case "b2_list_file_names":
					case "b2_list_file_versions":
						return List(GetBucket(account, (string)body["bucketId"]), body, call == "b2_list_file_versions");
					case "b2_get_upload_url":
					{
						var bucket = GetBucket(account, (string)body["bucketId"]);
						string token = "4_" + Guid.NewGuid().ToString("N");
						uploadTokens[token] = bucket.BucketId;
						return new JObject { ["bucketId"] = bucket.BucketId, ["uploadUrl"] = BaseUrl + "/b2api/v1/b2_upload_file/" + bucket.BucketId + "/" + token, ["authorizationToken"] = token };
					}
					case "b2_delete_file_version":
					{
						string id = (string)body["fileId"], name = (string)body["fileName"];
						var file = state.Files.FirstOrDefault(x => x.FileId == id && x.FileName == name);
						if (file == null || GetBucket(null, file.BucketId).AccountId != account) throw new B2Exception(400, "file_not_present", "File not present: " + name + " " + id);
						state.Files.Remove(file);
						Save();
						File.Delete(Path.Combine(folder, "data", file.FileId));
						return new JObject { ["fileId"] = id, ["fileName"] = name };
					}
					case "b2_get_file_info":
						return ToJson(GetFile(account, (string)body["fileId"]));
					default:
						throw new B2Exception(404, "not_found", "Unknown call " + call);
				}
			}
		}

		private FileInfo GetFile(string account, string id)
		{
			var file = state.Files.FirstOrDefault(x => x.FileId == id);
			if (file == null || GetBucket(null, file.BucketId).AccountId != account) throw new B2Exception(404, "not_found", "File not present: " + id);
			return file;
		}

		/// <summary>
		/// Names in order; versions of a name newest first. Names alone list each name's newest
		/// version. A page holds maxFileCount (100 by default, at most 10000) and names where the
		/// next one starts.
		/// </summary>
		private JObject List(BucketInfo bucket, JObject body, bool versions)
		{
			string startName = (string)body["startFileName"], startId = (string)body["startFileId"];
			int max = (int?)body["maxFileCount"] ?? 100;
			if (max < 1 || max > 10000) throw new B2Exception(400, "bad_request", "maxFileCount out of range: " + max);
			var all = state.Files.Where(x => x.BucketId == bucket.BucketId)
				.OrderBy(x => x.FileName, StringComparer.Ordinal).ThenByDescending(x => x.UploadTimestamp).ThenByDescending(x => x.FileId, StringComparer.Ordinal).ToList();
			if (!versions) all = all.GroupBy(x => x.FileName).Select(g => g.First()).ToList();
			int index = 0;
			if (startName != null)
			{
				index = all.FindIndex(x => string.CompareOrdinal(x.FileName, startName) >= 0);
				if (index < 0) index = all.Count;
				if (versions && startId != null)
				{
					int at = all.FindIndex(index, x => x.FileName == startName && x.FileId == startId);
					if (at >= 0) index = at;
				}
			}
			var page = all.Skip(index).Take(max).ToList();
			var next = index + max < all.Count ? all[index + max] : null;
			var result = new JObject { ["files"] = new JArray(page.Select(ToJson)), ["nextFileName"] = next?.FileName };
			if (versions) result["nextFileId"] = next?.FileId;
			return result;
		}

		private JObject Upload(HttpListenerRequest request, string path)
		{
			string[] parts = path.Substring("/b2api/v1/b2_upload_file/".Length).Split('/');
			string token = request.Headers["Authorization"] ?? string.Empty, bucketId;
			lock (sync)
			{
				if (parts.Length != 2 || !uploadTokens.TryGetValue(token, out bucketId) || bucketId != parts[0])
					throw new B2Exception(401, "bad_auth_token", "Invalid upload authorization token");
			}
			string name = Uri.UnescapeDataString(request.Headers["X-Bz-File-Name"] ?? string.Empty);
			if (name.Length == 0 || name.StartsWith("/") || name.EndsWith("/") || name.Contains("//") || Encoding.UTF8.GetByteCount(name) > 1024)
				throw new B2Exception(400, "bad_request", "Invalid file name: " + name);
			string sha1 = request.Headers["X-Bz-Content-Sha1"];
			var file = new FileInfo
			{
				FileId = "4_z" + bucketId + "_f" + Guid.NewGuid().ToString("N"), BucketId = bucketId, FileName = name,
				ContentType = request.ContentType == null || request.ContentType == "b2/x-auto" ? "application/octet-stream" : request.ContentType,
				UploadTimestamp = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds
			};
			string data = Path.Combine(folder, "data", file.FileId);
			using (var target = File.Create(data))
			{
				request.InputStream.CopyTo(target);
				file.ContentLength = target.Length;
				target.Position = 0;
				using (var hash = SHA1.Create())
				{
					file.ContentSha1 = string.Concat(hash.ComputeHash(target).Select(b => b.ToString("x2")));
				}
			}
			if (request.ContentLength64 >= 0 && request.ContentLength64 != file.ContentLength || sha1 == null || !string.Equals(sha1, file.ContentSha1, StringComparison.OrdinalIgnoreCase))
			{
				File.Delete(data);
				throw new B2Exception(400, "bad_request", "Checksum did not match data received");
			}
			lock (sync)
			{
				// Timestamps of one name stay strictly increasing, so the newest version is always first.
				var last = state.Files.Where(x => x.FileName == name && x.BucketId == bucketId).Select(x => x.UploadTimestamp).DefaultIfEmpty(0).Max();
				if (file.UploadTimestamp <= last) file.UploadTimestamp = last + 1;
				state.Files.Add(file);
				Save();
			}
			return ToJson(file);
		}

		private void Download(HttpListenerRequest request, HttpListenerResponse response)
		{
			FileInfo file;
			lock (sync)
			{
				string account = CheckToken(request);
				file = GetFile(account, request.QueryString["fileId"]);
			}
			long from = 0, to = file.ContentLength - 1;
			var range = Regex.Match(request.Headers["Range"] ?? string.Empty, @"^bytes=(\d*)-(\d*)$");
			if (range.Success)
			{
				if (range.Groups[1].Length > 0) from = long.Parse(range.Groups[1].Value);
				if (range.Groups[2].Length > 0) to = Math.Min(to, long.Parse(range.Groups[2].Value));
				if (range.Groups[1].Length == 0 && range.Groups[2].Length > 0) { from = Math.Max(0, file.ContentLength - long.Parse(range.Groups[2].Value)); to = file.ContentLength - 1; }
				if (from > to && file.ContentLength > 0) throw new B2Exception(416, "range_not_satisfiable", "Range not satisfiable");
				response.StatusCode = 206;
				response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, to, file.ContentLength));
			}
			response.ContentType = file.ContentType;
			response.AddHeader("x-bz-file-id", file.FileId);
			response.AddHeader("x-bz-file-name", Uri.EscapeDataString(file.FileName));
			response.AddHeader("x-bz-content-sha1", file.ContentSha1);
			long length = Math.Max(0, to - from + 1);
			response.ContentLength64 = length;
			using (var source = File.OpenRead(Path.Combine(folder, "data", file.FileId)))
			{
				source.Position = from;
				var buffer = new byte[81920];
				while (length > 0)
				{
					int read = source.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
					if (read <= 0) break;
					response.OutputStream.Write(buffer, 0, read);
					length -= read;
				}
			}
			response.Close();
		}
	}
}
