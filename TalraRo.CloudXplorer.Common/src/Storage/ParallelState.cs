using System;
using System.Collections.Concurrent;
using System.Threading;

namespace TalraRo.CloudXplorer.Common.Storage
{
	/// <summary>
	/// Bytes done per chunk of a parallel transfer; each change reports the sum to the progress
	/// callback, whose true result asks the transfer to stop.
	/// </summary>
	public class ParallelState
	{
		private readonly ConcurrentDictionary<int, long> chunks = new ConcurrentDictionary<int, long>();
		private readonly Func<long, bool> progress;
		private int chunkCount;
		private long increased;

		public ParallelState(int count, Func<long, bool> progress = null)
		{
			chunkCount = count;
			this.progress = progress;
		}

		/// <summary>The bytes of every chunk plus those added by Increase.</summary>
		public long TotalBytes
		{
			get
			{
				long total = Interlocked.Read(ref increased);
				foreach (var pair in chunks)
				{
					total += pair.Value;
				}
				return total;
			}
		}

		/// <summary>Sets the running byte count of one chunk; true means cancel.</summary>
		public bool SetProgress(int index, long bytes)
		{
			chunks[index] = bytes;
			return Report();
		}

		/// <summary>Adds a chunk and returns its index.</summary>
		public int AddChunk()
		{
			return Interlocked.Increment(ref chunkCount) - 1;
		}

		/// <summary>Adds bytes done outside any chunk; true means cancel.</summary>
		public bool Increase(long? size)
		{
			Interlocked.Add(ref increased, size ?? 0);
			return Report();
		}

		private bool Report()
		{
			return progress != null && progress(TotalBytes);
		}
	}
}
