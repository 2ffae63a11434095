using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed partial class ProgressDialog : Form
{
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label ActionLabel;
    private System.Windows.Forms.Button CancelButton;
    private System.Windows.Forms.ProgressBar ProgressBar;
    private System.ComponentModel.BackgroundWorker backgroundWorker;

    public Action<BackgroundWorker, DoWorkEventArgs> WorkAction;

    private Exception error;
    private object result;

    #region Windows Forms Designer generated code

    public ProgressDialog()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    ///  Required method for Designer support - do not modify
    ///  the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.Windows.Forms.PictureBox pictureBox1;
        System.ComponentModel.ComponentResourceManager resources
                = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
        this.ActionLabel = new System.Windows.Forms.Label();
        this.CancelButton = new System.Windows.Forms.Button();
        this.ProgressBar = new System.Windows.Forms.ProgressBar();
        this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
        pictureBox1 = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
        this.SuspendLayout();
        // 
        // pictureBox1
        // 
        resources.ApplyResources(pictureBox1, "pictureBox1");
        pictureBox1.Name = "pictureBox1";
        pictureBox1.TabStop = false;
        // 
        // ActionLabel
        // 
        resources.ApplyResources(this.ActionLabel, "ActionLabel");
        this.ActionLabel.Name = "ActionLabel";
        // 
        // CancelButton
        // 
        resources.ApplyResources(this.CancelButton, "CancelButton");
        this.CancelButton.Name = "CancelButton";
        this.CancelButton.UseVisualStyleBackColor = true;
        this.CancelButton.Click += (sender, e) =>
        {
            this.ActionLabel.Text = MessageTexts.Cancelling();
            this.CancelButton.Enabled = false;
            this.backgroundWorker.CancelAsync();
        };
        // 
        // ProgressBar
        // 
        resources.ApplyResources(this.ProgressBar, "ProgressBar");
        this.ProgressBar.Name = "ProgressBar";
        this.ProgressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
        // 
        // backgroundWorker
        // 
        this.backgroundWorker.WorkerReportsProgress = true;
        this.backgroundWorker.WorkerSupportsCancellation = true;
        this.backgroundWorker.DoWork += OnBackgroundWorkerDoWork;
        this.backgroundWorker.RunWorkerCompleted += OnBackgroundWorkerRunWorkerCompleted;
        this.backgroundWorker.ProgressChanged += (sender, e) =>
        {
            if (this.backgroundWorker.CancellationPending)
                return;

            if (e.ProgressPercentage > 0)
            {
                if (this.ProgressBar.Style == ProgressBarStyle.Marquee)
                    this.ProgressBar.Style = ProgressBarStyle.Blocks;

                this.ProgressBar.Value = e.ProgressPercentage;
            }

            if (e.UserState != null)
                this.ActionLabel.Text = (string) e.UserState;
        };
        // 
        // ProgressForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.ProgressBar);
        this.Controls.Add(this.CancelButton);
        this.Controls.Add(this.ActionLabel);
        this.Controls.Add(pictureBox1);
        this.Cursor = System.Windows.Forms.Cursors.AppStarting;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ProgressForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += (sender, e) =>
        {
            this.Font = SystemFonts.DialogFont;
            this.ActionLabel.Text = string.Empty;
        };
        ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
}
