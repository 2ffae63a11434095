/*
 * Runs an async or synchronous body over every item, splitting the source into dop partitions that
 * each run one item at a time on a pool task, so at most dop bodies run at once. The returned task
 * completes when all partitions finish, and it faults if any body throws. A body that throws also
 * ends the rest of its own partition.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.Common
{
	public static class ParallelHelper
	{
		/// <summary>
		/// Http://blogs.msdn.com/b/pfxteam/archive/2012/03/05/10278165.aspx
		/// </summary>
		public static Task ForEachAsync<T>(IEnumerable<T> source, int dop, Func<T, Task> body, CancellationToken token = default)
		{
			return Task.WhenAll(
				from partition in Partitioner.Create(source).GetPartitions(dop)
				select Task.Run(async delegate
					{
						using (partition)
						{
							// Partitions draw from one shared source, so a partition that finishes
							// its items quickly takes more of them.
							while (partition.MoveNext())
							{
								await body(partition.Current);
							}
						}
					}, token));
		}

		/// <summary>
		/// Http://blogs.msdn.com/b/pfxteam/archive/2012/03/05/10278165.aspx
		/// </summary>
		public static Task ForEachAsync<T>(IEnumerable<T> source, int dop, Action<T> body, CancellationToken token = default)
		{
			return Task.WhenAll(
				from partition in Partitioner.Create(source).GetPartitions(dop)
				select Task.Run(() =>
				{
					using (partition)
					{
						while (partition.MoveNext())
						{
							body(partition.Current);
						}
					}
				}, token));
		}
	}
}
