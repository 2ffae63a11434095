using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Amazon.S3;
using Amazon.S3.Model;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Amazon S3 plug-in's jobs against moto_server (AmazonS3Endpoint, 127.0.0.1:10097),
	/// through the plug-in as the program's MEF container finds it, on a WinForms thread.
	/// </summary>
	[Collection("IoC")]
	public class AmazonS3Tests
	{
		private static readonly AmazonS3Client Sdk = new AmazonS3Client("AKIDTEST", "secret",
			new AmazonS3Config { ServiceURL = "http://127.0.0.1:10097", ForcePathStyle = true, AuthenticationRegion = "us-east-1" });

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly string bucket = "t" + Guid.NewGuid().ToString("N");

		public AmazonS3Tests()
		{
			var resolver = new MefDependencyResolver();
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(resolver);
			// The program reads its settings at start; the transfer parallelism comes from them.
			var preferences = IoC.Resolve<TalraRo.CloudXplorer.Common.Infrastructure.IPreferenceManager>();
			preferences.GetType().GetMethod("LoadSettings").Invoke(preferences, null);

			var type = StorageAccountType.AmazonS3;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("AKIDTEST", "secret", false);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
			manager = IoC.Resolve<IStorageManager>(type);
			Sdk.PutBucketAsync(bucket).Wait();
		}

		private static void RunUi(Func<HandleRef, Task> job)
		{
			UiThread.Run(job);
		}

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

		private static T Find<T>(Form form, string name) where T : Control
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

		private ICloudItem Bucket
		{
			get { return manager.GetChild(account, bucket); }
		}

		/// <summary>An object or folder of the bucket as the listing gives it.</summary>
		private ICloudItem Item(string path)
		{
			ICloudItem parent = Bucket;
			var parts = path.Split('/');
			foreach (var part in parts.Take(parts.Length - 1))
			{
				parent = manager.GetChild(parent, part);
			}
			return manager.ListAsync(new HandleRef(), parent, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None).Result.Single(x => x.Name == parts.Last());
		}

		private string Text(string key)
		{
			using (var response = Sdk.GetObjectAsync(bucket, key).Result)
			using (var reader = new StreamReader(response.ResponseStream))
			{
				return reader.ReadToEnd();
			}
		}

		private bool Exists(string key)
		{
			return Sdk.ListObjectsAsync(bucket, key).Result.S3Objects.Any(x => x.Key == key);
		}

		private void Put(string key, string text)
		{
			Sdk.PutObjectAsync(new PutObjectRequest { BucketName = bucket, Key = key, ContentBody = text }).Wait();
		}

		/// <summary>Opens an item's properties window as the program does; gives a text box's value once shown.</summary>
		private string Shown(ICloudItem item, string formName, string textBox)
		{
			string value = null;
			RunUi(async owner =>
			{
				Form form = null;
				Answer(formName, f => form = f);
				manager.ShowProperties(owner, new[] { item });
				await Until(() => Task.FromResult(form != null));
				value = Find<TextBox>(form, textBox).Text;
				form.Close();
			});
			return value;
		}

		[Fact]
		public void NewBucketIsCreatedAndListed()
		{
			var name = bucket + "b";
			RunUi(async owner =>
			{
				Answer("CreateNewBucketForm", f => { Find<TextBox>(f, "nameTextBox").Text = name; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewContainer(owner, account);
				await Until(async () => (await manager.ListAsync(owner, account, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None)).Any(x => x.Name == name));
			});
			Sdk.DeleteBucketAsync(name).Wait();
		}

		[Fact]
		public void NewFolderIsCreatedAndListed()
		{
			RunUi(async owner =>
			{
				Answer("CreateNewFolderForm", f => { Find<TextBox>(f, "nameTextBox").Text = "docs"; Find<Button>(f, "okButton").PerformClick(); });
				manager.CreateNewFolder(owner, Bucket);
				await Until(async () => (await manager.ListAsync(owner, Bucket, ListBehavior.Folders, CancellationToken.None)).OfType<ICloudFolderItem>().Any(x => x.Name == "docs"));
			});
		}

		[Fact]
		public void NewBucketAndNewFolderAreCancelled()
		{
			RunUi(async owner =>
			{
				Form bucketForm = null, folderForm = null;
				Answer("CreateNewBucketForm", f => { bucketForm = f; ((Button)f.CancelButton).PerformClick(); });
				manager.CreateNewContainer(owner, account);
				await Until(() => Task.FromResult(bucketForm != null && bucketForm.IsDisposed));
				Answer("CreateNewFolderForm", f => { folderForm = f; ((Button)f.CancelButton).PerformClick(); });
				manager.CreateNewFolder(owner, Bucket);
				await Until(() => Task.FromResult(folderForm != null && folderForm.IsDisposed));
			});
		}

		[Fact]
		public void FileIsUploadedCompressedAndGzipObjectIsDownloadedDecoded()
		{
			var file = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "uploaded");
			RunUi(owner => manager.UploadAsync(owner, new[] { file }, Bucket, UploadBehavior.ForceOverwrite | UploadBehavior.Compress | UploadBehavior.Asynchronous));
			using (var response = Sdk.GetObjectAsync(bucket, Path.GetFileName(file)).Result)
			using (var reader = new StreamReader(new GZipStream(response.ResponseStream, CompressionMode.Decompress)))
			{
				Assert.StartsWith("gzip", response.Headers.ContentEncoding);
				Assert.Equal("uploaded", reader.ReadToEnd());
			}

			var packed = new MemoryStream();
			using (var gzip = new GZipStream(packed, CompressionMode.Compress, true))
			{
				gzip.Write(Encoding.UTF8.GetBytes("unpacked"), 0, 8);
			}
			var request = new PutObjectRequest { BucketName = bucket, Key = "z.txt", InputStream = new MemoryStream(packed.ToArray()), UseChunkEncoding = false };
			request.Headers.ContentEncoding = "gzip";
			Sdk.PutObjectAsync(request).Wait();
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			var item = Item("z.txt");
			RunUi(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { item }, target, DownloadBehavior.None, null)));
			Assert.Equal("unpacked", File.ReadAllText(Path.Combine(target, "z.txt")));
		}

		[Fact]
		public void FolderIsDownloadedWithItsObjects()
		{
			Put("a/b/c.txt", "deep");
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			var folder = Item("a");
			RunUi(async owner => Assert.True(await manager.DownloadAsync(owner, new[] { folder }, target, DownloadBehavior.None, null)));
			Assert.Equal("deep", File.ReadAllText(Path.Combine(target, "a", "b", "c.txt")));
		}

		[Fact]
		public void ObjectIsCopiedIntoFolder()
		{
			Put("x.txt", "copy me");
			Put("dest/", "");
			var source = Item("x.txt");
			var target = Item("dest");
			RunUi(owner => manager.CopyAsync(owner, new[] { source }, target));
			Assert.Equal("copy me", Text("dest/x.txt"));
			Assert.Equal("copy me", Text("x.txt"));
		}

		[Fact]
		public void ObjectAndFolderAreRenamed()
		{
			Put("old.txt", "renamed");
			Put("dir/inner.txt", "inside");
			var file = Item("old.txt");
			var folder = Item("dir");
			RunUi(async owner =>
			{
				await manager.RenameAsync(owner, file, "new.txt");
				await manager.RenameAsync(owner, folder, "dir2");
			});
			Assert.Equal("renamed", Text("new.txt"));
			Assert.Equal("inside", Text("dir2/inner.txt"));
			Assert.False(Exists("old.txt"));
			Assert.False(Exists("dir/inner.txt"));
		}

		[Fact]
		public void ObjectsFoldersAndBucketsAreDeleted()
		{
			Put("gone.txt", "1");
			Put("f/gone.txt", "2");
			var items = new[] { Item("gone.txt"), Item("f") };
			RunUi(owner => { AnswerQuestion("Yes", q => { }); return manager.DeleteAsync(owner, items, false, false); });
			Assert.Empty(Sdk.ListObjectsAsync(bucket).Result.S3Objects);
			RunUi(owner => { AnswerQuestion("Yes", q => { }); return manager.DeleteAsync(owner, new[] { Bucket }, false, false); });
			Assert.DoesNotContain(Sdk.ListBucketsAsync().Result.Buckets, x => x.BucketName == bucket);
		}

		[Fact]
		public void DeleteAsksFirstAndNoKeepsTheObject()
		{
			Put("kept.txt", "1");
			string question = null;
			var item = Item("kept.txt");
			RunUi(owner => { AnswerQuestion("No", q => question = q); return manager.DeleteAsync(owner, new[] { item }, false, false); });
			Assert.Contains("kept.txt", question);
			Assert.True(Exists("kept.txt"));
		}

		[Fact]
		public void FolderCopiedOntoItsParentKeepsItsSubfolders()
		{
			Put("top/sub/c.txt", "nested");
			var folder = Item("top");
			RunUi(owner => manager.CopyAsync(owner, new[] { folder }, Bucket));
			Assert.Equal("nested", Text("top/sub/c - Copy.txt"));
		}

		[Fact]
		public void FailedUploadThatWaitsShowsTheError()
		{
			var file = Path.Combine(Path.GetTempPath(), "up-" + Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "lost");
			string error = null;
			RunUi(owner =>
			{
				AnswerQuestion("OK", q => error = q);
				return manager.UploadAsync(owner, new[] { file }, manager.GetChild(account, bucket + "gone"), UploadBehavior.ForceOverwrite);
			});
			Assert.NotNull(error);
		}

		[Fact]
		public void BucketPropertiesShowTheBucket()
		{
			Assert.Equal(bucket, Shown(Bucket, "BucketPropertiesForm", "nameTextBox"));
		}

		[Fact]
		public void BucketLogsIntoAnotherBucket()
		{
			var target = bucket + "logs";
			Sdk.PutBucketAsync(target).Wait();
			RunUi(async owner =>
			{
				Form form = null;
				Answer("BucketPropertiesForm", f => form = f);
				manager.ShowProperties(owner, new[] { Bucket });
				await Until(() => Task.FromResult(form != null));
				Find<TabControl>(form, "tabControl").SelectedTab = Find<TabPage>(form, "loggingTabPage");
				await Until(() => Task.FromResult(Find<ComboBox>(form, "logBucketComboBox").Items.Count > 0));
				Find<CheckBox>(form, "loggingCheckBox").Checked = true;
				Find<ComboBox>(form, "logBucketComboBox").SelectedItem = target;
				Find<Button>(form, "applyButton").PerformClick();
				await Until(async () => (await Sdk.GetBucketLoggingAsync(new GetBucketLoggingRequest { BucketName = bucket })).BucketLoggingConfig.TargetBucketName == target);
				form.Close();
			});
		}

		[Fact]
		public void FolderPropertiesShowTheFolder()
		{
			Put("docs/a.txt", "1");
			Assert.Equal("docs", Shown(Item("docs"), "FolderPropertiesForm", "nameTextBox"));
		}

		[Fact]
		public void ObjectPropertiesShowTheObject()
		{
			Put("o.txt", "object");
			Assert.Equal(Sdk.GetObjectMetadataAsync(bucket, "o.txt").Result.ETag, Shown(Item("o.txt"), "ObjectPropertiesForm", "etagTextBox"));
		}

		[Fact]
		public void ObjectPropertiesShowTheFileType()
		{
			Put("t.txt", "text");
			Assert.Equal("TXT File", Shown(Item("t.txt"), "ObjectPropertiesForm", "typeTextBox"));
		}

		[Fact]
		public void LifecycleWindowIsTitledWithTheBucket()
		{
			string title = null;
			RunUi(owner =>
			{
				var command = ((TalraRo.CloudXplorer.Common.Behaviors.IContextMenuBehavior)Bucket).GetMenuItems(null, Keys.None).First(x => x != null && x.Text == "Lifecycle policy...");
				Answer("LifecycleForm", f => { title = f.Text; f.Close(); });
				command.Execute(new CommandState(Bucket));
				return Task.FromResult(0);
			});
			Assert.Equal("Lifecycle policy - " + bucket, title);
		}

		[Fact]
		public void PresignedUrlReadsObjectWithoutKey()
		{
			Put("s.txt", "shared");
			var url = manager.GetSignature(Item("s.txt"), DateTime.UtcNow.AddHours(1), null);
			Assert.Contains("Signature", url);
			Assert.Equal("shared", new WebClient().DownloadString(url));
		}

		/// <summary>Puts a zip holding the entry into the bucket; gives it as the listing mounts it.</summary>
		private IMountPoint PutZip(string entry, string text)
		{
			using (var stream = new MemoryStream())
			{
				using (var zip = new Ionic.Zip.ZipFile())
				{
					zip.AddEntry(entry, text);
					zip.Save(stream);
				}
				Sdk.PutObjectAsync(new PutObjectRequest { BucketName = bucket, Key = "pack.zip", InputStream = new MemoryStream(stream.ToArray()) }).Wait();
			}
			return Assert.IsAssignableFrom<IMountPoint>(Item("pack.zip"));
		}

		[Fact]
		public void ZipObjectIsListedAsFolder()
		{
			var mount = PutZip("dir/readme.txt", "zipped");
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			RunUi(async owner =>
			{
				var dir = (await mount.ListAsync(null, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None)).Single();
				var file = (ICloudBlobItem)(await ((IMountItem)dir).MountPoint.ListAsync("dir/", ListBehavior.Files, CancellationToken.None)).Single();
				Assert.True(await manager.DownloadAsync(owner, new ICloudItem[] { file }, target, DownloadBehavior.None, null));
			});
			Assert.Equal("zipped", File.ReadAllText(Path.Combine(target, "readme.txt")));
		}

		[Fact]
		public void ZipFolderIsDownloadedWithItsFiles()
		{
			var mount = PutZip("dir/sub/deep.txt", "zipped");
			var target = Path.Combine(Path.GetTempPath(), "down-" + Guid.NewGuid().ToString("N"));
			RunUi(async owner =>
			{
				var dir = (await mount.ListAsync(null, ListBehavior.Folders | ListBehavior.Files, CancellationToken.None)).Single();
				Assert.True(await manager.DownloadAsync(owner, new[] { dir }, target, DownloadBehavior.None, null));
			});
			Assert.Equal("zipped", File.ReadAllText(Path.Combine(target, "dir", "sub", "deep.txt")));
		}

		/// <summary>Answers the next question shown with the button named; gives the question to asked.</summary>
		private static void AnswerQuestion(string button, Action<string> asked)
		{
			Func<Control, Control[]> all = null;
			all = c => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(all(x))).ToArray();
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var answer = Application.OpenForms.Cast<Form>().Where(x => x.Visible).SelectMany(all).OfType<Button>().FirstOrDefault(x => x.Text == button);
				if (answer != null)
				{
					timer.Stop();
					asked(all(answer.FindForm()).OfType<Label>().Last().Text);
					answer.PerformClick();
				}
			};
			timer.Start();
		}

		/// <summary>Runs an Encryption menu command on one object, answering its question with Yes; gives the question.</summary>
		private string RunEncryption(string command, ICloudItem item)
		{
			string question = null;
			var type = typeof(TalraRo.CloudXplorer.AmazonS3.ObjectItem).Assembly.GetType("TalraRo.CloudXplorer.AmazonS3.Commands." + command);
			RunUi(owner =>
			{
				AnswerQuestion("Yes", q => question = q);
				return ((CommandBase)Activator.CreateInstance(type, true)).ExecuteAsync(new CommandState(item.GetParent(), new[] { item }));
			});
			return question;
		}

		[Fact]
		public void EncryptAfterNewHeadersKeepsThemInVersionedBucket()
		{
			Sdk.PutBucketVersioningAsync(new PutBucketVersioningRequest { BucketName = bucket, VersioningConfig = new S3BucketVersioningConfig { Status = VersionStatus.Enabled } }).Wait();
			Put("v.txt", "versioned");
			var item = (TalraRo.CloudXplorer.AmazonS3.ObjectItem)Item("v.txt");
			item.Object.GetPropertiesAsync().Wait();
			item.Object.SetPropertiesAsync(new TalraRo.CloudXplorer.AmazonS3.Infrastructure.ObjectProperties("v.txt") { ContentType = "text/x-new" }).Wait();
			Assert.StartsWith("Encrypt", RunEncryption("EncryptCommand", item));
			var head = Sdk.GetObjectMetadataAsync(bucket, "v.txt").Result;
			Assert.Equal(ServerSideEncryptionMethod.AES256, head.ServerSideEncryptionMethod);
			Assert.Equal("text/x-new", head.Headers.ContentType);
		}

		[Fact]
		public void ListedEncryptedObjectIsDecrypted()
		{
			Sdk.PutObjectAsync(new PutObjectRequest { BucketName = bucket, Key = "e.txt", ContentBody = "secret", ServerSideEncryptionMethod = ServerSideEncryptionMethod.AES256 }).Wait();
			Assert.StartsWith("Remove the encryption", RunEncryption("DecryptCommand", Item("e.txt")));
			Assert.NotEqual(ServerSideEncryptionMethod.AES256, Sdk.GetObjectMetadataAsync(bucket, "e.txt").Result.ServerSideEncryptionMethod);
		}

		/// <summary>
		/// A bucket's encryption policy set while the stored policy file can't be read (here cut
		/// short) leaves the file as it was instead of saving over the policies it holds.
		/// </summary>
		[Fact]
		public void PolicySetOverAnUnreadablePolicyFileLeavesTheFile()
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"TalraRo Software\CloudXplorer\{E50CADF9-01C0-44EC-9FDF-3C7347352820}.xml");
			var saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
			var cut = Encoding.UTF8.GetBytes("<Policies><Policy><Bucket><Account>AKIDTEST</Account><Name>kept</Name></Bucket><Method>AES256</Meth");
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, cut);
			try
			{
				var assembly = typeof(TalraRo.CloudXplorer.AmazonS3.ObjectItem).Assembly;
				var policies = Activator.CreateInstance(assembly.GetType("TalraRo.CloudXplorer.AmazonS3.Infrastructure.S3BucketEncryptionPolicyManager"), true);
				var policy = Activator.CreateInstance(assembly.GetType("TalraRo.CloudXplorer.AmazonS3.Infrastructure.S3BucketEncryptionPolicy"), true);
				policy.GetType().GetProperty("Bucket").SetValue(policy, ((TalraRo.CloudXplorer.AmazonS3.BucketItem)Bucket).Bucket);
				policies.GetType().GetMethod("Set").Invoke(policies, new[] { policy });
				((Task)policies.GetType().GetField("m_saveTask", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(policies))?.Wait();
				Assert.Equal(cut, File.ReadAllBytes(path));
			}
			finally
			{
				if (saved == null)
					File.Delete(path);
				else
					File.WriteAllBytes(path, saved);
			}
		}
	}
}
