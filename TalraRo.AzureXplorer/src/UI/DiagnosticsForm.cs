/*
 * Modal dialog that loads a role instance's diagnostic configuration through DiagnosticsController
 * and summarizes its four sections (infrastructure logs, application logs, Windows event logs,
 * performance counters) in labels. Each section can be edited in a child dialog, and OK asks the
 * controller to apply the configuration. Load and apply are asynchronous. IsBusy, the wait cursor
 * and the disabled OK button cover the time between each request and its callback, and every
 * callback returns early once the form is disposed. Child dialog results are copied into the
 * section objects held by Controller.Model rather than replacing them.
 */
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using Microsoft.WindowsAzure.Diagnostics;
using System;
using System.Linq;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal class DiagnosticsForm : System.Windows.Forms.Form
    {
        public DiagnosticsForm(ISubscriptionProperties subscription, Deployment deployment, RoleInstance roleInstance)
        {
            this.InitializeComponent();
            // Falls back to the system icon-title font when the shell returns none. It is set
            // after InitializeComponent so it overrides the designer font.
            this.Font = (VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont);

            // DiagnosticsForm_Load reads Controller.Model.RoleInstance, so the controller must
            // exist before the form is shown.
            this.Controller = new DiagnosticsController(subscription, deployment, roleInstance);
        }


        /// <summary>
        /// Transfer period is shown in whole minutes, truncated, so 90 seconds reads as 1 min.
        /// </summary>
        private void SetLogsDescription(BasicLogsBufferConfiguration config, System.Windows.Forms.Label label)
        {
            // Example: a 100 MB quota with a 30 second period prints "Transfer period: 0 min",
            // because the truncation drops anything under a minute.
            label.Text = string.Format(
                "Buffer quota: {0} MB, Transfer period: {1} min, Transfer Log Level: {2}",
                config.BufferQuotaInMB,
                (int)config.ScheduledTransferPeriod.TotalMinutes,
                config.ScheduledTransferLogLevelFilter);
        }

        /// <summary>
        /// Uses the same first line as SetLogsDescription, plus a second line that joins the data
        /// sources with semicolons, or shows "none" when the list is empty.
        /// </summary>
        private void SetEventLogsDescription(WindowsEventLogsBufferConfiguration config, System.Windows.Forms.Label label)
        {
            label.Text = string.Format(
                "Buffer quota: {0} MB, Transfer period: {1} min, Transfer Log Level: {2}\r\nData sources: {3}",
                config.BufferQuotaInMB,
                (int)config.ScheduledTransferPeriod.TotalMinutes,
                config.ScheduledTransferLogLevelFilter,
                (config.DataSources.Count == 0 ? "none" : string.Join(";", config.DataSources.ToArray())));
        }

        /// <summary>
        /// A boundary value goes to the larger unit: exactly 60 s prints "every 1 min" and exactly
        /// 1 h prints "every 1 hrs".
        /// </summary>
        private string GetPerfCounterDescription(PerformanceCounterConfiguration config)
        {
            // The unit is chosen by range and the value truncated: 30 s shows "every 30 sec", 90 s
            // shows "every 1 min", 2.5 h shows "every 2 hrs".
            if (config.SampleRate < TimeSpan.FromMinutes(1))
            {
                return string.Format(
                    "{0} - every {1} sec",
                    config.CounterSpecifier,
                    (int)config.SampleRate.TotalSeconds);
            }
            else if (config.SampleRate < TimeSpan.FromHours(1))
            {
                return string.Format(
                    "{0} - every {1} min",
                    config.CounterSpecifier,
                    (int)config.SampleRate.TotalMinutes);
            }
            else
            {
                return string.Format(
                    "{0} - every {1} hrs",
                    config.CounterSpecifier,
                    (int)config.SampleRate.TotalHours);
            }
        }

        /// <summary>
        /// Performance counter buffers have no log level, so only quota and period appear. Each
        /// counter is formatted by GetPerfCounterDescription and joined with semicolons, or "none"
        /// is shown for an empty list.
        /// </summary>
        private void SetPerfCountersDescription(PerformanceCountersBufferConfiguration config, System.Windows.Forms.Label label)
        {
            label.Text = string.Format(
                "Buffer quota: {0} MB, Transfer period: {1} min\r\nCounters: {2}",
                config.BufferQuotaInMB,
                (int)config.ScheduledTransferPeriod.TotalMinutes,
                (config.DataSources.Count == 0 ? "none" :
                    string.Join(";", config.DataSources.Select(x => GetPerfCounterDescription(x)).ToArray())
                ));
        }



        private void DiagnosticsForm_Load(object sender, EventArgs e)
        {
            // The designer caption is a format string; {0} takes the instance name and {1} the
            // role name.
            this.Text = string.Format(this.Text, this.Controller.Model.RoleInstance.Name, this.Controller.Model.RoleInstance.RoleName);

            this.IsBusy = true;
            this.okButton.Enabled = false;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // The callback runs after the load finishes; OK stays disabled and IsBusy blocks the
            // configure buttons until then.
            this.Controller.LoadConfig((exc) =>
            {
                // The dialog may have been closed while the load was running, so touching controls
                // afterwards would fail.
                if (this.IsDisposed)
                    return;

                // Busy state is cleared before the result is checked, so it is reset on the error
                // path and the success path alike.
                this.Cursor = System.Windows.Forms.Cursors.Default;
                this.okButton.Enabled = true;
                this.IsBusy = false;

                var model = this.Controller.Model;

                // A load error shows its message, then closes the dialog as cancelled without
                // filling any label.
                if (exc != null)
                {
                    System.Windows.Forms.MessageBox.Show(exc.Message, Resources.AzureXplorer, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    this.Close();
                    return;
                }

                // With no configuration there is nothing to edit, so the dialog closes as
                // cancelled rather than showing empty sections.
                if (model.Config == null)
                {
                    VsMessageBox.Show(
                        "No diagnostic configuration found.",
                        null,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Hand);
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    this.Close();
                    return;
                }


                // Missing sections are filled with empty buffers carrying a 5 minute transfer
                // period, so the label setters and configure dialogs never receive null.
                if (model.Config.DiagnosticInfrastructureLogs == null)
                    model.Config.DiagnosticInfrastructureLogs = new BasicLogsBufferConfiguration() { ScheduledTransferPeriod = TimeSpan.FromMinutes(5) };

                if (model.Config.Logs == null)
                    model.Config.Logs = new BasicLogsBufferConfiguration() { ScheduledTransferPeriod = TimeSpan.FromMinutes(5) };

                if (model.Config.WindowsEventLog == null)
                    model.Config.WindowsEventLog = new WindowsEventLogsBufferConfiguration() { ScheduledTransferPeriod = TimeSpan.FromMinutes(5) };

                if (model.Config.PerformanceCounters == null)
                    model.Config.PerformanceCounters = new PerformanceCountersBufferConfiguration() { ScheduledTransferPeriod = TimeSpan.FromMinutes(5) };


                // Labels are filled only after the defaults above. Infrastructure logs go to
                // adLogsLabel and application logs to customLogsLabel, matching the configure
                // buttons that edit them.
                this.SetLogsDescription(model.Config.Logs, this.customLogsLabel);
                this.SetLogsDescription(model.Config.DiagnosticInfrastructureLogs, this.adLogsLabel);
                this.SetEventLogsDescription(model.Config.WindowsEventLog, this.eventLogsLabel);
                this.SetPerfCountersDescription(model.Config.PerformanceCounters, this.perfCountersLabel);
            });
        }

        /// <summary>
        /// True from the start of a load or apply until its callback runs. All four configure
        /// handlers return immediately while it is set.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Set in the constructor. Its Model supplies the RoleInstance for the caption and the
        /// Config that this form reads, fills with defaults and edits.
        /// </summary>
        public DiagnosticsController Controller { get; private set; }


        private void okButton_Click(object sender, EventArgs e)
        {
            // Busy is set before the apply starts, so no configure button can change a section
            // while the request is running.
            this.IsBusy = true;
            this.okButton.Enabled = false;
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            // Failure keeps the dialog open with the edited settings so the user can retry; only
            // success closes it with OK.
            this.Controller.ApplyConfig((exc) =>
            {
                if (this.IsDisposed)
                    return;

                this.Cursor = System.Windows.Forms.Cursors.Default;
                this.okButton.Enabled = true;
                this.IsBusy = false;

                if (exc == null)
                {
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // The message appears after busy state and OK have been restored, so the same
                    // edits can be sent again once the box is dismissed.
                    System.Windows.Forms.MessageBox.Show(exc.Message, Resources.AzureXplorer, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                }
            });
        }


        /// <summary>
        /// Ignored while loading or applying, because the configuration sections may not exist yet.
        /// </summary>
        private void adLogsConfigureButton_Click(object sender, EventArgs e)
        {
            if (this.IsBusy)
                return;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            // The finally block restores the default cursor even if the child dialog throws.
            try
            {
                var model = this.Controller.Model;

                // The child dialog receives the current section. This handler writes to the model
                // only when the dialog returns OK.
                using (var form = new BasicLogsConfigForm(model.Config.DiagnosticInfrastructureLogs))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // Values are copied field by field into the existing section, so the
                        // object held by the model is the one that gets applied.
                        var cfg = form.Controller.Model.Config;
                        model.Config.DiagnosticInfrastructureLogs.BufferQuotaInMB = cfg.BufferQuotaInMB;
                        model.Config.DiagnosticInfrastructureLogs.ScheduledTransferPeriod = cfg.ScheduledTransferPeriod;
                        model.Config.DiagnosticInfrastructureLogs.ScheduledTransferLogLevelFilter = cfg.ScheduledTransferLogLevelFilter;
                        // The label is built from the child's result, which holds the same values
                        // just copied into the model.
                        this.SetLogsDescription(cfg, this.adLogsLabel);
                    }
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Follows the same flow as the infrastructure-log handler, but targets the application log
        /// section and customLogsLabel.
        /// </summary>
        private void customLogsConfigureButton_Click(object sender, EventArgs e)
        {
            if (this.IsBusy)
                return;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                var model = this.Controller.Model;

                using (var form = new BasicLogsConfigForm(model.Config.Logs))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var cfg = form.Controller.Model.Config;
                        model.Config.Logs.BufferQuotaInMB = cfg.BufferQuotaInMB;
                        model.Config.Logs.ScheduledTransferPeriod = cfg.ScheduledTransferPeriod;
                        model.Config.Logs.ScheduledTransferLogLevelFilter = cfg.ScheduledTransferLogLevelFilter;
                        this.SetLogsDescription(cfg, this.customLogsLabel);
                    }
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Works like the basic log handlers, and also replaces the list of event log data sources.
        /// </summary>
        private void eventLogsConfigureButton_Click(object sender, EventArgs e)
        {
            if (this.IsBusy)
                return;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                var model = this.Controller.Model;

                using (var form = new WindowsEventLogsConfigForm(model.Config.WindowsEventLog))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var cfg = form.Controller.Model.Config;

                        model.Config.WindowsEventLog.BufferQuotaInMB = cfg.BufferQuotaInMB;
                        model.Config.WindowsEventLog.ScheduledTransferPeriod = cfg.ScheduledTransferPeriod;
                        model.Config.WindowsEventLog.ScheduledTransferLogLevelFilter = cfg.ScheduledTransferLogLevelFilter;

                        // The list is cleared and refilled rather than reassigned, so the section
                        // keeps its own collection object. An empty result leaves it with no data
                        // sources.
                        model.Config.WindowsEventLog.DataSources.Clear();
                        foreach (var dataSource in cfg.DataSources)
                        {
                            model.Config.WindowsEventLog.DataSources.Add(dataSource);
                        }

                        this.SetEventLogsDescription(cfg, this.eventLogsLabel);
                    }
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Works like the event log handler, but copies no log level filter.
        /// </summary>
        private void perfCountersConfigureButton_Click(object sender, EventArgs e)
        {
            if (this.IsBusy)
                return;

            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                var model = this.Controller.Model;

                using (var form = new PerfCountersConfigForm(model.Config.PerformanceCounters))
                {
                    if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var cfg = form.Controller.Model.Config;

                        // Performance counters have no log level filter, so only quota, period and
                        // the counter list are copied.
                        model.Config.PerformanceCounters.BufferQuotaInMB = cfg.BufferQuotaInMB;
                        model.Config.PerformanceCounters.ScheduledTransferPeriod = cfg.ScheduledTransferPeriod;

                        // Clears and refills the counter list in place, like the event log
                        // sources.
                        model.Config.PerformanceCounters.DataSources.Clear();
                        foreach (var dataSource in cfg.DataSources)
                        {
                            model.Config.PerformanceCounters.DataSources.Add(dataSource);
                        }

                        this.SetPerfCountersDescription(cfg, this.perfCountersLabel);
                    }
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button okButton;

        private System.Windows.Forms.Label adLogsLabel;
        private System.Windows.Forms.Label customLogsLabel;
        private System.Windows.Forms.Label eventLogsLabel;
        private System.Windows.Forms.Label perfCountersLabel;

        /// <summary>
        /// Group boxes and configure buttons are locals. Only the four labels and OK are fields,
        /// because the handlers update them. Cancel carries DialogResult.Cancel and is the form's
        /// CancelButton, so Escape closes the dialog as cancelled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsForm));
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.GroupBox adLogsGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button adLogsConfigureButton = new System.Windows.Forms.Button();
            this.adLogsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox customLogsGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button customLogsConfigureButton = new System.Windows.Forms.Button();
            this.customLogsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox eventLogsGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button eventLogsConfigureButton = new System.Windows.Forms.Button();
            this.eventLogsLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox perfCountersGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button perfCountersConfigureButton = new System.Windows.Forms.Button();
            this.perfCountersLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            adLogsGroupBox.SuspendLayout();
            customLogsGroupBox.SuspendLayout();
            eventLogsGroupBox.SuspendLayout();
            perfCountersGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // adLogsGroupBox
            // 
            adLogsGroupBox.Controls.Add(adLogsConfigureButton);
            adLogsGroupBox.Controls.Add(this.adLogsLabel);
            resources.ApplyResources(adLogsGroupBox, "adLogsGroupBox");
            adLogsGroupBox.Name = "adLogsGroupBox";
            adLogsGroupBox.TabStop = false;
            // 
            // adLogsConfigureButton
            // 
            resources.ApplyResources(adLogsConfigureButton, "adLogsConfigureButton");
            adLogsConfigureButton.Name = "adLogsConfigureButton";
            adLogsConfigureButton.UseVisualStyleBackColor = true;
            adLogsConfigureButton.Click += new System.EventHandler(this.adLogsConfigureButton_Click);
            // 
            // adLogsLabel
            // 
            resources.ApplyResources(this.adLogsLabel, "adLogsLabel");
            this.adLogsLabel.Name = "adLogsLabel";
            // 
            // customLogsGroupBox
            // 
            customLogsGroupBox.Controls.Add(customLogsConfigureButton);
            customLogsGroupBox.Controls.Add(this.customLogsLabel);
            resources.ApplyResources(customLogsGroupBox, "customLogsGroupBox");
            customLogsGroupBox.Name = "customLogsGroupBox";
            customLogsGroupBox.TabStop = false;
            // 
            // customLogsConfigureButton
            // 
            resources.ApplyResources(customLogsConfigureButton, "customLogsConfigureButton");
            customLogsConfigureButton.Name = "customLogsConfigureButton";
            customLogsConfigureButton.UseVisualStyleBackColor = true;
            customLogsConfigureButton.Click += new System.EventHandler(this.customLogsConfigureButton_Click);
            // 
            // customLogsLabel
            // 
            resources.ApplyResources(this.customLogsLabel, "customLogsLabel");
            this.customLogsLabel.Name = "customLogsLabel";
            // 
            // eventLogsGroupBox
            // 
            eventLogsGroupBox.Controls.Add(eventLogsConfigureButton);
            eventLogsGroupBox.Controls.Add(this.eventLogsLabel);
            resources.ApplyResources(eventLogsGroupBox, "eventLogsGroupBox");
            eventLogsGroupBox.Name = "eventLogsGroupBox";
            eventLogsGroupBox.TabStop = false;
            // 
            // eventLogsConfigureButton
            // 
            resources.ApplyResources(eventLogsConfigureButton, "eventLogsConfigureButton");
            eventLogsConfigureButton.Name = "eventLogsConfigureButton";
            eventLogsConfigureButton.UseVisualStyleBackColor = true;
            eventLogsConfigureButton.Click += new System.EventHandler(this.eventLogsConfigureButton_Click);
            // 
            // eventLogsLabel
            // 
            resources.ApplyResources(this.eventLogsLabel, "eventLogsLabel");
            this.eventLogsLabel.Name = "eventLogsLabel";
            // 
            // perfCountersGroupBox
            // 
            perfCountersGroupBox.Controls.Add(perfCountersConfigureButton);
            perfCountersGroupBox.Controls.Add(this.perfCountersLabel);
            resources.ApplyResources(perfCountersGroupBox, "perfCountersGroupBox");
            perfCountersGroupBox.Name = "perfCountersGroupBox";
            perfCountersGroupBox.TabStop = false;
            // 
            // perfCountersConfigureButton
            // 
            resources.ApplyResources(perfCountersConfigureButton, "perfCountersConfigureButton");
            perfCountersConfigureButton.Name = "perfCountersConfigureButton";
            perfCountersConfigureButton.UseVisualStyleBackColor = true;
            perfCountersConfigureButton.Click += new System.EventHandler(this.perfCountersConfigureButton_Click);
            // 
            // perfCountersLabel
            // 
            resources.ApplyResources(this.perfCountersLabel, "perfCountersLabel");
            this.perfCountersLabel.Name = "perfCountersLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // DiagnosticsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(perfCountersGroupBox);
            this.Controls.Add(eventLogsGroupBox);
            this.Controls.Add(customLogsGroupBox);
            this.Controls.Add(adLogsGroupBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DiagnosticsForm_Load);
            adLogsGroupBox.ResumeLayout(false);
            customLogsGroupBox.ResumeLayout(false);
            eventLogsGroupBox.ResumeLayout(false);
            perfCountersGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
