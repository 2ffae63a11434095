/*
 * Sums byte counts from chunks copied in parallel. Each chunk stores its own total under its index
 * in a shared dictionary. Whichever caller sets the lock-free flag first adds up all entries and
 * passes the sum to the callback; callers that arrive meanwhile skip reporting and get false.
 */
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace TalraRo.AzureXplorer.Services.BlobService
{
	class _ParallelState
	{
		private int m_reportProgressState;

		public ConcurrentDictionary<int, long> ProgressState { get; private set; }

		public Func<long, bool> ProgressCallback { get; private set; }

		public _ParallelState(int noOfChunks, Func<long, bool> progressCallback)
		{
			// Every index from 0 to noOfChunks-1 starts at zero, so sums include chunks that have
			// not reported yet; for example, 4 chunks give keys 0 to 3.
			ProgressState = new ConcurrentDictionary<int, long>(Enumerable.Range(0, noOfChunks).Select(x => new KeyValuePair<int, long>(x, 0)));
			ProgressCallback = progressCallback;
		}

		public bool SetProgress(int index, long bytesCopied)
		{
			// This overwrites the entry rather than adding to it, so callers must pass the chunk's
			// running total, not a delta.
			ProgressState[index] = bytesCopied;
			return TryReportProgress();
		}

		public bool TryReportProgress()
		{
			if (Interlocked.CompareExchange(ref m_reportProgressState, 1, 0) == 0)
			{
				try
				{
					long result = 0;
					foreach (var pair in ProgressState)
					{
						result += pair.Value;
					}

					return ProgressCallback(result);
				}
				finally
				{
					Interlocked.Exchange(ref m_reportProgressState, 0);
				}
			}

			return false;
		}
	}
}
