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
using TalraRo.CloudXplorer.GoogleDrive;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;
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
		private string accessToken;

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
			accessToken = (string)tokens["access_token"];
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
		public void FileIsCopiedAndSharedInTheSharingWindow()
		{
			var dir = NewLocalFolder("p.txt");
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None));
			var folder = Item(account, Path.GetFileName(dir));
			var file = (FileItem)Item(folder, "p.txt");

			// A copy into its own folder is named "<name> - Copy".
			UiThread.Run(owner => manager.CopyAsync(owner, new ICloudItem[] { file }, folder));
			Assert.Equal(new[] { "p - Copy.txt", "p.txt" }, Names(folder));

			// Sharing, from the folder's menu: two people are added, then one gets another role and
			// the other is removed, each round saved in one batch when the window's OK is pressed.
			Action<Func<Form, ListView, Task>> share = script => UiThread.Run(async owner =>
			{
				var shown = Script("PermissionsForm", async f =>
				{
					var list = Find<ListView>(f, "permissionsListView");
					await Until(() => list.Items.Count > 0 && Find<Button>(f, "okButton").Enabled);
					await script(f, list);
					Find<Button>(f, "okButton").PerformClick();
					await Until(() => !f.Visible);
				});
				((IContextMenuBehavior)folder).GetMenuItems(new ICloudItem[] { file }, Keys.None).Single(x => x != null && x.Text == "Sharing").Execute(new CommandState(folder, new ICloudItem[] { file }));
				await shown;
			});
			Action<string, string, string> person = (email, type, role) => Answer(f => f.GetType().Name == "AddPermissionForm", f =>
			{
				if (email != null)
				{
					Find<TextBox>(f, "emailTextBox").Text = email;
					Find<ComboBox>(f, "typeComboBox").SelectedItem = type;
				}
				Find<ComboBox>(f, "roleComboBox").SelectedItem = role;
				Find<Button>(f, "okButton").PerformClick();
			});
			share(async (f, list) =>
			{
				foreach (var added in new[] { new[] { "friend@example.com", "user", "reader" }, new[] { "team@example.com", "group", "writer" } })
				{
					var count = list.Items.Count;
					person(added[0], added[1], added[2]);
					Find<Button>(f, "addButton").PerformClick();
					await Until(() => list.Items.Count == count + 1);
				}
			});
			Assert.Equal(new[] { "friend@example.com reader user", "team@example.com writer group", "user@example.com owner user" },
				file.File.GetPermissionsAsync().Result.Select(x => x.EmailAddress + " " + x.Role + " " + x.Type).OrderBy(x => x).ToArray());

			share(async (f, list) =>
			{
				Select(list, x => x.SubItems[1].Text == "friend@example.com");
				person(null, null, "writer");
				Find<Button>(f, "editButton").PerformClick();
				await Until(() => list.Items.Cast<ListViewItem>().Any(x => x.SubItems[2].Text == "writer" && x.SubItems[1].Text == "friend@example.com"));
				Select(list, x => x.SubItems[1].Text == "team@example.com");
				Find<Button>(f, "removeButton").PerformClick();
			});
			Assert.Equal(new[] { "friend@example.com writer", "user@example.com owner" }, file.File.GetPermissionsAsync().Result.Select(x => x.EmailAddress + " " + x.Role).OrderBy(x => x).ToArray());
		}

		/// <summary>A Drive call made outside the plug-in, as another Drive client would (new content, a new document).</summary>
		private JObject Drive(string method, string path, string contentType, byte[] body)
		{
			var request = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + path);
			request.Method = method;
			request.Headers["Authorization"] = "Bearer " + accessToken;
			request.ContentType = contentType;
			using (var stream = request.GetRequestStream())
			{
				stream.Write(body, 0, body.Length);
			}
			using (var response = request.GetResponse())
			using (var reader = new StreamReader(response.GetResponseStream()))
			{
				return JObject.Parse(reader.ReadToEnd());
			}
		}

		private static async Task Until(Func<bool> condition)
		{
			for (int i = 0; i < 400 && !condition(); i++)
			{
				await Task.Delay(50);
			}
			Assert.True(condition());
		}

		private static void AnswerYes()
		{
			Answer(f => All(f).OfType<Button>().Any(x => x.Text == "Yes"), f => All(f).OfType<Button>().First(x => x.Text == "Yes").PerformClick());
		}

		/// <summary>Runs a script against a window once it shows, and hands back its failure after the window is closed.</summary>
		private static Task Script(string formName, Func<Form, Task> script)
		{
			var done = new TaskCompletionSource<bool>();
			Answer(f => f.GetType().Name == formName, async f =>
			{
				try { await script(f); done.SetResult(true); }
				catch (Exception ex) { done.SetException(ex); }
				finally { if (!f.IsDisposed) f.Close(); }
			});
			return done.Task;
		}

		private static void Select(ListView list, Func<ListViewItem, bool> match)
		{
			foreach (ListViewItem row in list.Items)
			{
				row.Selected = match(row);
			}
		}

		private void Upload(string dir)
		{
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { dir }, account, UploadBehavior.None));
		}

		[Fact]
		public void RevisionsAreListedDownloadedAndDeleted()
		{
			var dir = NewLocalFolder("r.txt");
			Upload(dir);
			var folder = Item(account, Path.GetFileName(dir));
			var file = (FileItem)Item(folder, "r.txt");
			foreach (var text in new[] { "second", "third!" })
			{
				Drive("PUT", "/upload/drive/v2/files/" + file.File.Id + "?uploadType=media", "text/plain", Encoding.UTF8.GetBytes(text));
			}

			var target = Path.Combine(Path.GetTempPath(), "gdrev-" + Guid.NewGuid().ToString("N"));
			UiThread.Run(async owner =>
			{
				var shown = Script("RevisionsForm", async f =>
				{
					// The head revision is the file itself: the older two are listed, newest first.
					var list = Find<ListView>(f, "revisionsListView");
					await Until(() => list.Enabled && list.Items.Count == 2);
					var revisions = list.Items.Cast<ListViewItem>().Select(x => (TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File)x.Tag).ToArray();
					Assert.Equal(new long?[] { 6, 5 }, revisions.Select(x => x.Properties.Length).ToArray());

					// What the download button hands the storage manager, once a folder is picked.
					Assert.True(await manager.DownloadAsync(new HandleRef(f, f.Handle), new ICloudItem[] { new FileItem(revisions[1]) }, target, DownloadBehavior.IncludeVersions, null));

					Select(list, x => x.Index == 1);
					var delete = Find<Button>(f, "deleteButton");
					await Until(() => delete.Enabled);
					AnswerYes();
					delete.PerformClick();
					await Until(() => list.Items.Count == 1 && list.Enabled);
				});
				((IContextMenuBehavior)folder).GetMenuItems(new ICloudItem[] { file }, Keys.None).Single(x => x != null && x.Text == "Revisions").Execute(new CommandState(folder, new ICloudItem[] { file }));
				await shown;
			});
			Assert.Equal("r.txt", File.ReadAllText(Path.Combine(target, "r.txt")));
			Assert.Equal(new long?[] { 6, 6 }, file.File.ListRevisionsAsync().Result.Select(x => x.Properties.Length).ToArray());
		}

		[Fact]
		public void RevisionDownloadKeepsTheWaitCursorUntilItEnds()
		{
			var dir = NewLocalFolder("w.txt");
			Upload(dir);
			var folder = Item(account, Path.GetFileName(dir));
			var file = (FileItem)Item(folder, "w.txt");
			Drive("PUT", "/upload/drive/v2/files/" + file.File.Id + "?uploadType=media", "text/plain", Encoding.UTF8.GetBytes("newer"));

			var target = Path.Combine(Path.GetTempPath(), "gdrevw-" + Guid.NewGuid().ToString("N"));
			UiThread.Run(async owner =>
			{
				var shown = Script("RevisionsForm", async f =>
				{
					var list = Find<ListView>(f, "revisionsListView");
					await Until(() => list.Enabled && list.Items.Count == 1);
					Select(list, x => true);
					// The folder is picked in the folder browser.
					Answer(d => d.GetType().Name == "DialogForm", d =>
					{
						((System.Windows.Forms.FolderBrowserDialog)d.GetType().GetField("owner", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(d)).SelectedPath = target;
						d.DialogResult = DialogResult.OK;
					});
					Find<Button>(f, "downloadButton").PerformClick();
					Assert.Equal(Cursors.WaitCursor, f.Cursor);
					await Until(() => f.Cursor == Cursors.Default);
					Assert.Equal("w.txt", File.ReadAllText(Path.Combine(target, "w.txt")));
				});
				((IContextMenuBehavior)folder).GetMenuItems(new ICloudItem[] { file }, Keys.None).Single(x => x != null && x.Text == "Revisions").Execute(new CommandState(folder, new ICloudItem[] { file }));
				await shown;
			});
		}

		[Fact]
		public void TrashWindowRestoresDeletesForeverAndEmpties()
		{
			var dir = NewLocalFolder("back.txt", "gone.txt", "last.txt");
			Upload(dir);
			var folder = Item(account, Path.GetFileName(dir));
			Func<string, ICloudItem> trash = name =>
			{
				var item = Item(folder, name);
				UiThread.Run(owner => manager.SilentDeleteAsync(new[] { item }, true));
				return item;
			};
			trash("back.txt");
			var gone = trash("gone.txt");
			var last = Item(folder, "last.txt");

			UiThread.Run(async owner =>
			{
				var shown = Script("TrashForm", async f =>
				{
					var list = Find<ListView>(f, "itemsListView");
					var menu = (ContextMenu)f.GetType().GetField("contextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
					Func<string, bool> listed = name => list.Items.Cast<ListViewItem>().Any(x => x.Text == name);
					await Until(() => list.Enabled && listed("back.txt") && listed("gone.txt"));

					Select(list, x => x.Text == "back.txt");
					AnswerYes();
					menu.MenuItems[0].PerformClick(); // restore
					await Until(() => list.Enabled && !listed("back.txt"));
					Assert.Contains(await manager.ListAsync(owner, folder, ListBehavior.Files, CancellationToken.None), x => x.Name == "back.txt");

					Select(list, x => x.Text == "gone.txt");
					AnswerYes();
					menu.MenuItems[1].PerformClick(); // delete forever
					await Until(() => list.Enabled && !listed("gone.txt"));

					await manager.SilentDeleteAsync(new[] { last }, true);
					Find<Button>(f, "refreshButton").PerformClick();
					await Until(() => list.Enabled && listed("last.txt"));
					AnswerYes();
					Find<Button>(f, "emptyButton").PerformClick();
					await Until(() => list.Enabled && list.Items.Count == 0);
				});
				((IContextMenuBehavior)account).GetMenuItems(null, Keys.None).Single(x => x != null && x.Text == "Trash").Execute(new CommandState(account));
				await shown;
			});
			Assert.Equal(new[] { "back.txt" }, Names(folder));
			var missing = Assert.Throws<WebException>(() => Drive("PATCH", "/drive/v2/files/" + ((FileItem)gone).File.Id, "application/json", Encoding.UTF8.GetBytes("{}")));
			Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);
		}

		[Fact]
		public void DocumentsAreExportedWhenDownloaded()
		{
			var dir = NewLocalFolder();
			Upload(dir);
			var folder = (FolderItem)Item(account, Path.GetFileName(dir));
			foreach (var doc in new[] { Tuple.Create("notes", "document"), Tuple.Create("sums", "spreadsheet") })
			{
				var created = Drive("POST", "/drive/v2/files", "application/json", Encoding.UTF8.GetBytes(new JObject
				{
					["title"] = doc.Item1,
					["mimeType"] = "application/vnd.google-apps." + doc.Item2,
					["parents"] = new JArray(new JObject { ["id"] = folder.Folder.Properties.Id }),
				}.ToString()));
				Drive("PUT", "/upload/drive/v2/files/" + created["id"] + "?uploadType=media", "text/plain", Encoding.UTF8.GetBytes(doc.Item2 + " text"));
			}

			var target = Path.Combine(Path.GetTempPath(), "gdexp-" + Guid.NewGuid().ToString("N"));
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new ICloudItem[] { folder }, target, DownloadBehavior.None, null)));
			Assert.Equal("document text", File.ReadAllText(Path.Combine(target, folder.Name, "notes.docx")));
			Assert.Equal("spreadsheet text", File.ReadAllText(Path.Combine(target, folder.Name, "sums.xlsx")));
		}

		[Fact]
		public void ArchivesAndDiskImagesAreMountedAsFolders()
		{
			var dir = NewLocalFolder();
			using (var zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("inner/zip.txt", Encoding.ASCII.GetBytes("zipped"));
				zip.Save(Path.Combine(dir, "pack.zip"));
			}
			var iso = new DiscUtils.Iso9660.CDBuilder { UseJoliet = true };
			iso.AddFile("INNER\\ISO.TXT", Encoding.ASCII.GetBytes("on disc"));
			iso.Build(Path.Combine(dir, "disc.iso"));
			using (var stream = File.Create(Path.Combine(dir, "disk.vhd")))
			using (var disk = DiscUtils.Vhd.Disk.InitializeDynamic(stream, DiscUtils.Streams.Ownership.None, 8 * 1024 * 1024))
			{
				DiscUtils.Partitions.BiosPartitionTable.Initialize(disk, DiscUtils.Partitions.WellKnownPartitionType.WindowsFat);
				using (var fat = DiscUtils.Fat.FatFileSystem.FormatPartition(disk, 0, "DATA"))
				{
					fat.CreateDirectory("INNER");
					using (var inner = fat.OpenFile("INNER\\VHD.TXT", FileMode.Create))
					{
						inner.Write(Encoding.ASCII.GetBytes("in vhd"), 0, 6);
					}
				}
			}
			File.WriteAllBytes(Path.Combine(dir, "box.cab"), Cabinet("CAB.TXT", Encoding.ASCII.GetBytes("in cab")));
			Upload(dir);

			var folder = Item(account, Path.GetFileName(dir));
			// An image's names come as the disc holds them, with the ISO 9660 version suffix.
			foreach (var mounted in new[] { new[] { "pack.zip", "inner", "zip.txt", "zipped" }, new[] { "disc.iso", "INNER", "ISO.TXT;1", "on disc" }, new[] { "disk.vhd", "INNER", "VHD.TXT", "in vhd" }, new[] { "box.cab", null, "CAB.TXT", "in cab" } })
			{
				ICloudItem inner = Assert.IsAssignableFrom<IMountPoint>(Item(folder, mounted[0]));
				if (mounted[1] != null)
				{
					inner = Item(inner, mounted[1]);
				}
				var entry = (ICloudBlobItem)Item(inner, mounted[2]);
				using (var content = new MemoryStream())
				{
					manager.DownloadBlobAsync(entry, content, null).Wait();
					Assert.Equal(mounted[3], Encoding.ASCII.GetString(content.ToArray()));
				}
			}
		}

		[Fact]
		public void MountEntryShowsItsPropertiesAndIsDraggedOutWithItsPath()
		{
			var dir = NewLocalFolder();
			using (var zip = new Ionic.Zip.ZipFile())
			{
				zip.AddEntry("inner/zip.txt", Encoding.ASCII.GetBytes("zipped"));
				zip.Save(Path.Combine(dir, "pack.zip"));
			}
			Upload(dir);
			var mount = Item(Item(account, Path.GetFileName(dir)), "pack.zip");
			var entry = Item(Item(mount, "inner"), "zip.txt");

			UiThread.Run(async owner =>
			{
				var shown = Script("MountItemPropertiesForm", async f =>
				{
					var size = Find<TextBox>(f, "sizeTextBox");
					await Until(() => size.Text.Contains("6 bytes"));
					Assert.Equal("zip.txt", Find<TextBox>(f, "nameTextBox").Text);
					Assert.Equal("inner/zip.txt", Find<TextBox>(f, "urlTextBox").Text);
				});
				manager.ShowProperties(owner, new[] { entry });
				await shown;
			});

			// Copy Path gives the entry's address below its archive's; a drag hands out the entry to download only.
			Assert.Equal(manager.GetUri(mount) + "/inner/zip.txt", manager.GetUri(entry));
			var drag = manager.Drag(mount, new[] { entry }, DragDropEffects.Copy, "/tmp/drop").ToDictionary(x => x.Key, x => x.Value);
			Assert.Equal(new[] { Path.Combine("/tmp/drop", "zip.txt") }, (string[])drag[DataFormats.FileDrop]);
			Assert.Equal(DragDropEffects.None, manager.GetDragDropEffects(new DataObject("#DownloadOnly", drag["#DownloadOnly"]), DragDropEffects.Copy, account, 0));
		}

		/// <summary>A cabinet of one stored (uncompressed) file.</summary>
		private static byte[] Cabinet(string name, byte[] data)
		{
			var fileName = Encoding.ASCII.GetBytes(name + "\0");
			int filesOffset = 36 + 8, dataOffset = filesOffset + 16 + fileName.Length;
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				// Header: signature, size, where the files are, version 1.3, one folder, one file.
				writer.Write(0x4643534D); writer.Write(0); writer.Write(dataOffset + 8 + data.Length); writer.Write(0); writer.Write(filesOffset); writer.Write(0);
				writer.Write((byte)3); writer.Write((byte)1); writer.Write((ushort)1); writer.Write((ushort)1); writer.Write((ushort)0); writer.Write((ushort)0); writer.Write((ushort)0);
				writer.Write(dataOffset); writer.Write((ushort)1); writer.Write((ushort)0);
				writer.Write(data.Length); writer.Write(0); writer.Write((ushort)0); writer.Write((ushort)0x5021); writer.Write((ushort)0); writer.Write((ushort)0x20); writer.Write(fileName);
				writer.Write(0); writer.Write((ushort)data.Length); writer.Write((ushort)data.Length); writer.Write(data);
				return stream.ToArray();
			}
		}

		[Fact]
		public void CustomPropertiesAreEditedInTheFileAndFolderWindows()
		{
			var dir = NewLocalFolder("c.txt");
			Upload(dir);
			var folder = (FolderItem)Item(account, Path.GetFileName(dir));
			var file = (FileItem)Item(folder, "c.txt");
			var colour = new[] { new GdProperty("colour") { Value = "blue", Visibility = "private" } };
			file.File.SetMetadataAsync(colour, null, null).Wait();
			folder.Folder.SetMetadataAsync(colour, null, null).Wait();

			foreach (var item in new ICloudItem[] { file, folder })
			{
				Func<Task<System.Collections.Generic.IEnumerable<GdProperty>>> saved = () => item is FileItem ? file.File.GetMetadataAsync() : folder.Folder.GetMetadataAsync();
				UiThread.Run(async owner =>
				{
					var shown = Script(item is FileItem ? "FilePropertiesForm" : "FolderPropertiesForm", async f =>
					{
						var grid = Find<DataGridView>(f, "metaDataGridView");
						Find<TabControl>(f, "tabControl").SelectedTab = (TabPage)grid.Parent;
						await Until(() => grid.Enabled && grid.Rows.Cast<DataGridViewRow>().Any(x => (string)x.Cells[0].Value == "colour"));
						grid.Rows[0].Cells[1].Value = "green";
						grid.Rows.Add("my size", "large"); // a space in a key is saved as "_"
						Find<Button>(f, "applyButton").PerformClick();
						for (int i = 0; i < 200 && (await saved()).Count() < 2; i++)
						{
							await Task.Delay(50);
						}
					});
					manager.ShowProperties(owner, new[] { item });
					await shown;
				});
				Assert.Equal(new[] { "colour=green", "my_size=large" }, saved().Result.Select(x => x.Key + "=" + x.Value).OrderBy(x => x).ToArray());
			}
		}

		[Fact]
		public void AccountIsAddedAndEditedInItsDialog()
		{
			var accounts = IoC.Resolve<IStorageAccountManager>(StorageAccountType.GoogleDrive);
			StorageAccount added = null, edited = null;
			string shown = null;
			UiThread.Run(owner =>
			{
				Answer(f => f.GetType().Name == "AccountDetailsForm", f => { Find<TextBox>(f, "displayNameTextBox").Text = "Work drive"; Find<CheckBox>(f, "readOnlyCheckBox").Checked = true; Find<Button>(f, "okButton").PerformClick(); });
				added = accounts.ShowProperties(new Win32Window(owner), null);
				Answer(f => f.GetType().Name == "AccountDetailsForm", f => { shown = Find<TextBox>(f, "displayNameTextBox").Text; Find<TextBox>(f, "displayNameTextBox").Text = "Home drive"; Find<Button>(f, "okButton").PerformClick(); });
				edited = accounts.ShowProperties(new Win32Window(owner), added);
				return Task.FromResult(0);
			});
			// A new account is named by a new GUID, which an edit keeps.
			Assert.True(Guid.TryParse(added.AccountInfo.AccountName, out _));
			Assert.True(added.IsReadOnly);
			Assert.Equal("Work drive", shown);
			Assert.Equal(StorageAccountType.GoogleDrive, edited.Type);
			Assert.Equal("Home drive", edited.DisplayName);
			Assert.Equal(added.AccountInfo.AccountName, edited.AccountInfo.AccountName);
		}

		private string PersistedTokens()
		{
			var persisted = new StringBuilder();
			using (var writer = XmlWriter.Create(persisted, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
			{
				IoC.Resolve<IAuthManager>(StorageAccountType.GoogleDrive).Persist(writer);
			}
			return persisted.ToString();
		}

		[Fact]
		public void SignOutRevokesTheTokenAndForgetsIt()
		{
			Names(account); // the first request refreshes the expired token
			var doc = new XmlDocument();
			doc.LoadXml("<Contexts>" + PersistedTokens() + "</Contexts>");
			var context = doc.SelectSingleNode("//Context[@AccountName='" + store + "']/AccessToken");
			accessToken = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(context.InnerText), null, DataProtectionScope.CurrentUser));

			UiThread.Run(async owner =>
			{
				AnswerYes();
				await ((IContextMenuBehavior)account).GetMenuItems(null, Keys.None).Single(x => x != null && x.Text == "Sign out").ExecuteAsync(new CommandState(account));
			});
			Assert.DoesNotContain(store, PersistedTokens());
			var refused = Assert.Throws<WebException>(() => Drive("POST", "/drive/v2/files", "application/json", Encoding.UTF8.GetBytes("{}")));
			Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)refused.Response).StatusCode);
		}

		[Fact]
		public void DroppedItemsAreMoved()
		{
			var dir = NewLocalFolder("m.txt");
			Directory.CreateDirectory(Path.Combine(dir, "sub"));
			File.WriteAllText(Path.Combine(dir, "sub", "s.txt"), "s");
			Directory.CreateDirectory(Path.Combine(dir, "dest"));
			Upload(dir);
			var folder = Item(account, Path.GetFileName(dir));
			var dest = Item(folder, "dest");
			var items = new[] { Item(folder, "m.txt"), Item(folder, "sub") };

			var data = new DataObject(typeof(ICloudItem[]).ToString(), items);
			Assert.Equal(DragDropEffects.Move, manager.GetDragDropEffects(data, DragDropEffects.Copy | DragDropEffects.Move, dest, 4));
			UiThread.Run(owner => manager.DropAsync(owner, data, DragDropEffects.Move, dest));
			Assert.Equal(new[] { "dest" }, Names(folder));
			Assert.Equal(new[] { "m.txt", "sub" }, Names(dest));
			Assert.Equal(new[] { "s.txt" }, Names(Item(dest, "sub")));
		}

		[Fact]
		public void LargeUploadStartsAgainWhenItsSavedSessionGotNoBytes()
		{
			var dir = NewLocalFolder();
			Upload(dir);
			var folder = Item(account, Path.GetFileName(dir));
			var length = 9 * 1024 * 1024 + 17;
			var path = Path.Combine(NewLocalFolder(), "fresh.bin");
			File.WriteAllBytes(path, new byte[length]);

			// An earlier upload of the same name and length, whose session the service opened but got no bytes for.
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
				client.Headers[HttpRequestHeader.ContentType] = "application/json";
				client.UploadString(Server.BaseUrl + "/upload/drive/v2/files?uploadType=resumable", "{}");
				IoC.Resolve<TalraRo.CloudXplorer.GoogleDrive.Infrastructure.UploadSessionManager>(StorageAccountType.GoogleDrive).Set(
					new TalraRo.CloudXplorer.GoogleDrive.Infrastructure.UploadSession { TargetPath = Path.GetFileName(dir) + "/fresh.bin", UploadId = client.ResponseHeaders["Location"], Length = length });
			}
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { path }, folder, UploadBehavior.None));
			Assert.Equal(length, Item(folder, "fresh.bin").Size);
		}

		[Fact]
		public void DownloadOverALongerLeftoverFileGivesTheFileAsItIs()
		{
			var dir = NewLocalFolder("short.txt");
			Upload(dir);
			var target = Path.Combine(Path.GetTempPath(), "gddown-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			File.WriteAllText(Path.Combine(target, "short.txt.download"), "what an earlier, longer download left");

			var file = Item(Item(account, Path.GetFileName(dir)), "short.txt");
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { file }, target, DownloadBehavior.None, null)));
			Assert.Equal("short.txt", File.ReadAllText(Path.Combine(target, "short.txt")));
		}

		[Fact]
		public void RejectedRefreshTokenAsksToSignInAgain()
		{
			var type = StorageAccountType.GoogleDrive;
			var name = Guid.NewGuid().ToString();
			var other = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(name, null, true), type);
			IoC.Resolve<IAccountManager>().Accounts.Add(other);
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"GoogleDrive\"><Context AccountName=\"{0}\"><AccessToken>{1}</AccessToken><RefreshToken>{2}</RefreshToken><Expires>{3}</Expires><TokenType>Bearer</TokenType></Context></Contexts>",
				name, protect("expired"), protect("revoked"), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(type).UnPersist(doc.DocumentElement);

			UiThread.Run(owner => Task.CompletedTask); // the sign-in window's owner is the program's main window
			var pending = manager.ListAsync(new HandleRef(), IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(other), ListBehavior.Folders, CancellationToken.None);
			Form dialog = null;
			for (int i = 0; i < 100 && dialog == null; i++)
			{
				Thread.Sleep(100);
				UiThread.Run(owner => { dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType().Name == "AuthDialog"); return Task.CompletedTask; });
			}
			Assert.NotNull(dialog);
			dialog.Invoke((Action)dialog.Close);
			Assert.ThrowsAny<Exception>(() => pending.Wait());
		}
	}
}
