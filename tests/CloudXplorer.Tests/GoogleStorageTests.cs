using System;
using System.Collections.Specialized;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.IO.Compression;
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
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.Infrastructure;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The Google Storage plug-in's jobs against the Cloud Storage stand-in (the App.config's
	/// GoogleStorageEndpoint and GoogleStorageAuthEndpoint, 127.0.0.1:10096), through the plug-in as
	/// the program's MEF container finds it. Each test signs in to a new project with tokens the
	/// program persists (its auth file's form), given as expired so the first call refreshes them.
	/// </summary>
	[Collection("IoC")]
	public class GoogleStorageTests
	{
		private static readonly TalraRo.Stubs.GoogleStorageServer.GoogleStorageServer Server = StartServer();

		private readonly IStorageManager manager;
		private readonly ICloudItem account;
		private readonly string project = "p" + Guid.NewGuid().ToString("N").Substring(0, 12);
		private readonly string bucket = "t" + Guid.NewGuid().ToString("N");
		private readonly string local = Path.Combine(Path.GetTempPath(), "gsup-" + Guid.NewGuid().ToString("N"));

		private static TalraRo.Stubs.GoogleStorageServer.GoogleStorageServer StartServer()
		{
			var server = new TalraRo.Stubs.GoogleStorageServer.GoogleStorageServer("127.0.0.1:10096");
			server.Start();
			return server;
		}

		public GoogleStorageTests()
		{
			var catalogs = ((AggregateCatalog)((CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			IoC.InitializeWith(new MefDependencyResolver());
			var preferences = IoC.Resolve<IPreferenceManager>();
			preferences.GetType().GetMethod("LoadSettings").Invoke(preferences, null);

			var type = StorageAccountType.GoogleStorage;
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(project, null, true);
			info.AdditionalInfo = project;
			var storageAccount = new StorageAccount(info, type);
			account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(storageAccount);
			manager = IoC.Resolve<IStorageManager>(type);
			SignIn(storageAccount);
			// The plug-in signs its calls for the program's main window, which the UI thread holds.
			UiThread.Run(owner => Task.CompletedTask);
			Call("PUT", "/" + bucket);
			Directory.CreateDirectory(local);
		}

		/// <summary>
		/// Signs in at the stand-in's authorize and token endpoints and hands the tokens to the
		/// plug-in the way the program reads its auth file.
		/// </summary>
		private void SignIn(StorageAccount storageAccount)
		{
			var request = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + "/o/oauth2/v2/auth?client_id=t&response_type=code");
			request.AllowAutoRedirect = false;
			string code;
			using (var response = request.GetResponse()) code = response.Headers["Location"].Split('=').Last();
			string json;
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
				json = client.UploadString(Server.BaseUrl + "/oauth2/v4/token", "grant_type=authorization_code&code=" + code);
			}
			var tokens = Newtonsoft.Json.Linq.JObject.Parse(json);

			if (IoC.Resolve<IAccountManager>().Accounts == null) ((AccountManager)IoC.Resolve<IAccountManager>()).Load();
			IoC.Resolve<IAccountManager>().Accounts.Add(storageAccount);
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"GoogleStorage\"><Context ProjectId=\"{0}\"><AccessToken>{1}</AccessToken><RefreshToken>{2}</RefreshToken><Expires>{3}</Expires><TokenType>Bearer</TokenType></Context></Contexts>",
				project, protect((string)tokens["access_token"]), protect((string)tokens["refresh_token"]), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(StorageAccountType.GoogleStorage).UnPersist(doc.DocumentElement);
		}

		/// <summary>A storage call made straight to the stand-in, to set up and check.</summary>
		private string Call(string method, string path, string body = null)
		{
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.Authorization] = "Bearer " + Server.IssueToken();
				client.Headers["x-goog-project-id"] = project;
				return method == "GET" ? client.DownloadString(Server.BaseUrl + path) : client.UploadString(Server.BaseUrl + path, method, body ?? string.Empty);
			}
		}

		private ICloudItem[] List(ICloudItem item, ListBehavior behavior = ListBehavior.None)
		{
			return manager.ListAsync(default(HandleRef), item, behavior, CancellationToken.None).Result.ToArray();
		}

		private BucketItem Bucket()
		{
			return List(account).OfType<BucketItem>().Single(x => x.Name == bucket);
		}

		private string Upload(string name, string text, ICloudItem target, UploadBehavior behavior = UploadBehavior.Asynchronous)
		{
			var file = Path.Combine(local, name);
			File.WriteAllText(file, text);
			// Asynchronous: the blocking form pumps with DoEvents, which under Mono does not run the
			// calls the upload sends to the UI thread.
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { file }, target, behavior, null));
			return file;
		}

		/// <summary>Fills a dialog the plug-in opens and presses its OK button.</summary>
		private static void Fill(Type formType, Action<Form> fill)
		{
			Form form = null;
			for (var i = 0; i < 100 && form == null; i++)
			{
				Thread.Sleep(100);
				UiThread.Run(owner => { form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType() == formType && x.Visible); return Task.CompletedTask; });
			}
			Assert.NotNull(form);
			UiThread.Run(owner =>
			{
				fill(form);
				((Button)formType.GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();
				return Task.CompletedTask;
			});
		}

		private static Type UiType(string name)
		{
			return typeof(ObjectItem).Assembly.GetType("TalraRo.CloudXplorer.GoogleStorage.UI." + name);
		}

		private static T Field<T>(Form form, string name)
		{
			return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private static void WaitFor(Func<bool> condition)
		{
			for (var i = 0; i < 100 && !condition(); i++) Thread.Sleep(100);
			Assert.True(condition());
		}

		/// <summary>The response headers of an object, read straight from the stand-in.</summary>
		private WebHeaderCollection Head(string path)
		{
			var request = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + path);
			request.Method = "HEAD";
			request.Headers[HttpRequestHeader.Authorization] = "Bearer " + Server.IssueToken();
			using (var response = request.GetResponse()) return response.Headers;
		}

		/// <summary>Runs an action on the UI thread and hands back its value.</summary>
		private static T OnUi<T>(Func<T> func)
		{
			var result = default(T);
			UiThread.Run(owner => { result = func(); return Task.CompletedTask; });
			return result;
		}

		/// <summary>Opens the plug-in's properties window of an item as the program does, and closes it once shown.</summary>
		private void ShowAndClose(ICloudItem item, string formName)
		{
			UiThread.Run(owner => { manager.ShowProperties(owner, new[] { item }); return Task.CompletedTask; });
			Form form = null;
			WaitFor(() => (form = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType() == UiType(formName) && x.Visible))) != null);
			OnUi(() => { form.Close(); return true; });
		}

		/// <summary>Answers the next Yes/No prompt with Yes; call on the UI thread before the job asks.</summary>
		private static void AnswerYes()
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var yes = Application.OpenForms.Cast<Form>().Where(x => x.Visible).SelectMany(x => All(x)).OfType<Button>().FirstOrDefault(x => x.Text == "Yes");
				if (yes != null)
				{
					timer.Stop();
					yes.PerformClick();
				}
			};
			timer.Start();
		}

		private static System.Collections.Generic.IEnumerable<Control> All(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
		}

		/// <summary>An internal UI controller of the plug-in, made and driven as its form does.</summary>
		private static object Controller(string name, params object[] args)
		{
			return Activator.CreateInstance(UiType(name), args);
		}

		private static object Invoke(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method).Invoke(target, args);
		}

		private static object Model(object controller)
		{
			return controller.GetType().GetProperty("Model").GetValue(controller);
		}

		private static void Set(object target, string property, object value)
		{
			target.GetType().GetProperty(property).SetValue(target, value);
		}

		[Fact]
		public void NewBucketGetsItsRegionAndStorageClassAndIsListed()
		{
			var name = "n" + Guid.NewGuid().ToString("N");
			UiThread.Run(owner => { manager.CreateNewContainer(owner, account); return Task.CompletedTask; });
			Fill(UiType("CreateNewBucketForm"), form =>
			{
				Field<TextBox>(form, "textBox").Text = name;
				Field<ComboBox>(form, "regionComboBox").SelectedIndex = 1;
				Field<ComboBox>(form, "storageClassComboBox").SelectedIndex = 2;
			});
			WaitFor(() => List(account).Any(x => x.Name == name));
			Assert.Contains("EU", Call("GET", "/" + name + "?location"));
			Assert.Contains("NEARLINE", Call("GET", "/" + name + "?storageClass"));
		}

		[Fact]
		public void NewFolderIsAPlaceholderListedAsAFolder()
		{
			var bucketItem = Bucket();
			UiThread.Run(owner => { manager.CreateNewFolder(owner, bucketItem); return Task.CompletedTask; });
			var okAtStart = true;
			Fill(UiType("CreateNewFolderForm"), form => { okAtStart = Field<Button>(form, "okButton").Enabled; Field<TextBox>(form, "textBox").Text = "docs"; });
			Assert.False(okAtStart);
			WaitFor(() => List(bucketItem).OfType<FolderItem>().Any(x => x.Name == "docs"));
			Assert.Contains("<Key>docs/</Key>", Call("GET", "/" + bucket + "?prefix=docs/"));
		}

		[Fact]
		public void UploadedFilesDownloadWithTheirContents()
		{
			var text = new string('x', 300000) + "end";
			Upload("big.txt", text, Bucket());
			Upload("small.txt", "small", Bucket());

			var target = Path.Combine(local, "down");
			Directory.CreateDirectory(target);
			var items = List(Bucket()).OfType<ObjectItem>().ToArray();
			Assert.Equal(new[] { "big.txt", "small.txt" }, items.Select(x => x.Name).OrderBy(x => x));
			UiThread.Run(async owner => Assert.True(await manager.DownloadAsync(owner, items, target, DownloadBehavior.None, null)));
			Assert.Equal(text, File.ReadAllText(Path.Combine(target, "big.txt")));
			Assert.Equal("small", File.ReadAllText(Path.Combine(target, "small.txt")));
		}

		[Fact]
		public void NewUploadIsAnnouncedWithItsSize()
		{
			Assert.Equal(5L, Announced("sized.txt", "12345").Size);
		}

		/// <summary>The item that uploading a file announces to the open listing.</summary>
		ObjectItem Announced(string name, string content)
		{
			var notifier = new ChangeNotifier();
			ObjectItem created = null;
			notifier.Received += (s, e) => created = e.Item1 as ObjectItem ?? created;
			notifier.Install();
			try
			{
				Upload(name, content, Bucket());
			}
			finally
			{
				notifier.Uninstall();
			}
			return created;
		}

		[Fact]
		public void CompressedUploadStoresTheFileGzipped()
		{
			var text = new string('z', 100000) + "end";
			Upload("packed.txt", text, Bucket(), UploadBehavior.Asynchronous | UploadBehavior.Compress);

			var request = (HttpWebRequest)WebRequest.Create(Server.BaseUrl + "/" + bucket + "/packed.txt");
			request.Headers[HttpRequestHeader.Authorization] = "Bearer " + Server.IssueToken();
			using (var response = request.GetResponse())
			using (var reader = new StreamReader(new GZipStream(response.GetResponseStream(), CompressionMode.Decompress)))
			{
				Assert.Equal("gzip", response.Headers["Content-Encoding"]);
				Assert.Equal(text, reader.ReadToEnd());
			}
		}

		[Fact]
		public void SortingByOwnerPutsANewUploadWithoutOwnerFirst()
		{
			Call("PUT", "/" + bucket + "/listed.txt", "listed");
			var listed = List(Bucket()).OfType<ObjectItem>().Single();
			// The item an upload announces to the open listing carries no owner.
			var created = Announced("new.txt", "new");

			var items = new System.Collections.Generic.List<ICloudItem> { listed, created };
			items.Sort((x, y) => manager.Sort(x, y, 0, false, false));
			Assert.Equal(new ICloudItem[] { created, listed }, items);
		}

		[Fact]
		public void LifecycleRulesAreStoredOnTheBucket()
		{
			var gsBucket = Bucket().Bucket;
			var config = new GsLifecycleConfig();
			config.Rules.Add(new GsLifecycleRule(new GsLifecycleRuleCondition { Age = 30, IsLive = true }));
			config.Rules.Add(new GsLifecycleRule(new GsLifecycleRuleCondition { NumberOfNewerVersions = 2 }));
			gsBucket.PutLifecycleAsync(config).Wait();

			var rules = gsBucket.GetLifecycleAsync().Result.Rules;
			Assert.Equal(30, rules[0].Condition.Age);
			Assert.Equal(2, rules[1].Condition.NumberOfNewerVersions);

			// The rule window lists each rule by its description.
			var form = OnUi(() => (Form)Activator.CreateInstance(UiType("LifecycleForm"), gsBucket));
			var list = Field<ListBox>(form, "m_rules");
			UiThread.Run(owner => { form.Show(); return Task.CompletedTask; });
			WaitFor(() => OnUi(() => list.Items.Count) == 2);
			Assert.Equal("Live objects: after 30 days", OnUi(() => list.GetItemText(list.Items[0])));
			OnUi(() => { form.Close(); return true; });
		}

		[Fact]
		public void CopyMoveAndRenameAreServerCopies()
		{
			Upload("a.txt", "alpha", Bucket());
			Upload("b.txt", "beta", Bucket());
			Call("PUT", "/" + bucket + "/dest/");
			var items = List(Bucket());
			var dest = items.OfType<FolderItem>().Single(x => x.Name == "dest");
			UiThread.Run(owner => manager.CopyAsync(owner, new[] { items.Single(x => x.Name == "a.txt") }, dest));
			UiThread.Run(owner => manager.DropAsync(owner, new DataObject(typeof(ICloudItem[]).ToString(), new[] { items.Single(x => x.Name == "b.txt") }), DragDropEffects.Move, dest));
			UiThread.Run(owner => manager.RenameAsync(owner, items.Single(x => x.Name == "a.txt"), "c.txt"));
			UiThread.Run(owner => manager.RenameAsync(owner, dest, "moved"));

			Assert.Equal(new[] { "c.txt", "moved" }, List(Bucket()).Select(x => x.Name).OrderBy(x => x));
			Assert.Equal("alpha", Call("GET", "/" + bucket + "/moved/a.txt"));
			Assert.Equal("beta", Call("GET", "/" + bucket + "/moved/b.txt"));
			Assert.Equal("alpha", Call("GET", "/" + bucket + "/c.txt"));
		}

		[Fact]
		public void DeleteRemovesEveryVersionAndThenTheBucket()
		{
			var bucketItem = Bucket();
			bucketItem.Bucket.PutVersioningAsync(GsVersioningStatus.Enabled).Wait();
			foreach (var name in new[] { "v.txt", "w.txt" })
			{
				Upload(name, "1", bucketItem);
				Upload(name, "2", bucketItem, UploadBehavior.Asynchronous | UploadBehavior.ForceOverwrite);
			}
			var v = List(bucketItem).Single(x => x.Name == "v.txt");
			UiThread.Run(owner => { AnswerYes(); return manager.DeleteAsync(owner, new[] { v }, false, false); });
			Assert.DoesNotContain("<Key>v.txt</Key>", Call("GET", "/" + bucket + "?versions"));
			Assert.Contains("<Key>w.txt</Key>", Call("GET", "/" + bucket + "?versions"));

			Call("PUT", "/" + bucket + "/f/");
			Call("PUT", "/" + bucket + "/f/g/deep.txt", "3");
			UiThread.Run(owner => { AnswerYes(); return manager.DeleteAsync(owner, new ICloudItem[] { bucketItem }, false, false); });
			Assert.DoesNotContain(List(account), x => x.Name == bucket);
		}

		[Fact]
		public void PendingSignInLeavesTheSavedTokens()
		{
			var type = StorageAccountType.GoogleStorage;
			var other = "p" + Guid.NewGuid().ToString("N").Substring(0, 12);
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(other, null, true);
			info.AdditionalInfo = other;
			var pending = manager.ListAsync(default(HandleRef), IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type)), ListBehavior.None, CancellationToken.None);
			Form dialog = null;
			WaitFor(() => (dialog = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType() == UiType("AuthDialog")))) != null);
			var persisted = new StringBuilder();
			try
			{
				using (var writer = XmlWriter.Create(persisted, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
				{
					IoC.Resolve<IAuthManager>(type).Persist(writer);
				}
			}
			finally
			{
				dialog.Invoke((Action)dialog.Close);
			}
			Assert.Contains("ProjectId=\"" + project + "\"", persisted.ToString());
			Assert.ThrowsAny<Exception>(() => pending.Wait());
		}

		[Fact]
		public void RestoreBringsBackADeletedObject()
		{
			var bucketItem = Bucket();
			bucketItem.Bucket.PutVersioningAsync(GsVersioningStatus.Enabled).Wait();
			Upload("v.txt", "first", bucketItem);
			manager.SilentDeleteAsync(List(bucketItem).OfType<ObjectItem>().ToArray(), false).Wait();
			Assert.Empty(List(bucketItem));

			var ghost = List(bucketItem, ListBehavior.IncludeVersions).OfType<ObjectItem>().Single();
			Assert.True(ghost.IsGhost);
			var restore = (CommandBase)Activator.CreateInstance(typeof(ObjectItem).Assembly.GetType("TalraRo.CloudXplorer.GoogleStorage.Commands.RestoreCommand"), true);
			var state = new CommandState(bucketItem, new ICloudItem[] { ghost });
			Assert.True(restore.CanExecute(state));
			UiThread.Run(owner => restore.ExecuteAsync(state));
			Assert.Equal("first", Call("GET", "/" + bucket + "/v.txt"));
		}

		[Fact]
		public void SignedUrlUsesTheKeyEnteredInTheAccountDialog()
		{
			Server.AddHmacKey(project, "s3cret");
			Upload("s.txt", "signed", Bucket());
			UiThread.Run(owner => { manager.ShowProperties(owner, new[] { account }); return Task.CompletedTask; });
			Fill(UiType("AccountDetailsForm"), form => Field<TextBox>(form, "accountKeyTextBox").Text = "s3cret");
			StorageAccount signer = null;
			WaitFor(() => (signer = IoC.Resolve<IAccountManager>().Accounts.FirstOrDefault(x => Equals(x.AccountInfo, account.StorageAccount.AccountInfo) && x.AccountInfo.AccountKey != null)) != null);

			var saved = new XElement("AccountInfo");
			signer.AccountInfo.Save(saved, true, true);
			Assert.Equal("s3cret", IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.GoogleStorage).CreateAccountInfo(saved, true, true).AccountKey);

			var signerBucket = List(IoC.Resolve<ICloudItemFactory>(StorageAccountType.GoogleStorage).CreateAccountItem(signer)).Single(x => x.Name == bucket);
			var item = List(signerBucket).OfType<ObjectItem>().Single();
			var url = (string)Invoke(Controller("SignaturesController", new object[] { new object[] { item.Object } }), "CreateSignatures", "http", "GET", DateTime.UtcNow.AddHours(1));
			using (var client = new WebClient())
			{
				Assert.Equal("signed", client.DownloadString(url));
				Assert.Throws<WebException>(() => client.DownloadString(url.Replace("Expires=", "Expires=1")));
			}
		}

		[Fact]
		public void BucketPropertiesSaveAclLoggingWebsiteAndVersioning()
		{
			var bucketItem = Bucket();
			UiThread.Run(owner => { manager.ShowProperties(owner, new ICloudItem[] { bucketItem }); return Task.CompletedTask; });
			Form form = null;
			WaitFor(() => (form = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType() == UiType("BucketPropertiesForm") && x.Visible))) != null);
			var tabs = Field<TabControl>(form, "tabControl");
			// Each tab loads its settings when first shown; these are filled once the load is done.
			var loaded = new Func<bool>[]
			{
				() => Field<ListView>(form, "granteesListView").Items.Count >= 3,
				() => Field<ComboBox>(form, "logBucketComboBox").Items.Count > 0,
				() => Field<TabPage>(form, "websiteTabPage").Tag != null && form.Cursor == Cursors.Default,
			};
			var pages = new[] { "securityTabPage", "advancedTabPage", "websiteTabPage" };
			for (var i = 0; i < pages.Length; i++)
			{
				OnUi(() => tabs.SelectedTab = Field<TabPage>(form, pages[i]));
				WaitFor(() => OnUi(loaded[i]));
			}

			OnUi(() =>
			{
				var grantees = Field<ListView>(form, "granteesListView");
				grantees.Items.Cast<ListViewItem>().Single(x => ((GsGrantee)x.Tag).IsAllUsers).Selected = true;
				var grid = Field<DataGridView>(form, "permissionsDataGridView");
				var read = grid.Rows.Cast<DataGridViewRow>().Single(x => (GsPermission)x.DataBoundItem.GetType().GetProperty("Permission").GetValue(x.DataBoundItem) == GsPermission.Read);
				grid.CurrentCell = read.Cells[0];
				form.GetType().GetMethod("permissionsDataGridView_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { grid, new KeyEventArgs(Keys.Space) });
				Field<CheckBox>(form, "versioningCheckBox").Checked = true;
				Field<CheckBox>(form, "loggingCheckBox").Checked = true;
				Field<ComboBox>(form, "logBucketComboBox").SelectedItem = bucket;
				Field<TextBox>(form, "logPrefixTextBox").Text = "log-";
				Field<CheckBox>(form, "websiteCheckBox").Checked = true;
				Field<TextBox>(form, "websiteIndexDocTextBox").Text = "index.html";
				form.GetType().GetMethod("okButton_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
				return true;
			});

			WaitFor(() => Call("GET", "/" + bucket + "?versioning").Contains("Enabled"));
			Assert.Contains("AllUsers", Call("GET", "/" + bucket + "?acl"));
			Assert.Contains("log-", Call("GET", "/" + bucket + "?logging"));
			Assert.Contains("index.html", Call("GET", "/" + bucket + "?websiteConfig"));
		}

		[Fact]
		public void FolderPropertiesApplyAclAndHeadersToItsObjects()
		{
			Call("PUT", "/" + bucket + "/docs/");
			var folder = List(Bucket()).OfType<FolderItem>().Single();
			Upload("f.txt", "in folder", folder);

			var controller = Controller("FolderPropertiesController", new object[] { new ICloudItem[] { folder } });
			var model = Model(controller);
			UiThread.Run(owner => (Task)Invoke(controller, "LoadPermissionsAsync", folder.Folder));
			var acl = (GsAccessControlPolicy)model.GetType().GetProperty("Acl").GetValue(model);
			var changed = new GsAccessControlPolicy(acl.Owner);
			changed.Grants.AddRange(acl.Grants);
			changed.Grants.Add(new GsGrant(new GsGrantee { IsAllUsers = true, IsGroup = true }) { Permission = GsPermission.Read });
			Set(model, "Acl", changed);
			Set(model, "ContentType", "text/x-folder");
			var parent = Bucket();
			UiThread.Run(owner => (Task)Invoke(controller, "SaveModel", new OperationsProgressDialog(), parent));

			Assert.Equal("text/x-folder", Head("/" + bucket + "/docs/f.txt")["Content-Type"]);
			Assert.Contains("AllUsers", Call("GET", "/" + bucket + "/docs/f.txt?acl"));
			Assert.Equal("File folder", model.GetType().GetProperty("Type").GetValue(model));
			ShowAndClose(folder, "FolderPropertiesForm");
		}

		[Fact]
		public void ObjectPropertiesSaveHeadersAndMetadataAndDeleteAnOlderVersion()
		{
			var bucketItem = Bucket();
			bucketItem.Bucket.PutVersioningAsync(GsVersioningStatus.Enabled).Wait();
			Upload("o.txt", "one", bucketItem);
			Upload("o.txt", "two", bucketItem, UploadBehavior.Asynchronous | UploadBehavior.ForceOverwrite);
			var item = List(bucketItem).OfType<ObjectItem>().Single();

			var controller = Controller("ObjectPropertiesController", new object[] { new ICloudItem[] { item } });
			var model = Model(controller);
			UiThread.Run(owner => (Task)Invoke(controller, "LoadVersionsAsync", item.Object));
			var versions = (System.Collections.IList)model.GetType().GetProperty("Versions").GetValue(model);
			Assert.Single(versions.Cast<ObjectProperties>()); // the noncurrent generation
			UiThread.Run(owner => (Task)Invoke(controller, "DeleteVersionsAsync", new[] { 0 }));
			Assert.Single(System.Text.RegularExpressions.Regex.Matches(Call("GET", "/" + bucket + "?versions"), "<Key>o.txt</Key>"));

			Set(model, "ContentType", "text/x-object");
			Set(model, "Metadata", new NameValueCollection { { "color", "red" } });
			UiThread.Run(owner => (Task)Invoke(controller, "SaveModel", new OperationsProgressDialog(), bucketItem));
			var headers = Head("/" + bucket + "/o.txt");
			Assert.Equal("text/x-object", headers["Content-Type"]);
			Assert.Equal("red", headers["x-goog-meta-color"]);
			Assert.Equal("two", Call("GET", "/" + bucket + "/o.txt"));
			ShowAndClose(item, "ObjectPropertiesForm");
		}

		[Fact]
		public void ZipObjectsMountAsFolders()
		{
			var zip = Path.Combine(local, "a.zip");
			using (var archive = new Ionic.Zip.ZipFile())
			{
				archive.AddEntry("inner/readme.txt", Encoding.UTF8.GetBytes("zipped text"));
				archive.Save(zip);
			}
			var bucketItem = Bucket();
			UiThread.Run(owner => manager.UploadAsync(owner, new[] { zip }, bucketItem, UploadBehavior.Asynchronous, null));

			var mount = List(bucketItem).Single(x => x.Name == "a.zip");
			Assert.IsAssignableFrom<TalraRo.CloudXplorer.Common.Mount.IMountPoint>(mount);
			var inner = List(mount, ListBehavior.Files | ListBehavior.Folders).Single();
			Assert.Equal("inner", inner.Name);
			var entry = (TalraRo.CloudXplorer.Common.Mount.IMountItem)List(inner, ListBehavior.Files | ListBehavior.Folders).Single();
			using (var stream = new MemoryStream())
			{
				entry.DownloadAsync(stream).Wait();
				Assert.Equal("zipped text", Encoding.UTF8.GetString(stream.ToArray()));
			}
		}

		[Fact]
		public void RejectedRefreshTokenAsksToSignInAgain()
		{
			var type = StorageAccountType.GoogleStorage;
			var other = "p" + Guid.NewGuid().ToString("N").Substring(0, 12);
			var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(other, null, true);
			info.AdditionalInfo = other;
			var storageAccount = new StorageAccount(info, type);
			IoC.Resolve<IAccountManager>().Accounts.Add(storageAccount);
			Func<string, string> protect = x => Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(x), null, DataProtectionScope.CurrentUser));
			var doc = new XmlDocument();
			// The stand-in refuses an empty refresh token.
			doc.LoadXml(string.Format("<Contexts StorageAccountType=\"GoogleStorage\"><Context ProjectId=\"{0}\"><AccessToken>{1}</AccessToken><RefreshToken>{2}</RefreshToken><Expires>{3}</Expires><TokenType>Bearer</TokenType></Context></Contexts>",
				other, protect("expired"), protect(string.Empty), DateTimeHelper.ConvertDateTimeToIsoString(DateTime.UtcNow.AddHours(-1))));
			IoC.Resolve<IAuthManager>(type).UnPersist(doc.DocumentElement);

			var pending = manager.ListAsync(default(HandleRef), IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(storageAccount), ListBehavior.None, CancellationToken.None);
			Form dialog = null;
			WaitFor(() => (dialog = OnUi(() => Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.GetType() == UiType("AuthDialog")))) != null);
			dialog.Invoke((Action)dialog.Close);
			Assert.ThrowsAny<Exception>(() => pending.Wait());
		}

		[Fact]
		public void LifecycleRuleWithoutLiveStateKeepsItUnsetWhenSavedAgain()
		{
			var gsBucket = Bucket().Bucket;
			var config = new GsLifecycleConfig();
			config.Rules.Add(new GsLifecycleRule(new GsLifecycleRuleCondition { NumberOfNewerVersions = 2 }));
			gsBucket.PutLifecycleAsync(config).Wait();
			gsBucket.PutLifecycleAsync(gsBucket.GetLifecycleAsync().Result).Wait();

			var condition = gsBucket.GetLifecycleAsync().Result.Rules.Single().Condition;
			Assert.Equal(2, condition.NumberOfNewerVersions);
			Assert.Null(condition.IsLive);
		}

		[Fact]
		public void DeletingTwoVersionsTakesTheirRowsFromTheVersionList()
		{
			var bucketItem = Bucket();
			bucketItem.Bucket.PutVersioningAsync(GsVersioningStatus.Enabled).Wait();
			foreach (var text in new[] { "one", "two", "three", "four" })
			{
				Upload("d.txt", text, bucketItem, UploadBehavior.Asynchronous | UploadBehavior.ForceOverwrite);
			}
			var item = List(bucketItem).OfType<ObjectItem>().Single();

			var controller = Controller("ObjectPropertiesController", new object[] { new ICloudItem[] { item } });
			UiThread.Run(owner => (Task)Invoke(controller, "LoadVersionsAsync", item.Object));
			var versions = (System.Collections.IList)Model(controller).GetType().GetProperty("Versions").GetValue(Model(controller));
			Assert.Equal(3, versions.Count); // the noncurrent generations
			var kept = versions[1];
			UiThread.Run(owner => (Task)Invoke(controller, "DeleteVersionsAsync", new[] { 0, 2 }));
			Assert.Same(kept, versions.Cast<object>().Single());
		}
	}
}
