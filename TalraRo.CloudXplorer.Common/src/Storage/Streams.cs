using System;
using System.IO;
using System.Security.Cryptography;

namespace TalraRo.CloudXplorer.Common.Storage
{
	/// <summary>Base of the stream wrappers: forwards everything to the inner stream.</summary>
	public abstract class WrapperStream : Stream
	{
		protected WrapperStream(Stream inner, bool leaveOpen)
		{
			Inner = inner ?? throw new ArgumentNullException(nameof(inner));
			LeaveOpen = leaveOpen;
		}

		protected Stream Inner { get; }

		protected bool LeaveOpen { get; }

		public override bool CanRead => Inner.CanRead;

		public override bool CanSeek => Inner.CanSeek;

		public override bool CanWrite => Inner.CanWrite;

		public override long Length => Inner.Length;

		public override long Position { get => Inner.Position; set => Inner.Position = value; }

		public override void Flush() => Inner.Flush();

		public override int Read(byte[] buffer, int offset, int count) => Inner.Read(buffer, offset, count);

		public override long Seek(long offset, SeekOrigin origin) => Inner.Seek(offset, origin);

		public override void SetLength(long value) => Inner.SetLength(value);

		public override void Write(byte[] buffer, int offset, int count) => Inner.Write(buffer, offset, count);

		protected override void Dispose(bool disposing)
		{
			if (disposing && !LeaveOpen)
			{
				Inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>
	/// Counts the bytes read or written through it and reports the running total; a true answer
	/// cancels with OperationCanceledException. The inner stream stays open.
	/// </summary>
	public class ProgressAwareStream : WrapperStream
	{
		private readonly Func<long, bool> progress;
		private long bytes;

		public ProgressAwareStream(Stream inner, Func<long, bool> progress) : base(inner, true)
		{
			this.progress = progress;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			var read = base.Read(buffer, offset, count);
			Report(read);
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			base.Write(buffer, offset, count);
			Report(count);
		}

		private void Report(int count)
		{
			bytes += count;
			if (progress != null && progress(bytes))
			{
				throw new OperationCanceledException();
			}
		}
	}

	/// <summary>
	/// A read-only window of length bytes from offset of the inner stream, which is closed with it
	/// only when ownsStream is set. Reads lock the inner stream so parallel windows can share it.
	/// </summary>
	public class PartialReadStream : WrapperStream
	{
		private readonly long offset;
		private readonly long length;
		private long position;

		public PartialReadStream(Stream inner, long offset, long length, bool ownsStream = false) : base(inner, !ownsStream)
		{
			this.offset = offset;
			this.length = length;
		}

		public override bool CanWrite => false;

		public override long Length => length;

		public override long Position { get => position; set => position = value; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			count = (int)Math.Min(count, length - position);
			if (count <= 0)
			{
				return 0;
			}
			int read;
			lock (Inner)
			{
				Inner.Position = this.offset + position;
				read = Inner.Read(buffer, offset, count);
			}
			position += read;
			return read;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : length + offset;
			return position;
		}

		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

		public override void SetLength(long value) => throw new NotSupportedException();
	}

	/// <summary>
	/// Writes into the inner stream from offset on, under a lock on it so parallel blocks can share
	/// one target; with computeChecksum, GetChecksum gives the Base64 MD5 of the bytes written.
	/// The inner stream stays open.
	/// </summary>
	public class PartialWriteStream : WrapperStream
	{
		private readonly long offset;
		private readonly MD5 md5;
		private long position;
		private string checksum;

		public PartialWriteStream(Stream inner, long offset, bool computeChecksum) : base(inner, true)
		{
			this.offset = offset;
			md5 = computeChecksum ? MD5.Create() : null;
		}

		public override bool CanRead => false;

		public override bool CanSeek => false;

		public override long Length => position;

		public override long Position { get => position; set => throw new NotSupportedException(); }

		public override void Write(byte[] buffer, int offset, int count)
		{
			lock (Inner)
			{
				Inner.Position = this.offset + position;
				Inner.Write(buffer, offset, count);
			}
			md5?.TransformBlock(buffer, offset, count, null, 0);
			position += count;
		}

		public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

		public string GetChecksum()
		{
			if (md5 == null)
			{
				return null;
			}
			if (checksum == null)
			{
				md5.TransformFinalBlock(new byte[0], 0, 0);
				checksum = Convert.ToBase64String(md5.Hash);
			}
			return checksum;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (Inner)
				{
					Inner.Flush();
				}
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>Data read into memory, with its MD5 for Content-MD5 headers.</summary>
	public class BufferStream : MemoryStream
	{
		private const int DefaultSize = 4 * 1024 * 1024;

		private BufferStream(byte[] data, int count) : base(data, 0, count, false, true)
		{
			using (var md5 = MD5.Create())
			{
				ContentHash = md5.ComputeHash(data, 0, count);
			}
		}

		public byte[] ContentHash { get; }

		public bool IsEmpty => Length == 0;

		/// <summary>The rest of s.</summary>
		public static BufferStream Get(Stream s)
		{
			using (var memory = new MemoryStream())
			{
				s.CopyTo(memory);
				return new BufferStream(memory.ToArray(), (int)memory.Length);
			}
		}

		/// <summary>
		/// The next piece of s, at most size bytes (0 means 4 MB). With skipEmpty, pieces that are all
		/// zeros are passed over. offset is where the piece starts in s; an empty result means s ended.
		/// </summary>
		public static BufferStream Get(Stream s, bool skipEmpty, int size, out long offset)
		{
			var buffer = new byte[size > 0 ? size : DefaultSize];
			while (true)
			{
				offset = s.Position;
				var count = 0;
				int read;
				while (count < buffer.Length && (read = s.Read(buffer, count, buffer.Length - count)) > 0)
				{
					count += read;
				}
				if (count == 0 || !skipEmpty || Array.FindIndex(buffer, 0, count, b => b != 0) >= 0)
				{
					return new BufferStream(buffer, count);
				}
			}
		}
	}

	/// <summary>
	/// A seekable read-only stream over a remote object, read in ranges through its IGetRange.
	/// </summary>
	public class ObjectStream<T> : Stream
	{
		private const int ChunkSize = 256 * 1024;
		private readonly IGetRange item;
		private readonly bool useEtag;
		private byte[] chunk;
		private long chunkStart = -1;
		private long position;

		public ObjectStream(T item, bool useEtag)
		{
			this.item = (IGetRange)item;
			this.useEtag = useEtag;
		}

		public override bool CanRead => true;

		public override bool CanSeek => true;

		public override bool CanWrite => false;

		public override long Length => item.Length;

		public override long Position { get => position; set => position = value; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			count = (int)Math.Min(count, Length - position);
			if (count <= 0)
			{
				return 0;
			}
			if (chunk == null || position < chunkStart || position >= chunkStart + chunk.Length)
			{
				chunkStart = position;
				using (var memory = new MemoryStream())
				{
					item.GetRange(memory, chunkStart, Math.Min(ChunkSize, Length - chunkStart), useEtag);
					chunk = memory.ToArray();
				}
				if (chunk.Length == 0)
				{
					return 0;
				}
			}
			count = (int)Math.Min(count, chunkStart + chunk.Length - position);
			Buffer.BlockCopy(chunk, (int)(position - chunkStart), buffer, offset, count);
			position += count;
			return count;
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			position = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : Length + offset;
			return position;
		}

		public override void Flush()
		{
		}

		public override void SetLength(long value) => throw new NotSupportedException();

		public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
	}
}
