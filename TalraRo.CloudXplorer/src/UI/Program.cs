using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Microsoft.Win32;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Infrastructure;
using Properties = TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// This is the entry point. It routes every unhandled exception to the fatal-error dialog.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The handlers are registered before anything else, so failures during the OS check or
            // IoC setup also reach the fatal-error dialog. CatchException sends UI-thread
            // exceptions to ThreadException.
            Application.ThreadException += Application_ThreadException;
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            if (OSVersionHelper.IsUnsupported)
            {
                MessageBox.Show(null, Properties.Resources.UnsupportedOperatingSystem, Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // IoC has to be ready before MainForm is created, because every MainForm handler
            // resolves through it.
            IoC.InitializeWith(new MefDependencyResolver());

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Start using new IE rendering engine.
            try
            {
                // svcVersion is read first, and Version is the fallback. Any failure, including a
                // version string that won't parse, is ignored and startup continues.
                using (RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                {
                    if (localMachineKey != null)
                    {
                        string version = localMachineKey.GetValue("svcVersion") as string;
                        if (String.IsNullOrEmpty(version))
                        {
                            version = localMachineKey.GetValue("Version") as string;
                        }
                        if (!String.IsNullOrEmpty(version))
                        {
                            int versionMajor = new Version(version).Major;

                            int ieEmulationValue;
                            // Versions 11 and above, 10, 9 and 8 each get their own value.
                            // Anything older gets 7000.
                            if (versionMajor >= 11)
                            {
                                ieEmulationValue = 11001;
                            }
                            else if (versionMajor == 10)
                            {
                                ieEmulationValue = 10001;
                            }
                            else if (versionMajor == 9)
                            {
                                ieEmulationValue = 9999;
                            }
                            else if (versionMajor == 8)
                            {
                                ieEmulationValue = 8888;
                            }
                            else
                            {
                                ieEmulationValue = 7000;
                            }

                            // The key is only opened, never created, so nothing is written if it
                            // is absent. The value name is this process's executable name.
                            using (RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true))
                            {
                                if (currentUserKey != null)
                                {
                                    currentUserKey.SetValue(Process.GetCurrentProcess().ProcessName + ".exe", ieEmulationValue, RegistryValueKind.DWord);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignore
            }

            try
            {
                // A four-byte buffer holds the option value. It is freed in finally even if the
                // call throws, and any error is ignored.
                IntPtr pBuf = Marshal.AllocCoTaskMem(4);
                try
                {
                    Marshal.WriteInt32(pBuf, 3);
                    NativeMethods.InternetSetOption(IntPtr.Zero, 81, pBuf, 4);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(pBuf);
                }
            }
            catch (Exception)
            {
                // ignore
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }

        static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Log.Exception(e.Exception);
            // Marked as observed after logging, so background task failures never reach the
            // fatal-error dialog.
            e.SetObserved();
        }

        static void ReportException(Exception exc)
        {
            try
            {
                using (FatalExceptionForm dlg = new FatalExceptionForm(exc))
                {
                    // The dialog is owned by the first open form when there is one. Retry restarts
                    // the application, and any other result exits.
                    if (((Application.OpenForms.Count > 0) ? dlg.ShowDialog(Application.OpenForms[0]) : dlg.ShowDialog()) == DialogResult.Retry)
                    {
                        Application.Restart();
                    }
                    else
                    {
                        Application.Exit();
                    }
                }
            }
            catch
            {
                // If the report itself fails, the application exits.
                Application.Exit();
            }
            // Under Mono, an error raised inside another dialog leaves the main message loop
            // waiting after Exit (its quit message goes to the closed main window): end here.
            Environment.Exit(0);
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ReportException((Exception)e.ExceptionObject);
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            ReportException(e.Exception);
        }
    }
}
