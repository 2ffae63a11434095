using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TableXplorer.Tests
{
    // Starts the program as Program.Main does (the resolver, then the main window) on a private
    // data folder, with the providers the resolver registers: a development-storage account on
    // azurite (127.0.0.1:10002) and a SimpleDB account on the SimpleDB stand-in (127.0.0.1:10085,
    // the App.config's SimpleDBEndpoint).
    public class Fixture : IDisposable
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "tablexplorer-tests-" + Guid.NewGuid().ToString("N"));

        internal MainForm MainForm { get; private set; }

        public Fixture()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);
            Directory.CreateDirectory(AppData);
            IoC.InitializeWith(new DryIocDependencyResolver());
            var accounts = new[]
            {
                Account(StorageAccountType.WindowsAzureDevStorage, "devstoreaccount1", CloudStorageAccount.DevelopmentStorageAccount.Credentials.ExportBase64EncodedKey(), null, "Prod"),
                Account(StorageAccountType.WindowsAzure, "beta", Convert.ToBase64String(new byte[64]), "beta", null),
                Account(StorageAccountType.AmazonSimpleDB, "AKIDMAIN", "secret", "sdb", null),
            };
            using (var writer = new StreamWriter(Path.Combine(AppData, "accounts.xml")))
            {
                AccountManager.Save(writer, accounts, true, true);
            }
            // The account without a type (beta) is read as an Azure account; the one of an unknown type is dropped.
            var document = XDocument.Load(Path.Combine(AppData, "accounts.xml"));
            document.Root.Elements("Account").Single(a => a.Element("DisplayName").Value == "beta").Element("Type").Remove();
            document.Root.Add(XElement.Parse("<Account><Type>NoSuchType</Type><AccountInfo><Name>gamma</Name></AccountInfo></Account>"));
            document.Save(Path.Combine(AppData, "accounts.xml"));

            // Mono posts every WindowsFormsSynchronizationContext to the first thread that made a control:
            // that stays the runner's thread, as for the other test classes. The main window lives on a
            // thread of its own running its message loop, as in the program; the tests run there through Ui,
            // with a context that posts to it.
            using (var control = new Control())
            {
                control.CreateControl();
            }
            var shown = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                MainForm = s_mainForm = new MainForm();
                MainForm.Shown += (sender, e) => shown.Set();
                Application.Run(MainForm);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.Wait();
            Ui(() => PumpUntil(() => AccountTree(null).Nodes.Count == 3));
        }

        private readonly List<string> m_tables = new List<string>();

        /// <summary>A new azurite table with rows PK=p, RowKey=r{i}.</summary>
        public string NewAzureTable(int rows)
        {
            var table = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient().GetTableReference("m" + Guid.NewGuid().ToString("N").Substring(0, 12));
            table.Create();
            m_tables.Add(table.Name);
            for (var i = 0; i < rows; i++)
            {
                table.Execute(TableOperation.Insert(new DynamicTableEntity("p", "r" + i)));
            }
            return table.Name;
        }

        internal static StorageAccount Account(StorageAccountType type, string name, string key, string displayName, string group)
        {
            var info = IoC.Resolve<IStorageAccountInfoFactory>(type).CreateAccountInfo(name, key, false);
            info.DisplayName = displayName;
            info.GroupName = group;
            return new StorageAccount(info, type);
        }

        private static MainForm s_mainForm;

        private sealed class MainFormContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => s_mainForm.BeginInvoke(d, state);
            public override void Send(SendOrPostCallback d, object state) => s_mainForm.Invoke(d, state);
            public override SynchronizationContext CreateCopy() => this;
        }

        /// <summary>Task continuations of the code under test go to the main window's thread.</summary>
        internal static void UseMainFormContext()
        {
            if (s_mainForm != null)
            {
                SynchronizationContext.SetSynchronizationContext(new MainFormContext());
            }
        }

        /// <summary>Runs the action on the windows' thread and hands on its failure.</summary>
        public void Ui(Action action)
        {
            Exception error = null;
            MainForm.Invoke((MethodInvoker)(() =>
            {
                UseMainFormContext();
                // Forms made by the action keep that context.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                try { action(); }
                catch (Exception e) { error = e; }
                finally { WindowsFormsSynchronizationContext.AutoInstall = true; }
            }));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static string AppData => Path.Combine(DataFolder, "TalraRo Software", "TableXplorer");

        public static void PumpUntil(Func<bool> condition, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.UtcNow > end)
                {
                    throw new TimeoutException("The condition was not met in time.");
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>The tree of the nav-bar group with the given caption ("All" when null).</summary>
        internal ExtendedTreeList AccountTree(string group)
        {
            var manager = IoC.Resolve<UIManager>();
            var navGroup = group == null ? manager.NavBar.Groups[0] : manager.NavBar.Groups.Cast<DevExpress.XtraNavBar.NavBarGroup>().First(g => g.Caption == group);
            return navGroup.ControlContainer == null ? new ExtendedTreeList() : AllControls(navGroup.ControlContainer).OfType<ExtendedTreeList>().FirstOrDefault() ?? new ExtendedTreeList();
        }

        public static IEnumerable<Control> AllControls(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(AllControls(c)));

        /// <summary>Each control of the panel, scrolled to, lies inside it (no part out to the side) and below the one before it.</summary>
        public static void AssertEachControlScrollsIntoView(ScrollableControl panel)
        {
            var controls = panel.Controls.Cast<Control>().ToList();
            for (var i = 0; i < controls.Count; i++)
            {
                panel.ScrollControlIntoView(controls[i]);
                Application.DoEvents();
                Assert.True(i == 0 || controls[i].Top >= controls[i - 1].Bottom, "control " + i + " overlaps the one before it");
                Assert.InRange(controls[i].Top, 0, panel.ClientSize.Height - controls[i].Height);
                Assert.InRange(controls[i].Right, 0, panel.ClientSize.Width);
            }
            Assert.False(panel.HorizontalScroll.Visible);
        }

        /// <summary>Sets a Double designer as a user would, once each of its controls is found inside its group box, clear of the others.</summary>
        public static void SetDoubleDesigner(Control designer, bool sequential, decimal delta, decimal min, decimal max)
        {
            foreach (var box in designer.Controls.OfType<GroupBox>())
            {
                var inner = box.Controls.Cast<Control>().ToList();
                Assert.All(inner, c => Assert.True(box.ClientRectangle.Contains(c.Bounds) && !inner.Any(o => o != c && o.Bounds.IntersectsWith(c.Bounds)), c.Name));
            }
            Find<RadioButton>(designer, sequential ? "sequentialRadioButton" : "randomRadioButton").Checked = true;
            Find<NumericUpDown>(designer, "deltaNumericUpDown").Value = delta;
            Find<NumericUpDown>(designer, "maxNumericUpDown").Value = max;
            Find<NumericUpDown>(designer, "minNumericUpDown").Value = min;
        }

        public static T Find<T>(Control form, string name) where T : Control
        {
            return AllControls(form).OfType<T>().First(c => c.Name == name);
        }

        /// <summary>Acts on the next dialog of type T once it is shown (modal dialogs block the caller).</summary>
        public static void OnDialog<T>(Action<T> action) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // The task dialog's messages are plain forms: other dialogs are of their own types.
                var form = Application.OpenForms.OfType<T>().LastOrDefault(f => f.Visible && f.Modal && (typeof(T) != typeof(Form) || f.GetType() == typeof(Form)));
                if (form != null)
                {
                    timer.Dispose();
                    UseMainFormContext();
                    action(form);
                }
            };
            timer.Start();
        }

        /// <summary>Clicks the button with the given text on the next modal message.</summary>
        public static void Answer(string buttonText, List<string> texts = null)
        {
            OnDialog<Form>(form =>
            {
                texts?.AddRange(AllControls(form).OfType<Label>().Select(l => l.Text));
                AllControls(form).OfType<Button>().First(b => b.Text == buttonText).PerformClick();
            });
        }

        public void Dispose()
        {
            Ui(() => MainForm.Close());
            s_mainForm = null;
            foreach (var name in m_tables)
            {
                CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient().GetTableReference(name).DeleteIfExists();
            }
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
