using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.UI
{
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            if(OSVersionHelper.IsUnsupported)
            {
                MessageBox.Show(null, Resources.UnsupportedOperatingSystem, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Must be set before any form or control is created. It sends UI-thread exceptions to
            // ThreadException instead of the default dialog.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            WindowsFormsSettings.ScrollUIMode = ScrollUIMode.Touch;
            WindowsFormsSettings.ShowTouchScrollBarOnMouseMove = true;
            WindowsFormsSettings.SmartMouseWheelProcessing = true;

            // The resolver is installed before MainForm is constructed, so anything the form
            // resolves during construction finds it.
            IoC.InitializeWith(new DryIocDependencyResolver());

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            Application.ThreadException += Application_ThreadException;

            Application.Run(new MainForm());
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            try
            {
                using(var fatalExceptionForm = new FatalExceptionForm(e.Exception))
                {
                    // The first open form owns the dialog. If no form is open, the indexer throws
                    // and the catch below exits.
                    if(fatalExceptionForm.ShowDialog(Application.OpenForms[0]) == DialogResult.Retry)
                    {
                        // Only Retry restarts; every other dialog result ends the application.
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
                // Any failure while reporting the error also ends the application instead of
                // leaving it running.
                Application.Exit();
            }
            // Under Mono, an error raised inside another dialog leaves the main message loop
            // waiting after Exit (its quit message goes to the closed main window): end here.
            Environment.Exit(0);
        }
    }
}
