using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Newtonsoft.Json.Linq;
using TalraRo.CloudXplorer.Azure.DataLake;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Azure Data Lake plug-in's jobs against the WebHDFS stand-in (the App.config's DataLakeEndpoint and
	/// DataLakeLoginUrl, 127.0.0.1:10098), through the plug-in as the program's MEF container finds it. Each account
	/// signs in with tokens in the auth-file form, already expired, so its first request refreshes them at the stand-in.
	/// </summary>
	[Collection("IoC")]
	public class DataLakeTests
	{
		private const string Tenant = "tenant1";
		private static readonly TalraRo.Stubs.DataLakeServer.DataLakeServer Server = StartServer();

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly string store;

		private static TalraRo.Stubs.DataLakeServer.DataLakeServer StartServer()
		{
			var server = new TalraRo.Stubs.DataLakeServer.DataLakeServer("127.0.0.1:10098", Path.Combine(Path.GetTempPath(), "adl-" + Guid.NewGuid().ToString("N")));
			server.Start();
			return server;
		}

		public DataLakeTests()
		{
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(new MefDependencyResolver());
			IoC.Resolve<SettingsManager>().LoadSettings();

			var type = StorageAccountType.AzureDataLake;
			store = "adl" + Guid.NewGuid().ToString("N").Substring(0, 12);
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(store, null, true);
			info.AdditionalInfo = Tenant;
			var storageAccount = new StorageAccount(info, type);
			var accounts = IoC.Resolve<IAccountManager>();
			if (accounts.Accounts == null)
			{
				accounts.GetType().GetMethod("Load", Type.EmptyTypes).Invoke(accounts, null); // as the program does at its start
			}
			accounts.Accounts.Add(storageAccount);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(storageAccount);
			manager = IoC.Resolve<IStorageManager>(type);
			SignIn();
		}

		/// <summary>A code from the stand-in's sign-in, redeemed for tokens, handed to the plug-in's AuthManager as the auth file holds them.</summary>
		private void SignIn()
		{
			var authorize = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + "/" + Tenant + "/oauth2/authorize?client_id=test&response_type=code&redirect_uri=" + Uri.EscapeDataString("http://localhost/cb"));
			authorize.AllowAutoRedirect = false;
			string code;
			using (var response = authorize.GetResponse())
			{
				code = response.Headers["Location"].Split(new[] { "code=" }, StringSplitOptions.None)[1];
			}
			JObject tokens;
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				tokens = JObject.Parse(client.UploadString(Server.BaseUrl + "/" + Tenant + "/oauth2/token", "grant_type=authorization_code&client_id=test&code=" + code));
			}
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"AzureDataLake\"><Context AccountName=\"{0}\" SubscriptionId=\"{1}\"><AccessToken>{2}</AccessToken><RefreshToken>{3}</RefreshToken><Expires>{4}</Expires><Tenant>{1}</Tenant><TokenType>Bearer</TokenType></Context></Contexts>",
				store, Tenant, protect("expired"), protect((string)tokens["refresh_token"]), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(StorageAccountType.AzureDataLake).UnPersist(doc.DocumentElement);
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

		private static T Find<T>(Control form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		private static async Task Until(Func<Task<bool>> condition)
		{
			for (int i = 0; i < 200 && !await condition(); i++)
			{
				await Task.Delay(50);
			}
			Assert.True(await condition());
		}

		private string[] Names(ICloudItem parent)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Select(x => x.Name).OrderBy(x => x).ToArray();
		}

		private ICloudItem Item(ICloudItem parent, string name)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single(x => x.Name == name);
		}

		[Fact]
		public void LargeFolderIsUploadedInChunksAndDownloadedInRanges()
		{
			var dir = Path.Combine(Path.GetTempPath(), "adlup-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			var data = new byte[9 * 1024 * 1024 + 17];
			new Random(1).NextBytes(data);
			File.WriteAllBytes(Path.Combine(dir, "sub", "big.bin"), data);
			File.WriteAllText(Path.Combine(dir, "small.txt"), "small");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None));

			// The chunks' temporary folder is gone once MSCONCAT joined them.
			Assert.Equal(new[] { Path.GetFileName(dir) }, Names(account));
			var folder = Item(account, Path.GetFileName(dir));
			Assert.Equal(new[] { "small.txt", "sub" }, Names(folder));
			Assert.Equal(data.Length, Item(Item(folder, "sub"), "big.bin").Size);

			var target = Path.Combine(Path.GetTempPath(), "adldown-" + Guid.NewGuid().ToString("N"));
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { folder }, target, DownloadBehavior.None, null)));
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(target, Path.GetFileName(dir), "sub", "big.bin")));
			Assert.Equal("small", File.ReadAllText(Path.Combine(target, Path.GetFileName(dir), "small.txt")));
		}

		[Fact]
		public void LeftoverDownloadFileIsCut()
		{
			var dir = Path.Combine(Path.GetTempPath(), "adll-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "s.txt"), "short");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { Path.Combine(dir, "s.txt") }, account, UploadBehavior.None));
			var file = Item(account, "s.txt");
			var target = Path.Combine(dir, "down");
			Directory.CreateDirectory(target);
			File.WriteAllText(Path.Combine(target, "s.txt.download"), "a much longer leftover");
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { file }, target, DownloadBehavior.None, null)));
			Assert.Equal("short", File.ReadAllText(Path.Combine(target, "s.txt")));
		}

		[Fact]
		public void FailedUploadIsReported()
		{
			var dir = Path.Combine(Path.GetTempPath(), "adlf-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "folder", "clash"));
			File.WriteAllText(Path.Combine(dir, "folder", "clash", "a.txt"), "a");
			File.WriteAllText(Path.Combine(dir, "clash"), "a file where a folder is");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { Path.Combine(dir, "folder", "clash") }, account, UploadBehavior.None));
			string texts = null;
			UiThread.Run(async owner =>
			{
				Answer(f => All(f).OfType<Button>().Any(x => x.Text == "OK"), f => { texts = string.Join("\n", All(f).OfType<Label>().Select(x => x.Text)); All(f).OfType<Button>().First(x => x.Text == "OK").PerformClick(); });
				await manager.UploadAsync(owner, new[] { Path.Combine(dir, "clash") }, account, UploadBehavior.ForceOverwrite);
			});
			Assert.NotNull(texts);
		}

		[Fact]
		public void NewFolderIsCreatedRenamedAndDeleted()
		{
			UiThread.Run(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewFolderForm", f => { Find<TextBox>(f, "textBox").Text = "docs"; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, account);
				await Until(async () => (await manager.ListAsync(owner, account, ListBehavior.Folders, CancellationToken.None)).Any(x => x.Name == "docs"));
				var docs = (await manager.ListAsync(owner, account, ListBehavior.None, CancellationToken.None)).Single(x => x.Name == "docs");
				await manager.RenameAsync(owner, docs, "papers");
			});
			Assert.Equal(new[] { "papers" }, Names(account));

			var papers = Item(account, "papers");
			UiThread.Run(async owner =>
			{
				Answer(f => All(f).OfType<Button>().Any(x => x.Text == "Yes"), f => All(f).OfType<Button>().First(x => x.Text == "Yes").PerformClick());
				await manager.DeleteAsync(owner, new[] { papers }, false, false);
			});
			Assert.Empty(Names(account));
		}

		private static System.Collections.Generic.IEnumerable<Control> All(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		[Fact]
		public void FilePropertiesShowSize()
		{
			var dir = Path.Combine(Path.GetTempPath(), "adlp-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "p.txt"), "12345");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { Path.Combine(dir, "p.txt") }, account, UploadBehavior.None));
			var file = Item(account, "p.txt");
			UiThread.Run(async owner =>
			{
				Form properties = null;
				Answer(f => f.GetType().Name == "FilePropertiesForm", f => properties = f);
				manager.ShowProperties(owner, new[] { file });
				await Until(() => Task.FromResult(properties != null));
				Assert.Equal(FormatHelper.FormatSizeEx(5), Find<TextBox>(properties, "sizeTextBox").Text);
				Assert.Equal("p.txt", Find<TextBox>(properties, "nameTextBox").Text);
				properties.Close();
			});
		}

		[Fact]
		public void VhdFileIsMountedAndItsFileRead()
		{
			var dir = Path.Combine(Path.GetTempPath(), "adlv-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			var vhd = Path.Combine(dir, "disk.vhd");
			using (var stream = File.Create(vhd))
			using (var disk = DiscUtils.Vhd.Disk.InitializeDynamic(stream, DiscUtils.Streams.Ownership.None, 8 * 1024 * 1024))
			{
				DiscUtils.Partitions.BiosPartitionTable.Initialize(disk, DiscUtils.Partitions.WellKnownPartitionType.WindowsFat);
				using (var fat = DiscUtils.Fat.FatFileSystem.FormatPartition(disk, 0, "DATA"))
				using (var inner = fat.OpenFile("NOTE.TXT", FileMode.Create))
				{
					inner.Write(Encoding.ASCII.GetBytes("inside"), 0, 6);
				}
			}
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { vhd }, account, UploadBehavior.None));

			var mount = Item(account, "disk.vhd");
			Assert.IsAssignableFrom<IMountPoint>(mount);
			var note = Item(mount, "NOTE.TXT");
			using (var stream = new MemoryStream())
			{
				manager.DownloadBlobAsync((ICloudBlobItem)note, stream, null).Wait();
				Assert.Equal("inside", Encoding.ASCII.GetString(stream.ToArray()));
			}
		}

		[Fact]
		public void FavouriteFolderIsSavedAndRestored()
		{
			var persistence = IoC.Resolve<IPersistenceManager>(StorageAccountType.AzureDataLake);
			var folder = manager.GetChild(manager.GetChild(account, "a"), "b");
			var text = new StringBuilder();
			using (var writer = XmlWriter.Create(text, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
			{
				persistence.Persist(writer, new[] { folder });
			}
			var doc = new XmlDocument();
			doc.LoadXml("<Item>" + text + "</Item>");
			var restored = persistence.UnPersist(doc.DocumentElement).Single();
			Assert.Equal(folder, restored);
			Assert.Equal(account, restored.GetParent().GetParent());
		}
	}
}
