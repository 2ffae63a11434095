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
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Auth;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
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
			Fill(UiType("CreateNewFolderForm"), form => Field<TextBox>(form, "textBox").Text = "docs");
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
		}
	}
}
