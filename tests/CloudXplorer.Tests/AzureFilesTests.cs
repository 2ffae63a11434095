using System;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.File;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Azure Files plug-in's jobs against the File-service stand-in (the App.config's AzureFilesEndpoint,
	/// 127.0.0.1:10094), through the plug-in as the program's MEF container finds it, on a WinForms thread.
	/// </summary>
	[Collection("IoC")]
	public class AzureFilesTests
	{
		private const string AccountName = "devstoreaccount1";
		// Read before any network use: under Mono the first HttpListener or request turns the settings to the runner's file.
		private static readonly Uri Endpoint = new Uri(string.Format(ConfigurationManager.AppSettings["AzureFilesEndpoint"], AccountName));
		private static readonly bool SettingRead = RunClassConstructor(typeof(TalraRo.CloudXplorer.AzureFiles.Infrastructure.FileStorage));
		private static readonly TalraRo.Stubs.AzureFilesServer.AzureFilesServer Server =
			new TalraRo.Stubs.AzureFilesServer.AzureFilesServer(Endpoint.Authority, AccountName, TalraRo.Stubs.AzureFilesServer.AzureFilesServer.DevelopmentKey);
		private static readonly CloudFileClient Sdk = new CloudFileClient(Endpoint,
			new StorageCredentials(AccountName, TalraRo.Stubs.AzureFilesServer.AzureFilesServer.DevelopmentKey));

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly CloudFileShare share;

		public AzureFilesTests()
		{
			GC.KeepAlive(Server);
			var resolver = new MefDependencyResolver();
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(resolver);
			IoC.Resolve<SettingsManager>().LoadSettings();

			var type = StorageAccountType.AzureFiles;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(AccountName, TalraRo.Stubs.AzureFilesServer.AzureFilesServer.DevelopmentKey, false);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
			manager = IoC.Resolve<IStorageManager>(type);
			share = Sdk.GetShareReference("t" + Guid.NewGuid().ToString("N"));
			share.CreateAsync().Wait();
		}

		private static bool RunClassConstructor(Type type)
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			return true;
		}

		private static void RunUi(Func<HandleRef, Task> job)
		{
			UiThread.Run(job);
		}

		/// <summary>When a form that matches opens, acts on it (as the user would).</summary>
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

		private static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
		}

		private static Button ButtonOf(Form form, string text)
		{
			return Descendants(form).OfType<Button>().FirstOrDefault(x => x.Text == text);
		}

		private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));
		}

		private ICloudItem ShareItem => manager.GetChild(account, share.Name);

		/// <summary>A file or folder of the test share, as the listing gives it.</summary>
		private async Task<ICloudItem> Item(string name)
		{
			var items = await manager.ListAsync(default(HandleRef), ShareItem, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None);
			return items.Single(x => x.Name == name);
		}

		private CloudFile FileOf(string path)
		{
			return share.GetRootDirectoryReference().GetFileReference(path);
		}

		private string Text(string path)
		{
			return FileOf(path).DownloadTextAsync().Result;
		}

		private void Put(string path, string text)
		{
			var parts = path.Split('/');
			var dir = share.GetRootDirectoryReference();
			foreach (var part in parts.Take(parts.Length - 1))
			{
				dir = dir.GetDirectoryReference(part);
				dir.CreateIfNotExistsAsync().Wait();
			}
			dir.GetFileReference(parts.Last()).UploadTextAsync(text).Wait();
		}

		[Fact]
		public void NewShareIsCreatedWithQuota()
		{
			var name = share.Name + "b";
			var okAtStart = true;
			RunUi(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewShareForm", f =>
				{
					okAtStart = Find<Button>(f, "okButton").Enabled;
					Find<TextBox>(f, "textBox").Text = name;
					Find<NumericUpDown>(f, "quotaNumericUpDown").Value = 7;
					Find<Button>(f, "okButton").PerformClick();
				});
				manager.CreateNewContainer(owner, account);
				for (int i = 0; i < 100 && !(await manager.ListAsync(owner, account, ListBehavior.Folders, CancellationToken.None)).Any(x => x.Name == name); i++)
					await Task.Delay(50);
			});
			Assert.False(okAtStart);
			var created = Sdk.GetShareReference(name);
			created.FetchAttributesAsync().Wait();
			Assert.Equal(7, created.Properties.Quota);
			created.DeleteAsync().Wait();
		}

		[Fact]
		public void NewFolderIsCreatedAndListed()
		{
			var okAtStart = true;
			RunUi(async owner =>
			{
				Answer(f => f.GetType().Name == "CreateNewFolderForm", f => { okAtStart = Find<Button>(f, "okButton").Enabled; Find<TextBox>(f, "textBox").Text = "docs"; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, ShareItem);
				for (int i = 0; i < 100 && !(await manager.ListAsync(owner, ShareItem, ListBehavior.Folders, CancellationToken.None)).Any(x => x.Name == "docs"); i++)
					await Task.Delay(50);
			});
			Assert.False(okAtStart);
			Assert.True(share.GetRootDirectoryReference().GetDirectoryReference("docs").ExistsAsync().Result);
		}

		[Fact]
		public void FolderIsUploadedCompressedAndDownloadedDecoded()
		{
			var source = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(source, "sub"));
			File.WriteAllText(Path.Combine(source, "sub", "a.txt"), "uploaded text");
			var target = source + "-down";
			Directory.CreateDirectory(target);
			RunUi(async owner =>
			{
				await manager.UploadAsync(owner, new[] { source }, ShareItem, UploadBehavior.ForceOverwrite | UploadBehavior.Compress);
				Assert.True(await manager.DownloadAsync(owner, new[] { await Item(Path.GetFileName(source)) }, target, DownloadBehavior.None, null));
			});
			var file = FileOf(Path.GetFileName(source) + "/sub/a.txt");
			file.FetchAttributesAsync().Wait();
			Assert.Equal("gzip", file.Properties.ContentEncoding);
			Assert.Equal("uploaded text", File.ReadAllText(Path.Combine(target, Path.GetFileName(source), "sub", "a.txt")));
		}

		[Fact]
		public void FileIsCopiedIntoFolder()
		{
			Put("x.txt", "copy me");
			share.GetRootDirectoryReference().GetDirectoryReference("dest").CreateAsync().Wait();
			RunUi(async owner => await manager.CopyAsync(owner, new[] { await Item("x.txt") }, await Item("dest")));
			Assert.Equal("copy me", Text("dest/x.txt"));
			Assert.Equal("copy me", Text("x.txt"));
		}

		[Fact]
		public void FileAndFolderAreRenamed()
		{
			Put("old.txt", "renamed");
			Put("dir/inner.txt", "inside");
			RunUi(async owner =>
			{
				await manager.RenameAsync(owner, await Item("old.txt"), "new.txt");
				await manager.RenameAsync(owner, await Item("dir"), "dir2");
			});
			Assert.Equal("renamed", Text("new.txt"));
			Assert.Equal("inside", Text("dir2/inner.txt"));
			Assert.False(FileOf("old.txt").ExistsAsync().Result);
			Assert.False(share.GetRootDirectoryReference().GetDirectoryReference("dir").ExistsAsync().Result);
		}

		[Fact]
		public void FilesFoldersAndSharesAreDeletedAfterConfirmation()
		{
			Put("gone.txt", "1");
			Put("f/g/gone.txt", "2");
			var left = -1;
			RunUi(async owner =>
			{
				Answer(f => ButtonOf(f, "Yes") != null, f => ButtonOf(f, "Yes").PerformClick());
				await manager.DeleteAsync(owner, new[] { await Item("gone.txt"), await Item("f") }, false, false);
				left = (await share.GetRootDirectoryReference().ListFilesAndDirectoriesSegmentedAsync(null)).Results.Count();
				Answer(f => ButtonOf(f, "Yes") != null, f => ButtonOf(f, "Yes").PerformClick());
				await manager.DeleteAsync(owner, new[] { ShareItem }, false, false);
			});
			Assert.Equal(0, left);
			Assert.False(share.ExistsAsync().Result);
		}

		[Fact]
		public void SignatureReadsFileWithoutKey()
		{
			Put("s.txt", "shared");
			var url = manager.GetSignature(Item("s.txt").Result, DateTime.UtcNow.AddHours(1), null);
			Assert.Contains("sig=", url);
			Assert.Equal("shared", new WebClient().DownloadString(url));
			Assert.Throws<WebException>(() => new WebClient().DownloadString(url.Replace("sig=", "sig=x")));
		}

		[Fact]
		public void FirstSignatureOfTheFormExpiresAndReads()
		{
			Put("e.txt", "expiring");
			// Read once the form has loaded: the read permission it ticks last is in the signature.
			string url = Signature("e.txt", "sp=r", d => { });
			Assert.Contains("se=", url);
			Assert.Equal("expiring", new WebClient().DownloadString(url));
		}

		[Fact]
		public void SignatureOfAStoredPolicyReads()
		{
			Put("p.txt", "stored");
			var permissions = new TalraRo.CloudXplorer.AzureFiles.Infrastructure.SharePermissions();
			permissions.SharedAccessPolicies.Add(new TalraRo.CloudXplorer.AzureFiles.Infrastructure.SharedAccessPolicy("reader")
			{
				ExpiryTime = DateTime.UtcNow.AddHours(1), Permissions = TalraRo.CloudXplorer.AzureFiles.Infrastructure.SharedAccessPermissions.Read
			});
			((TalraRo.CloudXplorer.AzureFiles.ShareItem)ShareItem).Share.SetAclAsync(permissions).Wait();
			string url = Signature("p.txt", "si=reader", d =>
			{
				Answer(p => p.GetType().Name == "SharePolicyForm" && Find<ListView>(p, "listView").Items.Count > 0, p =>
				{
					Find<ListView>(p, "listView").Items[0].Checked = true;
					Find<Button>(p, "okButton").PerformClick();
				});
				Find<Button>(d, "browseButton").PerformClick();
			});
			Assert.Equal("stored", new WebClient().DownloadString(url));
		}

		/// <summary>Opens a file's signature dialog from its properties, lets <paramref name="act"/> work in it, and gives the first signature that holds <paramref name="mark"/>.</summary>
		private string Signature(string name, string mark, Action<Form> act)
		{
			string url = null;
			RunUi(async owner =>
			{
				Answer(f => f.GetType().Name == "FilePropertiesForm", f =>
				{
					Answer(d => d.GetType().Name == "ServiceSharedAccessSignatureForm", d =>
					{
						var wait = new System.Windows.Forms.Timer { Interval = 50 };
						wait.Tick += (s, e) =>
						{
							var rows = Find<DataGridView>(d, "signaturesGridView").Rows;
							var signature = rows.Count == 0 ? null : (string)rows[0].DataBoundItem.GetType().GetProperty("Signature").GetValue(rows[0].DataBoundItem);
							if (signature == null || !signature.Contains(mark)) return;
							wait.Stop();
							url = signature;
							d.Close();
							f.Close();
						};
						wait.Start();
						act(d);
					});
					Find<Button>(f, "signaturesButton").PerformClick();
				});
				manager.ShowProperties(owner, new[] { await Item(name) });
				for (int i = 0; i < 200 && url == null; i++) await Task.Delay(50);
			});
			return url;
		}

		[Fact]
		public void FilePropertiesShowTheFileType()
		{
			Put("t.bin", "typed");
			string type = null;
			RunUi(async owner =>
			{
				Answer(f => f.GetType().Name == "FilePropertiesForm", f => { type = Find<TextBox>(f, "typeTextBox").Text; f.Close(); });
				manager.ShowProperties(owner, new[] { await Item("t.bin") });
				for (int i = 0; i < 100 && type == null; i++) await Task.Delay(50);
			});
			Assert.Equal("BIN File", type);
		}

		[Fact]
		public void DownloadConflictNamesTheFile()
		{
			Put("d.txt", "new");
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			File.WriteAllText(Path.Combine(target, "d.txt"), "old");
			string texts = null;
			Func<Form, Button> skip = f => ButtonOf(f, "Do not save the file");
			RunUi(async owner =>
			{
				Answer(f => skip(f) != null, f => { texts = string.Join("\n", Descendants(f).OfType<Label>().Select(x => x.Text)); skip(f).PerformClick(); });
				await manager.DownloadAsync(owner, new[] { await Item("d.txt") }, target, DownloadBehavior.None, null);
			});
			Assert.Contains(Path.Combine(target, "d.txt"), texts);
			Assert.Equal("old", File.ReadAllText(Path.Combine(target, "d.txt")));
		}

		[Fact]
		public void LeftoverDownloadFileIsCut()
		{
			Put("s.txt", "short");
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			File.WriteAllText(Path.Combine(target, "s.txt.download"), "a much longer leftover");
			RunUi(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { await Item("s.txt") }, target, DownloadBehavior.None, null)));
			Assert.Equal("short", File.ReadAllText(Path.Combine(target, "s.txt")));
		}

		[Fact]
		public void BrokenGzipDownloadIsReported()
		{
			Put("z.txt", "not gzip");
			var file = FileOf("z.txt");
			file.Properties.ContentEncoding = "gzip";
			file.SetPropertiesAsync().Wait();
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			var done = true;
			RunUi(async owner =>
			{
				Answer(f => ButtonOf(f, "OK") != null, f => ButtonOf(f, "OK").PerformClick());
				done = await manager.DownloadAsync(owner, new[] { await Item("z.txt") }, target, DownloadBehavior.None, null);
			});
			Assert.False(done);
		}

		[Fact]
		public void FailedUploadIsReported()
		{
			var path = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(path, "lost");
			share.DeleteAsync().Wait();
			string texts = null;
			RunUi(async owner =>
			{
				Answer(f => ButtonOf(f, "OK") != null, f => { texts = string.Join("\n", Descendants(f).OfType<Label>().Select(x => x.Text)); ButtonOf(f, "OK").PerformClick(); });
				await manager.UploadAsync(owner, new[] { path }, ShareItem, UploadBehavior.None);
			});
			Assert.NotNull(texts);
		}

		[Fact]
		public void InterruptedUploadIsResumedToTheEnd()
		{
			var data = new byte[4 * 1024 * 1024 + 100];
			new Random(2).NextBytes(data);
			var path = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N"), "r.bin");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, data);
			var remote = FileOf("r.bin");
			remote.CreateAsync(data.Length).Wait();
			remote.WriteRangeAsync(new MemoryStream(data, 0, 4 * 1024 * 1024), 0, null).Wait();
			RunUi(async owner =>
			{
				Answer(f => ButtonOf(f, "Upload file next to it") != null, f => ButtonOf(f, "Upload file next to it").PerformClick());
				await manager.UploadAsync(owner, new[] { path }, ShareItem, UploadBehavior.None);
			});
			var stored = new byte[data.Length];
			remote.DownloadToByteArrayAsync(stored, 0).Wait();
			Assert.Equal(data, stored);
		}

		[Fact]
		public void UploadOpensTheFileDialog()
		{
			RunUi(owner =>
			{
				var command = ((IContextMenuBehavior)ShareItem).GetMenuItems(new ICloudItem[0], Keys.None).First(x => x != null);
				Answer(f => f.GetType().Name == "DialogForm", f => f.Close());
				command.Execute(new CommandState(ShareItem, new ICloudItem[0]));
				return Task.FromResult(0);
			});
		}

		[Fact]
		public void SharedAccessAccountReachesTheEndpointSetting()
		{
			var sas = new CloudStorageAccount(new StorageCredentials(AccountName, TalraRo.Stubs.AzureFilesServer.AzureFilesServer.DevelopmentKey), true).GetSharedAccessSignature(new SharedAccessAccountPolicy
			{
				Permissions = SharedAccessAccountPermissions.Read | SharedAccessAccountPermissions.List, Services = SharedAccessAccountServices.File,
				ResourceTypes = SharedAccessAccountResourceTypes.Service | SharedAccessAccountResourceTypes.Container | SharedAccessAccountResourceTypes.Object, SharedAccessExpiryTime = DateTime.UtcNow.AddHours(1)
			});
			var type = StorageAccountType.AzureFiles;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("https://" + AccountName + ".file.core.windows.net/" + sas);
			var sasAccount = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
			var shares = manager.ListAsync(default(HandleRef), sasAccount, ListBehavior.Folders, CancellationToken.None).Result;
			Assert.Contains(shares, x => x.Name == share.Name);
		}

		[Fact]
		public void ZipFileIsListedAsFolder()
		{
			using (var stream = new MemoryStream())
			{
				using (var zip = new ZipFile())
				{
					zip.AddEntry("dir/readme.txt", Encoding.ASCII.GetBytes("zipped"));
					zip.Save(stream);
				}
				FileOf("pack.zip").UploadFromByteArrayAsync(stream.ToArray(), 0, (int)stream.Length).Wait();
			}

			RunUi(async owner =>
			{
				var mount = Assert.IsAssignableFrom<IMountPoint>(await Item("pack.zip"));
				var dir = (await mount.ListAsync(null, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None)).Single();
				var file = (ICloudBlobItem)(await ((IMountItem)dir).GetMountPoint().ListAsync("dir/", ListBehavior.Files, CancellationToken.None)).Single();
				using (var content = new MemoryStream())
				{
					await manager.DownloadBlobAsync(file, content, null);
					Assert.Equal("zipped", Encoding.UTF8.GetString(content.ToArray()));
				}
			});
		}
	}
}
