using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using RibbonLib;
using TalraRo.CloudXplorer;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Favorites;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Favorites;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Infrastructure.Commands;
using TalraRo.CloudXplorer.Infrastructure.Menus;
using TalraRo.CloudXplorer.UI;
using TalraRo.CloudXplorer.UI.Ribbon;
using TalraRo.Licensing.Helpers;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>The main program's jobs, through its own classes and the MEF container it builds.</summary>
	[Collection("IoC")]
	public class MainProgramTests
	{
		static MainProgramTests()
		{
			// Settings, accounts and favourites of this run go to a folder of their own.
			var home = Path.Combine(Path.GetTempPath(), "cloudxplorer-tests-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, "config"));
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
			AppDomain.CurrentDomain.DomainUnload += (sender, e) =>
			{
				try { Directory.Delete(home, true); }
				catch (IOException) { }
			};
		}

		/// <summary>
		/// The resolver's catalog scans the program folder (Application.StartupPath), the test
		/// runner's here, so the same scan is added for this folder, with this assembly's plug-in.
		/// </summary>
		internal static void UseProgramContainer()
		{
			var resolver = new MefDependencyResolver();
			var container = (CompositionContainer)typeof(MefDependencyResolver)
				.GetField("ProductionSettingCompositionContainer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			var catalogs = ((AggregateCatalog)container.Catalog).Catalogs;
			if (!catalogs.OfType<DirectoryCatalog>().Any(x => x.FullPath == Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory)))
			{
				catalogs.Add(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "TalraRo.CloudXplorer.*.dll"));
			}
			if (!catalogs.OfType<AssemblyCatalog>().Any(x => x.Assembly == typeof(TestContainer).Assembly))
			{
				catalogs.Add(new AssemblyCatalog(typeof(TestContainer).Assembly));
			}
			IoC.InitializeWith(resolver);
		}

		private static void WaitFor(Func<bool> condition, string what)
		{
			var end = DateTime.UtcNow.AddSeconds(10);
			while (!condition() && DateTime.UtcNow < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.True(condition(), what);
		}

		[Fact]
		public void PlugInsResolveByAccountTypeWithOneEventBroker()
		{
			UseProgramContainer();
			var favorites = IoC.Resolve<IStorageManager>(StorageAccountType.Favorites);
			Assert.IsType<FavoritesStorageManager>(favorites);
			Assert.Same(favorites, IoC.Resolve<IFavoritesManager>());
			Assert.Null(IoC.Resolve<IStorageManager>(StorageAccountType.Dropbox));
			Assert.NotNull(IoC.Resolve<IEventBroker>());
		}

		[Fact]
		public void MainWindowShowsCommandsFavoritesAndStatusAndSavesOnClose()
		{
			UseProgramContainer();
			var form = new MainForm();
			form.Show();
			var ribbon = form.Controls.OfType<Ribbon>().Single();
			foreach (RibbonCommandKind kind in Enum.GetValues(typeof(RibbonCommandKind)))
			{
				Assert.DoesNotContain("Command ", ribbon.GetItem((uint)kind).Text);
			}

			IoC.Resolve<RibbonManager>().SetMode(StorageAccountType.AmazonS3);
			Assert.True(ribbon.GetItem((uint)RibbonCommandKind.cmdButtonNewBucket).Available);
			Assert.False(ribbon.GetItem((uint)RibbonCommandKind.cmdButtonNewContainer).Available);

			ribbon.GetItem((uint)RibbonCommandKind.cmdButtonFavorites).PerformClick();
			var tree = IoC.Resolve<HierarchyManager>().TreeView;
			Assert.Equal("Favorites", tree.Nodes[0].Text);
			tree.SelectedNode = tree.Nodes[0];
			var status = form.Controls.OfType<StatusBar>().Single().Panels[0];
			WaitFor(() => status.Text == "Items: 0", "status bar");

			// Closing saves the settings (the Exit command closes the first open form, which other
			// tests' windows can be in this process).
			form.Close();
			var settings = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software/CloudXplorer/settings.xml"));
			Assert.Contains("<ShowFavorites>True</ShowFavorites>", settings);
		}

		[Fact]
		public void FavoritesAreSavedAndLoadedBack()
		{
			UseProgramContainer();
			var container = new TestContainer("photos");
			new FavoritesStorageManager().AddFavorite(container);

			FavoritesStorageManager loaded = null;
			WaitFor(() =>
			{
				loaded = new FavoritesStorageManager();
				loaded.Load();
				return loaded.Favorites.Count == 1;
			}, "favourites loaded");
			Assert.IsType<FavContainerItem>(loaded.Favorites[0]);
			Assert.True(loaded.Contains(container));
			File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software/CloudXplorer/favorites.xml"));
		}

		[Fact]
		public void FavoriteIsRemovedFromItsMenuWithAFileOfItSelected()
		{
			UseProgramContainer();
			var favorites = IoC.Resolve<IFavoritesManager>();
			var container = new TestContainer("archive");
			favorites.AddFavorite(container);
			var favorite = favorites.Favorites.Single(x => x.Name == "archive");
			var remove = ((IContextMenuBehavior)favorite).GetMenuItems(null, Keys.None).Single();
			remove.Execute(new CommandState(favorite, new ICloudItem[] { new TestBlob() }));
			Assert.False(favorites.Contains(container));
		}

		[Fact]
		public void AccountConfigurationIsExportedImportedAndEdited()
		{
			UseProgramContainer();
			var file = Path.GetTempFileName();
			using (var writer = new StreamWriter(file))
			{
				AccountManager.Save(writer, new[] { new StorageAccount(new StorageAccountInfo { GroupName = "Team" }, StorageAccountType.Favorites) }, false, false);
			}

			IList<StorageAccount> accounts;
			using (var reader = new StreamReader(file))
			{
				accounts = AccountManager.Load(reader, false, false);
			}
			Assert.Equal(StorageAccountType.Favorites, accounts.Single().Type);
			Assert.Equal("Team", accounts.Single().GroupName);

			var controller = new AccountsController(accounts);
			controller.RemoveAccount(0);
			Assert.Empty(controller.Model.Accounts);
		}

		[Fact]
		public void AccountsWithNoRowSelectedOfferNoEditOrDelete()
		{
			UseProgramContainer();
			using (var form = new AccountsForm(new List<StorageAccount>()))
			{
				form.Show();
				Assert.False(form.Controls.Find("editButton", true).Single().Enabled);
				Assert.False(form.Controls.Find("deleteButton", true).Single().Enabled);
			}
		}

		[Fact]
		public void OptionsAreWrittenToTheSettingsFile()
		{
			UseProgramContainer();
			var settingsManager = IoC.Resolve<SettingsManager>();
			settingsManager.LoadSettings();
			new PreferencesModel { DisableObjectDelete = false, DegreeOfParallelismUploads = 4 }.Save();

			settingsManager.LoadSettings();
			Assert.False(settingsManager.Settings.DisableObjectDelete);
			Assert.Equal(4, settingsManager.Settings.DegreeOfParallelismUploads);
		}

		[Fact]
		public void CacheControlDialogRowsAreAssigned()
		{
			using (var form = new CacheControlForm(new Dictionary<string, string> { { ".jpg", "max-age=60" }, { ".css", "no-cache" } }))
			{
				form.Controller.Remove(new[] { 0 });
				CacheControlManager.Assign(form.Controller.Model.CacheControl.Select(x => Tuple.Create(x.Key, x.Value)));
			}
			Assert.Equal("no-cache", CacheControlManager.GetCacheControl("site.css"));
			Assert.Null(CacheControlManager.GetCacheControl("photo.jpg"));
		}

		[Fact]
		public void ContentTypesDialogRowsAreAssigned()
		{
			using (var form = new ContentTypesForm(new Dictionary<string, string> { { ".md", "text/markdown" } }))
			{
				ContentTypeManager.Assign(form.Controller.Model.ContentTypes);
			}
			Assert.Equal("text/markdown", ContentTypeManager.GetContentType("README.md"));
		}

		[Fact]
		public void LogViewerShowsLoggedLines()
		{
			UseProgramContainer();
			Log.Error("disk full");
			Assert.Contains(IoC.Resolve<LoggingManager>().GetLoggingLines(), x => x.EndsWith("ERROR: disk full"));
		}

		[Fact]
		public void ListRowsHaveSizeAndDateModified()
		{
			UseProgramContainer();
			var info = ListManager.GetShellInfo(new TestBlob(), false, true);
			Assert.Equal(FormatHelper.FormatSize(2048, true), info.Size);
			Assert.Equal(new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc).ToLocalTime().ToString("g"), info.LastModified);
		}

		[Fact]
		public void ListMenuOffersProperties()
		{
			UseProgramContainer();
			var menu = IoC.Resolve<ListViewContextMenu>();
			menu.Initialize(new FavAccountItem(new StorageAccount(new StorageAccountInfo(), StorageAccountType.Favorites)), null);
			Assert.Equal("P&roperties", menu.MenuItems[menu.MenuItems.Count - 1].Text);
		}

		[Fact]
		public void AboutShowsTheEndOfTheEvaluation()
		{
			UseProgramContainer();
			using (var about = new AboutForm())
			{
				about.Show();
				var label = about.Controls.Find("evaluationLabel", true).Single();
				Assert.Contains(LicenseHelper.GetEvaluationExpirationDate().ToShortDateString(), label.Text);
			}
		}

		[Fact]
		public void AboutShowsThatTheEvaluationHasEnded()
		{
			UseProgramContainer();
			LicenseHelperTests.WithFirstUse(DateTime.Today.AddDays(-31), () =>
			{
				using (var about = new AboutForm())
				{
					about.Show();
					var label = about.Controls.Find("expiredLabel", true).Single();
					Assert.True(label.Visible);
					Assert.Contains("expired", label.Text);
				}
			});
		}

		[Fact]
		public async Task FeedbackIsPostedToTheConfiguredAddress()
		{
			var url = ConfigurationManager.AppSettings["FeedbackUrl"];
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add(url.Substring(0, url.LastIndexOf('/') + 1));
				listener.Start();
				var send = new FeedbackController().SendFeedbackAsync(new FeedbackController.FeedbackData { Email = "a@example.com", Message = "Nice tool" });
				var context = await listener.GetContextAsync();
				var body = new StreamReader(context.Request.InputStream).ReadToEnd();
				context.Response.Close();
				await send;

				var fields = body.Split('&').Select(x => x.Split('=')).ToDictionary(x => x[0], x => WebUtility.UrlDecode(x[1]));
				Assert.Equal("/contact", context.Request.Url.AbsolutePath);
				Assert.Equal("Nice tool", fields["message"]);
				Assert.Equal("TalraRo CloudXplorer v4.6.0.0", fields["app"]);
			}
		}

		/// <summary>
		/// A depth search ("*/notes*") whose listing of one container the service refuses still
		/// searches the account's other containers.
		/// </summary>
		[Fact]
		public void DepthSearchGoesOnPastAContainerWhoseListingFails()
		{
			TestResolver.Install(new RefusingStorage("locked").GetTransparentProxy());
			var controller = new SearchController();
			controller.SearchAsync(new HandleRef(), "*/notes*", new StorageAccount(new StorageAccountInfo(), StorageAccountType.Dropbox), true, CancellationToken.None).Wait();
			Assert.Equal(new[] { "notes.txt" }, controller.Model.Result.Select(x => x.Name));
		}
	}

	/// <summary>
	/// The main window's list on the favourites root, with rows of the favourites added to it: one
	/// window for the class, on the one UI thread of the process, as the program has.
	/// </summary>
	[Collection("IoC")]
	public class MainWindowListTests
	{
		private static MainForm form;

		private static async Task Until(Func<bool> condition, string what)
		{
			for (var end = DateTime.UtcNow.AddSeconds(10); !condition() && DateTime.UtcNow < end;)
			{
				await Task.Delay(20);
			}
			Assert.True(condition(), what);
		}

		/// <summary>The list of the favourites root, once the program has loaded its favourites file.</summary>
		private static async Task<ListManager> FavoritesList(params ICloudItem[] containers)
		{
			if (form == null)
			{
				MainProgramTests.UseProgramContainer();
				var start = new TestContainer("start");
				new FavoritesStorageManager().AddFavorite(start);
				await Until(() => { var saved = new FavoritesStorageManager(); saved.Load(); return saved.Contains(start); }, "favourites saved");
				form = new MainForm();
				form.Show();
				await Until(() => ((FavoritesStorageManager)IoC.Resolve<IFavoritesManager>()).Contains(start), "favourites loaded");
				var hierarchy = IoC.Resolve<HierarchyManager>();
				hierarchy.AddFavoritesNode();
				hierarchy.TreeView.SelectedNode = hierarchy.TreeView.Nodes.Cast<TreeNode>().First(x => x.Tag is FavAccountItem);
				await Until(() => IoC.Resolve<ListManager>().Items.Any(x => x.Name == "start"), "favourites listed");
				IoC.Resolve<IFavoritesManager>().RemoveFavorite(start);
			}
			Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().AddFavorite);
			return IoC.Resolve<ListManager>();
		}

		private static string[] Rows(ListManager listManager)
		{
			return Enumerable.Range(0, listManager.ListView.VirtualListSize).Select(x => listManager.ListView.Items[x].Text).ToArray();
		}

		/// <summary>Rename (F2, the menu or the ribbon) edits the focused row's label in place.</summary>
		[Fact]
		public void ListRowIsRenamedInPlace()
		{
			var containers = new[] { new TestContainer("north"), new TestContainer("south") };
			UiThread.Run(async owner =>
			{
				try
				{
					var listManager = await FavoritesList(containers);
					var south = listManager.Items.Single(x => x.Name == "south");
					listManager.SelectedItems = new[] { south };
					listManager.ListView.Items[listManager.Items.IndexOf(south)].Focused = true;

					IoC.Resolve<RenameCommand>().Execute(new CommandState(listManager.Parent, listManager.SelectedItems));
					// Mono's list keeps its label editor in an implicit child, which Controls leaves out.
					var items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listManager.ListView);
					var editor = items.Controls.OfType<TextBox>().Single(x => x.Visible);
					Assert.Equal("south", editor.Text);
					editor.Text = "west";
					listManager.ListView.Focus();
					await Until(() => south.Name == "west", "renamed");
					Assert.Equal(new[] { "north", "west" }, Rows(listManager));
				}
				finally
				{
					Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().RemoveFavorite);
				}
			});
		}

		[Fact]
		public void DeletedRowLeavesTheOtherRowsInView()
		{
			var containers = new[] { new TestContainer("alpha"), new TestContainer("beta"), new TestContainer("gamma") };
			UiThread.Run(async owner =>
			{
				try
				{
					var listManager = await FavoritesList(containers);
					Assert.Equal(new[] { "alpha", "beta", "gamma" }, Rows(listManager));

					IoC.Resolve<IFavoritesManager>().RemoveFavorite(containers[0]);
					Assert.Equal(new[] { "beta", "gamma" }, Rows(listManager));
				}
				finally
				{
					Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().RemoveFavorite);
				}
			});
		}

		/// <summary>A plain click on a row of a multiple selection, as Mono's list takes it (at the pointer).</summary>
		[Fact]
		public void ClickOnARowOfAMultipleSelectionSelectsItAlone()
		{
			var containers = new[] { new TestContainer("red"), new TestContainer("green") };
			UiThread.Run(async owner =>
			{
				try
				{
					var listView = (await FavoritesList(containers)).ListView;
					listView.SelectedIndices.Add(0);
					listView.SelectedIndices.Add(1);
					var bounds = listView.Items[1].Bounds;
					Cursor.Position = listView.PointToScreen(new System.Drawing.Point(bounds.X + 5, bounds.Y + bounds.Height / 2));
					var items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listView);
					var at = items.PointToClient(Cursor.Position);
					typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(items, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
					Assert.Equal(new[] { 1 }, listView.SelectedIndices.Cast<int>());
				}
				finally
				{
					Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().RemoveFavorite);
				}
			});
		}

		/// <summary>
		/// Mono begins a label edit on any click of a selected row and ends a refused one with
		/// DoEvents, inside the click: a right click (as the context menu's) begins none.
		/// </summary>
		[Fact]
		public void RightClickOnASelectedRowBeginsNoLabelEdit()
		{
			var containers = new[] { new TestContainer("amber") };
			UiThread.Run(async owner =>
			{
				try
				{
					var listManager = await FavoritesList(containers);
					var row = listManager.ListView.Items[listManager.Items.FindIndex(x => x.Name == "amber")];
					row.Selected = row.Focused = true;
					Cursor.Position = listManager.ListView.PointToScreen(new System.Drawing.Point(row.Bounds.X + 5, row.Bounds.Y + row.Bounds.Height / 2));
					var items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(listManager.ListView);
					var at = items.PointToClient(Cursor.Position);
					typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(items, new object[] { new MouseEventArgs(MouseButtons.Right, 1, at.X, at.Y, 0) });
					Assert.DoesNotContain(items.Controls.OfType<TextBox>(), x => x.Visible);
				}
				finally
				{
					Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().RemoveFavorite);
				}
			});
		}

		/// <summary>Mono's label editor of the icon views hands Return back as a line break.</summary>
		[Fact]
		public void FavoriteRenamedInAnIconViewIsRenamedInTheTree()
		{
			var containers = new[] { new TestContainer("violet") };
			UiThread.Run(async owner =>
			{
				try
				{
					var listManager = await FavoritesList(containers);
					var index = listManager.Items.FindIndex(x => x.Name == "violet");
					var favorite = listManager.Items[index];
					typeof(ListView).GetMethod("OnAfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
						.Invoke(listManager.ListView, new object[] { new LabelEditEventArgs(index, "indigo\n") });
					var favoritesNode = IoC.Resolve<HierarchyManager>().TreeView.Nodes.Cast<TreeNode>().First(x => x.Tag is FavAccountItem);
					await Until(() => favoritesNode.Nodes.Cast<TreeNode>().Any(x => x.Text == "indigo"), "renamed in the tree");
					Assert.Equal("indigo", favorite.Name);
				}
				finally
				{
					Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().RemoveFavorite);
				}
			});
		}

		[Fact]
		public void FavoriteIsRemovedFromItsMenu()
		{
			WithContainer(async (owner, container) =>
			{
				var listManager = await FavoritesList(container);
				var menu = IoC.Resolve<ListViewContextMenu>();
				menu.Initialize(listManager.Parent, listManager.Items.ToArray());
				menu.MenuItems.Cast<MenuItem>().Single(x => x.Text == "Remove from Favorites").PerformClick();
				await Until(() => listManager.Items.Count == 0, "removed");
			});
		}

		[Fact]
		public void StatusBarFollowsADeletedRow()
		{
			var containers = new[] { new TestContainer("cyan"), new TestContainer("teal") };
			UiThread.Run(async owner =>
			{
				try
				{
					var listManager = await FavoritesList(containers);
					var status = form.Controls.OfType<StatusBar>().Single().Panels[0];
					await Until(() => status.Text == "Items: 2", "status");
					NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, listManager.Items.First(x => x.Name == "cyan"));
					await Until(() => status.Text == "Items: 1", "status after the deletion");
				}
				finally
				{
					Array.ForEach(containers, IoC.Resolve<IFavoritesManager>().RemoveFavorite);
				}
			});
		}

		[Fact]
		public void OptionsSaveTheWindowLayout()
		{
			UiThread.Run(async owner =>
			{
				var listView = (await FavoritesList()).ListView;
				listView.View = View.List;
				try
				{
					new PreferencesModel().Save();
					var settings = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software/CloudXplorer/settings.xml"));
					Assert.Contains("<View>List</View>", settings);
				}
				finally
				{
					listView.View = View.Details;
				}
			});
		}

		/// <summary>
		/// A reload of the shown container's parent (a restore in it reports its children changed)
		/// keeps the container selected and shown.
		/// </summary>
		[Fact]
		public void ReloadOfTheShownContainersParentKeepsItSelected()
		{
			WithContainer(async (owner, container) =>
			{
				var listManager = await FavoritesList();
				var tree = IoC.Resolve<HierarchyManager>().TreeView;
				var favoritesNode = tree.SelectedNode;
				var accountNode = new TreeNode("account") { Tag = container.GetParent() };
				var containerNode = new TreeNode(container.Name) { Tag = container };
				var stale = new TreeNode("stale") { Tag = new TestContainer("stale") };
				accountNode.Nodes.AddRange(new[] { containerNode, stale });
				tree.Nodes.Add(accountNode);
				try
				{
					tree.SelectedNode = containerNode;
					await Until(() => Equals(listManager.Parent, container), "container shown");
					NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, container);
					await Until(() => stale.TreeView == null, "account reloaded");
					Assert.Same(containerNode, tree.SelectedNode);
					Assert.Equal(container, listManager.Parent);
				}
				finally
				{
					tree.SelectedNode = favoritesNode;
					accountNode.Remove();
					await Until(() => listManager.Parent is FavAccountItem, "favourites shown");
				}
			});
		}

		/// <summary>A container of development storage (azurite) with a stored access policy and one blob, as the plug-in lists it.</summary>
		private static void WithContainer(Func<HandleRef, ICloudContainerItem, Task> job)
		{
			var sdk = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudBlobClient().GetContainerReference("t" + Guid.NewGuid().ToString("N"));
			sdk.Create();
			try
			{
				var permissions = new BlobContainerPermissions();
				permissions.SharedAccessPolicies.Add("read", new SharedAccessBlobPolicy { Permissions = SharedAccessBlobPermissions.Read, SharedAccessExpiryTime = DateTimeOffset.UtcNow.AddDays(1) });
				sdk.SetPermissions(permissions);
				sdk.GetBlockBlobReference("moved.txt").UploadText("text");
				UiThread.Run(async owner =>
				{
					var type = StorageAccountType.AzureDevStorage;
					var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo("devstoreaccount1", Convert.ToBase64String(sdk.ServiceClient.Credentials.ExportKey()), false);
					var account = IoC.Resolve<ICloudItemFactory>(type).CreateAccountItem(new StorageAccount(info, type));
					var items = await IoC.Resolve<IStorageManager>(type).ListAsync(owner, account, ListBehavior.None, CancellationToken.None);
					await job(owner, items.OfType<ICloudContainerItem>().Single(x => x.Name == sdk.Name));
				});
			}
			finally
			{
				sdk.DeleteIfExists();
			}
		}

		/// <summary>
		/// A container's listing asks for its stored access policies (the policy signature menu
		/// reads them); a move of one of its blobs, while another folder is shown, drops that listing.
		/// </summary>
		[Fact]
		public void ContainerListingReadsPoliciesAndAMoveDropsIt()
		{
			WithContainer(async (owner, container) =>
			{
				var listManager = await FavoritesList();
				var listing = await (Task<List<ICloudItem>>)typeof(ListManager).GetMethod("LoadItemsAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(listManager, new object[] { container });
				await Until(() => ((IContextMenuBehavior)container).GetMenuItems(listing.ToArray(), Keys.None).Any(x => x != null && x.Text == "Shared access signature from policy..."), "policy menu");

				var key = CacheHelper.GetCacheKey(container);
				Assert.True(Cache.Contains(key));
				NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, listing.Single());
				Assert.False(Cache.Contains(key));
			});
		}
	}

	/// <summary>A plug-in's container, persisted by its name, as a favourite's target (of a type no plug-in here has).</summary>
	public class TestContainer : ICloudContainerItem
	{
		public TestContainer(string name)
		{
			Name = name;
		}

		public IStorageAccount StorageAccount { get; } = new StorageAccount(new StorageAccountInfo(), StorageAccountType.Dropbox);
		public string Name { get; }
		public string Type => null;
		public long? Size => null;
		public DateTime? LastModifiedUtc => null;
		public bool IsGhost => false;
		public bool IsLink => false;
		public ICloudItem GetParent() => null;
		public override bool Equals(object obj) => (obj as TestContainer)?.Name == Name;
		public override int GetHashCode() => Name.GetHashCode();
	}

	/// <summary>A plug-in's account, as its item factory makes it.</summary>
	public class TestAccount : TestContainer, ICloudAccountItem
	{
		public TestAccount() : base("account")
		{
		}
	}

	/// <summary>
	/// A plug-in's item factory and storage manager on a service whose account holds the
	/// containers "locked" and "open", each with the file notes.txt; the service refuses the
	/// listing of the container named.
	/// </summary>
	public class RefusingStorage : RealProxy, IRemotingTypeInfo
	{
		private readonly string refused;

		public RefusingStorage(string refused) : base(typeof(IStorageManager))
		{
			this.refused = refused;
		}

		public string TypeName { get; set; }

		public bool CanCastTo(Type fromType, object o) => fromType == typeof(IStorageManager) || fromType == typeof(ICloudItemFactory);

		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			object result;
			switch (call.MethodName)
			{
				case "CreateAccountItem":
					result = new TestAccount();
					break;
				case "ListAsync":
					var item = (ICloudItem)call.Args[1];
					result = item is ICloudAccountItem ? Task.FromResult<IEnumerable<ICloudItem>>(new[] { new TestContainer("locked"), new TestContainer("open") })
						: item.Name == refused ? Task.FromException<IEnumerable<ICloudItem>>(new WebException("The remote server returned an error: (403) Forbidden."))
						: Task.FromResult<IEnumerable<ICloudItem>>(new[] { new TestBlob() });
					break;
				default:
					throw new NotSupportedException(call.MethodName);
			}
			return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
		}
	}

	/// <summary>A file of a plug-in, as the list shows it.</summary>
	public class TestBlob : ICloudBlobItem
	{
		public IStorageAccount StorageAccount { get; } = new StorageAccount(new StorageAccountInfo(), StorageAccountType.Dropbox);
		public string Name => "notes.txt";
		public string Type => null;
		public long? Size => 2048;
		public DateTime? LastModifiedUtc => new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
		public bool IsGhost => false;
		public bool IsLink => false;
		public bool IsPlaceholder => false;
		public ICloudItem GetParent() => null;
		public string GetRelativePath(ICloudItem parent) => Name;
	}

	[Export(typeof(IPersistenceManager))]
	[ExportMetadata("AccountType", StorageAccountType.Dropbox)]
	public class TestContainerPersistence : IPersistenceManager
	{
		public void Persist(XmlWriter writer, IEnumerable<ICloudItem> items)
		{
			foreach (var item in items)
			{
				writer.WriteElementString("Container", item.Name);
			}
		}

		public IEnumerable<ICloudItem> UnPersist(XmlNode node)
		{
			return node.SelectNodes("Container").Cast<XmlNode>().Select(x => new TestContainer(x.InnerText));
		}
	}
}
