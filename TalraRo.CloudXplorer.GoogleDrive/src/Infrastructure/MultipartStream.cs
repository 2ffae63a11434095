namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// A multipart/related upload body: the JSON metadata part, then the file's bytes. The
    /// callback gets the file bytes sent so far; true cancels.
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
                "Content-Type: application/json; charset=UTF-8\r\n\r\n" +
                json + "\r\n" +
                "--" + Boundary + "\r\n" +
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
