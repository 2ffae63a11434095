/*
 * Runs a caller-supplied action on a background worker while the dialog is shown modally. When the
 * work ends, the dialog closes with a result that tells how it ended. After ShowWorkDialog
 * returns, the caller reads GetResult on OK or GetError on Abort; Cancel sets neither.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed partial class ProgressDialog : Form
{
    #region Accessors

    public Exception GetError()
    {
        return error;
    }

    private void SetError(Exception value)
    {
        error = value;
    }

    public object GetResult()
    {
        return result;
    }

    private void SetResult(object value)
    {
        result = value;
    }

    #endregion

    #region Methods

    public DialogResult ShowWorkDialog(IWin32Window owner)
    {
        return this.ShowWorkDialog(owner, null);
    }

    public DialogResult ShowWorkDialog(IWin32Window owner, object argument)
    {
        this.MinimizeBox = false;
        this.ShowInTaskbar = false;

        // The worker is started before ShowDialog because ShowDialog blocks until the completion
        // handler closes the form.
        this.backgroundWorker.RunWorkerAsync(argument);

        return this.ShowDialog(owner);
    }

    #endregion

    #region Event handlers

    private void OnBackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
    {
        var action = this.WorkAction;
        // With no action set, the work ends at once without error, so the dialog closes with OK
        // and a null result.
        if (action != null)
            action.Invoke((BackgroundWorker) sender, e);
    }

    private void OnBackgroundWorkerRunWorkerCompleted(object sender,
        RunWorkerCompletedEventArgs args)
    {
        // If the form is already disposed when completion arrives, there is nothing left to update
        // or close.
        if (this.IsDisposed)
            return;

        // Cancelled and Error are checked before args.Result is read, because reading Result in
        // either of those cases throws.
        if (args.Cancelled)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        else if (args.Error == null)
        {
            this.DialogResult = DialogResult.OK;
            this.SetResult(args.Result);
        }
        else    // args.Error != null
        {
            this.DialogResult = DialogResult.Abort;
            this.SetError(args.Error);
        }

        this.Close();
    }

    #endregion
}
