using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalraRo.CloudXplorer.BackBlaze.Helpers;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure.Json;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure
{
	/// <summary>
	/// The B2 native API (v1) client of one account: the account ID and application key sign in
	/// through b2_authorize_account, and every other call goes to the addresses that answer returns.
	/// </summary>
	internal class BackBlazeStorage
	{
		/// <summary>The service's sign-in address; the appSettings key BackBlazeAuthorizeUrl replaces it.</summary>
		public const string DefaultAuthorizeUrl = "https://api.backblazeb2.com/b2api/v1/b2_authorize_account";

		private const int PageSize = 1000;

		// One session per account ID, shared by every client of that account.
		private static readonly ConcurrentDictionary<string, AuthorizeAccountResponse> Sessions = new ConcurrentDictionary<string, AuthorizeAccountResponse>();

		public BackBlazeStorage(IStorageAccount account)
		{
			if (account == null) throw new ArgumentNullException("account");
			Account = account;
		}

		public IStorageAccount Account { get; private set; }

		public static string AuthorizeUrl
		{
			get { return ConfigurationManager.AppSettings["BackBlazeAuthorizeUrl"] ?? DefaultAuthorizeUrl; }
		}

		/// <summary>
		/// The download address of a signed-in account, else the account's web address.
		/// </summary>
		public static string GetDownloadUrl(IStorageAccount account)
		{
			AuthorizeAccountResponse session;
			if (Sessions.TryGetValue(account.AccountInfo.AccountName, out session) && !string.IsNullOrEmpty(session.DownloadUrl))
			{
				return session.DownloadUrl.TrimEnd('/');
			}
			return account.AccountInfo.BaseUri.ToString().TrimEnd('/');
		}

		private async Task<AuthorizeAccountResponse> AuthorizeAsync(bool renew)
		{
			string accountId = Account.AccountInfo.AccountName;
			AuthorizeAccountResponse session;
			if (!renew && Sessions.TryGetValue(accountId, out session))
			{
				return session;
			}
			var request = WebRequest.CreateHttp(AuthorizeUrl);
			request.Method = "GET";
			request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(
				Encoding.UTF8.GetBytes(accountId + ":" + Account.AccountInfo.AccountKey));
			session = await RequestHelper.GetResponseAsync<AuthorizeAccountResponse>(request, (Func<Task>)null);
			Sessions[accountId] = session;
			return session;
		}

		/// <summary>
		/// POSTs one JSON call; an expired token (401) signs in again once.
		/// </summary>
		private async Task<T> CallAsync<T>(string call, object body)
		{
			for (int attempt = 0; ; attempt++)
			{
				var session = await AuthorizeAsync(attempt > 0);
				var request = WebRequest.CreateHttp(session.ApiUrl.TrimEnd('/') + "/b2api/v1/" + call);
				request.Method = "POST";
				request.Headers[HttpRequestHeader.Authorization] = session.Token;
				try
				{
					return await RequestHelper.GetResponseAsync<T>(request, JsonConvert.SerializeObject(body), null);
				}
				catch (BackBlazeStorageException e) when (attempt == 0 && e.HttpErrorCode == 401)
				{
				}
			}
		}

		private B2Bucket ToBucket(string id, string name, string type)
		{
			return new B2Bucket(Account, new BucketProperties(id, name, string.Equals(type, "allPublic", StringComparison.OrdinalIgnoreCase)));
		}

		public async Task<IEnumerable<B2Bucket>> ListBucketsAsync()
		{
			var session = await AuthorizeAsync(false);
			var response = await CallAsync<ListBucketsResponse>("b2_list_buckets", new ListBucketsRequest { AccountId = session.AccountId });
			return (response?.Buckets ?? Enumerable.Empty<Bucket>()).Select(x => ToBucket(x.Id, x.Name, x.Type)).ToList();
		}

		/// <summary>Null when the account has no bucket of that name.</summary>
		public async Task<B2Bucket> GetBucketAsync(string name)
		{
			return (await ListBucketsAsync()).FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.Ordinal));
		}

		public async Task<B2Bucket> CreateBucketAsync(string name, bool isPublic)
		{
			var session = await AuthorizeAsync(false);
			var response = await CallAsync<CreateBucketResponse>("b2_create_bucket", new CreateBucketRequest
				{
					AccountId = session.AccountId, Name = name, Type = isPublic ? "allPublic" : "allPrivate"
				});
			return ToBucket(response.Id, response.Name, response.Type);
		}

		public async Task DeleteBucketAsync(B2Bucket bucket)
		{
			var session = await AuthorizeAsync(false);
			await CallAsync<object>("b2_delete_bucket", new DeleteBucketRequest { AccountId = session.AccountId, BucketId = bucket.Properties.Id });
		}

		/// <summary>
		/// Every file whose name starts with the prefix. With versions, all versions are listed,
		/// newest first within a name, and all but the newest are marked archived.
		/// </summary>
		public async Task<List<B2File>> ListFilesAsync(B2Bucket bucket, string prefix, bool versions, CancellationToken token)
		{
			prefix = prefix ?? string.Empty;
			var result = new List<B2File>();
			string startName = prefix.Length > 0 ? prefix : null, startId = null;
			do
			{
				token.ThrowIfCancellationRequested();
				IEnumerable<Json.File> files;
				if (versions)
				{
					var page = await CallAsync<ListFileVersionsResponse>("b2_list_file_versions", new ListFileVersionsRequest
						{
							BucketId = bucket.Properties.Id, StartFileName = startName, StartFileId = startId, MaxFileCount = PageSize
						});
					files = page.Files ?? Enumerable.Empty<Json.File>();
					startName = page.NextFileName;
					startId = page.NextFileId;
				}
				else
				{
					var page = await CallAsync<ListFilesResponse>("b2_list_file_names", new ListFilesRequest
						{
							BucketId = bucket.Properties.Id, StartFileName = startName, MaxFileCount = PageSize
						});
					files = page.Files ?? Enumerable.Empty<Json.File>();
					startName = page.NextFileName;
				}
				foreach (var file in files)
				{
					if (!file.Name.StartsWith(prefix, StringComparison.Ordinal))
					{
						return result;
					}
					bool archived = versions && result.Count > 0 && result[result.Count - 1].Properties.Name == file.Name;
					result.Add(bucket.CreateFile(file, archived));
				}
			}
			while (startName != null);
			return result;
		}

		/// <summary>
		/// Uploads the stream (from its start) as a new version of the named file.
		/// </summary>
		public async Task<B2File> UploadAsync(B2Bucket bucket, string fileName, Stream stream, string contentType)
		{
			string sha1;
			using (var hash = SHA1.Create())
			{
				sha1 = string.Concat(hash.ComputeHash(stream).Select(b => b.ToString("x2")));
			}
			stream.Position = 0;
			for (int attempt = 0; ; attempt++)
			{
				var target = await CallAsync<UploadUrlResponse>("b2_get_upload_url", new UploadUrlRequest { BucketId = bucket.Properties.Id });
				var request = WebRequest.CreateHttp(target.Url);
				request.Method = "POST";
				request.Headers[HttpRequestHeader.Authorization] = target.Token;
				request.Headers["X-Bz-File-Name"] = EncodeName(fileName);
				request.Headers["X-Bz-Content-Sha1"] = sha1;
				try
				{
					using (var response = await RequestHelper.SendRequestAsync(request, stream, contentType ?? "b2/x-auto", null))
					using (var reader = new StreamReader(response.GetResponseStream()))
					{
						var uploaded = JsonConvert.DeserializeObject<UploadFileResponse>(await reader.ReadToEndAsync());
						return bucket.CreateFile(new Json.File
							{
								Id = uploaded.Id, Name = uploaded.Name, Length = stream.Length,
								UploadTime = (long)(DateTime.UtcNow - Epoch).TotalMilliseconds
							}, false);
					}
				}
				catch (BackBlazeStorageException e) when (attempt == 0 && (e.HttpErrorCode == 401 || e.HttpErrorCode == 503))
				{
					// An upload address may expire or be busy: take a new one once.
					stream.Position = 0;
				}
			}
		}

		public Task DeleteFileVersionAsync(string fileName, string fileId)
		{
			return CallAsync<object>("b2_delete_file_version", new DeleteFileRequest { FileName = fileName, FileId = fileId });
		}

		/// <summary>
		/// Writes the bytes [offset, offset + length) of a file version to the stream; a negative
		/// length reads to the end.
		/// </summary>
		public async Task DownloadAsync(string fileId, Stream target, long offset, long length)
		{
			var session = await AuthorizeAsync(false);
			var request = WebRequest.CreateHttp(session.DownloadUrl.TrimEnd('/') + "/b2api/v1/b2_download_file_by_id?fileId=" + Uri.EscapeDataString(fileId));
			request.Method = "GET";
			request.Headers[HttpRequestHeader.Authorization] = session.Token;
			if (length == 0)
			{
				return;
			}
			if (offset > 0 || length > 0)
			{
				if (length > 0) request.AddRange(offset, offset + length - 1);
				else request.AddRange(offset);
			}
			using (var response = await RequestHelper.SendRequestAsync(request, (Func<Task>)null))
			using (var stream = response.GetResponseStream())
			{
				await stream.CopyToAsync(target);
			}
		}

		internal static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>B2 takes file names percent-encoded, with '/' kept.</summary>
		private static string EncodeName(string name)
		{
			return string.Join("/", name.Split('/').Select(Uri.EscapeDataString));
		}
	}
}
