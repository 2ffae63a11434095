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
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;
using GdPermission = TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Permission;
using GdProperty = TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Property;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Google Drive plug-in's jobs against the Drive v2 stand-in (the App.config's GoogleDrive* settings,
	/// 127.0.0.1:10099), through the plug-in as the program's MEF container finds it. Each account signs in with
	/// tokens in the auth-file form, already expired, so its first request refreshes them at the stand-in.
	/// Each test works in a folder of its own, since all accounts see the one drive.
	/// </summary>
	[Collection("IoC")]
	public class GoogleDriveTests
	{
		private static readonly TalraRo.Stubs.GoogleDriveServer.GoogleDriveServer Server = StartServer();

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly string store;

		private static TalraRo.Stubs.GoogleDriveServer.GoogleDriveServer StartServer()
		{
			var server = new TalraRo.Stubs.GoogleDriveServer.GoogleDriveServer("127.0.0.1:10099", Path.Combine(Path.GetTempPath(), "gd-" + Guid.NewGuid().ToString("N")));
			server.Start();
			return server;
		}

		public GoogleDriveTests()
		{
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(new MefDependencyResolver());
			IoC.Resolve<SettingsManager>().LoadSettings();

			var type = StorageAccountType.GoogleDrive;
			store = Guid.NewGuid().ToString();
			var storageAccount = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(store, null, true), type);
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
			var authorize = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + "/o/oauth2/v2/auth?client_id=test&response_type=code&redirect_uri=" + Uri.EscapeDataString("http://localhost/cb"));
			authorize.AllowAutoRedirect = false;
			string code;
			using (var response = authorize.GetResponse())
			{
				code = Uri.UnescapeDataString(response.Headers["Location"].Split(new[] { "code=" }, StringSplitOptions.None)[1]);
			}
			JObject tokens;
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				tokens = JObject.Parse(client.UploadString(Server.BaseUrl + "/oauth2/v4/token", "grant_type=authorization_code&client_id=test&code=" + Uri.EscapeDataString(code)));
			}
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"GoogleDrive\"><Context AccountName=\"{0}\"><AccessToken>{1}</AccessToken><RefreshToken>{2}</RefreshToken><Expires>{3}</Expires><TokenType>Bearer</TokenType></Context></Contexts>",
				store, protect("expired"), protect((string)tokens["refresh_token"]), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(StorageAccountType.GoogleDrive).UnPersist(doc.DocumentElement);
		}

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

		private string[] Names(ICloudItem parent)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Select(x => x.Name).OrderBy(x => x).ToArray();
		}

		private ICloudItem Item(ICloudItem parent, string name)
		{
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single(x => x.Name == name);
		}

		private string NewLocalFolder(params string[] files)
		{
			var dir = Path.Combine(Path.GetTempPath(), "gd" + Guid.NewGuid().ToString("N").Substring(0, 10));
			Directory.CreateDirectory(dir);
			foreach (var file in files)
			{
				File.WriteAllText(Path.Combine(dir, file), file);
			}
			return dir;
		}

		[Fact]
		public void LargeFileIsUploadedResumablyAndDownloadedInRanges()
		{
			var dir = NewLocalFolder("small.txt");
			var data = new byte[9 * 1024 * 1024 + 17];
			new Random(1).NextBytes(data);
			File.WriteAllBytes(Path.Combine(dir, "big.bin"), data);
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None));

			var folder = Item(account, Path.GetFileName(dir));
			Assert.Equal(new[] { "big.bin", "small.txt" }, Names(folder));
			Assert.Equal(data.Length, Item(folder, "big.bin").Size);

			var target = Path.Combine(Path.GetTempPath(), "gddown-" + Guid.NewGuid().ToString("N"));
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { folder }, target, DownloadBehavior.None, null)));
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(target, Path.GetFileName(dir), "big.bin")));
			Assert.Equal("small.txt", File.ReadAllText(Path.Combine(target, Path.GetFileName(dir), "small.txt")));
		}

		[Fact]
		public void NewFolderIsCreatedRenamedAndTrashed()
		{
			var name = "nf" + Guid.NewGuid().ToString("N").Substring(0, 8);
			UiThread.Run(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewFolderForm", f => { Find<TextBox>(f, "textBox").Text = name; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, account);
				for (int i = 0; i < 200 && !(await manager.ListAsync(owner, account, ListBehavior.Folders, CancellationToken.None)).Any(x => x.Name == name); i++)
				{
					await Task.Delay(50);
				}
				var folder = (await manager.ListAsync(owner, account, ListBehavior.Folders, CancellationToken.None)).Single(x => x.Name == name);
				await manager.RenameAsync(owner, folder, name + "r"); // true only for accounts: the view follows the notifications
			});
			var renamed = Item(account, name + "r");
			Assert.DoesNotContain(name, Names(account));

			UiThread.Run(async owner =>
			{
				Answer(f => All(f).OfType<Button>().Any(x => x.Text == "Yes"), f => All(f).OfType<Button>().First(x => x.Text == "Yes").PerformClick());
				await manager.DeleteAsync(owner, new[] { renamed }, true, false);
			});
			Assert.DoesNotContain(name + "r", Names(account));
			// In the trash, and back from it.
			var folderItem = (FolderItem)renamed;
			folderItem.Folder.UndeleteAsync().Wait();
			Assert.Contains(name + "r", Names(account));
		}

		private static System.Collections.Generic.IEnumerable<Control> All(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		[Fact]
		public void FileIsCopiedAndGetsCustomPropertiesAndPermissions()
		{
			var dir = NewLocalFolder("p.txt");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None));
			var folder = Item(account, Path.GetFileName(dir));
			var file = (FileItem)Item(folder, "p.txt");

			// A copy into its own folder is named "<name> - Copy".
			UiThread.Run(owner => manager.CopyAsync(owner, new ICloudItem[] { file }, folder));
			Assert.Equal(new[] { "p - Copy.txt", "p.txt" }, Names(folder));

			file.File.SetMetadataAsync(new[] { new GdProperty("colour") { Value = "blue", Visibility = "private" } }, null, null).Wait();
			var properties = file.File.GetMetadataAsync().Result.ToList();
			Assert.Equal("blue", properties.Single(x => x.Key == "colour").Value);

			file.File.SetPermissionsAsync(new[] { new GdPermission(null) { EmailAddress = "friend@example.com", Role = "reader", Type = "user" } }, null, null).Wait();
			var permissions = file.File.GetPermissionsAsync().Result.ToList();
			Assert.Equal(new[] { "owner", "reader" }, permissions.Select(x => x.Role).OrderBy(x => x).ToArray());
			var friend = permissions.Single(x => x.Role == "reader");
			Assert.Equal("friend@example.com", friend.EmailAddress);

			// A role change and a removal go in one batch.
			friend.Role = "writer";
			file.File.SetPermissionsAsync(null, new[] { friend }, null).Wait();
			Assert.Equal("writer", file.File.GetPermissionsAsync().Result.Single(x => x.Id == friend.Id).Role);
			file.File.SetPermissionsAsync(null, null, new[] { friend }).Wait();
			Assert.Equal(new[] { "owner" }, file.File.GetPermissionsAsync().Result.Select(x => x.Role).ToArray());
		}
	}
}
