/*
 * Moves page blobs in both directions. A download fetches the page list and pulls only the listed
 * ranges in parallel, 1 MiB at a time, into a stream sized to the blob. An upload first creates
 * the blob at a 512-byte multiple and then sends only non-empty pages: sources up to 1 MiB go
 * through one sequential loop, and larger ones are split into 1 MiB windows, each with its own
 * source stream, that skip pages the blob already holds. Both directions retry each request
 * through RetryPolicy, take a progress callback whose true result cancels, and unwrap
 * AggregateException so callers see the first underlying error.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
  [Serializable]
  public class PageBlob : Blob
  {
    internal PageBlob(Container container, BlobProperties properties)
      : this(container, null, properties)
    {
    }

    internal PageBlob(Container container, BlobDirectory parent, BlobProperties properties)
      : base(container, parent, properties)
    {
    }

    /// <summary>
    /// Deserialization constructor for this [Serializable] type; PageBlob declares no fields of its
    /// own, so the base restores everything.
    /// </summary>
    protected PageBlob(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary>
    /// Downloads only the ranges the page list reports. Each chunk gets a sequence number, which
    /// the partial-download state uses to skip chunks already recorded as done and to mark new
    /// ones.
    /// </summary>
    protected override void GetChunked(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
    {
      long length;
      var ranges = GetPageRange(snapshot, out length);
      // A null list, or a zero length (including a missing or unparsable length header), ends the
      // download without touching the stream.
      if (ranges == null || length <= 0)
      {
        return;
      }

      var chunkCount = 0;
      var chunks = new ConcurrentQueue<Tuple<int, PageRange>>();
      foreach (var pageRange in ranges)
      {
        // Ranges are inclusive, so End - Start < 1048576 means at most 1 MiB and the range is
        // queued whole. Larger ranges are cut into 1 MiB pieces: Start 0, End 2621439 gives
        // [0,1048575], [1048576,2097151] and [2097152,2621439].
        if (pageRange.End - pageRange.Start < 1048576)
        {
          chunks.Enqueue(new Tuple<int, PageRange>(chunkCount++, pageRange));
        }
        else
        {
          long position = pageRange.Start;
          while (position < pageRange.End)
          {
            var thisLength = Math.Min(pageRange.End - position + 1, 1048576);
            chunks.Enqueue(new Tuple<int, PageRange>(chunkCount++, new PageRange { Start = position, End = position + thisLength - 1 }));
            position += thisLength;
          }
        }
      }

      // Sizing the stream to the full blob length lets every downloaded range land at its own blob
      // offset, with unlisted pages still occupying their place.
      stream.SetLength(length);

      // The ETag captured here is passed to every chunk request, tying all chunks to the same blob
      // version.
      var eTagIfMatch = Properties.ETag;
      try
      {
        using (var partialDownloadState = _PartialDownloadState.Create(stream, eTagIfMatch))
        {
          var parallelState = progressCallback == null ? null : new _ParallelState(chunks.Count, progressCallback);
          // With multiple threads enabled, the limit is the processor count times the preference,
          // so 4 cores and a setting of 2 give 8. Otherwise chunks download one at a time.
          var parallelOptions = new ParallelOptions
          {
            MaxDegreeOfParallelism = IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForDownloads ? 
              Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismDownloads : 1
          };

          // The loop index is unused. Each iteration dequeues whichever chunk is next, and the
          // chunk's own number identifies it.
          Parallel.For(0, chunks.Count, parallelOptions, (x, state) =>
          {
            Tuple<int, PageRange> chunk;

            if (chunks.TryDequeue(out chunk))
            {
              var range = chunk.Item2;

              var offset = range.Start;
              var nBytes = range.End - range.Start + 1;

              // A chunk that is already recorded still adds its bytes to progress, so the reported
              // total matches a full download.
              if (partialDownloadState.HasIndex(chunk.Item1))
              {
                // SetProgress returning true means cancellation; stopping the loop keeps other
                // iterations from starting new chunks.
                if(parallelState != null && parallelState.SetProgress(chunk.Item1, nBytes))
                {
                  state.Stop();
                  ThrowCancelled();
                }

                return;
              }

              RetryPolicy.Invoke(() => DownloadData(stream, snapshot, offset, nBytes, eTagIfMatch, state, parallelState, chunk.Item1));

              // The index is recorded only after the retried download returns, so a chunk whose
              // download throws is never marked done.
              partialDownloadState.WriteIndex(chunk.Item1);
            }
          });

          // Reached only when the parallel loop finished without an exception.
          partialDownloadState.Complete();
        }
      }
      catch (AggregateException e)
      {
        // Rethrows the first inner exception so callers handle the Azure exception rather than the
        // Parallel wrapper; the bare throw covers an aggregate with no inner exceptions.
        if (e.InnerExceptions.Count > 0 || e.InnerException != null)
        {
          throw e.InnerExceptions.FirstOrDefault() ?? e.InnerException;
        }
        throw;
      }
    }

    /// <summary>
    /// Requests the page list of the blob or snapshot and returns the listed ranges, with the blob
    /// size taken from x-ms-blob-content-length. The length stays 0 when that header is missing or
    /// unparsable, and any status other than 200 throws.
    /// </summary>
    private List<PageRange> GetPageRange(DateTime? snapshot, out long length)
    {
      long maxSize = 0;
      List<PageRange> ranges = null;

      var request = BlobRequest.GetPageList(MakeRequestUri(), snapshot);
      Credentials.SignRequest(request);

      RequestHelper.SendRequest(request, response =>
      {
        if (response.StatusCode == HttpStatusCode.OK)
        {
          var length2 = response.Headers["x-ms-blob-content-length"];
          if (!string.IsNullOrEmpty(length2))
          {
            long.TryParse(length2, out maxSize);
          }
          ranges = BlobResponse.GetPageListFromResponse(response);
        }
        else
        {
          throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
        }
      });

      length = maxSize;
      return ranges;
    }

    /// <summary>
    /// Creates the page blob at its rounded size and then uploads the content. Sizes above 1 MiB go
    /// to the parallel path; smaller ones are sent here in sequence.
    /// </summary>
    private void PutPageBlobImpl(Func<Stream> openStreamCallback, Action<Stream> closeStreamCallback,
      bool createNew, Func<long, bool> progressCallback)
    {
      var length = Properties.Length;
      // Page blobs hold whole 512-byte pages, so 1000 bytes becomes 1024 and 1536 stays 1536.
      // Properties.Length is overwritten with this rounded size.
      var maxSize = (length / 512 + (length % 512 == 0 ? 0 : 1)) * 512;
      Properties.Length = maxSize;

      try
      {
        RetryPolicy.Invoke(() =>
        {
          var request = BlobRequest.Create(MakeRequestUri(), Properties, null, maxSize);
          if (createNew)
          {
            // If-None-Match: * makes the create fail when the blob already exists, so createNew
            // never overwrites it.
            request.Headers.Add("If-None-Match", "*");
          }
          Credentials.SignRequest(request);

          RequestHelper.SendRequest(request, response =>
          {
            if (response.StatusCode != HttpStatusCode.Created || (createNew && response.StatusCode == HttpStatusCode.PreconditionFailed))
            {
              throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
            }

            Properties.ETag = response.Headers["ETag"];
            Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
          });

        });
      }
      catch (AzureClientException e)
      {
        // A BlobAlreadyExists error is swallowed and the upload continues into the existing blob;
        // every other error propagates.
        if (e.GetErrorCode() != AzureErrorCode.BlobAlreadyExists)
        {
          throw;
        }
      }

      // The threshold test uses the rounded size, while the original data length is what gets
      // passed on.
      if (maxSize > 1 * 1024 * 1024)
      {
        PutLargePageBlobImpl(openStreamCallback, closeStreamCallback, length, progressCallback);
      }
      else
      {
        var stream = openStreamCallback();
        try
        {
          var startPosition = stream.Position;
          // Offsets below are relative to the start position, both in the stream and in the blob.
          var window = new _PartialReadStream(stream, startPosition, length);
          // This branch handles at most 1 MiB, so numBlocks is 0 for an empty source and 1
          // otherwise.
          long blockSize = 1 * 1024 * 1024;
          var numBlocks = (int)Math.Ceiling((double)length / blockSize);
          for (var i = 0; i < numBlocks; i++)
          {
            RetryPolicy.Invoke(() =>
            {
              window.Position = i * blockSize;
              long l = Math.Min(blockSize, length - window.Position);
              // Only a short final block is rounded up to a whole page, so a 1000-byte source is
              // sent as a 1024-byte page write.
              if(l != blockSize && (l % 512) > 0)
              {
                l = ((l / 512) + 1) * 512;
              }
              // The block offset serves both as the blob offset and as the base for progress.
              UploadPages(window, i * blockSize, l, i * blockSize, progressCallback);
            });
          }
        }
        finally
        {
          if (closeStreamCallback != null)
          {
            closeStreamCallback(stream);
          }
        }
      }
    }

    /// <summary>
    /// Splits the source into 1 MiB windows processed in parallel. Each window is scanned for runs
    /// of non-zero pages, and only those runs are written, so all-zero pages in the source are
    /// never uploaded.
    /// </summary>
    private void PutLargePageBlobImpl(
      Func<Stream> openStreamCallback, Action<Stream> closeStreamCallback, long length, Func<long, bool> progressCallback)
    {
      var blockSize = 1024 * 1024;
      var numBlocks = (int)Math.Ceiling((double)length / blockSize);
      var parallelState = progressCallback == null ? null : new _ParallelState(numBlocks, progressCallback);
      var parallelOptions = new ParallelOptions
      {
        MaxDegreeOfParallelism = IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForUploads ? 
            Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismUploads : 1
      };

      try
      {
        List<PageRange> chunks;

        try
        {
          // The existing page list lets a window skip runs the blob already holds. This overwrites
          // the length parameter, which numBlocks no longer depends on.
          chunks = GetPageRange(Properties.Snapshot, out length);
        }
        catch (Exception)
        {
          // Any failure reading the page list only disables skipping, so every non-zero run is
          // uploaded.
          chunks = new List<PageRange>();
        }

        Parallel.For(0, numBlocks, parallelOptions, (index, state) =>
        {
          // Each iteration calls the open callback for its own source stream and sees only its 1
          // MiB slice, so offsets inside the loop are relative to index * blockSize.
          var stream = new _PartialReadStream(openStreamCallback(), (long)index * blockSize, blockSize);
          try
          {
            for (; ;)
            {
              long offset;
              // A length of zero or less means the window holds no more non-zero data.
              var chunkLength = GetNextPagesChunk(stream, out offset);
              if (chunkLength <= 0)
              {
                break;
              }

              var baseOffset = (long)index * blockSize;
              // The chunk's blob position is the window base plus its offset in the window.
              if (chunks.Any(x => x.Start <= baseOffset + offset && x.End >= baseOffset + offset + chunkLength - 1))
              {
                continue;
              }

              RetryPolicy.Invoke(() =>
              {
                // Position is reset because scanning the run already advanced the stream past it.
                stream.Position = offset;
                UploadPages(stream, offset, chunkLength, offset, state, parallelState, index, blockSize);
              });
            }
          }
          finally
          {
            if (closeStreamCallback != null)
            {
              closeStreamCallback(stream);
            }
          }
        });
      }
      catch (AggregateException e)
      {
        if (e.InnerExceptions.Count > 0 || e.InnerException != null)
        {
          throw e.InnerExceptions.FirstOrDefault() ?? e.InnerException;
        }
        throw;
      }
    }

    /// <summary>
    /// Scans from the current position in 512-byte reads. Leading all-zero pages are skipped by
    /// moving offset forward, and non-zero pages are then counted until a zero page, the end of the
    /// stream or 1 MiB. For example, pages zero, data, data, zero give offset = start + 512 and
    /// length 1024.
    /// </summary>
    private long GetNextPagesChunk(Stream stream, out long offset)
    {
      long cbBuffer = 0;
      offset = stream.Position;
      var buffer = new byte[512];

      while (cbBuffer < 1048576)
      {
        int c = stream.Read(buffer, 0, buffer.Length);
        if (c == 0)
        {
          break;
        }
        
        // A zero page after data ends the run; that page has already been read but is not counted.
        if (buffer.Take(c).All(b => b == 0))
        {
          if (cbBuffer != 0)
          {
            break;
          }

          offset += c;
        }
        else
        {
          cbBuffer += c;
        }
      }

      // A short final read is rounded up to a whole page, so 300 bytes becomes 512.
      if ((cbBuffer % 512) > 0)
      {
        cbBuffer = ((cbBuffer / 512) + 1) * 512;
      }

      return Math.Min(cbBuffer, 1048576);
    }

    /// <summary>
    /// Sends one put-page request for length bytes, from offset in the stream to the same offset in
    /// the blob, along with an MD5 of that region. Progress is reported as bytesSoFar plus bytes
    /// copied, and a true return from the callback aborts the request and raises UserCanceled.
    /// </summary>
    private void UploadPages(Stream stream, long offset, long length, long bytesSoFar, Func<long, bool> progressCallback)
    {
      var md5 = IntegrityVerificationHelper.ComputeHash(stream, offset, length);

      var request = BlobRequest.PutPage(MakeRequestUri(), offset, length, md5);
      Credentials.SignRequest(request);

      // The WebException handler also checks this flag, so an abort that surfaces as a
      // WebException is still reported as cancellation.
      var aborted = false;
      try
      {
        using (var requestStream = request.GetRequestStream())
        {
          StreamHelper.CopyStream(stream, requestStream, offset, length, bytesCopied =>
          {
            if (progressCallback != null)
            {
              return aborted = progressCallback(bytesCopied + bytesSoFar);
            }
            return false;
          });

          if (aborted)
          {
            try
            {
              request.Abort();
            }
            catch (Exception)
            {
            }
            throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
          }
        }

        using (var response = (HttpWebResponse)request.GetResponse())
        {
          if (response.StatusCode != HttpStatusCode.Created)
          {
            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
          }

          // Each successful page write refreshes the cached ETag and last-modified time.
          Properties.ETag = response.Headers["ETag"];
          Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
        }
      }
      catch (IOException ex)
      {
        // Transport and timeout failures are rethrown as AzureServerException with matching error
        // codes.
        throw new AzureServerException(
          AzureErrorCode.TransportError, WindowsAzure.Properties.Error.ConnectionLost, 0, null, ex);
      }
      catch (TimeoutException ex)
      {
        throw new AzureServerException(
          AzureErrorCode.ServiceTimeout, WindowsAzure.Properties.Error.Timeout, HttpStatusCode.RequestTimeout, null, ex);
      }
      catch (WebException ex)
      {
        if (aborted)
        {
          throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
        }

        throw ExceptionHelper.TranslateWebException(ex);
      }
    }

    /// <summary>
    /// Variant for the parallel windows. Offset is relative to the window, so the blob offset adds
    /// parallelIndex * blockSize. Progress is tracked per window index, and copying also aborts
    /// once the loop has been stopped by another iteration.
    /// </summary>
    private void UploadPages(Stream stream, long offset, long length, long bytesSoFar,
      ParallelLoopState state, _ParallelState context, int parallelIndex, int blockSize)
    {
      var md5 = IntegrityVerificationHelper.ComputeHash(stream, offset, length);

      var request = BlobRequest.PutPage(MakeRequestUri(), offset + (long)parallelIndex * blockSize, length, md5);
      Credentials.SignRequest(request);

      var aborted = false;
      try
      {
        using (var requestStream = request.GetRequestStream())
        {
          StreamHelper.CopyStream(stream, requestStream, offset, length, 
            bytesCopied => aborted = (context != null && context.SetProgress(parallelIndex, bytesCopied)) || state.IsStopped);

          if(aborted)
          {
            try
            {
              request.Abort();
            }
            catch(Exception)
            {}
            throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
          }
        }

        using (var response = (HttpWebResponse)request.GetResponse())
        {
          if (response.StatusCode != HttpStatusCode.Created)
          {
            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
          }

          Properties.ETag = response.Headers["ETag"];
          Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
        }
      }
      catch (IOException ex)
      {
        throw new AzureServerException(
          AzureErrorCode.TransportError, WindowsAzure.Properties.Error.ConnectionLost, 0, null, ex);
      }
      catch (TimeoutException ex)
      {
        throw new AzureServerException(
          AzureErrorCode.ServiceTimeout, WindowsAzure.Properties.Error.Timeout, HttpStatusCode.RequestTimeout, null, ex);
      }
      catch (WebException ex)
      {
        if (aborted)
        {
          throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
        }

        throw ExceptionHelper.TranslateWebException(ex);
      }
    }

    /// <summary>
    /// Each call of the factory opens a new read stream, shared so that other processes may still
    /// write or delete the file, and each stream is closed after use.
    /// </summary>
    public override void Put(string path, bool createNew, Func<long, bool> progressCallback)
    {
      var info = new FileInfo(path);
      Properties.Length = info.Length;

      PutPageBlobImpl(
        () => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete), 
        stream => stream.Close(), createNew, progressCallback);
    }

    /// <summary>
    /// A negative Length means the size is unknown, so the bytes remaining from the current
    /// position are used. Every open call returns the caller's stream, and it is never closed here.
    /// </summary>
    public override void Put(Stream stream)
    {
      if (Properties.Length < 0)
      {
        Properties.Length = (stream.Length - stream.Position);
      }

      PutPageBlobImpl(() => stream, null, false, null);
    }
  }
}
