using System;
using System.Collections.Generic;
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
	/// The Cloud Drive plug-in's jobs against the node-API stand-in (the App.config's CloudDriveEndpointUrl and
	/// CloudDriveTokenUrl, 127.0.0.1:10109), through the plug-in as the program's MEF container finds it. Each account
	/// gets tokens in the auth-file form, already expired, so its first request refreshes them at the stand-in.
	/// </summary>
	[Collection("IoC")]
	public class CloudDriveTests
	{
		private static readonly TalraRo.Stubs.CloudDriveServer.CloudDriveServer Server = StartServer();

		private readonly IStorageManager manager;
		private readonly ICloudItem account;

		private static TalraRo.Stubs.CloudDriveServer.CloudDriveServer StartServer()
		{
			var server = new TalraRo.Stubs.CloudDriveServer.CloudDriveServer("127.0.0.1:10109", Path.Combine(Path.GetTempPath(), "cd-" + Guid.NewGuid().ToString("N")));
			server.Start();
			return server;
		}

		public CloudDriveTests()
		{
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(new MefDependencyResolver());
			// The program reads its settings at start; the transfer parallelism comes from them.
			var preferences = IoC.Resolve<IPreferenceManager>();
			preferences.GetType().GetMethod("LoadSettings").Invoke(preferences, null);

			var type = StorageAccountType.CloudDrive;
			var name = Guid.NewGuid().ToString();
			var storageAccount = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(name, null, true), type);
			var accounts = IoC.Resolve<IAccountManager>();
			if (accounts.Accounts == null)
			{
				accounts.GetType().GetMethod("Load", Type.EmptyTypes).Invoke(accounts, null); // as the program does at its start
			}
			accounts.Accounts.Add(storageAccount);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(storageAccount);
			manager = IoC.Resolve<IStorageManager>(type);
			SignIn(name);
		}

		/// <summary>A code from the stand-in's sign-in, redeemed for tokens, handed to the plug-in's AuthManager as the auth file holds them.</summary>
		private static void SignIn(string name, string refresh = null)
		{
			var authorize = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + "/ap/oa?client_id=YOUR_CLIENT_ID&scope=clouddrive%3Aread_all&response_type=code&redirect_uri=https%3A%2F%2Flocalhost");
			authorize.AllowAutoRedirect = false;
			string code;
			using (var response = authorize.GetResponse())
			{
				code = response.Headers["Location"].Split(new[] { "code=" }, StringSplitOptions.None)[1].Split('&')[0];
			}
			JObject tokens;
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				tokens = JObject.Parse(client.UploadString(Server.BaseUrl + "/auth/o2/token", "grant_type=authorization_code&client_id=YOUR_CLIENT_ID&client_secret=YOUR_CLIENT_SECRET&redirect_uri=https%3A%2F%2Flocalhost&code=" + code));
			}
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"CloudDrive\"><Context AccountName=\"{0}\"><AccessToken>{1}</AccessToken><RefreshToken>{2}</RefreshToken><Expires>{3}</Expires></Context></Contexts>",
				name, protect("expired"), protect(refresh ?? (string)tokens["refresh_token"]), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(StorageAccountType.CloudDrive).UnPersist(doc.DocumentElement);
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

		private static IEnumerable<Control> All(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		private static void Yes()
		{
			Answer(f => All(f).OfType<Button>().Any(x => x.Text == "Yes"), f => All(f).OfType<Button>().First(x => x.Text == "Yes").PerformClick());
		}

		private ICloudItem[] List(ICloudItem parent)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.None, CancellationToken.None).Result.OrderBy(x => x.Name).ToArray();
		}

		private string[] Names(ICloudItem parent)
		{
			return List(parent).Select(x => x.Name).ToArray();
		}

		private ICloudItem Item(ICloudItem parent, string name)
		{
			return List(parent).Single(x => x.Name == name);
		}

		[Fact]
		public void FolderIsUploadedAndDownloadedInParallelRanges()
		{
			var dir = Path.Combine(Path.GetTempPath(), "cdup-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			var data = new byte[9 * 1024 * 1024 + 17];
			new Random(1).NextBytes(data);
			File.WriteAllBytes(Path.Combine(dir, "sub", "big.bin"), data);
			File.WriteAllText(Path.Combine(dir, "small.txt"), "small");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None, null));

			var folder = Item(account, Path.GetFileName(dir));
			Assert.Equal(new[] { "small.txt", "sub" }, Names(folder));
			Assert.Equal(data.Length, Item(Item(folder, "sub"), "big.bin").Size);

			var target = Path.Combine(Path.GetTempPath(), "cddown-" + Guid.NewGuid().ToString("N"));
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { folder }, target, DownloadBehavior.None, null)));
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(target, Path.GetFileName(dir), "sub", "big.bin")));
			Assert.Equal("small", File.ReadAllText(Path.Combine(target, Path.GetFileName(dir), "small.txt")));
		}

		[Fact]
		public void DownloadReplacesALongerLeftoverPartialFile()
		{
			var file = Path.Combine(Path.GetTempPath(), "cdleft-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "fresh");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { file }, account, UploadBehavior.None, null));

			// An earlier download that failed left its partial file behind.
			var target = Path.Combine(Path.GetTempPath(), "cdleftdown-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			File.WriteAllText(Path.Combine(target, Path.GetFileName(file) + ".download"), "stale and longer content");
			var item = Item(account, Path.GetFileName(file));
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { item }, target, DownloadBehavior.None, null)));
			Assert.Equal("fresh", File.ReadAllText(Path.Combine(target, Path.GetFileName(file))));
		}

		[Fact]
		public void NewFolderIsRenamedFilledByMoveAndTrashed()
		{
			var file = Path.Combine(Path.GetTempPath(), "cdnote-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "note");
			var okAtStart = true;
			UiThread.Run(async owner =>
			{
				await manager.UploadAsync(owner, new[] { file }, account, UploadBehavior.None, null);
				Answer(f => f.GetType().Name == "CreateNewFolderForm", f => { okAtStart = All(f).OfType<Button>().First(x => x.Name == "okButton").Enabled; All(f).OfType<TextBox>().Single().Text = "docs"; All(f).OfType<Button>().First(x => x.Name == "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, account);
				for (int i = 0; i < 200 && !(await manager.ListAsync(owner, account, ListBehavior.None, CancellationToken.None)).Any(x => x.Name == "docs"); i++) await Task.Delay(50);
			});
			Assert.False(okAtStart);
			var docs = Item(account, "docs");
			UiThread.Run(owner => manager.RenameAsync(owner, docs, "papers"));
			var papers = Item(account, "papers");

			var data = new DataObject();
			data.SetData(typeof(ICloudItem[]), new[] { Item(account, Path.GetFileName(file)) });
			UiThread.Run(owner => manager.DropAsync(owner, data, DragDropEffects.Move, papers));
			Assert.Equal(new[] { "papers" }, Names(account));
			Assert.Equal(new[] { Path.GetFileName(file) }, Names(papers));

			UiThread.Run(async owner =>
			{
				Yes();
				await manager.DeleteAsync(owner, new[] { papers }, false, false);
			});
			Assert.Empty(Names(account));
		}

		[Fact]
		public void ZipFileIsMountedAsAFolder()
		{
			var zip = Path.Combine(Path.GetTempPath(), "cdzip-" + Guid.NewGuid().ToString("N") + ".zip");
			using (var archive = new Ionic.Zip.ZipFile())
			{
				archive.AddEntry("inner/readme.txt", Encoding.ASCII.GetBytes("zipped text"));
				archive.Save(zip);
			}
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { zip }, account, UploadBehavior.None, null));

			var mounted = Item(account, Path.GetFileName(zip));
			Assert.IsAssignableFrom<IMountPoint>(mounted);
			var inner = Item(mounted, "inner");
			var entry = (IMountItem)Item(inner, "readme.txt");
			using (var stream = new MemoryStream())
			{
				entry.DownloadAsync(stream).Wait();
				Assert.Equal("zipped text", Encoding.UTF8.GetString(stream.ToArray()));
			}
		}

		[Fact]
		public void FolderAndMountItemPropertiesCloseWithTheirButton()
		{
			var dir = Path.Combine(Path.GetTempPath(), "cdprop-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			using (var archive = new Ionic.Zip.ZipFile())
			{
				archive.AddEntry("inner/readme.txt", "zipped");
				archive.Save(Path.Combine(dir, "a.zip"));
			}
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None, null));
			var folder = Item(account, Path.GetFileName(dir));
			foreach (var shown in new[] { Tuple.Create(folder, "FolderPropertiesForm"), Tuple.Create(Item(Item(folder, "a.zip"), "inner"), "MountItemPropertiesForm") })
			{
				Form form = null;
				UiThread.Run(async owner =>
				{
					manager.ShowProperties(owner, new[] { shown.Item1 });
					for (int i = 0; i < 100 && (form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == shown.Item2)) == null; i++) await Task.Delay(50);
					All(form).OfType<Button>().Single().PerformClick();
				});
				Assert.True(form.IsDisposed);
			}
		}

		[Fact]
		public void RefusedTokenRefreshFailsAndTheNextCallSignsInAgain()
		{
			var type = StorageAccountType.CloudDrive;
			var name = Guid.NewGuid().ToString();
			var refused = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(name, null, true), type);
			IoC.Resolve<IAccountManager>().Accounts.Add(refused);
			SignIn(name, "refused");
			var item = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(refused);
			UiThread.Run(owner => Task.CompletedTask); // the program's main window, which signs in
			Assert.ThrowsAny<Exception>(() => List(item));

			// Not left waiting on the refused tokens: the next call goes on to the sign-in window (which fails at once
			// under Mono, whose browser has no ActiveX).
			var again = manager.ListAsync(new HandleRef(), item, ListBehavior.None, CancellationToken.None);
			Assert.True(again.ContinueWith(x => x.IsFaulted).Wait(TimeSpan.FromSeconds(30)));
		}
	}
}
