using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;

/// <summary>
/// Represents a progress form used by import wizards.
/// </summary>
internal sealed class ProgressDialog : Form {
    /// <summary>
    /// WM_DESTROY, handled to release the taskbar button state before the window goes away.
    /// </summary>
    private const int WmDestroy = 0x0002;
    /// <summary>Represents the DoWork method.</summary>
    public Action<BackgroundWorker, DoWorkEventArgs> WorkHandler;
    /// <summary>The taskbar list instance.</summary>
    protected TaskbarList Taskbar;
    private IContainer components;
    private Label messageLabel;
    private Button cancelButton;
    private ProgressBar progressBar;
    private BackgroundWorker backgroundWorker;
    private Exception error;
    private object result;
    /// <summary>Initializes a new instance of the ProgressDialog class.</summary>
    public ProgressDialog() {
        InitializeComponent();
        Taskbar = new TaskbarList();
    }
    /// <summary>Gets the error that occurred during execution.</summary>
    public Exception GetError() {
        return error;
    }
    private void SetError(Exception value) {
        error = value;
    }
    /// <summary>Returns the result returned by the background operation.</summary>
    public object GetResult() {
        return result;
    }
    private void SetResult(object value) {
        result = value;
    }
    /// <summary>Shows the form as modeless.</summary>
    /// <param name="owner">The form's owner.</param>
    public new void Show(IWin32Window owner) {
        ShowWithArgument(owner, null);
    }
    /// <summary>Shows the form as modeless.</summary>
    /// <param name="owner">The form's owner.</param>
    /// <param name="argument">An object to pass to the background operation.</param>
    public void ShowWithArgument(IWin32Window owner, object argument) {
        // Before Vista the modeless window gets no taskbar button and no minimize box.
        if (!OSVersionHelper.IsWindowsVistaOrLater) {
            ShowInTaskbar = false;
            MinimizeBox = false;
        }
        // The window is shown before work starts, so the completion handler always has an open
        // form to close.
        base.Show();
        backgroundWorker.RunWorkerAsync(argument);
    }
    /// <summary>Shows the form as modal.</summary>
    /// <param name="owner">The form's owner.</param>
    public DialogResult RunDialog(IWin32Window owner) {
        return RunDialogWithArgument(owner, null);
    }
    /// <summary>Shows the form as modal.</summary>
    /// <param name="owner">The form's owner.</param>
    /// <param name="argument">An object to pass to the background operation.</param>
    public DialogResult RunDialogWithArgument(IWin32Window owner, object argument) {
        MinimizeBox = false;
        ShowInTaskbar = false;
        // Work starts before ShowDialog because ShowDialog blocks until the worker's completion
        // handler closes the form.
        backgroundWorker.RunWorkerAsync(argument);
        return ShowDialog(owner);
    }
    /// <summary>
    /// Provides a wndproc for handling window messages.
    /// </summary>
    /// <param name="m">The message.</param>
    protected override void WndProc(ref Message m) {
        // This message is consumed here and not passed to the base handler; while the bar is still
        // a marquee, the taskbar shows an indeterminate state.
        if (m.Msg == TaskbarList.TaskbarButtonCreatedMessage) {
            Taskbar.Initialize();
            if (progressBar.Style == ProgressBarStyle.Marquee) {
                Taskbar.SetState(new HandleRef(this, Handle), TaskbarState.Indeterminate);
            }
            return;
        }
        if (m.Msg == WmDestroy) {
            // Taskbar progress is cleared while the handle is still valid.
            Taskbar.Release(new HandleRef(this, Handle));
        }
        base.WndProc(ref m);
    }
    /// <summary>Releases unmanaged and optionally managed resources.</summary>
    /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    /// <summary>
    /// The first positive progress report switches the bar from marquee to blocks. Reports that
    /// arrive after cancellation are ignored. Completion sets exactly one of Cancel, OK with the
    /// result, or Abort with the error, and does nothing if the form is already disposed.
    /// </summary>
    private void InitializeComponent() {
        PictureBox pictureBox;
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgressDialog));
        messageLabel = new Label();
        cancelButton = new Button();
        progressBar = new ProgressBar();
        backgroundWorker = new BackgroundWorker();
        pictureBox = new PictureBox();
        ((ISupportInitialize)pictureBox).BeginInit();
        SuspendLayout();
        resources.ApplyResources(pictureBox, StringDecryptor.DecodeString(93867480));
        pictureBox.Name = StringDecryptor.DecodeString(93867480);
        pictureBox.TabStop = false;
        resources.ApplyResources(messageLabel, StringDecryptor.DecodeString(93867465));
        messageLabel.Name = StringDecryptor.DecodeString(93867465);
        resources.ApplyResources(cancelButton, StringDecryptor.DecodeString(93867509));
        cancelButton.Name = StringDecryptor.DecodeString(93867509);
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += (sender, e) => {
            messageLabel.Text = ResourceStrings.GetCancellingText();
            cancelButton.Enabled = false;
            Taskbar.SetState(new HandleRef(this, Handle), TaskbarState.Indeterminate);
            backgroundWorker.CancelAsync();
        };
        resources.ApplyResources(progressBar, StringDecryptor.DecodeString(93867488));
        progressBar.Name = StringDecryptor.DecodeString(93867488);
        progressBar.Style = ProgressBarStyle.Marquee;
        backgroundWorker.WorkerReportsProgress = true;
        backgroundWorker.WorkerSupportsCancellation = true;
        backgroundWorker.DoWork += (sender, e) => {
            Action<BackgroundWorker, DoWorkEventArgs> handler = WorkHandler;
            if (handler != null) {
                handler((BackgroundWorker)sender, e);
            }
        };
        backgroundWorker.RunWorkerCompleted += (sender, e) => {
            if (IsDisposed) {
                return;
            }
            if (e.Cancelled) {
                DialogResult = DialogResult.Cancel;
            } else if (e.Error == null) {
                DialogResult = DialogResult.OK;
                SetResult(e.Result);
            } else {
                DialogResult = DialogResult.Abort;
                SetError(e.Error);
            }
            Close();
        };
        backgroundWorker.ProgressChanged += (sender, e) => {
            if (backgroundWorker.CancellationPending) {
                return;
            }
            if (e.ProgressPercentage > 0) {
                if (progressBar.Style == ProgressBarStyle.Marquee) {
                    progressBar.Style = ProgressBarStyle.Blocks;
                    Taskbar.SetState(new HandleRef(this, Handle), TaskbarState.Normal);
                }
                progressBar.Value = e.ProgressPercentage;
                Taskbar.SetValue(new HandleRef(this, Handle), e.ProgressPercentage, 100L);
            }
            if (e.UserState != null) {
                messageLabel.Text = (string)e.UserState;
            }
        };
        resources.ApplyResources(this, StringDecryptor.DecodeString(93867420));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(progressBar);
        Controls.Add(cancelButton);
        Controls.Add(messageLabel);
        Controls.Add(pictureBox);
        Cursor = Cursors.AppStarting;
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Name = StringDecryptor.DecodeString(93867282);
        ShowIcon = false;
        Load += (sender, e) => {
            Font = SystemFonts.DialogFont;
            messageLabel.Text = string.Empty;
        };
        ((ISupportInitialize)pictureBox).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
