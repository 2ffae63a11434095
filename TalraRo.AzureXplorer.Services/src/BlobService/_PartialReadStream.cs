using System;
using System.IO;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// A read-only window of length bytes from offset of an inner seekable stream; Position is
    /// relative to the window. Disposing it disposes the inner stream.
    /// </summary>
    internal class _PartialReadStream : Stream
    {
        private readonly Stream inner;
        private readonly long offset;
        private readonly long length;
        private long position;

        public _PartialReadStream(Stream inner, long offset, long length)
        {
            if (inner == null) throw new ArgumentNullException("inner");
            this.inner = inner;
            this.offset = offset;
            this.length = Math.Max(0, Math.Min(length, inner.Length - offset));
        }

        public override bool CanRead { get { return true; } }

        public override bool CanSeek { get { return true; } }

        public override bool CanWrite { get { return false; } }

        public override long Length { get { return length; } }

        public override long Position
        {
            get { return position; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value");
                position = value;
            }
        }

        public override int Read(byte[] buffer, int index, int count)
        {
            long remaining = length - position;
            if (remaining <= 0) return 0;
            int read;
            lock (inner)
            {
                inner.Position = offset + position;
                read = inner.Read(buffer, index, (int)Math.Min(count, remaining));
            }
            position += read;
            return read;
        }

        public override long Seek(long value, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin: Position = value; break;
                case SeekOrigin.Current: Position = position + value; break;
                default: Position = length + value; break;
            }
            return position;
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int index, int count)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
