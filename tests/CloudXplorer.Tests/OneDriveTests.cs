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
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.OneDrive;
using TalraRo.CloudXplorer.UI;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The OneDrive plug-in's jobs against the OneDrive stand-in (the App.config's OneDriveEndpoint and
	/// OneDriveAuthEndpoint, 127.0.0.1:10113), through the plug-in as the program's MEF container finds it.
	/// Each test signs in as a new user with tokens the program persists (its auth file's form).
	/// </summary>
	[Collection("IoC")]
	public class OneDriveTests
	{
		private static readonly TalraRo.Stubs.OneDriveServer.OneDriveServer Server = StartServer();

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly string user = "u" + Guid.NewGuid().ToString("N");
		private readonly string accessToken;
		private readonly string local = Path.Combine(Path.GetTempPath(), "odup-" + Guid.NewGuid().ToString("N"));

		private static TalraRo.Stubs.OneDriveServer.OneDriveServer StartServer()
		{
			var server = new TalraRo.Stubs.OneDriveServer.OneDriveServer("127.0.0.1:10113", Path.Combine(Path.GetTempPath(), "od-" + Guid.NewGuid().ToString("N")));
			server.Start();
			return server;
		}

		public OneDriveTests()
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

			var type = StorageAccountType.OneDrive;
			var storageAccount = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(user, null, true), type);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(storageAccount);
			manager = IoC.Resolve<IStorageManager>(type);
			accessToken = SignIn(storageAccount, user);
		}

		/// <summary>
		/// Gets tokens from the stand-in's sign-in and hands them to the plug-in the way the program
		/// reads its auth file; the access token is given as expired, so the first call refreshes it.
		/// </summary>
		private static string SignIn(StorageAccount storageAccount, string name)
		{
			var tokens = Tokens(name);
			if (IoC.Resolve<IAccountManager>().Accounts == null) ((AccountManager)IoC.Resolve<IAccountManager>()).Load();
			IoC.Resolve<IAccountManager>().Accounts.Add(storageAccount);
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"OneDrive\"><Context AccountName=\"{0}\"><AccessToken>{1}</AccessToken><RefreshToken>{2}</RefreshToken><Expires>{3}</Expires></Context></Contexts>",
				name, protect((string)tokens["access_token"]), protect((string)tokens["refresh_token"]), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(StorageAccountType.OneDrive).UnPersist(doc.DocumentElement);
			return (string)tokens["access_token"];
		}

		private static JObject Tokens(string name)
		{
			var request = (HttpWebRequest)WebRequest.Create(Server.AuthUrl + "/oauth20_authorize.srf?client_id=t&response_type=code&redirect_uri=http%3A%2F%2F127.0.0.1%2Fcb&login_hint=" + name);
			request.AllowAutoRedirect = false;
			string code;
			using (var response = request.GetResponse()) code = response.Headers["Location"].Split('=').Last();
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				return JObject.Parse(client.UploadString(Server.AuthUrl + "/oauth20_token.srf", "grant_type=authorization_code&client_id=t&code=" + code));
			}
		}

		/// <summary>A drive call made straight to the stand-in, to set up and check.</summary>
		private static JObject Call(string token, string method, string path, string body = null)
		{
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.Authorization] = "bearer " + token;
				client.Headers[HttpRequestHeader.ContentType] = "application/json";
				return JObject.Parse(method == "GET" ? client.DownloadString(Server.ApiUrl + path) : client.UploadString(Server.ApiUrl + path, method, body ?? string.Empty));
			}
		}

		private string[] Names(string path)
		{
			return Call(accessToken, "GET", path)["value"].Select(x => (string)x["name"]).ToArray();
		}

		private void MakeFolder(string name)
		{
			Call(accessToken, "POST", "/drive/root/children", new JObject { ["name"] = name, ["folder"] = new JObject() }.ToString());
		}

		private static void Answer(Func<Form, bool> match, Action<Form> act)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && match(x));
				if (form != null) { timer.Stop(); act(form); }
			};
			timer.Start();
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		/// <summary>The form's "Yes" button, or null.</summary>
		private static Button Yes(Control control)
		{
			return control.Controls.OfType<Button>().FirstOrDefault(x => x.Text == "Yes") ?? control.Controls.Cast<Control>().Select(Yes).FirstOrDefault(x => x != null);
		}

		private static async Task Until(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++) await Task.Delay(50);
			Assert.True(condition());
		}

		private ICloudItem Item(ICloudItem parent, string name)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single(x => x.Name == name);
		}

		private void Upload(ICloudItem target, params string[] files)
		{
			UiThread.Run(owner => manager.UploadAsync(owner, files, target, UploadBehavior.None, null));
		}

		/// <summary>A file in the test's own folder (the files of one upload share their folder).</summary>
		private string LocalFile(string name, byte[] content)
		{
			Directory.CreateDirectory(local);
			File.WriteAllBytes(Path.Combine(local, name), content);
			return Path.Combine(local, name);
		}

		[Fact]
		public void SignedInAccountBrowsesItsDriveAndItemsSharedWithIt()
		{
			var other = "o" + Guid.NewGuid().ToString("N");
			var otherToken = (string)Tokens(other)["access_token"];
			var shared = Call(otherToken, "POST", "/drive/root/children", "{\"name\":\"team\",\"folder\":{}}");
			Call(otherToken, "PUT", "/drive/root:/team/plan.txt:/content", "shared text");
			Call(otherToken, "POST", "/drive/items/" + shared["id"] + "/invite", new JObject { ["recipients"] = new JArray(new JObject { ["email"] = user }) }.ToString());
			MakeFolder("mine");

			var root = manager.ListAsync(new HandleRef(), account, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.ToList();
			Assert.Equal(new[] { "mine", "team" }, root.Select(x => x.Name).OrderBy(x => x));
			var team = Assert.IsType<FolderItem>(root.Single(x => x.Name == "team"));
			Assert.True(team.IsLink);
			var plan = Item(team, "plan.txt");
			using (var stream = new MemoryStream())
			{
				manager.DownloadBlobAsync((ICloudBlobItem)plan, stream, null).Wait();
				Assert.Equal("shared text", Encoding.UTF8.GetString(stream.ToArray()));
			}
			// The expired token was refreshed through the stand-in's token endpoint.
			Assert.Contains("AccountName=\"" + user + "\"", Persisted());
		}

		/// <summary>The contexts the plug-in writes into the auth file.</summary>
		private static string Persisted()
		{
			var persisted = new StringBuilder();
			using (var writer = XmlWriter.Create(persisted, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
			{
				IoC.Resolve<IAuthManager>(StorageAccountType.OneDrive).Persist(writer);
			}
			return persisted.ToString();
		}

		/// <summary>
		/// Sign-out from the account's menu in the main window: the window re-lists the account, which
		/// asks for a new sign-in on the sign-in dialog's own thread; that thread's end must not end
		/// the program's message loop.
		/// </summary>
		[Fact]
		public void SignOutForgetsTheTokensAndLeavesTheMainWindowRunning()
		{
			MakeFolder("before");
			IoC.Resolve<IAccountManager>().Save();
			MainForm form = null;
			UiThread.Run(async owner =>
			{
				form = new MainForm();
				form.Show();
				var tree = IoC.Resolve<HierarchyManager>().TreeView;
				Func<TreeNode> node = () => tree.Nodes.Cast<TreeNode>().FirstOrDefault(x => account.Equals(x.Tag));
				await Until(() => node() != null);
				tree.SelectedNode = node();
				await Until(() => IoC.Resolve<ListManager>().Items.Any(x => x.Name == "before"));
				Answer(f => Yes(f) != null, f => Yes(f).PerformClick());
				await ((IContextMenuBehavior)account).GetMenuItems(null, Keys.None).Single(x => x != null && x.Text == "Sign Out").ExecuteAsync(new CommandState(account));
				await Task.Delay(3000);
			});
			UiThread.Run(owner =>
			{
				Assert.True(form.Visible);
				form.Close();
				ApplicationHelper.Initialize(owner.Handle);
				return Task.FromResult(0);
			});
			Assert.DoesNotContain("AccountName=\"" + user + "\"", Persisted());
		}

		[Fact]
		public void SmallAndLargeFilesAreUploadedAndDownloaded()
		{
			var large = new byte[5 * 1024 * 1024 + 123];
			new Random(1).NextBytes(large);
			Upload(account, LocalFile("small.txt", Encoding.UTF8.GetBytes("small")), LocalFile("large.bin", large));
			Assert.Equal(large.Length, (long)Call(accessToken, "GET", "/drive/root:/large.bin")["size"]);

			var target = Path.Combine(Path.GetTempPath(), "oddown-" + Guid.NewGuid().ToString("N"));
			var items = new[] { Item(account, "small.txt"), Item(account, "large.bin") };
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, items, target, DownloadBehavior.None, null)));
			Assert.Equal("small", File.ReadAllText(Path.Combine(target, "small.txt")));
			Assert.Equal(large, File.ReadAllBytes(Path.Combine(target, "large.bin")));
		}

		[Fact]
		public void DownloadReplacesALongerLeftoverPartialFile()
		{
			Upload(account, LocalFile("fresh.txt", Encoding.UTF8.GetBytes("fresh")));

			// An earlier download that failed left its partial file behind.
			var target = Path.Combine(Path.GetTempPath(), "odleft-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			File.WriteAllText(Path.Combine(target, "fresh.txt.download"), "stale and longer content");
			var item = Item(account, "fresh.txt");
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { item }, target, DownloadBehavior.None, null)));
			Assert.Equal("fresh", File.ReadAllText(Path.Combine(target, "fresh.txt")));
		}

		[Fact]
		public void UploadConflictAsksToOverwriteOrSkip()
		{
			var file = LocalFile("twice.txt", Encoding.UTF8.GetBytes("one"));
			Upload(account, file);
			string text = null;
			Func<Control, Control[]> all = null;
			all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x))).ToArray();
			UiThread.Run(async owner =>
			{
				Answer(f => all(f).OfType<Button>().Any(x => x.Text.StartsWith("Skip")), f =>
				{
					text = string.Join("\n", all(f).OfType<Label>().Select(x => x.Text));
					all(f).OfType<Button>().First(x => x.Text.StartsWith("Skip")).PerformClick();
				});
				await manager.UploadAsync(owner, new[] { file }, account, UploadBehavior.None, null);
			});
			Assert.Contains("Do you want to overwrite the file in the destination with the source file?", text);
		}

		[Fact]
		public void SearchAndReportNameTheAccountByItsService()
		{
			Assert.Equal(user + " (OneDrive)", account.StorageAccount.ExtendedDisplayName);
		}

		[Fact]
		public void FilesAreCopiedMovedAndRenamed()
		{
			MakeFolder("dest");
			Upload(account, LocalFile("a.txt", Encoding.UTF8.GetBytes("copy me")), LocalFile("b.txt", Encoding.UTF8.GetBytes("move me")));
			var dest = Item(account, "dest");
			var a = Item(account, "a.txt");
			var b = Item(account, "b.txt");
			UiThread.Run(async owner =>
			{
				await manager.CopyAsync(owner, new[] { a }, dest);
				await manager.DropAsync(owner, new DataObject(typeof(ICloudItem[]).ToString(), new[] { b }), DragDropEffects.Move, dest);
			});
			var copied = Item(dest, "a.txt");
			UiThread.Run(owner => manager.RenameAsync(owner, copied, "c.txt"));
			Assert.Equal(new[] { "a.txt", "dest" }, Names("/drive/root/children"));
			Assert.Equal(new[] { "b.txt", "c.txt" }, Names("/drive/root:/dest:/children"));
		}

		[Fact]
		public void FolderAndFileAreDeletedAfterConfirmation()
		{
			MakeFolder("old");
			Upload(Item(account, "old"), LocalFile("x.txt", Encoding.UTF8.GetBytes("x")));
			Upload(account, LocalFile("y.txt", Encoding.UTF8.GetBytes("y")));
			var items = new[] { Item(account, "old"), Item(account, "y.txt") };
			UiThread.Run(async owner =>
			{
				Answer(f => Yes(f) != null, f => Yes(f).PerformClick());
				await manager.DeleteAsync(owner, items, false, false);
			});
			Assert.Empty(Names("/drive/root/children"));
		}

		[Fact]
		public void SharedFolderIsTakenOffTheDriveAndStaysWithItsOwner()
		{
			var other = "o" + Guid.NewGuid().ToString("N");
			var otherToken = (string)Tokens(other)["access_token"];
			var shared = Call(otherToken, "POST", "/drive/root/children", "{\"name\":\"team\",\"folder\":{}}");
			Call(otherToken, "POST", "/drive/items/" + shared["id"] + "/invite", new JObject { ["recipients"] = new JArray(new JObject { ["email"] = user }) }.ToString());
			var team = Item(account, "team");
			UiThread.Run(async owner =>
			{
				Answer(f => Yes(f) != null, f => Yes(f).PerformClick());
				await manager.DeleteAsync(owner, new[] { team }, false, false);
			});
			Assert.Empty(Names("/drive/root/children"));
			Assert.Equal(new[] { "team" }, Call(otherToken, "GET", "/drive/root/children")["value"].Select(x => (string)x["name"]));
		}

		[Fact]
		public void NewFolderIsCreatedThroughItsForm()
		{
			UiThread.Run(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewFolderForm", f => { Find<TextBox>(f, "textBox").Text = "made"; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, account);
				await Until(() => Names("/drive/root/children").Contains("made"));
			});
			Assert.NotNull(Call(accessToken, "GET", "/drive/root:/made")["folder"]);
		}

		[Fact]
		public void FilePropertiesShowPathAndSize()
		{
			Upload(account, LocalFile("p.txt", Encoding.UTF8.GetBytes("12345")));
			var file = Item(account, "p.txt");
			UiThread.Run(async owner =>
			{
				Form properties = null;
				Answer(f => f.GetType().Name == "FilePropertiesForm", f => properties = f);
				manager.ShowProperties(owner, new[] { file });
				await Until(() => properties != null && Find<TextBox>(properties, "sizeTextBox").Text == FormatHelper.FormatSizeEx(5));
				Assert.Equal("/p.txt", Find<TextBox>(properties, "pathTextBox").Text);
				properties.Close();
			});
		}

		[Fact]
		public void ZipFileIsBrowsedAsFolder()
		{
			var zipPath = LocalFile("pack.zip", new byte[0]);
			using (var zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("inner/readme.txt", Encoding.UTF8.GetBytes("zipped"));
				zip.Save(zipPath);
			}
			Upload(account, zipPath);
			var mount = Assert.IsAssignableFrom<IMountPoint>(Item(account, "pack.zip"));
			var inner = manager.ListAsync(new HandleRef(), mount, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single();
			Assert.Equal("inner", inner.Name);
			var readme = (IMountItem)manager.ListAsync(new HandleRef(), inner, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single();
			using (var stream = new MemoryStream())
			{
				readme.DownloadAsync(stream).Wait();
				Assert.Equal("zipped", Encoding.UTF8.GetString(stream.ToArray()));
			}
		}
	}
}
