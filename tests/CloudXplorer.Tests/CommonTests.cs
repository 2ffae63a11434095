using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using Xunit;

namespace CloudXplorer.Tests
{
	// The IoC front is process-wide, so these tests run one after another.
	[Collection("IoC")]
	public class CommonTests
	{
		private static string AppDataFile(string name)
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TalraRo Software\CloudXplorer\" + name);
		}

		/// <summary>
		/// Writes the file for the duration of the test, putting back what was there, and loads the
		/// manager afresh from it, as at the program's start.
		/// </summary>
		private static void WithFile(Type manager, string path, string content, Action test)
		{
			var saved = File.Exists(path) ? File.ReadAllText(path) : null;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, content);
			try
			{
				// Load failures are logged through IoC, here to no log at all.
				TestResolver.Install();
				manager.TypeInitializer.Invoke(null, null);
				test();
			}
			finally
			{
				if (saved == null)
					File.Delete(path);
				else
					File.WriteAllText(path, saved);
			}
		}

		private static XDocument Load(string path)
		{
			using (var stream = File.OpenRead(path))
				return XDocument.Load(stream);
		}

		[Fact]
		public void ContentTypesComeFromTheUserTableThenTheSystemTable()
		{
			var path = AppDataFile("mimetypes.xml");
			WithFile(typeof(ContentTypeManager), path, "<Database><MIME><Extension>.foo</Extension><ContentType>application/x-foo</ContentType></MIME>"
				+ "<MIME><Extension>.bar</Extension><ContentType></ContentType></MIME></Database>", () =>
			{
				Assert.Equal("application/x-foo", ContentTypeManager.GetContentType("dir/a.FOO"));
				Assert.Equal("image/png", ContentTypeManager.GetContentType("a.png"));
				Assert.Equal("application/octet-stream", ContentTypeManager.GetContentType("a.bar"));
				Assert.Equal("application/octet-stream", ContentTypeManager.GetContentType("README"));

				ContentTypeManager.Assign(new[] { Tuple.Create(".png", "image/x-custom") });
				ContentTypeManager.Save();
				Assert.Equal("image/x-custom", ContentTypeManager.GetContentType("a.png"));
				Assert.Equal("application/octet-stream", ContentTypeManager.GetContentType("a.foo"));
				var saved = Load(path).Root.Elements("MIME").Single();
				Assert.Equal(".png", saved.Element("Extension").Value);
				Assert.Equal("image/x-custom", saved.Element("ContentType").Value);
			});
		}

		[Fact]
		public void CacheControlComesFromTheUserTableOnly()
		{
			var path = AppDataFile("cachecontrol.xml");
			WithFile(typeof(CacheControlManager), path, "<Database><CACHE><Extension>.jpg</Extension><CacheControl>public, max-age=3600</CacheControl></CACHE></Database>", () =>
			{
				Assert.Equal("public, max-age=3600", CacheControlManager.GetCacheControl("photo.JPG"));
				Assert.Null(CacheControlManager.GetCacheControl("photo.png"));
				Assert.Null(CacheControlManager.GetCacheControl("photo"));
				Assert.Throws<ArgumentNullException>(() => CacheControlManager.GetCacheControl(""));

				CacheControlManager.Assign(new[] { Tuple.Create(".css", "no-cache") });
				CacheControlManager.Save();
				Assert.Null(CacheControlManager.GetCacheControl("photo.jpg"));
				Assert.Equal("no-cache", Load(path).Root.Element("CACHE").Element("CacheControl").Value);
			});
		}

		[Fact]
		public void CacheGoesThroughTheResolvedCacheAndSwallowsFailures()
		{
			var cache = new DictionaryCache();
			TestResolver.Install(cache);
			Cache.Set("key", 42, TimeSpan.FromMinutes(1));
			Assert.True(Cache.Contains("key"));
			Assert.True(Cache.TryGet("key", out int value));
			Assert.Equal(42, value);
			Cache.RemoveWithPrefix("ke");
			Assert.False(Cache.Contains("key"));

			// Without any cache registered, reads are misses and writes are dropped.
			TestResolver.Install();
			Cache.Set("key", 1, TimeSpan.FromMinutes(1));
			Assert.False(Cache.Contains("key"));
			Assert.Equal(0, Cache.Get<int>("key"));
			Assert.False(Cache.TryGet("key", out value));
		}

		[Fact]
		public void NotificationsReachEveryInstalledNotifierWithMountPointsResolved()
		{
			var archive = new Item("a.zip");
			var mountPoint = new MountPointItem("a.zip");
			TestResolver.Install(new ZipFactory(archive, mountPoint));
			var first = new ChangeNotifier();
			var second = new ChangeNotifier();
			var received = new List<Tuple<ChangeNotifier, NotificationEventArgs>>();
			first.Received += (s, e) => received.Add(Tuple.Create(first, e));
			second.Received += (s, e) => received.Add(Tuple.Create(second, e));
			first.Install();
			second.Install();
			try
			{
				var plain = new Item("b.txt");
				NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, plain);
				Assert.Equal(new[] { first, second }, received.Select(r => r.Item1));
				Assert.All(received, r => Assert.Same(plain, r.Item2.Item1));
				Assert.All(received, r => Assert.Null(r.Item2.Item2));

				// An archive is handed on as its mount point; with two items only the second is.
				received.Clear();
				second.Uninstall();
				NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, archive, archive);
				var single = Assert.Single(received);
				Assert.Same(first, single.Item1);
				Assert.Same(archive, single.Item2.Item1);
				Assert.Same(mountPoint, single.Item2.Item2);
				Assert.Equal(NotificationEvent.ItemReplaced, single.Item2.Event);
			}
			finally
			{
				first.Uninstall();
				second.Uninstall();
			}
		}

		private class DictionaryCache : ICache
		{
			private readonly Dictionary<string, object> items = new Dictionary<string, object>();
			public void Initialize() { }
			public bool Contains(string key) => items.ContainsKey(key);
			public T Get<T>(string key) => (T)items[key];
			public bool TryGet<T>(string key, out T value)
			{
				var found = items.TryGetValue(key, out var v);
				value = found ? (T)v : default(T);
				return found;
			}
			public void Set<T>(string key, T value, TimeSpan slidingExpiration) => items[key] = value;
			public void Remove(string key) => items.Remove(key);
			public void RemoveWithPrefix(string prefix)
			{
				foreach (var key in items.Keys.Where(k => k.StartsWith(prefix)).ToList())
					items.Remove(key);
			}
			public void Clear() => items.Clear();
		}

		private class Item : ICloudItem
		{
			public Item(string name) { Name = name; }
			public IStorageAccount StorageAccount => null;
			public string Name { get; }
			public string Type => "File";
			public long? Size => 0;
			public DateTime? LastModifiedUtc => null;
			public bool IsGhost => false;
			public bool IsLink => false;
			public ICloudItem GetParent() => null;
		}

		private class MountPointItem : Item, IMountPoint
		{
			public MountPointItem(string name) : base(name) { }
			public bool IsReadOnly => true;
			public bool CanExtract => true;
			public bool IsCacheable => false;
			public Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token) => null;
			public ICloudItem GetParent(ICloudItem item) => null;
			public Task DownloadAsync(IMountItem item, Stream stream) => null;
		}

		private class ZipFactory : IMountPointFactory
		{
			private readonly ICloudItem archive;
			private readonly IMountPoint mountPoint;
			public ZipFactory(ICloudItem archive, IMountPoint mountPoint) { this.archive = archive; this.mountPoint = mountPoint; }
			public bool IsMountPoint(ICloudItem item) => item == archive;
			public IMountPoint CreateMountPoint(ICloudItem item) => mountPoint;
		}

		[Fact]
		public void ProgressWindowNamesItsActionInWords()
		{
			UiThread.Run(owner =>
			{
				using (var dialog = new TalraRo.CloudXplorer.Common.UI.OperationsProgressDialog { Action = TalraRo.CloudXplorer.Common.Interop.OperationAction.ApplyingAttributes })
				{
					Assert.Equal("Applying attributes", ((System.Windows.Forms.Form)dialog.Handle).Text);
				}
				return Task.FromResult(0);
			});
		}
	}
}
