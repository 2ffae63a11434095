/*
 * Downloads a zipped setup package from the address stored in the shared PropertyBag, extracts its
 * installer to a temporary file and records that file's path back in the bag. DownloadUpdate runs
 * the work on a background task and reports progress, success or failure through the three
 * callbacks, while Abort cancels it through the token source the controller holds. Only one
 * download may run at a time: the source is non-null while a run is in progress and is cleared
 * again by the continuation.
 */
using TalraRo.Updater.Net;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using x = TalraRo.Updater.Properties.Resources;

namespace TalraRo.Updater.UI
{
    internal class DownloadUpdateController
    {
        public PropertyBag PropertyBag { get; private set; }

        /// <summary>
        /// Non-null only while a download is running, so DownloadUpdate uses it as a busy flag; the
        /// continuation disposes and clears it.
        /// </summary>
        public CancellationTokenSource CancellationSource { get; private set; }

        public DownloadUpdateController(PropertyBag propertyBag)
        {
            if (propertyBag == null)
                throw new ArgumentNullException("propertyBag");

            PropertyBag = propertyBag;
        }

        /// <summary>
        /// Requests cancellation; the download notices it on its next progress event and cancels
        /// the WebClient. With no run in progress this does nothing.
        /// </summary>
        public void Abort()
        {
            if (CancellationSource != null)
            {
                CancellationSource.Cancel();
            }
        }

        /// <summary>
        /// Returns at once. The success and error callbacks run through a scheduler captured here
        /// from the current synchronization context, which throws if the calling thread has none.
        /// progressCallback is called directly from WebClient events. Throws
        /// InvalidOperationException if a previous run has not finished.
        /// </summary>
        public void DownloadUpdate(Action errorCallback, Action<int> progressCallback, Action successCallback)
        {
            if (CancellationSource != null)
                throw new InvalidOperationException();

            CancellationSource = new CancellationTokenSource();
            var token = CancellationSource.Token;

            Task.Factory.StartNew(() =>
            {
                // acquire the location of the update location

                string filePath = (string)PropertyBag.Get(Property.UpdateLocation);
                if (string.IsNullOrEmpty(filePath))
                    throw new ApplicationException(x.InvalidUpdateLocation);

                byte[] data = null;
                Exception exception = null;
                // The asynchronous download completes through events, so this event lets the task
                // block until the completion handler has stored data or exception.
                var ev = new ManualResetEvent(false);

                // download the compressed setup package

                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += (sender, e) =>
                    {
                        progressCallback(e.ProgressPercentage);
                        // The token is only checked here, so cancellation takes effect when the
                        // next progress report arrives.
                        if (token.IsCancellationRequested)
                            client.CancelAsync();
                    };

                    client.DownloadDataCompleted += (sender, e) =>
                    {
                        // A cancelled download leaves both data and exception null; the error case
                        // still reports 100 before failing.
                        if (!e.Cancelled)
                        {
                            progressCallback(100);
                            if (e.Error == null)
                                data = e.Result;
                            else
                                exception = e.Error;
                        }
                        // Set for success, error and cancellation alike, so WaitOne below returns
                        // in every case.
                        ev.Set();
                    };

                    client.DownloadDataAsync(new Uri(filePath));
                    ev.WaitOne();
                }

                // Rethrown inside the task, it reaches the continuation as
                // p.Exception.InnerException.
                if (exception != null)
                    throw exception;

                // Because the same token was passed to StartNew, this throw marks the task
                // Canceled rather than Faulted, so neither callback runs.
                token.ThrowIfCancellationRequested();
                if (data == null)
                    throw new ApplicationException(x.InvalidSetupPackage);

                // extract the setup package

                using (var ms = new MemoryStream(data))
                {
                    using (var zip = ZipFile.Read(ms))
                    {
                        // Picks the first entry whose extension is .msi or .exe, ignoring case;
                        // for entries readme.txt, Setup.MSI and tool.exe it returns Setup.MSI.
                        var zipEntry = zip.Entries.FirstOrDefault(entry =>
                        {
                            if (!string.IsNullOrEmpty(entry.FileName))
                            {
                                string entryExtension = Path.GetExtension(entry.FileName);
                                return ".msi".Equals(entryExtension, StringComparison.OrdinalIgnoreCase) ||
                                        ".exe".Equals(entryExtension, StringComparison.OrdinalIgnoreCase);
                            }
                            return false;
                        });
                        if (zipEntry == null)
                            throw new ApplicationException(x.InvalidSetupPackage);

                        // preserve the setup package file extension for proper automatic process execution

                        string extension = Path.GetExtension(zipEntry.FileName);
                        // GetTempFileName creates an empty file such as tmpA1.tmp; moving it to
                        // tmpA1.tmp.msi gives it the installer's extension, which the install step
                        // uses to choose how to run it.
                        string path = Path.GetTempFileName();
                        File.Move(path, path + extension);

                        // FileMode.Open needs the renamed file to exist, which the move ensures;
                        // FileShare.Delete lets others delete the file while this stream is open.
                        using (var stream = new FileStream(path + extension, FileMode.Open, FileAccess.ReadWrite, FileShare.Delete))
                        {
                            zipEntry.Extract(stream);
                        }

                        // InstallUpdateController reads this path to run the package.
                        PropertyBag.Set(Property.PackagePath, path + extension);
                    }
                }

            }, token)
            .ContinueWith(p =>
            {
                // A canceled task skips both callbacks, but the cleanup below still runs.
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
                // Clearing the source lets DownloadUpdate be called again.
                CancellationSource = null;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
