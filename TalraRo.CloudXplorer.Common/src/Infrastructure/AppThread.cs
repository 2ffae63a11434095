/*
 * Runs an action on its own background STA thread, which has a separate Windows Forms message
 * loop. Run starts the thread. The loop's first Idle event runs the action once, after a hidden
 * main form is attached to the loop. Exceptions that reach this loop's ThreadException are logged
 * and raised on this class's ThreadException event through the synchronization context captured in
 * the constructor. Then the loop exits.
 */
namespace TalraRo.CloudXplorer.Common.Infrastructure
{
    using System;
    using System.Threading;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.Common.Logging;

    public class AppThread
    {
        /// <summary>
        /// This is captured on the constructing thread, so ThreadException subscribers run on that
        /// thread's context and not on this worker.
        /// </summary>
        private SynchronizationContext Context
        {
            get;
            set;
        }

        private Thread thread;

        private ApplicationContext loopContext;

        public Action ThreadExecute
        {
            get;
            private set;
        }

        public AppThread(Action threadExecute)
        {
            if (threadExecute == null)
            {
                throw new ArgumentNullException("threadExecute");
            }

            this.ThreadExecute = threadExecute;

            this.Context = SynchronizationContext.Current;
        }

        public void Run()
        {            
            // The thread gets a 524288-byte (512 KB) stack. As a background thread, it does not
            // keep the process alive.
            var thread = this.thread = new Thread(
                () =>
                    {                              
                        Log.Info("AppThread {0} started.", Thread.CurrentThread.ManagedThreadId);

                        Application.Idle += this.Application_Idle;
                        Application.ThreadException += this.Application_ThreadException;

                        // This blocks until ExitThread ends the loop. The loop's context is kept
                        // so Application_Idle can attach its main form.
                        Application.Run(this.loopContext = new ApplicationContext());

                        Log.Info("AppThread {0} finished.", Thread.CurrentThread.ManagedThreadId);
                    },                                             
                524288)
                      {
                          IsBackground = true,
                          Name = "AppThread"
                      };

            // The apartment state must be set before Start. STA is needed for the OLE and shell
            // calls that Windows Forms makes.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {            
            // Mono raises Idle and ThreadException on every UI thread: only this thread's are handled
            // here, or the action, and the ExitThread that ends it, would run on the main loop too.
            if (Thread.CurrentThread != this.thread)
            {
                return;
            }

            Log.Error("AppThread {0} faulted.", Thread.CurrentThread.ManagedThreadId);
            Log.Exception(e.Exception);
            
            var handler = this.ThreadException;
            if (handler != null)
            {
                this.Context.Post(_ => handler(sender, e), null);
            }
            
            // Ending the loop after a fault returns from Application.Run, so the thread logs that
            // it finished and then ends.
            Application.ExitThread();
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            if (Thread.CurrentThread != this.thread)
            {
                return;
            }

            try
            {
                // Unsubscribing first makes the action run only on the first idle, even though
                // Idle keeps firing.
                Application.Idle -= this.Application_Idle;

                // Mono's ExitThread on a loop without a main form ends the first UI thread's loop
                // instead: a main form that is never shown keeps the action's ExitThread on this loop.
                var mainForm = new Form();
                // Reading Handle forces the window to be created without showing it.
                IntPtr handle = mainForm.Handle;
                this.loopContext.MainForm = mainForm;

                var action = this.ThreadExecute;
                if (action != null)
                {
                    action();
                }
            }
            catch (Exception ex)
            {
                if (ex is ThreadAbortException
                    || ex is StackOverflowException
                    || ex is OutOfMemoryException
                    || ex is AccessViolationException)
                {
                    // These fatal exceptions are rethrown rather than passed to the faulted-loop
                    // path.
                    throw;
                }

                // This raises ThreadException on this thread, which leads to
                // Application_ThreadException: it logs, forwards and exits the loop.
                Application.OnThreadException(ex);
            }
        }

        public event ThreadExceptionEventHandler ThreadException;
    }
}
