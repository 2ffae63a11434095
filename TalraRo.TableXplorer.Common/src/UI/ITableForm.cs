using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Common.UI
{
    // Dispatching
    public interface IDispatcher
    {
        /// <summary>
        /// Invoke runs the action on the form's thread and waits for it to finish, while
        /// BeginInvoke queues it and returns at once.
        /// </summary>
        void Invoke(Action action);
        void BeginInvoke(Action action);
    }

    public interface ITableForm : IDispatcher
    {
        string TableName { get; }
        IStorageAccount Account { get; }
    }

    public interface ICommandManager
    {
        CommandManager CommandManager { get; }
    }

    public interface IWaitCursor
    {
        void SetWaitCursor(bool wait);
        void SetAppWaitCursor(bool wait);
    }

    // Implemented by the host site
    // 1) To show the form.
    // 2) To update the ribbon state, etc.
    public interface IHostSite : ICommandManager, IWaitCursor
    {
        /// <summary>
        /// The host refreshes the ribbon state for the given form.
        /// </summary>
        void UpdateUI(Form form);
        /// <summary>
        /// The host takes a factory callback rather than a form, so it decides when the form is
        /// created.
        /// </summary>
        void OpenUI(Func<Form> callback);
        void SwitchRibbonContext();
    }

    // Implemented by the status bar to communicate
    // with the other forms.
    public interface IStatusBarHost
    {
        /// <summary>
        /// Both properties can be set, so each user's changes can be pushed to the shared status
        /// bar.
        /// </summary>
        string StatusMessage { get; set; }
        bool IsBusy { get; set; }
    }

    // Implemented by the forms to communicate with the 
    // status bar.
    public interface IStatusBarUser
    {
        string StatusMessage { get; }
        bool IsBusy { get; }

        /// <summary>
        /// The status bar listens to these events to pick up changes in StatusMessage and IsBusy.
        /// </summary>
        event EventHandler StatusMessageChanged;
        event EventHandler BusyChanged;
    }

    // Implemented by the forms to provide
    // a context for the Ribbon's background
    public interface IContextRibbon
    {
        string Caption { get; }
        System.Drawing.Color Color { get; }
    }
}
