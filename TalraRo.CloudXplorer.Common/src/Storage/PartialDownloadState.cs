using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TalraRo.CloudXplorer.Common.Storage
{
	/// <summary>
	/// The blocks of a download already written, kept beside a target file (name + ".partial") so
	/// an interrupted download of the same version (ETag) resumes; other targets keep it in memory.
	/// </summary>
	public class PartialDownloadState : IDisposable
	{
		private readonly HashSet<int> done = new HashSet<int>();
		private readonly string path;
		private StreamWriter writer;

		private PartialDownloadState(string path, string etag)
		{
			this.path = path;
			if (path == null)
			{
				return;
			}
			if (File.Exists(path))
			{
				var lines = File.ReadAllLines(path);
				if (lines.Length > 0 && lines[0] == (etag ?? string.Empty))
				{
					done.UnionWith(lines.Skip(1).Where(l => int.TryParse(l, out _)).Select(int.Parse));
				}
			}
			writer = new StreamWriter(path, false);
			writer.WriteLine(etag ?? string.Empty);
			foreach (var index in done)
			{
				writer.WriteLine(index);
			}
			writer.Flush();
		}

		public static PartialDownloadState Create(Stream target, string etag = null)
		{
			return new PartialDownloadState(target is FileStream file ? file.Name + ".partial" : null, etag);
		}

		public bool HasIndex(int index)
		{
			lock (done)
			{
				return done.Contains(index);
			}
		}

		public void WriteIndex(int index)
		{
			lock (done)
			{
				done.Add(index);
				writer?.WriteLine(index);
				writer?.Flush();
			}
		}

		/// <summary>The download finished: the state is dropped.</summary>
		public void Complete()
		{
			Delete();
		}

		/// <summary>The download cannot resume (the object is gone): the state is dropped.</summary>
		public void Abort()
		{
			Delete();
		}

		/// <summary>Closes the state, which stays for a later resume unless completed or aborted.</summary>
		public void Dispose()
		{
			lock (done)
			{
				writer?.Dispose();
				writer = null;
			}
		}

		private void Delete()
		{
			Dispose();
			if (path != null && File.Exists(path))
			{
				File.Delete(path);
			}
		}
	}
}
