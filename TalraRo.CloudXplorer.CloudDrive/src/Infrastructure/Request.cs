// Builds the web requests of the node API, their query strings and multipart upload bodies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    internal static class Request
    {
        public static HttpWebRequest Get(Uri uri, UriQueryBuilder query)
        {
            return Create("GET", uri, query);
        }

        public static HttpWebRequest Post(Uri uri, UriQueryBuilder query)
        {
            return Create("POST", uri, query);
        }

        public static HttpWebRequest Put(Uri uri, UriQueryBuilder query)
        {
            return Create("PUT", uri, query);
        }

        public static HttpWebRequest Patch(Uri uri, UriQueryBuilder query)
        {
            return Create("PATCH", uri, query);
        }

        private static HttpWebRequest Create(string method, Uri uri, UriQueryBuilder query)
        {
            var request = WebRequest.CreateHttp(query == null ? uri : query.AddToUri(uri));
            request.Method = method;
            return request;
        }
    }

    internal class UriQueryBuilder : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly List<KeyValuePair<string, string>> m_parameters = new List<KeyValuePair<string, string>>();

        public void Add(string name, string value)
        {
            m_parameters.Add(new KeyValuePair<string, string>(name, value));
        }

        public Uri AddToUri(Uri uri)
        {
            if (m_parameters.Count == 0)
            {
                return uri;
            }

            var query = string.Join("&", m_parameters.Select(x => Uri.EscapeDataString(x.Key) + "=" + Uri.EscapeDataString(x.Value ?? string.Empty)));
            var builder = new UriBuilder(uri);
            builder.Query = string.IsNullOrEmpty(builder.Query) ? query : builder.Query.TrimStart('?') + "&" + query;
            return builder.Uri;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_parameters.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A multipart/form-data body: a "metadata" part with the JSON, then a "content" part with the
    /// bytes of the file stream. The callback gets the file bytes sent so far; true cancels.
    /// </summary>
    internal class MultipartStream : Stream
    {
        private readonly Stream m_content;
        private readonly byte[] m_head;
        private readonly byte[] m_tail;
        private readonly Func<long, bool> m_callback;
        private long m_position;

        public MultipartStream(Stream content, string name, string json, string contentType, Func<long, bool> callback)
        {
            m_content = content;
            m_callback = callback;
            Boundary = "----------" + Guid.NewGuid().ToString("N");
            m_head = Encoding.UTF8.GetBytes(
                "--" + Boundary + "\r\n" +
                "Content-Disposition: form-data; name=\"metadata\"\r\n\r\n" +
                json + "\r\n" +
                "--" + Boundary + "\r\n" +
                "Content-Disposition: form-data; name=\"content\"; filename=\"" + name.Replace("\"", "%22") + "\"\r\n" +
                "Content-Type: " + (contentType ?? "application/octet-stream") + "\r\n\r\n");
            m_tail = Encoding.UTF8.GetBytes("\r\n--" + Boundary + "--\r\n");
        }

        public string Boundary { get; private set; }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return false; } }

        public override bool CanWrite { get { return false; } }

        public override long Length
        {
            get { return m_head.Length + m_content.Length + m_tail.Length; }
        }

        public override long Position
        {
            get { return m_position; }
            set { throw new NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read;
            long contentLength = m_content.Length;

            if (m_position < m_head.Length)
            {
                read = (int)Math.Min(count, m_head.Length - m_position);
                Array.Copy(m_head, m_position, buffer, offset, read);
            }
            else if (m_position < m_head.Length + contentLength)
            {
                read = m_content.Read(buffer, offset, (int)Math.Min(count, m_head.Length + contentLength - m_position));
                if (read == 0)
                {
                    throw new EndOfStreamException();
                }

                if (m_callback != null && m_callback(m_position + read - m_head.Length))
                {
                    throw new OperationCanceledException();
                }
            }
            else
            {
                var tailOffset = m_position - m_head.Length - contentLength;
                read = (int)Math.Min(count, m_tail.Length - tailOffset);
                if (read <= 0)
                {
                    return 0;
                }

                Array.Copy(m_tail, tailOffset, buffer, offset, read);
            }

            m_position += read;
            return read;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }
    }
}
