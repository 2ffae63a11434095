using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using TalraRo.CloudXplorer.BackBlaze;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Backblaze B2 plug-in's jobs against the B2 stand-in (the App.config's BackBlazeAuthorizeUrl,
	/// 127.0.0.1:10205), through the plug-in as the program's MEF container finds it, on a WinForms thread.
	/// </summary>
	[Collection("IoC")]
	public class BackBlazeTests
	{
		private static readonly TalraRo.Stubs.B2Server.B2Server Server = StartServer();

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly string accountId = "acc" + Guid.NewGuid().ToString("N");
		private readonly string bucket = "t" + Guid.NewGuid().ToString("N");

		private static TalraRo.Stubs.B2Server.B2Server StartServer()
		{
			var server = new TalraRo.Stubs.B2Server.B2Server("127.0.0.1:10205", Path.Combine(Path.GetTempPath(), "b2-" + Guid.NewGuid().ToString("N")));
			server.Start();
			return server;
		}

		public BackBlazeTests()
		{
			GC.KeepAlive(Server);
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(new MefDependencyResolver());

			var type = StorageAccountType.BackBlaze;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(accountId, "key", true);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
			manager = IoC.Resolve<IStorageManager>(type);
			Call("b2_create_bucket", new JObject { ["accountId"] = accountId, ["bucketName"] = bucket, ["bucketType"] = "allPrivate" });
		}

		/// <summary>A B2 call made straight to the stand-in, to set up and check.</summary>
		private JObject Call(string call, JObject body)
		{
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(accountId + ":key"));
				var session = JObject.Parse(client.DownloadString(Server.BaseUrl + TalraRo.Stubs.B2Server.B2Server.AuthorizePath));
				client.Headers[HttpRequestHeader.Authorization] = (string)session["authorizationToken"];
				return JObject.Parse(client.UploadString(Server.BaseUrl + "/b2api/v1/" + call, body.ToString()));
			}
		}

		/// <summary>Every stored version's name, in order.</summary>
		private string[] Versions()
		{
			var id = (string)Call("b2_list_buckets", new JObject { ["accountId"] = accountId })["buckets"].Single(x => (string)x["bucketName"] == bucket)["bucketId"];
			return Call("b2_list_file_versions", new JObject { ["bucketId"] = id, ["maxFileCount"] = 1000 })["files"].Select(x => (string)x["fileName"]).ToArray();
		}

		private static void RunUi(Func<HandleRef, Task> job)
		{
			UiThread.Run(job);
		}

		/// <summary>Acts on the first visible form that matches, once it shows.</summary>
		private static void Answer(Func<Form, bool> match, Action<Form> act)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
				if (form != null)
				{
					timer.Stop();
					act(form);
				}
			};
			timer.Start();
		}

		private static void AnswerYes()
		{
			Answer(f => Find<Button>(f, null) != null, f => Find<Button>(f, null).PerformClick());
		}

		/// <summary>A control by name, or (name null) the form's "Yes" button.</summary>
		private static T Find<T>(Form form, string name) where T : Control
		{
			return name == null
				? All(form).OfType<T>().FirstOrDefault(x => x.Text == "Yes")
				: (T)form.Controls.Find(name, true).Single();
		}

		private static System.Collections.Generic.IEnumerable<Control> All(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		private static async Task Until(Func<Task<bool>> condition)
		{
			for (int i = 0; i < 200 && !await condition(); i++)
			{
				await Task.Delay(50);
			}
			Assert.True(await condition());
		}

		private ICloudItem Bucket
		{
			get { return manager.GetChild(account, bucket); }
		}

		private ICloudItem Item(ICloudItem parent, string name)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single(x => x.Name == name);
		}

		private string Upload(ICloudItem target, string name, string text)
		{
			var dir = Path.Combine(Path.GetTempPath(), "b2up-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var file = Path.Combine(dir, name);
			File.WriteAllText(file, text);
			RunUi(owner => manager.UploadAsync(owner, new[] { file }, target, UploadBehavior.None));
			return file;
		}

		private string Read(ICloudItem item)
		{
			using (var stream = new MemoryStream())
			{
				manager.DownloadBlobAsync((ICloudBlobItem)item, stream, null).Wait();
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		[Fact]
		public void PublicBucketIsCreatedAndListed()
		{
			var name = bucket.Substring(0, 20) + "pub";
			RunUi(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewBucketForm", f =>
				{
					Find<TextBox>(f, "textBox").Text = name;
					Find<ComboBox>(f, "accessComboBox").SelectedIndex = 1;
					Find<Button>(f, "okButton").PerformClick();
				});
				manager.CreateNewContainer(owner, account);
				await Until(async () => (await manager.ListAsync(owner, account, ListBehavior.None, CancellationToken.None)).Any(x => x.Name == name));
			});
			Assert.True(((BucketItem)manager.GetChild(account, name)).Bucket.Properties.IsPublic);
		}

		[Fact]
		public void NewFolderIsCreatedAndListed()
		{
			RunUi(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewFolderForm", f => { Find<TextBox>(f, "textBox").Text = "docs"; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, Bucket);
				await Until(async () => (await manager.ListAsync(owner, Bucket, ListBehavior.Folders | ListBehavior.SkipPlaceholders, CancellationToken.None)).OfType<FolderItem>().Any(x => x.Name == "docs"));
			});
			Assert.Equal(new[] { "docs/.bzEmpty" }, Versions());
		}

		[Fact]
		public void UploadedFolderIsListedAndDownloaded()
		{
			var dir = Path.Combine(Path.GetTempPath(), "b2dir-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "sub", "a.txt"), "deep");
			RunUi(owner => manager.UploadAsync(owner, new[] { dir }, Bucket, UploadBehavior.None));
			var folder = Item(Bucket, Path.GetFileName(dir));
			Assert.Equal("deep", Read(Item(Item(folder, "sub"), "a.txt")));

			var target = Path.Combine(Path.GetTempPath(), "b2down-" + Guid.NewGuid().ToString("N"));
			RunUi(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { folder }, target, DownloadBehavior.None, null)));
			Assert.Equal("deep", File.ReadAllText(Path.Combine(target, Path.GetFileName(dir), "sub", "a.txt")));
		}

		[Fact]
		public void FileIsCopiedAndRenamed()
		{
			Upload(Bucket, "x.txt", "copy me");
			Upload(Bucket, "y.txt", "rename me");
			var x = Item(Bucket, "x.txt");
			var y = Item(Bucket, "y.txt");
			RunUi(async owner =>
			{
				await manager.CopyAsync(owner, new[] { x }, manager.GetChild(Bucket, "dest/"));
				await manager.RenameAsync(owner, y, "z.txt");
			});
			Assert.Equal(new[] { "dest/x.txt", "x.txt", "z.txt" }, Versions());
			Assert.Equal("rename me", Read(Item(Bucket, "z.txt")));
		}

		[Fact]
		public void FilesFoldersAndBucketAreDeleted()
		{
			Upload(Bucket, "gone.txt", "1");
			Upload(manager.GetChild(Bucket, "f/"), "gone.txt", "2");
			var items = new[] { Item(Bucket, "gone.txt"), Item(Bucket, "f") };
			RunUi(async owner => { AnswerYes(); await manager.DeleteAsync(owner, items, false, false); });
			Assert.Empty(Versions());
			RunUi(async owner => { AnswerYes(); await manager.DeleteAsync(owner, new[] { Bucket }, false, false); });
			Assert.Null(manager.GetChild(account, bucket));
		}

		[Fact]
		public void OlderVersionIsListedAndDeleted()
		{
			Upload(Bucket, "v.txt", "first");
			Upload(Bucket, "v.txt", "second");
			var file = Item(Bucket, "v.txt");
			RunUi(async owner =>
			{
				Form properties = null;
				Answer(f => f.GetType().Name == "FilePropertiesForm", f => properties = f);
				manager.ShowProperties(owner, new[] { file });
				await Until(() => Task.FromResult(properties != null));
				var tabs = Find<TabControl>(properties, "tabControl");
				tabs.SelectedIndex = 1;
				var list = Find<ListView>(properties, "versionsListView");
				await Until(() => Task.FromResult(list.Items.Count == 1 && list.Enabled));
				list.Items[0].Selected = true;
				AnswerYes();
				Find<Button>(properties, "deleteVersionButton").PerformClick();
				await Until(() => Task.FromResult(list.Items.Count == 0));
				properties.Close();
			});
			Assert.Equal(new[] { "v.txt" }, Versions());
			Assert.Equal("second", Read(Item(Bucket, "v.txt")));
		}

		[Fact]
		public void BucketPropertiesShowTypeAndTotalSize()
		{
			Upload(Bucket, "s.txt", "12345");
			Upload(Bucket, "s.txt", "123");
			RunUi(async owner =>
			{
				Form properties = null;
				Answer(f => f.GetType().Name == "BucketPropertiesForm", f => properties = f);
				manager.ShowProperties(owner, new[] { Bucket });
				await Until(() => Task.FromResult(properties != null));
				await Until(() => Task.FromResult(Find<TextBox>(properties, "sizeTextBox").Text == FormatHelper.FormatSizeEx(8)));
				Assert.Equal("Private", Find<TextBox>(properties, "accessTextBox").Text);
				properties.Close();
			});
		}

		[Fact]
		public void AccountIsEnteredAndSignsIn()
		{
			StorageAccount created = null;
			RunUi(owner =>
			{
				Answer(f => f.GetType().Name == "AccountDetailsForm", f =>
				{
					Find<TextBox>(f, "accNameTextBox").Text = accountId;
					Find<TextBox>(f, "accKeyTextBox").Text = "key";
					Find<TextBox>(f, "displayNameTextBox").Text = "Mine";
					Find<Button>(f, "okButton").PerformClick();
				});
				created = IoC.Resolve<IStorageAccountManager>(StorageAccountType.BackBlaze).ShowProperties(new Win32Window(owner.Handle), null);
				return Task.FromResult(0);
			});
			Assert.Equal(StorageAccountType.BackBlaze, created.Type);
			Assert.Equal("Mine", created.AccountInfo.DisplayName);
			var item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.BackBlaze).CreateAccountItem(created);
			Assert.Contains(bucket, manager.ListAsync(new HandleRef(), item, ListBehavior.None, CancellationToken.None).Result.Select(x => x.Name));
		}

		[Fact]
		public void FolderFavouriteIsSavedAndRestored()
		{
			if (IoC.Resolve<IAccountManager>().Accounts == null)
			{
				((AccountManager)IoC.Resolve<IAccountManager>()).Load();
			}
			var accounts = IoC.Resolve<IAccountManager>().Accounts;
			accounts.Add((StorageAccount)account.StorageAccount);
			try
			{
				var persistence = IoC.Resolve<IPersistenceManager>(StorageAccountType.BackBlaze);
				var xml = new StringBuilder();
				using (var writer = System.Xml.XmlWriter.Create(xml, new System.Xml.XmlWriterSettings { OmitXmlDeclaration = true }))
				{
					writer.WriteStartElement("Favorite");
					persistence.Persist(writer, new[] { manager.GetChild(Bucket, "a/b/") });
					writer.WriteEndElement();
				}
				var doc = new System.Xml.XmlDocument();
				doc.LoadXml(xml.ToString());
				var folder = Assert.IsType<FolderItem>(persistence.UnPersist(doc.DocumentElement).Single());
				Assert.Equal("a/b/", folder.Prefix);
				Assert.Equal(bucket, folder.Folder.Bucket.Name);
			}
			finally
			{
				accounts.Remove((StorageAccount)account.StorageAccount);
			}
		}
	}
}
