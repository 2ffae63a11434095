/*
 * Forward-only read stream that downloads a blob through consecutive ranged requests of at most 1
 * MiB, opening the next request once the current response is exhausted. When a response carries
 * Content-MD5, its bytes are hashed as they are read and checked when that response ends. Position
 * counts the bytes delivered and is passed to the progress callback; a true result, or SetAborted,
 * stops reading.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
  internal class _ContinuousReadStream : Stream
  {
    public _ContinuousReadStream(Uri uri, SharedKeyCredentials credentials,
      DateTime? snapshot, long contentLength, Func<long, bool> progressCallback)
    {
      Uri = uri;
      Credentials = credentials;
      Snapshot = snapshot;
      ContentLength = contentLength;
      ProgressCallback = progressCallback;
    }

    public Uri Uri { get; private set; }
    /// <summary>
    /// Null until the first response. Without a snapshot it is taken from each response and passed
    /// with the next range request.
    /// </summary>
    public string ETagIfMatch { get; private set; }
    public SharedKeyCredentials Credentials { get; private set; }
    public DateTime? Snapshot { get; private set; }
    public Func<long, bool> ProgressCallback { get; private set; }

    /// <summary>
    /// The expected total; ranges keep being requested until Position reaches it.
    /// </summary>
    private long ContentLength { get; set; }
    private HttpWebResponse Response { get; set; }
    private MD5 Md5 { get; set; }
    private string ContentMd5 { get; set; }
    private bool Aborted { get; set; }

    public override bool CanRead
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      get { return false; }
    }

    public override void Flush()
    {
    }

    public override long Length
    {
      get { return ContentLength; }
    }

    /// <summary>
    /// Position only records bytes read, since Seek is not supported.
    /// </summary>
    public override long Position { get; set; }

    private void PerformIntegrityCheck()
    {
      // Finalizes the hash of this response's bytes and compares it ordinally with the base64
      // header value.
      Md5.TransformFinalBlock(new byte[0], 0, 0);
      if (!string.Equals(Convert.ToBase64String(Md5.Hash), ContentMd5, StringComparison.Ordinal))
      {
        throw new AzureClientException(
          AzureErrorCode.ServiceIntegrityCheckFailed, Properties.Error.IntegrityCheckFailed, HttpStatusCode.BadRequest, null, null);
      }
    }

    /// <summary>
    /// Reads from the current response. When it returns 0, that response's hash is verified and the
    /// response is closed, then the next range is requested and Read calls itself to fill the
    /// buffer. Returns 0 once Position reaches ContentLength or after an abort.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
      if (Aborted)
      {
        return 0;
      }

      try
      {
        if (Response != null)
        {
          var responseStream = Response.GetResponseStream();
          var read = responseStream.Read(buffer, offset, count);
          if (read > 0)
          {
            Position += read;

            if (Md5 != null)
            {
              Md5.TransformBlock(buffer, offset, read, buffer, offset);
            }

            var callback = ProgressCallback;
            if (callback != null)
            {
              // A true return cancels: the flag stays set so later reads return 0, and
              // UserCanceled is thrown.
              Aborted = callback(Position);
              if (Aborted)
              {
                throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
              }
            }

            return read;
          }

          if (Md5 != null)
          {
            if(!Aborted)
            {
              PerformIntegrityCheck();
            }
            Md5.Dispose();
            Md5 = null;
          }

          Response.Close();
          Response = null;
        }

        if (Position < ContentLength)
        {
          // The range is the smaller of 1 MiB and the rest, so ContentLength 2621440 at Position
          // 2097152 asks for 524288 bytes.
          var request = BlobRequest.GetChunked(Uri, Snapshot, ETagIfMatch, Position, Math.Min(1024 * 1024, ContentLength - Position));
          Credentials.SignRequest(request);

          var response = (HttpWebResponse)request.GetResponse();
          if (response.StatusCode == HttpStatusCode.OK ||
              response.StatusCode == HttpStatusCode.PartialContent)
          {
            if (!Snapshot.HasValue)
            {
              ETagIfMatch = response.Headers["ETag"];
            }
            ContentMd5 = response.Headers["Content-MD5"];
            // Without a Content-MD5 header no hash is kept and this range goes unverified.
            if (!string.IsNullOrEmpty(ContentMd5))
            {
              Md5 = MD5.Create();
            }

            Response = response;
            // Recursing reads from the new response at once, so a call returns 0 only at the real
            // end.
            return Read(buffer, offset, count);
          }

          throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
        }

        return 0;
      }
      catch (IOException ex)
      {
        throw new AzureServerException(AzureErrorCode.TransportError, WindowsAzure.Properties.Error.ConnectionLost, 0, ex);
      }
      catch (TimeoutException ex)
      {
        throw new AzureServerException(AzureErrorCode.ServiceTimeout, WindowsAzure.Properties.Error.Timeout, HttpStatusCode.RequestTimeout, ex);
      }
      catch (WebException ex)
      {
        // The flag separates a user cancellation from a network failure.
        if (Aborted)
        {
          throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
        }

        throw ExceptionHelper.TranslateWebException(ex);
      }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
      throw new InvalidOperationException();
    }

    public override void SetLength(long value)
    {
      throw new InvalidOperationException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
      throw new InvalidOperationException();
    }

    /// <summary>
    /// Marks the stream aborted from outside; the next Read returns 0 and Close skips the hash
    /// check.
    /// </summary>
    public void SetAborted()
    {
      Aborted = true;
    }

    /// <summary>
    /// Releases the current response; calling this again does nothing because Response is cleared.
    /// </summary>
    public override void Close()
    {
      if (Response != null)
      {
        try
        {
          if (Md5 != null)
          {
            // Closing after all content was read and not aborted still checks the hash of the data received.
            if (!Aborted && Position >= ContentLength)
            {
              PerformIntegrityCheck();
            }
            Md5.Dispose();
            Md5 = null;
          }
        }
        finally
        {
          Response.Close();
          Response = null;
        }
      }
    }
  }
}
