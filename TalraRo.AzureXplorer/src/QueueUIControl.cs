/*
 * A list view of the messages in one queue, driven by a QueueToolWindowController. Commands start
 * controller work through QueryData, which runs it on a BackgroundWorker. The controller's model
 * raises ListChanged on that worker thread, and the handler set up in Init copies what it needs
 * and then updates the list view on the UI thread. IsLoading is true while a load runs, so the
 * Can... checks disable the refresh and clear commands during that time.
 */
namespace TalraRo.AzureXplorer
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Services.QueueService;
    using TalraRo.AzureXplorer.UI;
    using VSXtra.Shell;
    using Message = TalraRo.AzureXplorer.Services.QueueService.Message;

    /// <summary>
    /// The UI control for the queues properties window.
    /// </summary>
    public partial class QueueUIControl : UserControl
    {
        /// <summary>
        /// Returns <tt>true</tt> if the tool window is currently perform an action that prevents it from changing viewed object etc.
        /// </summary>
        private bool IsLoading { get; set; }

        /// <summary>
        /// Stored by Init and not read anywhere else in this class.
        /// </summary>
        private QueueToolWindow ToolWindow { get; set; }

        internal QueueToolWindowController Controller { get; private set; }

        /// <summary>
        /// Initializes a new instance of the QueueUIControl class.
        /// </summary>
        public QueueUIControl()
        {
            InitializeComponent();
            // Uses the shell font when the shell returns one, and the system icon title font
            // otherwise.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            Utils.SetExplorerTheme(queueListView);
        }

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="toolwindow">The tool window the control is displayed in.</param>
        /// <param name="queue">The queue that is displayed.</param>
        internal void Init(QueueToolWindow toolwindow, Queue queue)
        {
            ToolWindow = toolwindow;
            // A new controller is created on every Init, and the handler below is attached to that
            // controller's message list.
            Controller = new QueueToolWindowController(queue);
            Controller.Model.Messages.ListChanged += (sender, e) =>
            {
            // The added message and the reset snapshot are read right away on the thread that
            // raised the event. That way the UI thread later shows the list as it was at this
            // event, even if the model changes in the meantime.
            var added = e.ListChangedType == ListChangedType.ItemAdded ? Controller.Model.Messages[e.NewIndex] : default(Message);
            var snapshot = e.ListChangedType == ListChangedType.Reset ? Controller.Model.Messages.ToList() : null;
            // BeginInvoke runs the update on the control's UI thread without making the raising
            // thread wait.
            this.BeginInvoke((MethodInvoker)(() =>
            {
                switch (e.ListChangedType)
                {
                    case ListChangedType.ItemAdded:
                        AddListViewItem(added);
                        break;
                    case ListChangedType.ItemDeleted:
                        // This relies on the list view rows being in the same order as the model
                        // list, one row per message, so the model index is also the row index.
                        queueListView.Items.RemoveAt(e.NewIndex);
                        break;
                    // A reset rebuilds every row from the contents of the model at the time of the reset.
                    case ListChangedType.Reset:
                        queueListView.Items.Clear();
                        foreach (var row in snapshot)
                        {
                            AddListViewItem(row);
                        }
                        break;
                }
            }));
            };
        }

        /// <summary>
        /// Attempts to add an item to the list view.
        /// </summary>
        private void AddListViewItem(Message msg)
        {
            // The Message is kept in Tag so that a double-click can give it back to the
            // controller.
            var li = new ListViewItem(msg.Id)
            {
                Tag = msg,
                ImageIndex = 0,
            };
            // Times and dequeue count are shown with the current culture. The order of the
            // subitems must match the column order set in the designer.
            li.SubItems.AddRange(
                new string[] 
                { 
                    msg.InsertionTime.ToString(CultureInfo.CurrentCulture),
                    msg.ExpirationTime.ToString(CultureInfo.CurrentCulture),
                    msg.DequeueCount.ToString(CultureInfo.CurrentCulture),
                });
            queueListView.Items.Add(li);
        }        

        internal bool CanClearAll()
        {
            return !IsLoading;
        }

        internal bool CanRefreshData()
        {
            return !IsLoading;
        }

        internal void RefreshData()
        {
            // A refresh asked for while a load is running is silently ignored.
            if (CanRefreshData())
            {
                QueryData(() =>
                {
                    Controller.Refresh();
                });
            }
        }

        internal bool CanSharedAccessSignatures()
        {
            return Controller != null;
        }

        internal void SharedAccessSignatures()
        {
            if (CanSharedAccessSignatures())
            {
                VsUIShell.SetWaitCursor();
                // The dialog runs modally, and the form is disposed when it closes.
                using (var f = new QueueSharedAccessSignatureForm(this.Controller.Model.Queue))
                {
                    f.ShowDialog();
                }
            }
        }

        internal void ClearAll()
        {
            // The user must confirm, and CanClearAll must be true, before the queue is cleared on
            // a background thread.
            if (CanClearAll() &&
                VsMessageBox.Show(
                    Resources.SureToClearQueue,
                    null,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes)
            {
                QueryData(() =>
                {
                    Controller.ClearAll();
                });
            }
        }

        internal void CreateMessage()
        {
            // The list is refreshed only when a message was created. The refresh is skipped while
            // another load is running.
            if (Controller.CreateMessage())
            {
                this.RefreshData();
            }
        }       

        internal void ShowProperties()
        {
            Controller.ShowProperties();
        }

        private static void ForceUpdateUI()
        {
            VsUIShell.UpdateCommandUI();
        }

        /// <summary>
        /// Runs the action on a BackgroundWorker while the UI shows a busy state. The rows are
        /// cleared first, so the model's change events fill them again. IsLoading is set and the
        /// command UI is updated before the worker starts, so refresh and clear are disabled for
        /// the whole run.
        /// </summary>
        private void QueryData(Action action)
        {
            VsUIShell.SetWaitCursor();
            this.queueListView.Cursor = Cursors.AppStarting;
            this.queueListView.Items.Clear();
            var bgWorker = new BackgroundWorker();
            bgWorker.DoWork += (sender, e) => action();
            bgWorker.RunWorkerCompleted += (sender, e) =>
            {
                // The control may have been closed while the work ran. In that case the cursors
                // and commands are left alone.
                if (this.IsDisposed)
                {
                    return;
                }

                this.Cursor = Cursors.Default;
                this.queueListView.Cursor = Cursors.Default;
                // Once IsLoading is cleared, the command UI is updated again so that refresh and
                // clear come back on.
                this.IsLoading = false;
                ForceUpdateUI();
                // An exception from the action shows up here as e.Error and is shown to the user
                // in an error box.
                if (e.Error != null)
                {
                    VsMessageBox.Show(
                        e.Error.Message,
                        null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            };
            this.Cursor = Cursors.AppStarting;
            this.IsLoading = true;
            ForceUpdateUI();
            bgWorker.RunWorkerAsync();
        }

        private void queueListView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Nothing happens when no row has focus.
            if (this.queueListView.FocusedItem != null)
            {
                Controller.ShowMessage((Message)this.queueListView.FocusedItem.Tag);
            }
        }

        private void queueListView_KeyDown(object sender, KeyEventArgs e)
        {
            // using handled is to bypass our short cut keys.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Enter:
                case Keys.Alt | Keys.Enter:
                    // Enter and Alt+Enter open the focused message, just like a double-click.
                    // Passing null is fine because the handler never reads its event arguments.
                    queueListView_MouseDoubleClick(sender, null);
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }
    }
}
