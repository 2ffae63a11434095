using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.CSharp;
using TalraRo.Stubs.UpdateServer;
using TalraRo.Updater;
using TalraRo.Updater.UI;
using Xunit;

public class UpdaterTests : IDisposable
{
    private readonly string root = Path.Combine(Path.GetTempPath(), "updater-tests-" + Guid.NewGuid().ToString("N"));
    private readonly string programFolder;
    private readonly string releases;
    private readonly string updateUrl;
    private readonly UpdateServer server;

    public UpdaterTests()
    {
        programFolder = Directory.CreateDirectory(Path.Combine(root, "program")).FullName;
        releases = Directory.CreateDirectory(Path.Combine(root, "releases", "Demo")).Parent.FullName;
        // The installed product, version 4.6.0.0.
        CompileProgram(Path.Combine(programFolder, "Demo.exe"), 0);
        int port = FreePort();
        server = new UpdateServer("127.0.0.1:" + port, releases);
        updateUrl = "http://127.0.0.1:" + port + "/update";
    }

    public void Dispose()
    {
        server.Dispose();
        try { Directory.Delete(root, true); } catch (Exception) { }
    }

    [Fact]
    public void UpdateAvailable_DownloadsAndRunsTheInstaller()
    {
        string installer = CompileProgram(Path.Combine(root, "setup.exe"), 0);
        Release("4.7.0.0", "setup.exe", installer);

        var last = RunWizard(updateUrl, (wizard, child) =>
        {
            if (child is UpdateAvailableUI)
                wizard.NextPage();
            return child is ErrorUI || (child is InstallUpdateUI && wizard.SelectedPage.IsFinishPage);
        });

        Assert.IsType<InstallUpdateUI>(last);
        Assert.Equal("4.7.0.0", IoC.Resolve<PropertyBag>().Get<Version>(Property.UpdateVersion).ToString());
        Assert.True(File.Exists(Path.Combine(root, "installed-0")));
    }

    [Fact]
    public void NoNewerRelease_ShowsNoUpdate()
    {
        Release("4.6.0.0", "setup.exe", Path.Combine(programFolder, "Demo.exe"));

        Assert.IsType<NoUpdateUI>(RunWizard(updateUrl, (wizard, child) => true));
    }

    [Fact]
    public void SiteUnreachable_ShowsError()
    {
        var last = RunWizard("http://127.0.0.1:" + FreePort() + "/update", (wizard, child) => true);

        Assert.IsType<ErrorUI>(last);
        Assert.IsType<WebException>(IoC.Resolve<PropertyBag>().Get(Property.Exception));
    }

    [Theory]
    [InlineData("readme.txt", 0, typeof(ApplicationException))]
    [InlineData("setup.exe", 3, typeof(Win32Exception))]
    public void BadPackageOrFailingInstaller_ShowsError(string entryName, int exitCode, Type expected)
    {
        Release("4.7.0.0", entryName, CompileProgram(Path.Combine(root, "setup.exe"), exitCode));

        var last = RunWizard(updateUrl, (wizard, child) =>
        {
            if (child is UpdateAvailableUI)
                wizard.NextPage();
            return child is ErrorUI || wizard.SelectedPage.IsFinishPage;
        });

        Assert.IsType<ErrorUI>(last);
        Assert.IsType(expected, IoC.Resolve<PropertyBag>().Get(Property.Exception));
    }

    /// <summary>
    /// Runs the updater's form on the one UI thread of the tests (Mono's WinForms posts task
    /// continuations to the first UI thread); <paramref name="step"/> is called with the page shown
    /// until it returns true. Returns the last page's control.
    /// </summary>
    private Control RunWizard(string url, Func<UpdateWizardControl, Control, bool> step)
    {
        Control last = null;
        Exception error = null;
        var done = new ManualResetEventSlim();
        UiThread.Add(() =>
        {
            ThreadExceptionEventHandler onError = null;
            try
            {
                var form = Program.CreateUpdateForm(programFolder, url);
                var wizard = form.Controls.OfType<UpdateWizardControl>().Single();
                onError = (s, e) => { error = e.Exception; form.Close(); };
                Application.ThreadException += onError;
                var timer = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
                timer.Tick += (s, e) =>
                {
                    var page = (UpdateWizardPage)wizard.SelectedPage;
                    if (page != null && step(wizard, (Control)page.Child))
                    {
                        timer.Stop();
                        last = (Control)page.Child;
                        form.Close();
                    }
                };
                Application.Run(form);
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                Application.ThreadException -= onError;
                done.Set();
            }
        });
        Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "the wizard did not finish");
        Assert.Null(error);
        return last;
    }

    private static readonly BlockingCollection<Action> UiThread = StartUiThread();

    private static BlockingCollection<Action> StartUiThread()
    {
        var work = new BlockingCollection<Action>();
        var thread = new Thread(() => { foreach (var action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return work;
    }

    private void Release(string version, string entryName, string file)
    {
        using (var zip = new ZipFile())
        {
            zip.AddEntry(entryName, File.ReadAllBytes(file));
            zip.Save(Path.Combine(releases, "Demo", version + ".zip"));
        }
    }

    /// <summary>
    /// A program of the product Demo 4.6.0.0 that leaves the file installed-N and exits with N.
    /// </summary>
    private string CompileProgram(string path, int exitCode)
    {
        string marker = Path.Combine(root, "installed-" + exitCode).Replace("\\", "\\\\");
        string source = "[assembly: System.Reflection.AssemblyProduct(\"Demo\")]\n[assembly: System.Reflection.AssemblyVersion(\"4.6.0.0\")]\n" +
                        "class Setup { static int Main() { System.IO.File.WriteAllText(\"" + marker + "\", \"\"); return " + exitCode + "; } }";
        var results = new CSharpCodeProvider().CompileAssemblyFromSource(
            new CompilerParameters { GenerateExecutable = true, OutputAssembly = path }, source);
        Assert.Empty(results.Errors);
        return path;
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
