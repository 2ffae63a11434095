/*
 * Opens a file with the program the shell associates with it, and can report whether the file was
 * modified while that program was running. Launch starts the file and returns at once.
 * WatchForChanges starts the file on a background thread. A second background thread watches the
 * file until the program exits. If any change event was seen, Changed is raised through the
 * synchronization context captured by the caller. WatchForChanges must be called on a thread that
 * has a SynchronizationContext, such as the UI thread, because both results and errors are posted
 * back through it. Subscribe to Changed before calling WatchForChanges.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Logging;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    internal class FileLauncher
    {
        /// <summary>
        /// The watcher thread writes this flag and the launcher thread reads it after the process
        /// exits. It is never reset, so each instance reports at most one change session.
        /// </summary>
        private volatile bool m_fileChangeDetected;

        public FileLauncher(string fileName, string workingDirectory)
        {
            // An empty name is rejected with the same exception as null. The working directory is
            // not checked here.
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            FileName = fileName;
            WorkingDirectory = workingDirectory;
        }

        public string FileName { get; private set; }
        public string WorkingDirectory { get; private set; }

        public void Launch()
        {
            var processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = FileName;
            processStartInfo.WorkingDirectory = WorkingDirectory;

            // The using block releases only the Process handle; the launched program keeps
            // running. Process.Start can return null, and using accepts a null value.
            using (Process.Start(processStartInfo)) { }
        }

        public void WatchForChanges()
        {
            // The context is captured on the calling thread, because the background threads
            // created below have no current context to post to.
            var context = SynchronizationContext.Current;
            new Thread(() => 
            {
                try
                {
                    var processStartInfo = new ProcessStartInfo();
                    processStartInfo.FileName = FileName;
                    processStartInfo.WorkingDirectory = WorkingDirectory;

                    using (var process = Process.Start(processStartInfo))
                    {
                        // If no process object is returned, nothing is watched and Changed is
                        // never raised.
                        if (process != null)
                        {
                            // This event is set after the launched program exits, and that
                            // releases the watcher thread below.
                            var ev = new ManualResetEventSlim();
                            new Thread(() => 
                                {
                                    try
                                    {
                                        // The watcher covers only the file's own name inside
                                        // WorkingDirectory, and ignores subdirectories.
                                        var watcher = new FileSystemWatcher(WorkingDirectory, Path.GetFileName(FileName))
                                        {
                                            IncludeSubdirectories = false,                                                                
                                            NotifyFilter = NotifyFilters.CreationTime | NotifyFilters.LastWrite | NotifyFilters.Size
                                        };
                                        watcher.Changed += (sender, e) =>
                                            {
                                                // Several change events during one session all
                                                // collapse into this single flag.
                                                m_fileChangeDetected = true;
                                            };

                                        watcher.EnableRaisingEvents = true;

                                        // The watcher stays alive until the outer thread signals
                                        // that the process has exited. It is then disposed on this
                                        // thread.
                                        ev.Wait();
                                        watcher.Dispose();
                                    }
                                    catch (Exception ex)
                                    {
                                        // Errors are shown on the captured context's thread, using
                                        // the inner exception's message when there is one.
                                        context.Post(_ => TaskDialogMessageBox.Show(ApplicationHelper.Owner, (ex.InnerException ?? ex).Message, UI.Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error), null);

                                    }
                                })
                            { IsBackground = true }.Start();

                            // The outer thread blocks here until the program opened with the file
                            // exits.
                            process.WaitForExit();

                            ev.Set();
                        }
                    }

                    // The flag is read only after exit. Edits made during the session therefore
                    // produce one Changed notification afterwards.
                    if (m_fileChangeDetected)
                    {
                        context.Post(_ => OnChanged(EventArgs.Empty), null);
                    }
                }
                catch (Exception e)
                {
                    context.Post(_ => TaskDialogMessageBox.Show(ApplicationHelper.Owner, (e.InnerException ?? e).Message, UI.Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK, MessageBoxIcon.Error), null);
                }
            }) { IsBackground = true }.Start();
        }

        public event EventHandler Changed;
        protected void OnChanged(EventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from emptying it
            // between the null check and the call.
            var eh = Changed;
            if (eh != null)
                eh(this, e);
        }
    }
}
