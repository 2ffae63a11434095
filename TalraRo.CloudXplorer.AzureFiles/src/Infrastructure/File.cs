/*
 * Represents one file in a file share and wraps the storage client calls that read, write, copy,
 * resize and describe it. Each operation first resolves a fresh CloudFile through GetFile, which
 * walks the slash-separated path in Properties.Name from the share's root directory. Most
 * operations then copy the service's ETag and last-modified time back into the shared Properties
 * object. PutAsync first creates, resizes or clears the remote file, then a producer task queues
 * ranges from GetFileChunksAsync while parallel workers write them, and finally content headers go
 * out through SetPropertiesAsync. GetAsync downloads 4 MB blocks in parallel, skips blocks
 * PartialDownloadState already records, and checks each block's MD5 against the service header.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using Microsoft.WindowsAzure.Storage.File.Protocol;
using TalraRo.CloudXplorer.AzureFiles.Properties;

using Error = TalraRo.CloudXplorer.AzureFiles.Properties.Error;
using Resources = TalraRo.CloudXplorer.AzureFiles.Properties.Resources;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
	/// <summary>
	/// GetObjectData and the protected constructor write and read the same three entries,
	/// Properties, Parent and Share; Tag is not serialized. Equality and the hash code use only
	/// Share and Properties, so two instances that match on both compare equal whatever their
	/// Parent or Tag.
	/// </summary>
	[Serializable]
	public class File : IFileItem, System.Runtime.Serialization.ISerializable, IEquatable<File>
	{
		/// <summary>
		/// Binary size units; GB is 1,073,741,824, which still fits the int arithmetic of its
		/// initializer.
		/// </summary>
		public const long KB = 1024;
		public const long MB = 1024 * 1024;
		public const long GB = 1024 * 1024 * 1024;

		/// <summary>
		/// Chunk size for upload ranges and download blocks: 4,194,304 bytes.
		/// </summary>
		public const long LargeBlockSize = 4 * 1024 * 1024;

		/// <summary>
		/// Leaves Parent null.
		/// </summary>
		internal File(Share share, FileProperties properties)
			: this(share, null, properties)
		{ }

		internal File(Share share, Folder parent, FileProperties properties)
		{
			this.Parent = parent;
			this.Share = share;
			this.Properties = properties;
		}

		/// <summary>
		/// Deserialization constructor; its keys must match those written by GetObjectData.
		/// </summary>
		protected File(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			this.Properties = (FileProperties)info.GetValue("Properties", typeof(FileProperties));
			this.Parent = (Folder)info.GetValue("Parent", typeof(Folder));
			this.Share = (Share)info.GetValue("Share", typeof(Share));
		}

		/// <summary>
		/// Builds a client reference from Properties.Name without sending a request. Splitting on
		/// '/' drops empty segments, so "a//b/c.txt" and "/a/b/c.txt" both walk directory a, then
		/// b, and end at file c.txt.
		/// </summary>
		protected CloudFile GetFile()
		{
			CloudFile file;
			CloudFileShare cloudShare = Share.GetShare(this.Share.Account, this.Share.Name);
			String[] paths = this.Properties.Name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			// A single segment means the file sits directly in the root directory. An empty or
			// slash-only name yields no segments, and paths[0] then throws
			// IndexOutOfRangeException.
			if (paths.Length > 1)
			{
				CloudFileDirectory dir = cloudShare.GetRootDirectoryReference();
				for (int i = 0; i < paths.Length - 1; i++)
				{
					dir = dir.GetDirectoryReference(paths[i]);
				}
				file = dir.GetFileReference(paths[paths.Length - 1]);
			}
			else
			{
				file = cloudShare.GetRootDirectoryReference().GetFileReference(paths[0]);
			}
			// Gives the file's client the share client's location mode and retry policy, so
			// requests made through this reference follow the same settings.
			file.ServiceClient.DefaultRequestOptions.LocationMode = cloudShare.ServiceClient.DefaultRequestOptions.LocationMode;
			file.ServiceClient.DefaultRequestOptions.RetryPolicy = cloudShare.ServiceClient.DefaultRequestOptions.RetryPolicy;

			return file;
		}

		public object Tag { get; set; }

		public string Name
		{
			// Last path segment, e.g. "docs/a.txt" gives "a.txt"; without RemoveEmptyEntries, a
			// trailing slash gives an empty string.
			get { return this.Properties.Name.Split('/').LastOrDefault(); }
		}

		public Share Share { get; private set; }

		public Folder Parent { get; private set; }

		public FileProperties Properties { get; private set; }

		public string Uri
		{
			get
			{
				var uri = new Uri(Share.Uri);
				var tweaked = string.Format("{0}/{1}", uri.GetLeftPart(UriPartial.Path).TrimEnd('/'), Properties.Name.TrimStart('/'));
				if (!string.IsNullOrEmpty(uri.Query))
					tweaked += uri.Query;
				return tweaked;
			}
		}

		public string Path
		{
			get { return this.Properties.Name; }
		}

		/// <summary>
		/// Splits the file into ranges of at most blockSize bytes for upload. With resume, only the
		/// gaps before each range the service already holds are returned, plus whatever follows the
		/// last existing range. If listing fails, or the service reports no ranges, it falls back
		/// to chunking the whole length.
		/// </summary>
		private async Task<IEnumerable<FileRange>> GetFileChunksAsync(long length, long blockSize, bool resume)
		{
			List<FileRange> result = new List<FileRange>();

			long offset = 0;
			if (resume)
			{
				List<FileRange> existing = new List<FileRange>(1024);
				// A listing failure is swallowed, so the upload proceeds as if the service held
				// nothing yet.
				try
				{
					existing.AddRange((await this.GetRangesAsync()).OrderBy(x => x.Start));
				}
				catch (StorageException)
				{
				}

				if (existing.Count > 0)
				{
					foreach (FileRange range in existing)
					{
						if (offset < range.Start)
						{
							while (offset < range.End)
							{
								// Ranges are inclusive at both ends, so range.End + 1 - offset
								// counts the bytes from offset through range.End.
								long len = Math.Min(blockSize, range.End + 1 - offset);
								result.Add(new FileRange
								{
									Start = offset,
									End = offset + len - 1
								});
								offset += len;
							}
						}
						else
						{
							// A range starting at or before offset moves offset past that range's
							// last byte.
							offset = range.End + 1;
						}
					}
				}
			}

			// Whatever follows the last existing range, or without resume the whole length, is
			// chunked here. For example, a length of 10 MB with 4 MB blocks gives 0..4194303,
			// 4194304..8388607 and 8388608..10485759. A length of 0 yields no ranges at all.
			while (offset < length)
			{
				long len = Math.Min(blockSize, length - offset);
				result.Add(new FileRange
				{
					Start = offset,
					End = offset + len - 1
				});
				offset += len;
			}

			return result;
		}

		/// <summary>
		/// Fetches attributes and overwrites the cached length, ETag, timestamp, content headers
		/// and copy state. A missing file surfaces as a StorageException, which ExistsAsync relies
		/// on.
		/// </summary>
		public async Task GetPropertiesAsync()
		{
			var file = this.GetFile();
			await file.FetchAttributesAsync(null, null, FileStorage.GetOperationContext());

			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
			this.Properties.Length = file.Properties.Length;

			this.Properties.ContentType = file.Properties.ContentType;
			this.Properties.ContentMD5 = file.Properties.ContentMD5;
			this.Properties.ContentEncoding = file.Properties.ContentEncoding;
			this.Properties.ContentLanguage = file.Properties.ContentLanguage;
			this.Properties.ContentDisposition = file.Properties.ContentDisposition;
			this.Properties.CacheControl = file.Properties.CacheControl;

			this.Properties.CopyId = file.CopyState != null ? file.CopyState.CopyId : null;
			this.Properties.CopySource = file.CopyState != null && file.CopyState.Source != null ? file.CopyState.Source.AbsoluteUri : null;
			this.Properties.CopyStatusDescription = file.CopyState != null ? file.CopyState.StatusDescription : null;
			// Without copy state, every copy field is reset and CopyStatus becomes None, so values
			// from an earlier fetch don't linger.
			if (file.CopyState != null)
			{
				if (file.CopyState.CompletionTime != null)
					this.Properties.CopyCompletedAt = file.CopyState.CompletionTime.Value.UtcDateTime;
				// The client enum is cast by numeric value, so this project's CopyStatus must keep
				// member values that match the client's.
				this.Properties.CopyStatus = (CopyStatus)file.CopyState.Status;
				this.Properties.CopyBytesSoFar = file.CopyState.BytesCopied;
				this.Properties.CopyBytesTotal = file.CopyState.TotalBytes;
			}
			else
			{
				this.Properties.CopyCompletedAt = null;
				this.Properties.CopyStatus = Infrastructure.CopyStatus.None;
				this.Properties.CopyBytesSoFar = this.Properties.CopyBytesTotal = null;
			}
		}

		/// <summary>
		/// Returns the file URI with a read-only shared access signature appended. The start is
		/// backdated 15 minutes to tolerate clock skew. With no expiration, the token lasts one day
		/// from now; otherwise it ends at the given time converted to UTC.
		/// </summary>
		public string GetSignature(DateTime? expiration)
		{
			var file = this.GetFile();
			var signature = file.GetSharedAccessSignature(
				new SharedAccessFilePolicy()
				{
					Permissions = SharedAccessFilePermissions.Read,
					SharedAccessStartTime = DateTime.UtcNow.AddMinutes(-15),
					SharedAccessExpiryTime = expiration.HasValue ? expiration.Value.ToUniversalTime() : DateTime.UtcNow.AddDays(1)
				});

			return string.Concat(file.Uri, signature);
		}

		/// <summary>
		/// Tests existence by fetching properties, so a true result also refreshes Properties.
		/// Status 404 or 410 means absent; any other storage error propagates.
		/// </summary>
		public async Task<bool> ExistsAsync()
		{
			try
			{
				await this.GetPropertiesAsync();
				return true;
			}
			catch (StorageException ex)
			{
				RequestResult reqInfo = ex.RequestInformation;
				if (reqInfo.HttpStatusCode == 410 || reqInfo.HttpStatusCode == 404)
					return false;

				throw;
			}
		}

		/// <summary>
		/// A 409 conflict from the service is swallowed; other failures propagate.
		/// </summary>
		public async Task AbortExtendedCopyAsync(string copyId)
		{
			if (string.IsNullOrEmpty(copyId))
				throw new ArgumentNullException("copyId");

			try
			{
				var file = this.GetFile();
				await file.AbortCopyAsync(copyId, null, null, FileStorage.GetOperationContext());
			}
			catch (StorageException ex)
			{
				RequestResult reqInfo = ex.RequestInformation;
				if (reqInfo.HttpStatusCode != 409)
					throw;
			}
		}

		/// <summary>
		/// Starts a server-side copy into this file from an absolute source URI. Returns null when
		/// the start response already carried x-ms-copy-status "success", otherwise the copy id.
		/// </summary>
		public async Task<string> CopyFromAsync(string source, bool failIfExists = false)
		{
			if (string.IsNullOrEmpty(source))
				throw new ArgumentNullException("source");

			Uri sourceUri;
			if (!System.Uri.TryCreate(source, UriKind.Absolute, out sourceUri))
				throw new ArgumentException(Error.InvalidUri, "source");

			bool succeeded = false;
			var opCtx = FileStorage.GetOperationContext();
			// The closure sets a captured flag that is read after StartCopyAsync completes.
			opCtx.ResponseReceived += (sender, e) =>
			{
				if ("success".Equals(e.Response.Headers["x-ms-copy-status"], StringComparison.OrdinalIgnoreCase))
					succeeded = true;
			};

			var file = this.GetFile();
			// The existence check uses its own operation context, so its response cannot set the
			// success flag.
			if (failIfExists && await file.ExistsAsync(null, FileStorage.GetOperationContext()))
				throw new StorageException(new RequestResult() { HttpStatusCode = 409 }, null, null);

			var copyId = await file.StartCopyAsync(sourceUri, null, null, null, opCtx);
			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;

			return succeeded ? null : copyId;
		}

		/// <summary>
		/// Copies from another file by handing the service a source URL that carries a read-only
		/// signature valid for 14 days. Afterwards this file's cached content headers, length and
		/// MD5 are taken from the source's cached Properties; nothing is refetched.
		/// </summary>
		public async Task<string> CopyFromAsync(File from, bool failIfExists = false)
		{
			if (from == null)
				throw new ArgumentNullException("from");

			var source = from.GetFile();
			string sig = source.GetSharedAccessSignature(new SharedAccessFilePolicy() 
			{ 
				Permissions = SharedAccessFilePermissions.Read, 
				SharedAccessStartTime = DateTime.UtcNow.AddMinutes(-15), 
				SharedAccessExpiryTime = DateTime.UtcNow.AddDays(14) 
			});
			string copySrc = source.Uri + sig;

			bool succeeded = false;
			var opCtx = FileStorage.GetOperationContext();
			opCtx.ResponseReceived += (sender, e) =>
			{
				if ("success".Equals(e.Response.Headers["x-ms-copy-status"], StringComparison.OrdinalIgnoreCase))
					succeeded = true;
			};

			var file = this.GetFile();
			if (failIfExists && await file.ExistsAsync(null, FileStorage.GetOperationContext()))
				throw new StorageException(new RequestResult() { HttpStatusCode = 409 }, null, null);

			var copyId = await file.StartCopyAsync(new Uri(copySrc), null, null, null, opCtx);
			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;

			this.Properties.ContentType = from.Properties.ContentType;
			this.Properties.ContentEncoding = from.Properties.ContentEncoding;
			this.Properties.ContentLanguage = from.Properties.ContentLanguage;
			this.Properties.CacheControl = from.Properties.CacheControl;
			this.Properties.Length = from.Properties.Length;
			this.Properties.ContentMD5 = from.Properties.ContentMD5;
			this.Properties.ContentDisposition = from.Properties.ContentDisposition;

			return succeeded ? null : copyId;
		}

		/// <summary>
		/// Copies this file onto another. It first checks whether the target exists, before any
		/// copy request is sent. If this share's account uses shared access, the source URL carries
		/// the account's token query, adjusted by AccountHelper.AdjustSharedTokenQueryParts,
		/// instead of a fresh signature.
		/// </summary>
		public async Task<string> CopyAsync(File to, bool failIfExists = false)
		{
			if (to == null)
				throw new ArgumentNullException("to");

			CloudFile targetFile = to.GetFile();
			if (failIfExists && await targetFile.ExistsAsync(null, FileStorage.GetOperationContext()))
				throw new StorageException(new RequestResult() { HttpStatusCode = 409 }, string.Format(Resources.FileAlreadyExists, to.Name), null);

			var file = this.GetFile();
			bool succeeded = false;
			var opCtx = FileStorage.GetOperationContext();
			opCtx.ResponseReceived += (sender, e) =>
			{
				if ("success".Equals(e.Response.Headers["x-ms-copy-status"], StringComparison.OrdinalIgnoreCase))
					succeeded = true;
			};

			Uri fromAddress = file.Uri;
			IStorageAccount account = this.Share.Account;
			if (AccountHelper.IsSharedAccess(account))
			{
				string sharedAccessUri = ((StorageAccountInfo)account.AccountInfo).SharedAccessUri;
				fromAddress = new Uri(fromAddress.GetLeftPart(UriPartial.Path) + AccountHelper.AdjustSharedTokenQueryParts(new Uri(sharedAccessUri).Query));
			}

			var copyId = await targetFile.StartCopyAsync(fromAddress, null, null, null, opCtx);
			to.Properties.ETag = targetFile.Properties.ETag;
			to.Properties.LastModifiedUtc = targetFile.Properties.LastModified.Value.UtcDateTime;
			// This is a reference comparison, so a copy onto the same instance keeps its own
			// headers.
			if (to != this)
			{
				to.Properties.ContentType = this.Properties.ContentType;
				to.Properties.ContentEncoding = this.Properties.ContentEncoding;
				to.Properties.ContentLanguage = this.Properties.ContentLanguage;
				to.Properties.CacheControl = this.Properties.CacheControl;
				to.Properties.Length = this.Properties.Length;
				to.Properties.ContentMD5 = this.Properties.ContentMD5;
				to.Properties.ContentDisposition = this.Properties.ContentDisposition;
			}

			return succeeded ? null : copyId;
		}

		/// <summary>
		/// Uploads the local file at path. The remote file is first made exactly length bytes:
		/// created if absent, resized if its length differs, and cleared unless resuming. Resume
		/// survives only when the remote file already exists with the same length. Ranges then flow
		/// through a bounded queue to parallel workers. Each worker reopens the local file and
		/// writes its range block by block with an MD5.
		/// </summary>
		public async Task PutAsync(string path, long length, bool failIfExists, bool resume, Func<long, bool> callback)
		{
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");

			if (length < 0)
				throw new ArgumentOutOfRangeException("size");

			// Each worker opens its own stream. FileShare.ReadWrite allows the local file to stay
			// open for writing elsewhere while it is read.
			Func<Stream> openCallback = () => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			if (failIfExists)
			{
				if (await this.ExistsAsync())
					throw new StorageException(new RequestResult() { HttpStatusCode = 409 }, null, null);

				await this.CreateAsync(length, false);

				// force resume off
				resume = false;
			}
			else
			{
				if (await this.ExistsAsync())
				{
					// Properties.Length here is the service's length, refreshed by the ExistsAsync
					// call above.
					if (this.Properties.Length != length)
					{
						// force resume off
						resume = false;

						await this.ResizeAsync(length);
					}

					// Clearing from 0 for length bytes empties the whole remote file before a full
					// rewrite.
					if (!resume) // not supplied or irrelevant if the file did not exist or it changed size
						await this.ClearAsync(0, length);
				}
				else
				{
					await this.CreateAsync(length, false);

					// force resume off
					resume = false;
				}
			}

			long blockSize = LargeBlockSize;

			// Built only when a callback is given; with null, no progress is reported.
			ParallelState context = callback == null ? null : new ParallelState(0, callback);

			int dop = TaskHelper.UploadDop;
			// A file of at most one block, e.g. 3 MB, yields a single range, so one worker is
			// enough.
			if (length <= blockSize)
				dop = 1;

			// Bounded to dop items, so the producer waits whenever dop ranges are already pending.
			var queue = new BlockingCollection<FileRange>(dop);

			// The producer runs unawaited. CompleteAdding in finally ends the workers' Take loops
			// even if chunking throws.
			TaskHelper.Forget(Task.Run(async () =>
			{
				try
				{
					var ranges = await this.GetFileChunksAsync(length, blockSize, resume);
					foreach (var range in ranges)
					{
						queue.Add(range);
					}
				}
				finally
				{
					queue.CompleteAdding();
				}

			}));

			var r = Enumerable.Range(0, dop);
			await ParallelHelper.ForEachAsync(r, dop, async idx =>
			{
				while (true)
				{
					FileRange range;
					try
					{
						// Take blocks until a range arrives. It throws InvalidOperationException
						// once adding is complete and the queue is empty, which ends this worker.
						range = queue.Take();
					}
					catch (InvalidOperationException)
					{
						break;
					}

					if (context != null)
						idx = context.AddChunk();

					using (var stream = openCallback())
					{
						// Exposes only this range's bytes, e.g. Start 4194304 and End 8388607 give
						// a 4,194,304-byte window.
						var stm = new PartialReadStream(stream, range.Start, range.End - range.Start + 1, false);
						long blockOffset = 0;
						long totalBytesCompleted = 0;
						while (true)
						{
							// Reads the next block of the window and reports, through blockOffset,
							// where it starts within the window; the write lands at range.Start
							// plus that offset. An empty block ends the range.
							var blockStream = BufferStream.Get(stm, true, 0, out blockOffset);
							if (blockStream.IsEmpty)
								break;

							var file = GetFile();
							using (var wrapper = new ProgressAwareStream(blockStream, bytesRead => context != null && context.SetProgress(idx, totalBytesCompleted + bytesRead)))
							{
								var opCtx = FileStorage.GetOperationContext();
								// Write buffering stays off for direct requests and for proxies
								// that resolve to the request's own authority. It is turned on
								// only when a distinct proxy address is used.
								opCtx.SendingRequest += (_, e) =>
								{
									if (e.Request.Proxy != null)
									{
										var proxyAddr = e.Request.Proxy.GetProxy(e.Request.RequestUri);
										if (proxyAddr == null || string.Equals(proxyAddr.Authority, e.Request.RequestUri.Authority, StringComparison.InvariantCultureIgnoreCase))
											e.Request.AllowWriteStreamBuffering = false;
										else
											e.Request.AllowWriteStreamBuffering = true;
									}
									else
									{
										e.Request.AllowWriteStreamBuffering = false;
									}
								};

								// Sends the block's MD5 in Base64, so the service checks the bytes
								// it receives.
								await file.WriteRangeAsync(wrapper, range.Start + blockOffset, Convert.ToBase64String(blockStream.ContentHash), null, null, opCtx);
								// Workers finish in any order, so Properties is locked and updated
								// only when this response is newer, keeping the latest ETag.
								lock (this.Properties)
								{
									if (this.Properties.LastModifiedUtc < file.Properties.LastModified.Value.UtcDateTime)
									{
										this.Properties.ETag = file.Properties.ETag;
										this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
									}
								}
							}

							// Progress for the next block in this range counts on top of the bytes
							// already sent.
							totalBytesCompleted += blockStream.Length;
						}
					}
				}
			});

			// The content headers the caller set on Properties go to the service with the data.
			await this.SetPropertiesAsync(this.Properties);
		}

		/// <summary>
		/// Creates the remote file at the given length and sets the cached Length from the
		/// argument.
		/// </summary>
		public async Task CreateAsync(long length, bool failIfExists)
		{
			if (length < 0)
				throw new ArgumentOutOfRangeException("length");

			var file = this.GetFile();
			if (failIfExists && await file.ExistsAsync(null, FileStorage.GetOperationContext()))
				throw new StorageException(new RequestResult() { HttpStatusCode = 409 }, null, null);

			await file.CreateAsync(length, null, null, FileStorage.GetOperationContext());

			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
			this.Properties.Length = length;
		}

		/// <summary>
		/// Only ETag and timestamp are updated; Properties.Length keeps its old value.
		/// </summary>
		public async Task ResizeAsync(long length)
		{
			if (length < 0)
				throw new ArgumentOutOfRangeException("length");

			var file = this.GetFile();
			await file.ResizeAsync(length, null, null, FileStorage.GetOperationContext());

			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
		}

		public async Task ClearAsync(long offset, long length)
		{
			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset");

			if (length < 0)
				throw new ArgumentOutOfRangeException("length");

			var file = this.GetFile();
			await file.ClearRangeAsync(offset, length, null, null, FileStorage.GetOperationContext());

			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
		}

		/// <summary>
		/// Deleting a file that is already gone (404 or 410) returns quietly; other errors
		/// propagate.
		/// </summary>
		public async Task DeleteAsync()
		{
			var file = this.GetFile();
			try
			{
				await file.DeleteAsync(null, null, FileStorage.GetOperationContext());
			}
			catch (StorageException ex)
			{
				RequestResult reqInfo = ex.RequestInformation;
				if (reqInfo.HttpStatusCode == 404 || reqInfo.HttpStatusCode == 410)
					return;

				throw;
			}
		}

		/// <summary>
		/// Lists the ranges holding data. The choice rests on the cached Properties.Length: 10 GiB
		/// (10,737,418,240 bytes) or more is listed in ten slices in parallel, and anything smaller
		/// in one request.
		/// </summary>
		public async Task<List<FileRange>> GetRangesAsync()
		{
			const long notSoLargeSize = 10 * 1024 * 1024 * 1024L;
			if (this.Properties.Length >= notSoLargeSize)
				return await this.GetRangesSegmentedAsync();

			var file = this.GetFile();

			List<FileRange> result = new List<FileRange>();
			result.AddRange(
				(await file.ListRangesAsync(null, null, null, null, FileStorage.GetOperationContext()))
				.Select(x => new FileRange { Start = x.StartOffset, End = x.EndOffset })
			);

			return result;
		}

		private async Task<List<FileRange>> GetRangesSegmentedAsync()
		{
			long size = this.Properties.Length;

			var ranges = new List<FileRange>();
			// Slices complete in any order, so appends are locked and the result is unsorted;
			// GetFileChunksAsync sorts it by Start.
			await ParallelHelper.ForEachAsync(Enumerable.Range(0, 10), TaskHelper.UploadDop, async idx =>
			{
				// Slices start at tenths of the length, e.g. 20 GiB gives a slice start every 2
				// GiB.
				long offset = idx * size / 10;
				var thisSize = offset + size / 10 > size ? size % 10 : size / 10;

				var file = GetFile();
				var ranges2 = (await file.ListRangesAsync(offset, thisSize, null, null, FileStorage.GetOperationContext()))
					.Select(x => new FileRange { Start = x.StartOffset, End = x.EndOffset }).ToList();

				lock (ranges)
					ranges.AddRange(ranges2);
			});

			return ranges;
		}

		/// <summary>
		/// Fetches attributes and copies the metadata pairs into a new collection; Properties is
		/// not updated by this fetch.
		/// </summary>
		public async Task<NameValueCollection> GetMetadataAsync()
		{
			var file = this.GetFile();
			await file.FetchAttributesAsync(null, null, FileStorage.GetOperationContext());

			NameValueCollection result = new NameValueCollection();
			if (file.Metadata != null)
			{
				foreach (var item in file.Metadata)
				{
					result.Add(item.Key, item.Value);
				}
			}
			return result;
		}

		/// <summary>
		/// The fresh reference starts with no metadata, so the request carries exactly the given
		/// pairs, and the service replaces the file's metadata with that set.
		/// </summary>
		public async Task SetMetadataAsync(NameValueCollection metadata)
		{
			if (metadata == null)
				throw new ArgumentNullException("metadata");

			var file = this.GetFile();
			foreach (string key in metadata.AllKeys)
			{
				file.Metadata[key] = metadata[key];
			}


			await file.SetMetadataAsync(null, null, FileStorage.GetOperationContext());
			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
		}

		/// <summary>
		/// Only non-empty headers are set on the reference before sending. Afterwards, the cached
		/// Properties take all five values as given, empty ones included.
		/// </summary>
		public async Task SetPropertiesAsync(FileProperties properties)
		{
			if (properties == null)
				throw new ArgumentNullException("properties");

			var file = this.GetFile();

			if (!string.IsNullOrEmpty(properties.ContentType))
				file.Properties.ContentType = properties.ContentType;

			if (!string.IsNullOrEmpty(properties.ContentEncoding))
				file.Properties.ContentEncoding = properties.ContentEncoding;

			if (!string.IsNullOrEmpty(properties.ContentLanguage))
				file.Properties.ContentLanguage = properties.ContentLanguage;

			if (!string.IsNullOrEmpty(properties.CacheControl))
				file.Properties.CacheControl = properties.CacheControl;

			if (!string.IsNullOrEmpty(properties.ContentDisposition))
				file.Properties.ContentDisposition = properties.ContentDisposition;

			await file.SetPropertiesAsync(null, null, FileStorage.GetOperationContext());
			this.Properties.ETag = file.Properties.ETag;
			this.Properties.LastModifiedUtc = file.Properties.LastModified.Value.UtcDateTime;
			this.Properties.ContentType = properties.ContentType;
			this.Properties.ContentEncoding = properties.ContentEncoding;
			this.Properties.ContentLanguage = properties.ContentLanguage;
			this.Properties.CacheControl = properties.CacheControl;
			this.Properties.ContentDisposition = properties.ContentDisposition;
		}

		/// <summary>
		/// Downloads into stream in 4 MB blocks in parallel, each written at its own offset. The
		/// block count rounds up: 10 MB gives two full blocks plus one of 2 MB, so 3.
		/// PartialDownloadState is created from the stream and the cached ETag, and blocks it
		/// already records are skipped.
		/// </summary>
		public async Task GetAsync(Stream stream, Func<long, bool> callback)
		{
			long contentLength = this.Properties.Length;
			if (stream.CanSeek)
			{
				long streamPos = stream.Position;
			}

			long blockSize = LargeBlockSize;
			long blockCount = (contentLength / blockSize) + (contentLength % blockSize == 0 ? 0 : 1);

			// Workers dequeue block indexes instead of using the loop value, so each index is
			// handed out once.
			var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)blockCount));
			string etag = this.Properties.ETag;
			var state = PartialDownloadState.Create(stream, etag);
			try
			{
				ParallelState context = callback == null ? null : new ParallelState((int)blockCount, callback);
				await ParallelHelper.ForEachAsync(Enumerable.Range(0, (int)blockCount), TaskHelper.DownloadDop, async _ =>
				{
					int index;
					if (queue.TryDequeue(out index))
					{
						long blockStart = index * blockSize;
						long thisBlockSize = Math.Min(blockSize, contentLength - blockStart);

						// A recorded block still reports its full size as progress; a true return
						// from SetProgress cancels the download.
						if (state.HasIndex(index))
						{
							if (context != null)
							{
								if (context.SetProgress(index, thisBlockSize))
									throw new OperationCanceledException();
							}
						}
						else
						{
							var file = GetFile();
							using (var blockStream = new PartialWriteStream(stream, blockStart, true))
							{
								string checksum = null;
								using (var wrapper = new ProgressAwareStream(blockStream, bytesCopied => context != null && context.SetProgress(index, bytesCopied)))
								{
									var opCtx = FileStorage.GetOperationContext();
									// Asks the service for the MD5 of just this range and captures
									// the Content-MD5 header, which is compared below with the
									// checksum of the bytes written.
									opCtx.SendingRequest += (x, y) => ((NameValueCollection)y.Request.Headers)["x-ms-range-get-content-md5"] = "true";
									opCtx.ResponseReceived += (x, ee) => checksum = ee.Response.Headers["Content-MD5"];

									await file.DownloadRangeToStreamAsync(wrapper, blockStart, thisBlockSize, null, null, opCtx);
								}

								if (!string.Equals(checksum, blockStream.GetChecksum(), StringComparison.Ordinal))
									throw new ApplicationException(Error.Md5Mismatch);
							}

							// Recorded only after the checksum matched, so a block that failed is
							// not marked as done.
							state.WriteIndex(index);
						}
					}
				});

				state.Complete();
			}
			catch (Exception ex)
			{
				// The storage error may arrive directly or wrapped once. On 404 or 410, the
				// partial state is aborted before being disposed. The rethrow prefers the storage
				// error, then the inner exception, then the original.
				var se = ex as StorageException ?? ex.InnerException as StorageException;
				if (se != null && se.RequestInformation != null)
				{
					if (se.RequestInformation.HttpStatusCode == 404 || se.RequestInformation.HttpStatusCode == 410)
						state.Abort();
				}

				state.Dispose();

				throw se ?? ex.InnerException ?? ex;
			}
		}

		#region IEquatable<File> Members

		public bool Equals(File other)
		{
			return this.Share.Equals(other.Share) && this.Properties.Equals(other.Properties);
		}

		#endregion

		/// <summary>
		/// For anything that is not a File, object.Equals applies, which is reference equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			var other = obj as File;
			if (other != null)
				return this.Equals(other);

			return base.Equals(obj);
		}

		public override string ToString()
		{
			return this.Name;
		}

		public override int GetHashCode()
		{
			return this.Share.GetHashCode() ^ this.Properties.GetHashCode();
		}

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Properties", this.Properties);
			info.AddValue("Parent", this.Parent);
			info.AddValue("Share", this.Share);
		}

		/// <summary>
		/// Synchronously downloads length bytes starting at offset into stream, with no access
		/// condition attached.
		/// </summary>
		public void GetRange(Stream stream, long offset, long length, bool useEtag)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");

			if (offset < 0)
				throw new ArgumentOutOfRangeException("offset");

			if (length <= 0)
				throw new ArgumentOutOfRangeException("length");

			var file = GetFile();

			AccessCondition c = null;

			file.DownloadRangeToStream(stream, offset, length, c, null, FileStorage.GetOperationContext());
		}
	}
}
