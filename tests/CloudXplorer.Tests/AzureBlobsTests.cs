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
using Ionic.Zip;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Azure Blobs plug-in's jobs against azurite (127.0.0.1:10000), through the plug-in as the
	/// program's MEF container finds it, on a WinForms thread (run under xvfb-run).
	/// </summary>
	[Collection("IoC")]
	public class AzureBlobsTests : IDisposable
	{
		private static readonly CloudBlobClient Sdk = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient();
		private static readonly Amazon.S3.AmazonS3Client S3 = new Amazon.S3.AmazonS3Client("AKIDTEST", "secret", new Amazon.S3.AmazonS3Config { ServiceURL = "http://127.0.0.1:10097", ForcePathStyle = true, AuthenticationRegion = "us-east-1" });

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly CloudBlobContainer container;

		public AzureBlobsTests()
		{
			var resolver = new MefDependencyResolver();
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(resolver);
			IoC.Resolve<SettingsManager>().LoadSettings();

			var type = StorageAccountType.AzureDevStorage;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("devstoreaccount1", Convert.ToBase64String(Sdk.Credentials.ExportKey()), false);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
			manager = IoC.Resolve<IStorageManager>(type);
			container = Sdk.GetContainerReference("t" + Guid.NewGuid().ToString("N"));
			container.CreateAsync().Wait();
		}

		public void Dispose()
		{
			container.DeleteIfExistsAsync().Wait();
		}

		private static void RunUi(Func<HandleRef, Task> job)
		{
			UiThread.Run(job);
		}

		/// <summary>When a form of that class opens, acts on it (as the user would).</summary>
		private static void Answer(string formName, Action<Form> act)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == formName && x.Visible);
				if (form != null)
				{
					timer.Stop();
					act(form);
				}
			};
			timer.Start();
		}

		/// <summary>Answers the next question shown with Yes.</summary>
		private static void AnswerYes()
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var yes = Application.OpenForms.Cast<Form>().Where(x => x.Visible).SelectMany(All).OfType<Button>().FirstOrDefault(x => x.Text == "Yes");
				if (yes != null)
				{
					timer.Stop();
					yes.PerformClick();
				}
			};
			timer.Start();
		}

		private static T Find<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true).Single();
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

		/// <summary>A blob or folder of the test container, as the listing gives it.</summary>
		private async Task<ICloudItem> Item(string name)
		{
			var items = await manager.ListAsync(default(HandleRef), manager.GetChild(account, container.Name), ListBehavior.Folders | ListBehavior.Files, CancellationToken.None);
			return items.Single(x => x.Name == name);
		}

		private string Text(string name)
		{
			return container.GetBlockBlobReference(name).DownloadTextAsync().Result;
		}

		private void Put(string name, string text)
		{
			container.GetBlockBlobReference(name).UploadTextAsync(text).Wait();
		}

		[Fact]
		public void CloudAccountIsEnteredWithNameAndKey()
		{
			StorageAccount created = null;
			RunUi(owner =>
			{
				Answer("AccountDetailsForm", f =>
				{
					Find<RadioButton>(f, "accNameKeyRadioButton").Checked = true;
					Find<TextBox>(f, "accNameTextBox").Text = "myaccount";
					Find<TextBox>(f, "accKeyTextBox").Text = Convert.ToBase64String(Encoding.ASCII.GetBytes("secret key"));
					Find<Button>(f, "okButton").PerformClick();
				});
				created = IoC.Resolve<IStorageAccountManager>(StorageAccountType.AzureBlobs).ShowProperties(new Win32Window(owner), null);
				return Task.FromResult(0);
			});
			Assert.Equal(StorageAccountType.AzureBlobs, created.Type);
			Assert.Equal("myaccount", created.AccountInfo.AccountName);
		}

		[Fact]
		public void DevelopmentAccountKeepsItsGroupWhenEdited()
		{
			var type = StorageAccountType.AzureDevStorage;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("devstoreaccount1", Convert.ToBase64String(Sdk.Credentials.ExportKey()), false);
			info.GroupName = "local";
			StorageAccount edited = null;
			RunUi(owner =>
			{
				Answer("DevStorageAccountDetailsForm", f => Find<Button>(f, "okButton").PerformClick());
				edited = IoC.Resolve<IStorageAccountManager>(type).ShowProperties(new Win32Window(owner), new StorageAccount(info, type));
				return Task.FromResult(0);
			});
			Assert.Equal("local", edited.AccountInfo.GroupName);
		}

		[Fact]
		public void NewContainerIsCreatedAndListed()
		{
			var name = container.Name + "b";
			RunUi(async owner =>
			{
				Answer("CreateNewContainerForm", f => { Find<TextBox>(f, "textBox").Text = name; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewContainer(owner, account);
				await Until(async () => (await manager.ListAsync(owner, account, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None)).Any(x => x.Name == name));
			});
			Assert.True(Sdk.GetContainerReference(name).DeleteIfExistsAsync().Result);
		}

		[Fact]
		public void NewFolderIsCreatedAndListed()
		{
			RunUi(async owner =>
			{
				var parent = manager.GetChild(account, container.Name);
				Answer("CreateNewFolderForm", f => { Find<TextBox>(f, "textBox").Text = "docs"; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, parent);
				await Until(async () => (await manager.ListAsync(owner, parent, ListBehavior.Folders, CancellationToken.None)).OfType<ICloudFolderItem>().Any(x => x.Name == "docs"));
			});
		}

		[Fact]
		public void FolderNameWithEmptyPartIsRefusedWithItsReason()
		{
			string shown = null;
			System.Collections.Generic.IEnumerable<string> Texts(Control c) => new[] { c.Text }.Concat(c.Controls.Cast<Control>().SelectMany(Texts));
			RunUi(async owner =>
			{
				Answer("CreateNewFolderForm", f => { Find<TextBox>(f, "textBox").Text = "a//b"; Find<Button>(f, "okButton").PerformClick(); });
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) =>
				{
					var box = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Text == "CloudXplorer" && x.Visible);
					if (box != null)
					{
						timer.Stop();
						shown = string.Join(" ", Texts(box));
						box.Close();
						Answer("CreateNewFolderForm", g => g.Close());
					}
				};
				timer.Start();
				manager.CreateNewFolder(owner, manager.GetChild(account, container.Name));
				await Until(() => Task.FromResult(shown != null));
			});
			Assert.Contains("must not be empty or have an empty part between slashes", shown);
		}

		[Fact]
		public void FileIsUploadedAsBlockBlob()
		{
			var file = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "uploaded");
			RunUi(owner => manager.UploadAsync(owner, new[] { file }, manager.GetChild(account, container.Name), UploadBehavior.ForceOverwrite));
			Assert.Equal("uploaded", Text(Path.GetFileName(file)));
		}

		[Fact]
		public void FolderIsDownloadedWithItsBlobs()
		{
			Put("a/b/c.txt", "deep");
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(target);
			RunUi(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { await Item("a") }, target, DownloadBehavior.None, null)));
			Assert.Equal("deep", File.ReadAllText(Path.Combine(target, "a", "b", "c.txt")));
		}

		[Fact]
		public void BlobIsCopiedIntoFolder()
		{
			Put("x.txt", "copy me");
			Put("dest/$$$.$$$", "");
			RunUi(async owner => await manager.CopyAsync(owner, new[] { await Item("x.txt") }, await Item("dest")));
			Assert.Equal("copy me", Text("dest/x.txt"));
			Assert.Equal("copy me", Text("x.txt"));
		}

		[Fact]
		public void BlobAndFolderAreRenamed()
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
			Assert.False(container.GetBlockBlobReference("old.txt").ExistsAsync().Result);
			Assert.False(container.GetBlockBlobReference("dir/inner.txt").ExistsAsync().Result);
		}

		[Fact]
		public void BlobsFoldersAndContainersAreDeleted()
		{
			Put("gone.txt", "1");
			Put("f/gone.txt", "2");
			RunUi(async owner => { AnswerYes(); await manager.DeleteAsync(owner, new[] { await Item("gone.txt"), await Item("f") }, false, false); });
			Assert.Empty(container.ListBlobsSegmentedAsync(null, true, BlobListingDetails.None, null, null, null, null).Result.Results);
			RunUi(owner => { AnswerYes(); return manager.DeleteAsync(owner, new[] { manager.GetChild(account, container.Name) }, false, false); });
			Assert.False(container.ExistsAsync().Result);
		}

		[Fact]
		public void MetadataIsEditedInProperties()
		{
			Put("m.txt", "meta");
			RunUi(async owner =>
			{
				var closed = new TaskCompletionSource<bool>();
				Answer("BlobPropertiesForm", f =>
				{
					f.FormClosed += (s, e) => closed.TrySetResult(true);
					var tabs = Find<TabControl>(f, "tabControl");
					tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(x => x.Name == "metaDataTabPage");
					var grid = Find<DataGridView>(f, "metaDataGridView");
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						if (!grid.Enabled) return;
						wait.Stop();
						var row = grid.Rows[grid.Rows.Add()];
						row.Cells[0].Value = "owner";
						row.Cells[1].Value = "tests";
						Find<Button>(f, "okButton").PerformClick();
					};
					wait.Start();
				});
				manager.ShowProperties(owner, new[] { await Item("m.txt") });
				await closed.Task;
			});
			var blob = container.GetBlockBlobReference("m.txt");
			blob.FetchAttributesAsync().Wait();
			Assert.Equal("tests", blob.Metadata["owner"]);
		}

		[Fact]
		public void ContainerPublicAccessIsSetInProperties()
		{
			RunUi(async owner =>
			{
				var closed = new TaskCompletionSource<bool>();
				Answer("BlobPropertiesForm", f =>
				{
					f.FormClosed += (s, e) => closed.TrySetResult(true);
					var tabs = Find<TabControl>(f, "tabControl");
					tabs.SelectedTab = tabs.TabPages.Cast<TabPage>().Single(x => x.Name == "policiesTabPage");
					var acl = Find<ComboBox>(f, "aclComboBox");
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						if (!acl.Enabled) return;
						wait.Stop();
						acl.SelectedIndex = 2;
						Find<Button>(f, "okButton").PerformClick();
					};
					wait.Start();
				});
				manager.ShowProperties(owner, new[] { manager.GetChild(account, container.Name) });
				await closed.Task;
			});
			Assert.Equal(BlobContainerPublicAccessType.Container, container.GetPermissionsAsync().Result.PublicAccess);
		}

		[Fact]
		public void SignatureReadsBlobWithoutKey()
		{
			Put("s.txt", "shared");
			var url = manager.GetSignature(Item("s.txt").Result, DateTime.UtcNow.AddHours(1), null);
			Assert.Contains("sig=", url);
			Assert.Equal("shared", new WebClient().DownloadString(url));
		}

		[Fact]
		public void ZipBlobIsListedAsFolder()
		{
			using (var stream = new MemoryStream())
			{
				using (var zip = new ZipFile())
				{
					zip.AddEntry("dir/readme.txt", Encoding.ASCII.GetBytes("zipped"));
					zip.Save(stream);
				}
				container.GetBlockBlobReference("pack.zip").UploadFromByteArrayAsync(stream.ToArray(), 0, (int)stream.Length).Wait();
			}

			RunUi(async owner =>
			{
				var all = ListBehavior.Folders | ListBehavior.Files;
				var mount = (await manager.ListAsync(owner, manager.GetChild(account, container.Name), all, CancellationToken.None)).Single(x => x.Name == "pack.zip");
				Assert.IsAssignableFrom<IMountPoint>(mount);
				var dir = (await manager.ListAsync(owner, mount, all, CancellationToken.None)).Single();
				var file = (ICloudBlobItem)(await manager.ListAsync(owner, dir, all, CancellationToken.None)).Single();
				using (var content = new MemoryStream())
				{
					await manager.DownloadBlobAsync(file, content, null);
					Assert.Equal("zipped", Encoding.UTF8.GetString(content.ToArray()));
				}
			});
		}

		[Fact]
		public void IsoBlobIsListedAsFolder()
		{
			var builder = new DiscUtils.Iso9660.CDBuilder { UseJoliet = true };
			builder.AddFile("DOCS\\README.TXT", Encoding.ASCII.GetBytes("on disc"));
			using (var stream = new MemoryStream())
			{
				builder.Build(stream);
				container.GetBlockBlobReference("disc.iso").UploadFromByteArrayAsync(stream.ToArray(), 0, (int)stream.Length).Wait();
			}

			RunUi(async owner =>
			{
				var all = ListBehavior.Folders | ListBehavior.Files;
				var mount = (await manager.ListAsync(owner, manager.GetChild(account, container.Name), all, CancellationToken.None)).Single(x => x.Name == "disc.iso");
				var dir = (await manager.ListAsync(owner, mount, all, CancellationToken.None)).Single();
				var file = (ICloudBlobItem)(await manager.ListAsync(owner, dir, all, CancellationToken.None)).Single();
				using (var content = new MemoryStream())
				{
					await manager.DownloadBlobAsync(file, content, null);
					Assert.Equal("on disc", Encoding.ASCII.GetString(content.ToArray()));
				}
			});
		}

		[Fact]
		public void VhdIsCreatedAsFixedDiskPageBlob()
		{
			RunUi(owner =>
			{
				var parent = manager.GetChild(account, container.Name);
				var command = ((IContextMenuBehavior)parent).GetMenuItems(new ICloudItem[0], Keys.None).Single(x => x != null && x.Text == TextOf("CreateVhd"));
				Answer("CreateVhdForm", f =>
				{
					f.Controls.OfType<TextBox>().Single().Text = "disk.vhd";
					f.Controls.OfType<ComboBox>().Single().SelectedIndex = 0;
					f.Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
				});
				command.Execute(new CommandState(parent, new ICloudItem[0]));
				return Task.FromResult(0);
			});
			AssertFixedVhd("disk.vhd", 1024 * 1024);
		}

		[Fact]
		public void VhdIsUploadedAsPageBlob()
		{
			var file = Path.Combine(Path.GetTempPath(), "d" + Guid.NewGuid().ToString("N") + ".vhd");
			using (var stream = File.Create(file))
			{
				DiscUtils.Vhd.Disk.InitializeFixed(stream, DiscUtils.Streams.Ownership.None, 1024 * 1024).Dispose();
			}
			RunUi(owner => manager.UploadAsync(owner, new[] { file }, manager.GetChild(account, container.Name), UploadBehavior.PageBlob | UploadBehavior.ForceOverwrite));
			AssertFixedVhd(Path.GetFileName(file), 1024 * 1024);
		}

		[Fact]
		public void VhdIsExpanded()
		{
			container.GetPageBlobReference("e.vhd").CreateAsync(1024 * 1024 + 512).Wait();
			RunUi(async owner =>
			{
				var item = await Item("e.vhd");
				Answer("ExpandVhdForm", f =>
				{
					f.Controls.OfType<ComboBox>().Single().SelectedIndex = 0;
					f.Controls.OfType<NumericUpDown>().Single().Value = 2;
					f.Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
				});
				Command(item, "ExpandVhd").Execute(new CommandState(item.GetParent(), new[] { item }));
			});
			AssertFixedVhd("e.vhd", 2 * 1024 * 1024);
		}

		[Fact]
		public void SnapshotIsCreated()
		{
			Put("snap.txt", "v1");
			RunUi(async owner =>
			{
				var item = await Item("snap.txt");
				await Command(item, "CreateSnapshots").ExecuteAsync(new CommandState(item.GetParent(), new[] { item }));
			});
			var blobs = container.ListBlobsSegmentedAsync(null, true, BlobListingDetails.Snapshots, null, null, null, null).Result.Results.Cast<CloudBlob>();
			Assert.Single(blobs, x => x.IsSnapshot && x.Name == "snap.txt");
		}

		[Fact]
		public void SnapshotCreatedInPropertiesIsListedUnderToday()
		{
			Put("g.txt", "v1");
			ListViewItem listed = null;
			string[] more = null;
			RunUi(async owner =>
			{
				Answer("BlobPropertiesForm", f =>
				{
					var list = Find<ListView>(f, "snapshotsListView");
					var create = Find<Button>(f, "createSnapshotButton");
					Find<TabControl>(f, "tabControl").SelectedTab = (TabPage)list.Parent;
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						if (list.Items.Count == 0)
						{
							if (create.Enabled) create.PerformClick();
							return;
						}
						wait.Stop();
						listed = list.Items[0];
						more = ((ContextMenu)f.GetType().GetField("contextMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).MenuItems.Cast<MenuItem>().Select(x => x.Text).ToArray();
						f.Close();
					};
					wait.Start();
				});
				manager.ShowProperties(owner, new[] { await Item("g.txt") });
				await Until(() => Task.FromResult(listed != null));
			});
			Assert.Equal("Today", listed.Group?.Header);
			Assert.Equal(new[] { "Copy to...", "Download to..." }, more);
		}

		[Fact]
		public void CopyTargetBrowserKeepsTheAccountNameOnceItsContainersLoad()
		{
			var accounts = IoC.Resolve<IAccountManager>();
			if (accounts.Accounts == null)
			{
				((AccountManager)accounts).Load();
			}
			var type = StorageAccountType.AzureBlobs;
			var cloud = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("devstoreaccount1", Convert.ToBase64String(Sdk.Credentials.ExportKey()), false), type);
			accounts.Accounts.Add(cloud);
			try
			{
				RunUi(async owner =>
				{
					using (var form = (Form)Activator.CreateInstance(Type.GetType("TalraRo.CloudXplorer.AzureBlobs.UI.BrowseFolderForm, TalraRo.CloudXplorer.AzureBlobs"), true))
					{
						form.Show();
						var tree = Find<TreeView>(form, "treeView");
						await Until(() => Task.FromResult(tree.Nodes.Count > 0));
						var node = tree.Nodes.Cast<TreeNode>().Single(x => x.Tag == cloud);
						node.Expand();
						await Until(() => Task.FromResult(node.Nodes.Cast<TreeNode>().Any(x => x.Text == container.Name)));
						Assert.Equal("devstoreaccount1", node.Text);
					}
				});
			}
			finally
			{
				accounts.Accounts.Remove(cloud);
			}
		}

		[Fact]
		public void DeleteSnapshotsNamesTheItemAndDeletesItsSnapshots()
		{
			Put("d.txt", "v1");
			container.GetBlockBlobReference("d.txt").SnapshotAsync().Wait();
			string prompt = null;
			RunUi(async owner =>
			{
				var timer = new System.Windows.Forms.Timer { Interval = 50 };
				timer.Tick += (s, e) =>
				{
					var yes = Application.OpenForms.Cast<Form>().Where(x => x.Visible).SelectMany(All).OfType<Button>().FirstOrDefault(x => x.Text == "Yes");
					if (yes == null) return;
					timer.Stop();
					prompt = string.Join(" ", All(yes.FindForm()).OfType<Label>().Select(x => x.Text));
					yes.PerformClick();
				};
				timer.Start();
				var item = await Item("d.txt");
				await Command(item, "DeleteSnapshots").ExecuteAsync(new CommandState(item.GetParent(), new[] { item }));
			});
			Assert.Contains("snapshots of the item d.txt?", prompt);
			var blobs = container.ListBlobsSegmentedAsync(null, true, BlobListingDetails.Snapshots, null, null, null, null).Result.Results.Cast<CloudBlob>();
			Assert.DoesNotContain(blobs, x => x.IsSnapshot);
		}

		[Fact]
		public void LeaseIsAcquired()
		{
			Put("l.txt", "leased");
			RunUi(async owner =>
			{
				var item = await Item("l.txt");
				await Command(item, "AcquireLease").ExecuteAsync(new CommandState(item.GetParent(), new[] { item }));
			});
			var blob = container.GetBlockBlobReference("l.txt");
			blob.FetchAttributesAsync().Wait();
			Assert.Equal(LeaseState.Leased, blob.Properties.LeaseState);
			blob.BreakLeaseAsync(TimeSpan.Zero).Wait();
		}

		[Fact]
		public void FolderIsUploadedWithItsFiles()
		{
			var folder = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			File.WriteAllText(Path.Combine(folder, "a.txt"), "top");
			File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "deep");
			RunUi(owner => manager.UploadAsync(owner, new[] { folder }, manager.GetChild(account, container.Name), UploadBehavior.ForceOverwrite));
			Assert.Equal("top", Text(Path.GetFileName(folder) + "/a.txt"));
			Assert.Equal("deep", Text(Path.GetFileName(folder) + "/sub/b.txt"));
		}

		[Fact]
		public void UploadedBlobGetsContentTypeAndCacheControlPreset()
		{
			TalraRo.CloudXplorer.Common.Infrastructure.CacheControlManager.Assign(new[] { Tuple.Create(".txt", "max-age=60") });
			var file = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "typed");
			RunUi(owner => manager.UploadAsync(owner, new[] { file }, manager.GetChild(account, container.Name), UploadBehavior.ForceOverwrite));
			var blob = container.GetBlockBlobReference(Path.GetFileName(file));
			blob.FetchAttributesAsync().Wait();
			Assert.Equal("text/plain", blob.Properties.ContentType);
			Assert.Equal("max-age=60", blob.Properties.CacheControl);
		}

		/// <summary>Puts objects ("key=text") into an S3 bucket named as the test container; gives the bucket's listing.</summary>
		private ICloudItem[] S3Items(params string[] objects)
		{
			S3.PutBucketAsync(container.Name).Wait();
			foreach (var pair in objects.Select(x => x.Split('=')))
			{
				S3.PutObjectAsync(new Amazon.S3.Model.PutObjectRequest { BucketName = container.Name, Key = pair[0], ContentBody = pair[1] }).Wait();
			}
			var type = StorageAccountType.AmazonS3;
			var s3Account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("AKIDTEST", "secret", false), type));
			var s3Manager = IoC.Resolve<IStorageManager>(type);
			return s3Manager.ListAsync(default(HandleRef), s3Manager.GetChild(s3Account, container.Name), ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.ToArray();
		}

		[Fact]
		public void S3ObjectIsPastedThroughItsSignedUrl()
		{
			var items = S3Items("s3.txt=from s3");
			RunUi(owner => manager.CopyAsync(owner, items, manager.GetChild(account, container.Name)));
			Assert.Equal("from s3", Text("s3.txt"));
		}

		[Fact]
		public void S3FolderIsPastedWithItsObjectsAndFolders()
		{
			var items = S3Items("f/a.txt=top", "f/empty/=");
			RunUi(owner => manager.CopyAsync(owner, items, manager.GetChild(account, container.Name)));
			Assert.Equal("top", Text("f/a.txt"));
			Assert.NotEmpty(container.ListBlobsSegmentedAsync("f/empty/", null).Result.Results);
		}

		[Fact]
		public void S3FolderIsMovedAndItsObjectsDeleted()
		{
			var data = new DataObject();
			data.SetData(typeof(ICloudItem[]), S3Items("m/=", "m/x.txt=moved"));
			RunUi(owner => manager.DropAsync(owner, data, DragDropEffects.Move, manager.GetChild(account, container.Name)));
			Assert.Equal("moved", Text("m/x.txt"));
			Assert.Empty(S3.ListObjectsAsync(container.Name).Result.S3Objects);
		}

		[Fact]
		public void DevelopmentStorageUrlNamesTheAccount()
		{
			Put("u.txt", "url");
			Assert.Equal(container.Uri + "/u.txt", manager.GetUri(Item("u.txt").Result));
		}

		[Fact]
		public void FirstSignatureOfTheFormExpiresAndReads()
		{
			Put("e.txt", "expiring");
			string url = null;
			RunUi(async owner =>
			{
				Answer("BlobPropertiesForm", f =>
				{
					Answer("ServiceSharedAccessSignatureForm", d =>
					{
						// Read once the form has loaded: the read permission it ticks last is in the signature.
						var wait = new System.Windows.Forms.Timer { Interval = 50 };
						wait.Tick += (s, e) =>
						{
							var rows = Find<DataGridView>(d, "signaturesGridView").Rows;
							var signature = rows.Count == 0 ? null : (string)rows[0].DataBoundItem.GetType().GetProperty("Signature").GetValue(rows[0].DataBoundItem);
							if (signature == null || !signature.Contains("sp=r")) return;
							wait.Stop();
							url = signature;
							d.Close();
							f.Close();
						};
						wait.Start();
					});
					Find<Button>(f, "signaturesButton").PerformClick();
				});
				manager.ShowProperties(owner, new[] { await Item("e.txt") });
				await Until(() => Task.FromResult(url != null));
			});
			Assert.Contains("se=", url);
			Assert.Equal("expiring", new WebClient().DownloadString(url));
		}

		[Fact]
		public void PolicySavedInPropertiesOffersSignatureFromPolicy()
		{
			Put("p.txt", "policy");
			RunUi(async owner =>
			{
				var closed = new TaskCompletionSource<bool>();
				Answer("BlobPropertiesForm", f =>
				{
					f.FormClosed += (s, e) => closed.TrySetResult(true);
					var acl = Find<ComboBox>(f, "aclComboBox");
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						if (!acl.Enabled) return;
						wait.Stop();
						var model = f.GetType().GetProperty("Controller").GetValue(f).GetType().GetProperty("Model");
						var policy = new TalraRo.CloudXplorer.AzureBlobs.Infrastructure.SharedAccessPolicy("readers") { ExpiryTime = DateTime.UtcNow.AddDays(1), Permissions = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.SharedAccessPermissions.Read };
						model.PropertyType.GetProperty("ContainerPolicies").SetValue(model.GetValue(f.GetType().GetProperty("Controller").GetValue(f)), new System.Collections.Generic.List<TalraRo.CloudXplorer.AzureBlobs.Infrastructure.SharedAccessPolicy> { policy });
						Find<Button>(f, "okButton").PerformClick();
					};
					wait.Start();
				});
				manager.ShowProperties(owner, new[] { manager.GetChild(account, container.Name) });
				await closed.Task;
				Assert.NotNull(Command(await Item("p.txt"), "SharedAccessSignatureFromPolicy"));
			});
		}

		[Fact]
		public void NewPolicyKeepsTheExpiryEnteredApartFromItsStart()
		{
			RunUi(async owner =>
			{
				var closed = new TaskCompletionSource<bool>();
				Answer("BlobPropertiesForm", f =>
				{
					f.FormClosed += (s, e) => closed.TrySetResult(true);
					var policies = Find<Button>(f, "policiesButton");
					Find<TabControl>(f, "tabControl").SelectedTab = (TabPage)policies.Parent;
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						if (!policies.CanSelect) return;
						wait.Stop();
						Answer("SharedAccessPolicyForm", p =>
						{
							Answer("PolicyEditForm", d =>
							{
								// The user names the policy, ticks Expiry, moves to its year and steps it up a year.
								Find<TextBox>(d, "idTextBox").Text = "readers";
								var expiry = Find<DateTimePicker>(d, "expiryDateTimePicker");
								expiry.Checked = true;
								var key = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
								key.Invoke(expiry, new object[] { new KeyEventArgs(Keys.Right) });
								key.Invoke(expiry, new object[] { new KeyEventArgs(Keys.Up) });
								Find<Button>(d, "okButton").PerformClick();
							});
							Find<Button>(p, "newButton").PerformClick();
							Find<Button>(p, "okButton").PerformClick();
						});
						policies.PerformClick();
						Find<Button>(f, "okButton").PerformClick();
					};
					wait.Start();
				});
				manager.ShowProperties(owner, new[] { manager.GetChild(account, container.Name) });
				await closed.Task;
			});
			var policy = container.GetPermissionsAsync().Result.SharedAccessPolicies.Values.Single();
			Assert.InRange((policy.SharedAccessExpiryTime - policy.SharedAccessStartTime).Value.TotalDays, 364, 367);
		}

		[Fact]
		public void ContentTypeAppliedInPropertiesShowsAgain()
		{
			Put("t.txt", "typed");
			string shown = null;
			RunUi(async owner =>
			{
				Answer("BlobPropertiesForm", f =>
				{
					var advanced = Find<Button>(f, "advancedButton");
					var apply = Find<Button>(f, "applyButton");
					Answer("AdvancedBlobPropertiesForm", a => { Find<TextBox>(a, "contentTypeTextBox").Text = "text/html"; Find<Button>(a, "okButton").PerformClick(); });
					advanced.PerformClick();
					apply.PerformClick();
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						if (apply.Enabled || !advanced.Enabled) return;
						wait.Stop();
						Answer("AdvancedBlobPropertiesForm", a => { shown = Find<TextBox>(a, "contentTypeTextBox").Text; a.Close(); });
						advanced.PerformClick();
						f.Close();
					};
					wait.Start();
				});
				manager.ShowProperties(owner, new[] { await Item("t.txt") });
				await Until(() => Task.FromResult(shown != null));
			});
			var blob = container.GetBlockBlobReference("t.txt");
			blob.FetchAttributesAsync().Wait();
			Assert.Equal("text/html", blob.Properties.ContentType);
			Assert.Equal("text/html", shown);
		}

		[Fact]
		public void AccountSignatureOfAnAccountWithEndpointSuffixLinksItsBlobHost()
		{
			var type = StorageAccountType.AzureBlobs;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("myaccount", Convert.ToBase64String(Encoding.ASCII.GetBytes("secret key")), true);
			info.GetType().GetProperty("AdditionalInfo").SetValue(info, "core.chinacloudapi.cn");
			var item = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
			string link = null;
			RunUi(owner =>
			{
				Answer("AccountSharedAccessSignatureForm", f =>
				{
					var wait = new System.Windows.Forms.Timer { Interval = 50 };
					wait.Tick += (s, e) =>
					{
						link = Find<TextBox>(f, "signatureTextBox").Text;
						if (string.IsNullOrEmpty(link)) return;
						wait.Stop();
						f.Close();
					};
					wait.Start();
				});
				((IContextMenuBehavior)item).GetMenuItems(null, Keys.None).Single(x => x != null && x.Text == TextOf("Signatures")).Execute(new CommandState(item));
				return Task.FromResult(0);
			});
			Assert.StartsWith("https://myaccount.blob.core.chinacloudapi.cn/?", link);
		}

		[Fact]
		public void FileIsUploadedOverASmallerPageBlob()
		{
			var file = Path.Combine(Path.GetTempPath(), "p" + Guid.NewGuid().ToString("N") + ".bin");
			File.WriteAllBytes(file, Enumerable.Range(0, 2048).Select(x => (byte)(x % 251 + 1)).ToArray());
			container.GetPageBlobReference(Path.GetFileName(file)).CreateAsync(512).Wait();
			RunUi(owner => manager.UploadAsync(owner, new[] { file }, manager.GetChild(account, container.Name), UploadBehavior.PageBlob | UploadBehavior.ForceOverwrite));
			var bytes = new byte[2048];
			container.GetPageBlobReference(Path.GetFileName(file)).DownloadToByteArrayAsync(bytes, 0).Wait();
			Assert.Equal(File.ReadAllBytes(file), bytes);
		}

		[Fact]
		public void FileIsPutIntoAnAppendBlob()
		{
			var file = Path.Combine(Path.GetTempPath(), "a" + Guid.NewGuid().ToString("N") + ".log");
			File.WriteAllText(file, "appended");
			long reported = 0;
			var blob = ((TalraRo.CloudXplorer.AzureBlobs.ContainerItem)manager.GetChild(account, container.Name)).Container.GetAppendBlobReference("log.txt");
			blob.PutAsync(file, 8, false, c => { reported = c; return false; }).Wait();
			Assert.Equal("appended", container.GetAppendBlobReference("log.txt").DownloadTextAsync().Result);
			Assert.Equal(8, reported);
			Assert.Equal(8, blob.Properties.Length);
		}

		[Fact]
		public void BlockBlobDownloadReportsItsProgress()
		{
			Put("dl.txt", "downloaded");
			var type = StorageAccountType.AzureBlobs;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("devstoreaccount1", Convert.ToBase64String(Sdk.Credentials.ExportKey()), false);
			var content = new MemoryStream();
			long reported = 0;
			TalraRo.CloudXplorer.AzureBlobs.Infrastructure.BlockBlob.Get(new StorageAccount(info, type), container.GetBlockBlobReference("dl.txt").Uri, content, c => { reported = c; return false; });
			Assert.Equal("downloaded", Encoding.ASCII.GetString(content.ToArray()));
			Assert.Equal(10, reported);
		}

		[Fact]
		public void StreamOverOneChunkIsPutIntoAPageBlob()
		{
			// One page in 128 holds data, so both 4 MB chunks carry pages without thousands of writes.
			var data = Enumerable.Range(0, 5 * 1024 * 1024 + 1024).Select(x => x / 512 % 128 == 1 ? (byte)(x % 251 + 1) : (byte)0).ToArray();
			var blob = ((TalraRo.CloudXplorer.AzureBlobs.ContainerItem)manager.GetChild(account, container.Name)).Container.GetPageBlobReference("big.bin");
			blob.PutAsync(new MemoryStream(data)).Wait();
			var bytes = new byte[data.Length];
			container.GetPageBlobReference("big.bin").DownloadToByteArrayAsync(bytes, 0).Wait();
			Assert.Equal(data, bytes);
		}

		[Fact]
		public void VhdExpandedClearsItsOldFooter()
		{
			var blob = container.GetPageBlobReference("f.vhd");
			blob.CreateAsync(1024 * 1024 + 512).Wait();
			var footer = new byte[512];
			Encoding.ASCII.GetBytes("conectix").CopyTo(footer, 0);
			blob.WritePagesAsync(new MemoryStream(footer), 1024 * 1024, null).Wait();
			RunUi(async owner =>
			{
				var item = await Item("f.vhd");
				Answer("ExpandVhdForm", f =>
				{
					f.Controls.OfType<ComboBox>().Single().SelectedIndex = 0;
					f.Controls.OfType<NumericUpDown>().Single().Value = 2;
					f.Controls.OfType<Button>().Single(x => x.Text == "OK").PerformClick();
				});
				Command(item, "ExpandVhd").Execute(new CommandState(item.GetParent(), new[] { item }));
			});
			AssertFixedVhd("f.vhd", 2 * 1024 * 1024);
			var old = new byte[512];
			blob.DownloadRangeToByteArrayAsync(old, 0, 1024 * 1024, 512).Wait();
			Assert.All(old, x => Assert.Equal(0, x));
		}

		/// <summary>A command of the item's context menu, as the program lists it.</summary>
		private static MenuItemCommandBase Command(ICloudItem item, string menu)
		{
			return ((IContextMenuBehavior)item.GetParent()).GetMenuItems(new[] { item }, Keys.None).Single(x => x != null && x.Text == TextOf(menu));
		}

		private void AssertFixedVhd(string name, long size)
		{
			var blob = container.GetPageBlobReference(name);
			blob.FetchAttributesAsync().Wait();
			Assert.Equal(size + 512, blob.Properties.Length);
			var footer = new byte[512];
			blob.DownloadRangeToByteArrayAsync(footer, 0, size, 512).Wait();
			Assert.Equal("conectix", Encoding.ASCII.GetString(footer, 0, 8));
			Assert.Equal(2, footer[63]);
		}

		private static string TextOf(string menu)
		{
			var type = Type.GetType("TalraRo.CloudXplorer.AzureBlobs.Properties.Menus, TalraRo.CloudXplorer.AzureBlobs");
			return (string)type.GetProperty(menu, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}
	}
}
