// Stand-in for Azure Data Lake Store Gen1: the WebHDFS REST calls on each account's file tree in a folder, and a sign-in that issues tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalraRo.Stubs.DataLakeServer
{
	/// <summary>
	/// {base}/{account}/webhdfs/v1/{path}?op=GETFILESTATUS|LISTSTATUS|MKDIRS|OPEN|CREATE|MSCONCAT|RENAME|DELETE works on the
	/// folder {store}/{account}/{path}; each call needs a bearer token that this server issued. Sign-in is a plain stand-in:
	/// {base}/{tenant}/oauth2/authorize signs anyone in and sends a code to the redirect address, {base}/{tenant}/oauth2/token
	/// redeems codes and refresh tokens for new tokens (kept in tokens.json, so they outlive a restart). Errors are answered
	/// with {"error": {"code", "message"}}.
	/// </summary>
	public sealed class DataLakeServer : IDisposable
	{
		private const string WebHdfs = "/webhdfs/v1";

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;
		private readonly object sync = new object();
		private Tokens tokens;

		public DataLakeServer(string hostPort, string folder)
		{
			BaseUrl = "http://" + hostPort;
			this.folder = folder;
			listener.Prefixes.Add(BaseUrl + "/");
		}

		public string BaseUrl { get; private set; }

		/// <summary>Issued codes, access tokens (-> expiry, UTC) and refresh tokens.</summary>
		private class Tokens
		{
			public HashSet<string> Codes = new HashSet<string>();
			public Dictionary<string, DateTime> Access = new Dictionary<string, DateTime>();
			public HashSet<string> Refresh = new HashSet<string>();
		}

		private class LakeException : Exception
		{
			public LakeException(int status, string code, string message) : base(message) { Status = status; Code = code; }
			public int Status { get; private set; }
			public string Code { get; private set; }
		}

		public void Start()
		{
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "tokens.json");
			tokens = File.Exists(file) ? JsonConvert.DeserializeObject<Tokens>(File.ReadAllText(file)) : new Tokens();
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
				if (path.Contains("/oauth2/"))
				{
					SignIn(context);
				}
				else
				{
					int at = path.IndexOf(WebHdfs + "/", StringComparison.Ordinal);
					if (at <= 1) throw new LakeException(400, "InvalidPath", "Expected /{account}/webhdfs/v1/{path}.");
					CheckToken(context.Request.Headers["Authorization"]);
					string account = Uri.UnescapeDataString(path.Substring(1, at - 1));
					string name = Uri.UnescapeDataString(path.Substring(at + WebHdfs.Length + 1));
					Operate(context, account, name);
				}
			}
			catch (Exception ex)
			{
				var lake = ex as LakeException ?? new LakeException(500, "InternalServerError", ex.Message);
				try { Json(response, lake.Status, new JObject { ["error"] = new JObject { ["code"] = lake.Code, ["message"] = lake.Message } }); }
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

		#region Sign-in

		private void SaveTokens()
		{
			File.WriteAllText(Path.Combine(folder, "tokens.json"), JsonConvert.SerializeObject(tokens));
		}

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
					|| !tokens.Access.TryGetValue(authorization.Substring(bearer.Length), out expires))
				{
					throw new LakeException(401, "AuthenticationFailed", "The access token is missing or unknown.");
				}
			}

			if (expires < DateTime.UtcNow) throw new LakeException(401, "AuthenticationFailed", "The access token has expired.");
		}

		private void SignIn(HttpListenerContext context)
		{
			var request = context.Request;
			if (request.Url.AbsolutePath.EndsWith("/oauth2/authorize", StringComparison.Ordinal))
			{
				string redirect = request.QueryString["redirect_uri"];
				if (string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(request.QueryString["client_id"]))
					throw new LakeException(400, "invalid_request", "client_id and redirect_uri are required.");
				string newCode = NewToken();
				lock (sync)
				{
					tokens.Codes.Add(newCode);
					SaveTokens();
				}
				context.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + Uri.EscapeDataString(newCode));
				return;
			}

			if (!request.Url.AbsolutePath.EndsWith("/oauth2/token", StringComparison.Ordinal) || request.HttpMethod != "POST")
				throw new LakeException(404, "NotFound", "Unknown sign-in address.");

			var form = Encoding.UTF8.GetString(ReadBody(request)).Split('&').Select(x => x.Split(new[] { '=' }, 2))
				.GroupBy(x => Uri.UnescapeDataString(x[0].Replace('+', ' '))).ToDictionary(x => x.Key, x => x.Last().Length > 1 ? Uri.UnescapeDataString(x.Last()[1].Replace('+', ' ')) : string.Empty);
			string grant, code, refresh;
			form.TryGetValue("grant_type", out grant);
			form.TryGetValue("code", out code);
			form.TryGetValue("refresh_token", out refresh);
			lock (sync)
			{
				if (grant == "authorization_code" && code != null && tokens.Codes.Remove(code)) { }
				else if (grant == "refresh_token" && refresh != null && tokens.Refresh.Remove(refresh)) { }
				else throw new LakeException(400, "invalid_grant", "The code or refresh token is unknown or was used already.");

				string access = NewToken();
				refresh = NewToken();
				tokens.Access[access] = DateTime.UtcNow.AddHours(1);
				tokens.Refresh.Add(refresh);
				SaveTokens();
				Json(context.Response, 200, new JObject
				{
					["token_type"] = "Bearer",
					["expires_in"] = "3600",
					["access_token"] = access,
					["refresh_token"] = refresh,
				});
			}
		}

		#endregion

		#region WebHDFS

		/// <summary>The local path of a store path; names such as "..", or a path that leaves the account's folder, are refused.</summary>
		private string Local(string account, string name)
		{
			var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (account.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || account.StartsWith(".")
				|| parts.Any(x => x == "." || x == ".." || x.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
				throw new LakeException(400, "InvalidPath", "Invalid path: " + name);
			var root = Path.Combine(folder, "accounts", account);
			Directory.CreateDirectory(root);
			return parts.Length == 0 ? root : Path.Combine(root, Path.Combine(parts));
		}

		private static LakeException NotFound(string name)
		{
			return new LakeException(404, "FileNotFoundException", "File/Folder does not exist: /" + name);
		}

		private static JObject Status(FileSystemInfo info, string suffix)
		{
			bool dir = info is DirectoryInfo;
			return new JObject
			{
				["pathSuffix"] = suffix,
				["type"] = dir ? "DIRECTORY" : "FILE",
				["length"] = dir ? 0 : ((FileInfo)info).Length,
				["modificationTime"] = (long)(info.LastWriteTimeUtc - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
				["permission"] = dir ? "770" : "660",
			};
		}

		private static long Number(HttpListenerRequest request, string key, long fallback)
		{
			long value;
			string text = request.QueryString[key];
			if (text == null) return fallback;
			if (!long.TryParse(text, out value) || value < 0) throw new LakeException(400, "IllegalArgumentException", "Invalid " + key + ": " + text);
			return value;
		}

		private static bool Flag(HttpListenerRequest request, string key)
		{
			return string.Equals(request.QueryString[key], "true", StringComparison.OrdinalIgnoreCase);
		}

		private void Operate(HttpListenerContext context, string account, string name)
		{
			var request = context.Request;
			var response = context.Response;
			string op = (request.QueryString["op"] ?? string.Empty).ToUpperInvariant();
			string local = Local(account, name);

			lock (sync)
			{
				switch (request.HttpMethod + " " + op)
				{
					case "GET GETFILESTATUS":
						if (File.Exists(local)) Json(response, 200, new JObject { ["FileStatus"] = Status(new FileInfo(local), "") });
						else if (Directory.Exists(local)) Json(response, 200, new JObject { ["FileStatus"] = Status(new DirectoryInfo(local), "") });
						else throw NotFound(name);
						return;

					case "GET LISTSTATUS":
						if (File.Exists(local))
						{
							Json(response, 200, new JObject { ["FileStatuses"] = new JObject { ["FileStatus"] = new JArray(Status(new FileInfo(local), "")) } });
							return;
						}
						if (!Directory.Exists(local)) throw NotFound(name);
						var entries = new DirectoryInfo(local).GetFileSystemInfos().OrderBy(x => x.Name, StringComparer.Ordinal);
						Json(response, 200, new JObject { ["FileStatuses"] = new JObject { ["FileStatus"] = new JArray(entries.Select(x => Status(x, x.Name))) } });
						return;

					case "PUT MKDIRS":
						if (File.Exists(local)) throw new LakeException(403, "FileAlreadyExistsException", "A file has this name: /" + name);
						Directory.CreateDirectory(local);
						Json(response, 200, new JObject { ["boolean"] = true });
						return;

					case "GET OPEN":
						if (!File.Exists(local)) throw NotFound(name);
						using (var stream = File.OpenRead(local))
						{
							long offset = Math.Min(Number(request, "offset", 0), stream.Length);
							long length = Math.Min(Number(request, "length", stream.Length - offset), stream.Length - offset);
							stream.Position = offset;
							response.StatusCode = 200;
							response.ContentType = "application/octet-stream";
							response.ContentLength64 = length;
							var buffer = new byte[65536];
							while (length > 0)
							{
								int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
								if (read <= 0) break;
								response.OutputStream.Write(buffer, 0, read);
								length -= read;
							}
						}
						return;

					case "PUT CREATE":
						if (Directory.Exists(local)) throw new LakeException(403, "FileAlreadyExistsException", "A folder has this name: /" + name);
						if (File.Exists(local) && !Flag(request, "overwrite")) throw new LakeException(403, "FileAlreadyExistsException", "File already exists: /" + name);
						Directory.CreateDirectory(Path.GetDirectoryName(local));
						File.WriteAllBytes(local, ReadBody(request));
						response.StatusCode = 201;
						return;

					case "POST MSCONCAT":
						string body = Encoding.UTF8.GetString(ReadBody(request));
						if (!body.StartsWith("sources=", StringComparison.Ordinal)) throw new LakeException(400, "IllegalArgumentException", "Expected sources=path,path,...");
						var sources = body.Substring("sources=".Length).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
							.Select(x => Local(account, Uri.UnescapeDataString(x))).ToList();
						if (sources.Count == 0) throw new LakeException(400, "IllegalArgumentException", "No sources.");
						foreach (var source in sources) if (!File.Exists(source)) throw NotFound(source);
						if (Directory.Exists(local)) throw new LakeException(403, "FileAlreadyExistsException", "A folder has this name: /" + name);
						Directory.CreateDirectory(Path.GetDirectoryName(local));
						var joined = local + ".concat";
						using (var target = File.Create(joined))
						{
							foreach (var source in sources) using (var input = File.OpenRead(source)) input.CopyTo(target);
						}
						if (File.Exists(local)) File.Delete(local);
						File.Move(joined, local);
						foreach (var source in sources) File.Delete(source);
						if (Flag(request, "deletesourcedirectory"))
						{
							foreach (var dir in sources.Select(Path.GetDirectoryName).Distinct())
								if (Directory.Exists(dir) && !Directory.EnumerateFileSystemEntries(dir).Any()) Directory.Delete(dir);
						}
						response.StatusCode = 200;
						return;

					case "PUT RENAME":
						string destination = request.QueryString["destination"];
						if (string.IsNullOrEmpty(destination)) throw new LakeException(400, "IllegalArgumentException", "destination is required.");
						string to = Local(account, destination);
						bool renamed = false;
						if (!File.Exists(local) && !Directory.Exists(local)) throw NotFound(name);
						if (!File.Exists(to) && !Directory.Exists(to) && !(to + Path.DirectorySeparatorChar).StartsWith(local + Path.DirectorySeparatorChar, StringComparison.Ordinal))
						{
							Directory.CreateDirectory(Path.GetDirectoryName(to));
							if (File.Exists(local)) File.Move(local, to); else Directory.Move(local, to);
							renamed = true;
						}
						Json(response, 200, new JObject { ["boolean"] = renamed });
						return;

					case "DELETE DELETE":
						if (File.Exists(local)) File.Delete(local);
						else if (Directory.Exists(local))
						{
							if (local == Local(account, string.Empty)) throw new LakeException(403, "AccessControlException", "The root cannot be deleted.");
							if (Directory.EnumerateFileSystemEntries(local).Any() && !Flag(request, "recursive"))
								throw new LakeException(403, "PathIsNotEmptyDirectoryException", "The folder is not empty: /" + name);
							Directory.Delete(local, true);
						}
						else throw NotFound(name);
						Json(response, 200, new JObject { ["boolean"] = true });
						return;

					default:
						throw new LakeException(400, "IllegalArgumentException", "Unsupported operation: " + request.HttpMethod + " " + op);
				}
			}
		}

		#endregion
	}
}
