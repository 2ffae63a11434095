/*
 * Runs the installer file whose path the download step stored in the shared PropertyBag, waits for
 * it to exit and then deletes it. InstallUpdate does this on a background task and reports through
 * errorCallback or successCallback on the caller's synchronization context, storing any failure in
 * the bag first. The token source works as a busy flag, as in the download controller: it is
 * created at the start, then disposed and cleared by the continuation.
 */
using TalraRo.Updater.Helpers;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using x = TalraRo.Updater.Properties.Resources;

namespace TalraRo.Updater.UI
{
    internal class InstallUpdateController
    {
        public PropertyBag PropertyBag { get; private set; }

        public CancellationTokenSource CancellationSource { get; private set; }

        public InstallUpdateController(PropertyBag propertyBag)
        {
            if (propertyBag == null)
                throw new ArgumentNullException("propertyBag");

            PropertyBag = propertyBag;
        }

        /// <summary>
        /// The task body never checks the token, so cancelling only matters if it happens before
        /// the task starts; an installer that is already running keeps running.
        /// </summary>
        public void Abort()
        {
            if (CancellationSource != null)
            {
                CancellationSource.Cancel();
            }
        }

        /// <summary>
        /// owner is the window handle that parents the system error dialog shown if the process
        /// cannot be started.
        /// </summary>
        public void InstallUpdate(IntPtr owner, Action errorCallback, Action successCallback)
        {
            if (CancellationSource != null)
                throw new InvalidOperationException();

            CancellationSource = new CancellationTokenSource();
            var token = CancellationSource.Token;

            Task.Factory.StartNew(() =>
            {
                // acquire the path to the installation package

                string filePath = PropertyBag.Get<string>(Property.PackagePath);
                // Throwing here, before the try block, skips the delete in the finally block.
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                    throw new ApplicationException(x.PackageNotFound);

                try
                {
                    // determine the process information for the installation package

                    var psi = new ProcessStartInfo();
                    psi.ErrorDialog = true;
                    psi.ErrorDialogParentHandle = owner;
                    psi.WorkingDirectory = Path.GetDirectoryName(filePath);

                    string extension = Path.GetExtension(filePath);
                    // An .msi is handed to msiexec: C:\Temp\tmpA1.tmp.msi gives the arguments
                    // /package "C:\Temp\tmpA1.tmp.msi". Any other extension is started directly.
                    if (".msi".Equals(extension, StringComparison.OrdinalIgnoreCase))
                    {
                        psi.FileName = "msiexec";
                        psi.Arguments = "/package \"" + filePath + "\"";
                    }
                    else
                    {
                        psi.FileName = filePath;
                    }

                    // When not running as administrator, the runas verb asks Windows to start the
                    // installer elevated.
                    if (!SecurityHelper.IsAdmin(true))
                        psi.Verb = "runas";

                    // start the installation package and wait for process exit

                    using (var process = Process.Start(psi))
                    {
                        process.WaitForExit();
                        // A non-zero exit code becomes a Win32Exception carrying that code, which
                        // reaches errorCallback through the bag.
                        if (process.ExitCode != 0)
                            throw new Win32Exception(process.ExitCode);
                    }
                }
                finally
                {
                    // The package is removed whether the installer succeeded or failed; a failed
                    // delete is ignored, so it cannot replace the installer's outcome.
                    try { File.Delete(filePath); }
                    catch (Exception) { }
                }
            }, token)
            .ContinueWith(p =>
            {
                // Canceled tasks skip both callbacks; the source is still disposed and cleared so
                // InstallUpdate can run again.
                if (!p.IsCanceled)
                {
                    if (p.Exception == null)
                    {
                        // complete successful

                        successCallback();
                    }
                    else
                    {
                        // throw error

                        PropertyBag.Set(Property.Exception, p.Exception.InnerException);
                        errorCallback();
                    }
                }

                // clean up the events

                CancellationSource.Dispose();
                CancellationSource = null;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
