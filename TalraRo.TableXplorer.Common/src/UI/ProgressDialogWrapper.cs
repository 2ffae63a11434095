using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace TalraRo.TableXplorer.Common.UI
{
    /// <summary>
    /// Wraps a progress dialog that runs an operation on a background thread.
    /// </summary>
    /// <seealso cref="BackgroundWorker"/>
    public class ProgressDialogWrapper
    {
        /// <summary>
        /// Set by ShowDialog. StopProgressDialog reads its Handle, so ShowDialog must run first.
        /// </summary>
        private IWin32Window owner;
        private DateTime startTime;
        private DateTime lastUpdate;
        /// <summary>
        /// Total time spent suspended, which is subtracted from the elapsed time in the estimate.
        /// timerSuspendTime is DateTime.MinValue while the timer is not suspended.
        /// </summary>
        private TimeSpan suspendedTimeSpan = TimeSpan.Zero;
        private DateTime timerSuspendTime = DateTime.MinValue;

        private ProgressDialogForm form;
        private BackgroundWorker worker;


        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public ProgressDialogWrapper()
        {
            form = new ProgressDialogForm();

            worker = new BackgroundWorker {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            worker.DoWork += (e, a) => OnDoWork(e, a);
            // BackgroundWorker raises ProgressChanged on the synchronization context of the thread
            // that started it, so the form is updated from the UI thread when ShowDialog is called
            // there. Updates that arrive after the dialog is closed or cancelled are dropped.
            worker.ProgressChanged += (e, a) => {
                                          if (form == null || form.IsDisposed || HasUserCancelled)
                                              return;
                                          var o = a.UserState as ProgressInfo;
                                          if (o != null) {
                                              if (o.Name != null)
                                                  Name = o.Name;
                                              if (o.Remaining != null)
                                                  Remaining = o.Remaining;
                                              // A total of zero or less carries no progress value,
                                              // so only the text lines are updated.
                                              if (o.Total > 0)
                                                  SetProgress64(o.Completed, o.Total);
                                          }
                                      };
            worker.RunWorkerCompleted += (e, a) => {
                                             var h = Completed;
                                             if (h != null)
                                                 h(e, a);
                                         };
        }

        private void OnDoWork(object sender, DoWorkEventArgs e)
        {
            var h = DoWork;
            if (h != null)
                h(sender, e);
        }

        /// <summary>
        /// Occurs when the background operation has completed,
        /// has been cancelled
        /// or has raised an exception.
        /// </summary>
        public event RunWorkerCompletedEventHandler Completed;

        /// <summary>
        /// Occurs when the background operation is started.
        /// </summary>
        public event DoWorkEventHandler DoWork;

        /// <summary>
        /// Gets the handle of the progress dialog.
        /// </summary>
        public IWin32Window Handle {
            get { return form; }
        }

        /// <summary>
        /// Sets the title of the window.
        /// </summary>
        public string WindowTitle {
            set { form.Text = value; }
        }

        /// <summary>
        /// Sets the current location.
        /// </summary>
        public string Location {
            set { form.SetLine(1, value); }
        }

        /// <summary>
        /// Sets the name of the what is currently 
        /// being processed.
        /// </summary>
        public string Name {
            set { form.SetLine(2, value); }
        }


        /// <summary>
        /// Sets the number of files/folders remining.
        /// </summary>
        /// <value>The remaining.</value>
        public string Remaining {
            set { form.SetLine(3, value); }
        }

        /// <summary>
        /// Gets if the user has cancelled the operation.
        /// </summary>
        public bool HasUserCancelled 
        {
            get {
                // Reading this property also requests cancellation of the worker once the form
                // reports it. Polling it from DoWork is therefore enough to set
                // CancellationPending.
                var c = form.Cancelled;
                if (c)
                    worker.CancelAsync();
                return c;
            }
        }

        /// <summary>
        /// Reports a progress update. 
        /// </summary>
        /// <param name="bytesSoFar">Bytes transferred so far. Must be less than or equal to <code>bytesTotal</code>.</param>
        /// <param name="bytesTotal">Total bytes to transfer.</param>
        public void ReportProgress(long bytesSoFar, long bytesTotal)
        {
            ReportProgress(bytesSoFar, bytesTotal, null, null);
        }

        /// <summary>
        /// Reports a progress update. 
        /// </summary>
        /// <param name="bytesSoFar">Bytes transferred so far. Must be less than or equal to <code>bytesTotal</code>.</param>
        /// <param name="bytesTotal">Total bytes to transfer.</param>
        /// <param name="name">The name shown.</param>
        /// <param name="itemsRemaining">The text shown for the number of items remaining.</param>
        public void ReportProgress(long bytesSoFar, long bytesTotal, string name, string itemsRemaining)
        {
            ReportProgress(bytesSoFar, bytesTotal, name, itemsRemaining, null);
        }

        /// <summary>
        /// Reports a progress update. 
        /// </summary>
        /// <param name="bytesSoFar">Bytes transferred so far. Must be less than or equal to <code>bytesTotal</code>.</param>
        /// <param name="bytesTotal">Total bytes to transfer.</param>
        /// <param name="name">The name shown.</param>
        /// <param name="itemsRemaining">The text shown for the number of items remaining.</param>
        /// <param name="userState">A user supplied state object.</param>
        public void ReportProgress(long bytesSoFar, long bytesTotal, string name, string itemsRemaining, object userState)
        {
            var info  = new ProgressInfo { 
                Name = name,
                Remaining = itemsRemaining,
                Completed = bytesSoFar,
                Total = bytesTotal
            };
            // The percentage argument is not used. All values travel in the ProgressInfo state to
            // the handler on the UI thread.
            worker.ReportProgress(0, info);
        }

        /// <summary>
        /// Starts the background operation and the timer
        /// that updates the state of the dialog.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="argument">The argument to pass to the background thread</param>
        public void ShowDialog(IWin32Window owner, object argument)
        {
            this.owner = owner;
            // The first tick comes after one second. While the form allows the not-responding
            // state, the timer ticks every 500 ms. Once the form no longer allows it, the timer is
            // disposed and the form state is cleared.
            var timer = new Timer {Enabled = true, Interval = 1000};
            timer.Tick += (sender, e) => {
                if (form == null) {
                    timer.Dispose();
                    return;
                }
                if (form.AllowNotResponding) {
                    timer.Interval = 500;
                } else  {
                    timer.Dispose();
                    form.SetState(null);
                }
            };
            // The timer is reset before the worker starts, so the estimate is measured from the
            // start of the operation.
            ResetTimer();
            worker.RunWorkerAsync(argument);
        }

        /// <summary>
        /// Sets the progress state.
        /// </summary>
        /// <param name="completed">The completed.</param>
        /// <param name="total">The total.</param>
        public void SetProgress64(long completed, long total)
        {
            form.SetProgress(completed, total);

            // No estimate is made when the work is finished or the total is zero. This also keeps
            // the division below from dividing by zero.
            if (completed == total || total == 0)
                return;

            // Update remaining time only every 5th second
            var now = DateTime.Now;
            // ResetTimer sets lastUpdate to the start time, so the first estimate appears no
            // earlier than five seconds after the start.
            if (lastUpdate >= now.AddSeconds(-5))
                return;

            lastUpdate = now;
            // Calculate time remaining
            var elapsedms = (now - startTime).TotalSeconds - suspendedTimeSpan.TotalSeconds;
            // The elapsed time is in seconds and excludes suspended time. Example: 30 s elapsed
            // with 25 of 100 done gives 30 * 100 / 25 - 30 = 90 s left, which is shown with the
            // minutes format as 1 and 30.
            if (completed > 0) {
                TimeSpan timeLeft;
                try {
                    // TimeSpan.FromSeconds throws OverflowException for values beyond the TimeSpan
                    // range and ArgumentException for NaN. In either case the estimate is shown as
                    // unknown.
                    timeLeft = TimeSpan.FromSeconds(elapsedms * total / completed - elapsedms);
                }
                catch (ArgumentException) {
                    form.SetLine(4, Messages.CalculatingRemainingUnknown);
                    return;
                }
                catch (OverflowException) {
                    form.SetLine(4, Messages.CalculatingRemainingUnknown);
                    return;
                }
                // At one hour or more, whole hours are shown with the minutes part. Below one
                // hour, whole minutes are shown with the seconds part.
                if (timeLeft.TotalHours >= 1)
                    form.SetLine(4, string.Format(Messages.CalculatingRemaining3, (int)timeLeft.TotalHours, timeLeft.Minutes));
                else if (timeLeft.TotalMinutes >= 1)
                    form.SetLine(4, string.Format(Messages.CalculatingRemaining2, (int)timeLeft.TotalMinutes, timeLeft.Seconds));
                else
                    form.SetLine(4, string.Format(Messages.CalculatingRemaining1, timeLeft.Seconds));
            }
        }


        /// <summary>
        /// Resets the progress timer.
        /// </summary>
        public void ResetTimer()
        {
            startTime = DateTime.Now;
            lastUpdate = startTime;
        }


        /// <summary>
        /// Suspends updating the timer.
        /// </summary>
        public void SuspendTimer()
        {
            // A repeated suspend is ignored, so the time of the first suspend is kept.
            if (timerSuspendTime != DateTime.MinValue)
                return;

            timerSuspendTime = DateTime.Now;
            form.SetMarquee(true);
        }


        /// <summary>
        /// Resumes the updating of the timer.
        /// </summary>
        public void ResumeTimer()
        {
            if (timerSuspendTime == DateTime.MinValue)
                return;

            // The suspended duration accumulates across several suspend and resume pairs.
            suspendedTimeSpan += DateTime.Now - timerSuspendTime;
            timerSuspendTime = DateTime.MinValue;
            form.SetMarquee(false);

            // Restarts the five-second throttle, so the estimate is not recalculated right after
            // resuming.
            lastUpdate = DateTime.Now;
        }


        /// <summary>
        /// Closes and disposes the progress dialog.
        /// </summary>
        public void StopProgressDialog()
        {
            if (form == null)
                return;
            // Focus goes back to the owner only when the dialog is the foreground window and the
            // owner window still exists.
            var wnd = new HandleRef(null, owner.Handle);
            // Give the focus back to the owner if the dialog is the foreground window.
            if (form.Handle == NativeMethods.GetForegroundWindow() && NativeMethods.IsWindow(wnd)) {
                NativeMethods.SetForegroundWindow(wnd);
            }

            form.Dispose();
            // Null marks the dialog as stopped. Later calls return early at the check above, and
            // the timer disposes itself on its next tick.
            form = null;
        }

        /// <summary>
        /// Carries one progress update from the worker thread to the ProgressChanged handler.
        /// </summary>
        private sealed class ProgressInfo
        {
            public string Name { get; set; }

            public string Remaining { get; set; }

            public long Completed { get; set; }

            public long Total { get; set; }
        }
    }
}
