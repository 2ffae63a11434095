/*
 * A WinForms panel that shows one deployment slot of a hosted service and runs deployment
 * operations on it through a DeploymentTemplateController. Init builds the controller for the
 * current Slot, and UpdateState then redraws the picture, the command panel and the info panel
 * from the controller's Model.Deployment and raises DeploymentStatusChanged. Each operation passes
 * through ExecuteControllerAction, which marks the panel busy, gives the controller a completion
 * callback, and on completion either shows an error and runs a failure callback or runs a success
 * callback. Outcomes are reported as balloon tips on a NotifyIcon that is shown just for the
 * balloon. Controller is null until Init runs, and every public operation reads it, so Init has to
 * come first.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using VSXtra.Shell;
using VSXtra.Package;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.IO;
using System.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// One instance stands for one slot; a command panel placed in actionPanel calls back into the
    /// public operation methods, since UpdateCommandPanel constructs it with this panel as its
    /// argument.
    /// </summary>
    internal class DeploymentTemplateUI : UserControl
    {
        /// <summary>
        /// Timeout passed to NotifyIcon.ShowBalloonTip, which the WinForms API reads in
        /// milliseconds, so 5000 asks for about five seconds.
        /// </summary>
        private const int NotifyIconTimeout = 5000;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Panel progressPanel;
        private System.Windows.Forms.Label slotLabel;
        private System.Windows.Forms.FlowLayoutPanel roleInstancePanel;
        private System.Windows.Forms.TextBox deploymentIdTextBox;
        private System.Windows.Forms.Label deploymentIdDescLabel;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.LinkLabel urlLabel;
        private System.Windows.Forms.Label urlDescLabel;
        private System.Windows.Forms.Label roleInstanceDescLabel;
        private System.Windows.Forms.Label statusDescLabel;
        private System.Windows.Forms.Panel actionPanel;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ProgressBar progressBar;
        /// <summary>
        /// Taken once in the constructor and passed to FindToolWindow by LogViewer, so repeated log
        /// viewer requests from the same panel look up the same tool window instance id.
        /// </summary>
        private int LogViewerToolWindowId;
        /// <summary>
        /// Backs Slot. It is copied into the controller only when Init runs, so setting Slot after
        /// Init changes the label but not the slot the operations act on.
        /// </summary>
        private DeploymentSlot DeploymentSlot;
        /// <summary>
        /// Created by Init; all state about the deployment (subscription, service, slot, current
        /// deployment) is read from Controller.Model.
        /// </summary>
        private DeploymentTemplateController Controller;

        protected override void Dispose(bool disposing)
        {
            // Controller is set only by Init, so a panel disposed before Init has none to stop.
            if (Controller != null)
                Controller.Shutdown();
            // notifyIcon was created with this container, so disposing the container also disposes
            // the tray icon.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. tableLayout stacks slotLabel in row 0, the picture in row 1, the
        /// action area in row 2 and the info panel in row 3; sizes and texts come from the resource
        /// file through ApplyResources. The progress bar starts in Marquee style, and the Load,
        /// LinkClicked and BalloonTipClosed handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TableLayoutPanel tableLayout;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeploymentTemplateUI));
            this.roleInstancePanel = new System.Windows.Forms.FlowLayoutPanel();
            this.deploymentIdTextBox = new System.Windows.Forms.TextBox();
            this.deploymentIdDescLabel = new System.Windows.Forms.Label();
            this.statusLabel = new System.Windows.Forms.Label();
            this.urlLabel = new System.Windows.Forms.LinkLabel();
            this.urlDescLabel = new System.Windows.Forms.Label();
            this.roleInstanceDescLabel = new System.Windows.Forms.Label();
            this.statusDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Panel infoPanel = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Panel picturePanel = new System.Windows.Forms.Panel();
            this.actionPanel = new System.Windows.Forms.Panel();
            this.progressPanel = new System.Windows.Forms.Panel();
            System.Windows.Forms.Label waitLabel = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.slotLabel = new System.Windows.Forms.Label();
            tableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            tableLayout.SuspendLayout();
            infoPanel.SuspendLayout();
            picturePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.actionPanel.SuspendLayout();
            this.progressPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayout
            // 
            resources.ApplyResources(tableLayout, "tableLayout");
            tableLayout.Controls.Add(infoPanel, 0, 3);
            tableLayout.Controls.Add(picturePanel, 0, 1);
            tableLayout.Controls.Add(this.actionPanel, 0, 2);
            tableLayout.Controls.Add(this.slotLabel, 0, 0);
            tableLayout.Name = "tableLayout";
            // 
            // infoPanel
            // 
            infoPanel.Controls.Add(this.roleInstancePanel);
            infoPanel.Controls.Add(this.deploymentIdTextBox);
            infoPanel.Controls.Add(this.deploymentIdDescLabel);
            infoPanel.Controls.Add(this.statusLabel);
            infoPanel.Controls.Add(this.urlLabel);
            infoPanel.Controls.Add(this.urlDescLabel);
            infoPanel.Controls.Add(this.roleInstanceDescLabel);
            infoPanel.Controls.Add(this.statusDescLabel);
            resources.ApplyResources(infoPanel, "infoPanel");
            infoPanel.Name = "infoPanel";
            // 
            // roleInstancePanel
            // 
            resources.ApplyResources(this.roleInstancePanel, "roleInstancePanel");
            this.roleInstancePanel.Name = "roleInstancePanel";
            // 
            // deploymentIdTextBox
            // 
            this.deploymentIdTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.deploymentIdTextBox, "deploymentIdTextBox");
            this.deploymentIdTextBox.Name = "deploymentIdTextBox";
            this.deploymentIdTextBox.ReadOnly = true;
            // 
            // deploymentIdDescLabel
            // 
            resources.ApplyResources(this.deploymentIdDescLabel, "deploymentIdDescLabel");
            this.deploymentIdDescLabel.Name = "deploymentIdDescLabel";
            // 
            // statusLabel
            // 
            this.statusLabel.AutoEllipsis = true;
            resources.ApplyResources(this.statusLabel, "statusLabel");
            this.statusLabel.Name = "statusLabel";
            // 
            // urlLabel
            // 
            resources.ApplyResources(this.urlLabel, "urlLabel");
            this.urlLabel.AutoEllipsis = true;
            this.urlLabel.Name = "urlLabel";
            this.urlLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.urlLabel_LinkClicked);
            // 
            // urlDescLabel
            // 
            resources.ApplyResources(this.urlDescLabel, "urlDescLabel");
            this.urlDescLabel.Name = "urlDescLabel";
            // 
            // roleInstanceDescLabel
            // 
            resources.ApplyResources(this.roleInstanceDescLabel, "roleInstanceDescLabel");
            this.roleInstanceDescLabel.Name = "roleInstanceDescLabel";
            // 
            // statusDescLabel
            // 
            resources.ApplyResources(this.statusDescLabel, "statusDescLabel");
            this.statusDescLabel.Name = "statusDescLabel";
            // 
            // picturePanel
            // 
            picturePanel.Controls.Add(this.pictureBox);
            resources.ApplyResources(picturePanel, "picturePanel");
            picturePanel.Name = "picturePanel";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // actionPanel
            // 
            this.actionPanel.Controls.Add(this.progressPanel);
            resources.ApplyResources(this.actionPanel, "actionPanel");
            this.actionPanel.Name = "actionPanel";
            // 
            // progressPanel
            // 
            this.progressPanel.Controls.Add(waitLabel);
            this.progressPanel.Controls.Add(this.progressBar);
            resources.ApplyResources(this.progressPanel, "progressPanel");
            this.progressPanel.Name = "progressPanel";
            // 
            // waitLabel
            // 
            resources.ApplyResources(waitLabel, "waitLabel");
            waitLabel.Name = "waitLabel";
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.Name = "progressBar";
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            // 
            // slotLabel
            // 
            resources.ApplyResources(this.slotLabel, "slotLabel");
            this.slotLabel.Name = "slotLabel";
            // 
            // notifyIcon
            // 
            resources.ApplyResources(this.notifyIcon, "notifyIcon");
            this.notifyIcon.BalloonTipClosed += new System.EventHandler(this.notifyIcon_BalloonTipClosed);
            // 
            // DeploymentTemplateUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(tableLayout);
            this.DoubleBuffered = true;
            this.Name = "DeploymentTemplateUI";
            this.Load += new System.EventHandler(this.DeploymentTemplateUI_Load);
            tableLayout.ResumeLayout(false);
            infoPanel.ResumeLayout(false);
            infoPanel.PerformLayout();
            picturePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.actionPanel.ResumeLayout(false);
            this.progressPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Font is set after InitializeComponent so it overrides the font applied from resources;
        /// SetupFonts later derives the bold fonts from it.
        /// </summary>
        public DeploymentTemplateUI()
        {
            InitializeComponent();
            // Falls back to the system icon title font when the shell returns no font.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            LogViewerToolWindowId = GlobalInstanceCounter.GetNextInstance();
        }

        /// <summary>
        /// Any slot value other than Production is labelled as Staging.
        /// </summary>
        private void ShowDeploymentSlot(DeploymentSlot slot)
        {
            slotLabel.Text = slot == DeploymentSlot.Production ? Resources.Production : Resources.Staging;
        }

        /// <summary>
        /// True from ShowProgress(true) until ShowProgress(false); callers can use it to avoid
        /// starting a second operation on a busy panel.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return progressPanel.Visible;
            }
        }

        public DeploymentSlot Slot
        {
            get
            {
                return DeploymentSlot;
            }
            set
            {
                // Relabels only on a real change, so the label for the initial value is drawn by
                // the Load handler instead.
                if (DeploymentSlot != value)
                {
                    DeploymentSlot = value;
                    ShowDeploymentSlot(value);
                }
            }
        }

        /// <summary>
        /// Raised at the end of every UpdateState, with DeploymentStatus.None when the slot has no
        /// deployment.
        /// </summary>
        public event EventHandler<DeploymentStatusChangedEventArgs> DeploymentStatusChanged;

        protected void OnDeploymentStatusChanged(DeploymentStatusChangedEventArgs e)
        {
            // The handler list is copied to a local first so that a handler removed between the
            // null check and the call cannot cause a null invocation.
            EventHandler<DeploymentStatusChangedEventArgs> deploymentStatusChanged = DeploymentStatusChanged;
            if (deploymentStatusChanged != null)
                deploymentStatusChanged(this, e);
        }

        /// <summary>
        /// Slot is read at this moment, and UpdateState runs at once with whatever deployment the
        /// new controller's model holds.
        /// </summary>
        public void Init(ISubscriptionProperties subscription, HostedService hostedService)
        {
            Controller = new DeploymentTemplateController(subscription, hostedService, Slot);
            UpdateState();
        }

        /// <summary>
        /// Runs an action with no callbacks and no arguments: success falls through to UpdateState,
        /// failure only shows the error message.
        /// </summary>
        private void ExecuteControllerAction(Action<Action<Exception>, object[]> action)
        {
            ExecuteControllerAction(action, null, null);
        }

        /// <summary>
        /// The action receives a completion callback and the argument array, and may complete
        /// later. Because args is a params array, a single value such as a role instance name
        /// arrives wrapped in a one-element array, no value gives an empty array, and an explicit
        /// args: null hands the controller a null array.
        /// </summary>
        private void ExecuteControllerAction(Action<Action<Exception>, object[]> action, Action successCallback, Action failureCallback, params object[] args)
        {
            ShowWaitCursor(true);
            ShowProgress(true);

            // Completion handler; exc is null on success.
            action(exc =>
            {
                // The panel can be closed while the operation is still running, so nothing is
                // touched once it is disposed.
                if (IsDisposed)
                    return;

                // Busy state is cleared before the branch, so both success and failure leave the
                // panel idle.
                ShowProgress(false);
                ShowWaitCursor(false);

                if (exc != null)
                {
                    // ShowProgress(true) hid the command panel, and on failure UpdateState is not
                    // run, so the existing panel is shown again unchanged. progressPanel is a
                    // plain Panel, so the only UserControl found here is the command panel.
                    var action2 = actionPanel.Controls.Cast<Control>().OfType<UserControl>().FirstOrDefault();
                    if (action2 != null)
                        action2.Visible = true;
                    // The message is chosen in order: the ErrorMessage of an AzureException's
                    // extended error information, then the inner exception's message, then the
                    // exception's own. For example, an exception with no AzureException details
                    // that wraps an inner one shows the inner message.
                    string error = null;
                    var exc2 = exc as AzureException;
                    if (exc2 != null)
                    {
                        var x = exc2.ExtendedErrorInformation;
                        if (x != null)
                            error = x.ErrorMessage;
                    }
                    // The failure callback runs before the message box is shown, so its balloon
                    // tip is already queued when the user sees the error.
                    if (failureCallback != null)
                        failureCallback();
                    VsMessageBox.Show(error ?? (exc.InnerException ?? exc).Message);
                    return;
                }

                // A supplied success callback replaces the default UpdateState, so each callback
                // has to refresh the panel itself, directly or through another operation.
                if (successCallback != null)
                    successCallback();
                else
                    UpdateState();
            }, args);
        }

        /// <summary>
        /// Marks both panels busy and hands the other panel's deployment to this controller as the
        /// single argument. On success both panels reload their deployments, the other one first;
        /// this panel's own busy state is cleared by ExecuteControllerAction.
        /// </summary>
        public void SwapDeployment(DeploymentTemplateUI other)
        {
            VsUIShell.SetWaitCursor();
            other.ShowWaitCursor(true);
            other.ShowProgress(true);
            ExecuteControllerAction(action: Controller.SwapDeployment,
                successCallback: () =>
                {
                    other.RefreshDeployment();
                    RefreshDeployment();
                }, failureCallback: () =>
                {
                    other.ShowWaitCursor(false);
                    other.ShowProgress(false);
                    // ShowProgress(true) hid the other panel's commands too; its unchanged state
                    // brings them back.
                    other.UpdateState();
                }, args: other.Controller.Model.Deployment);
        }

        /// <summary>
        /// Resumes the current deployment with a null argument array and reports the result in a
        /// balloon tip.
        /// </summary>
        public void ResumeDeployment()
        {
            VsUIShell.SetWaitCursor();
            ExecuteControllerAction(action: Controller.ResumeDeployment,
                successCallback: () =>
                {
                    UpdateState();
                    // The icon is made visible so the balloon can appear;
                    // notifyIcon_BalloonTipClosed hides it again.
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout,
                        tipTitle: String.Format(
                            "{0} - {1}",
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer),
                        tipText: String.Format(
                            Resources.ResumeDeploymentSuccessNotification,
                            Controller.Model.Deployment.Label,
                            Controller.Model.Deployment.Name),
                        tipIcon: ToolTipIcon.Info);
                }, failureCallback: () =>
                {
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout,
                        tipTitle: String.Format(
                            "{0} - {1}",
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer),
                        tipText: String.Format(
                            Resources.ResumeDeploymentFailureNotification,
                            Controller.Model.Deployment.Label,
                            Controller.Model.Deployment.Name),
                        tipIcon: ToolTipIcon.Error);
                }, args: null);
        }

        /// <summary>
        /// Shows the create dialog, then runs the create in up to two stages: when the dialog left
        /// the package URL or the configuration empty, PrepareCreateDeployment runs first and its
        /// completion handler starts the create; otherwise the create starts at once. Cancelling
        /// the dialog does nothing.
        /// </summary>
        public void CreateDeployment()
        {
            VsUIShell.SetWaitCursor();
            var form = new CreateUpgradeDeploymentForm(Controller.Model.Subscription, Controller.Model.Slot);

            if (DialogHelper.ShowDialog(form) == DialogResult.OK)
            {
                // Receives the preparation completion handler, which is built inside the
                // PrepareCreateDeployment call below.
                Action<Exception, bool> prepareCreateDeploymentDelegate = null;
                VsUIShell.SetWaitCursor();
                // Progress is shown before preparation so SetProgress has a visible bar to update.
                ShowProgress(true);
                ShowWaitCursor(true);

                // The dialog's configuration and package URL are copied into this panel's model
                // before the emptiness check below reads them.
                var model = form.Controller.Model;
                Controller.Model.Config = model.Config;
                Controller.Model.PackageUrl = model.PackageUrl;

                // The argument array is built when this delegate runs, so it carries the model's
                // PackageUrl, Config and PackageBlob as they stand after any preparation, not as
                // they were when the dialog closed.
                Action callback = delegate()
                {
                    if (IsDisposed)
                        return;

                    // Argument order: name, label, package URL, configuration, package blob,
                    // auto-start flag.
                    ExecuteControllerAction(action: Controller.CreateDeployment, 
                        successCallback: () =>
                        {
                            RefreshDeployment();
                            notifyIcon.Visible = true;
                            notifyIcon.ShowBalloonTip(
                                timeout: NotifyIconTimeout, 
                                tipTitle: String.Format(
                                    "{0} - {1}", 
                                    Controller.Model.HostedService.Name, 
                                    Resources.AzureXplorer), 
                                tipText: String.Format(
                                    Resources.CreateDeploymentSuccessNotification,
                                    model.DeploymentLabel, 
                                    model.DeploymentName), 
                                tipIcon: ToolTipIcon.Info);
                        }, failureCallback: () =>
                        {
                            notifyIcon.Visible = true;
                            notifyIcon.ShowBalloonTip(
                                timeout: NotifyIconTimeout, 
                                tipTitle: String.Format(
                                    "{0} - {1}", 
                                    Controller.Model.HostedService.Name, 
                                    Resources.AzureXplorer), 
                                tipText: String.Format(
                                    Resources.CreateDeploymentFailureNotification,
                                    model.DeploymentLabel, 
                                    model.DeploymentName), 
                                tipIcon: ToolTipIcon.Error);
                        }, args: new object[] { model.DeploymentName, model.DeploymentLabel, Controller.Model.PackageUrl, 
                           Controller.Model.Config, Controller.Model.PackageBlob, model.AutoStart });
                };

                // Preparation is needed when either value is missing; both must be non-empty to
                // skip it.
                if (String.IsNullOrEmpty(Controller.Model.PackageUrl) || String.IsNullOrEmpty(Controller.Model.Config))
                {
                    Controller.PrepareCreateDeployment(
                        packagePath: model.PackageFile,
                        configUrl: model.ConfigUrl,
                        callback: prepareCreateDeploymentDelegate ?? (prepareCreateDeploymentDelegate = (exc
                            , cancelled) =>
                        {
                            if (IsDisposed)
                                return;

                            // SetProgress may have switched the bar to Blocks during preparation,
                            // so it goes back to Marquee before the next stage or before going
                            // idle.
                            progressBar.Style = ProgressBarStyle.Marquee;
                            // A cancelled preparation ends quietly without a message. An error
                            // shows a message. In both cases busy state is cleared and the
                            // command panel restored, because the create is never run.
                            if ((exc != null) || cancelled)
                            {
                                ShowProgress(false);
                                ShowWaitCursor(false);
                                UpdateState();
                                if (exc != null)
                                    VsMessageBox.Show(String.Format(Resources.CannotCreateDeployment, Controller.Model.Slot, Controller.Model.HostedService.Name) + Environment.NewLine + (exc.InnerException ?? exc).Message);
                                return;
                            }

                            // Preparation succeeded, so the create itself starts;
                            // ExecuteControllerAction shows progress again.
                            callback();
                        }), 
                        progressCallback: percentage => SetProgress(percentage));
                    // Returns here so the create is not started twice; it runs from the
                    // preparation handler instead.
                    return;
                }

                callback();
            }
        }

        /// <summary>
        /// Same two-stage flow as CreateDeployment, but the dialog is seeded with the current
        /// deployment and the controller's UpgradeDeployment receives label, package URL,
        /// configuration, package blob and role name, in that order. On success only UpdateState
        /// runs, not a full refresh.
        /// </summary>
        public void UpgradeDeployment()
        {
            VsUIShell.SetWaitCursor();
            var form = new CreateUpgradeDeploymentForm(Controller.Model.Subscription, Controller.Model.Slot, Controller.Model.Deployment);

            if (DialogHelper.ShowDialog(form) == DialogResult.OK)
            {
                Action<Exception, bool> prepareCreateDeploymentDelegate = null;
                VsUIShell.SetWaitCursor();
                ShowProgress(true);
                ShowWaitCursor(true);

                var model = form.Controller.Model;
                Controller.Model.Config = model.Config;
                Controller.Model.PackageUrl = model.PackageUrl;

                Action callback = delegate()
                {
                    if (IsDisposed)
                        return;

                    ExecuteControllerAction(action: Controller.UpgradeDeployment, 
                        successCallback: () =>
                        {
                            UpdateState();
                            notifyIcon.Visible = true;
                            notifyIcon.ShowBalloonTip(
                                timeout: NotifyIconTimeout, 
                                tipTitle: String.Format(
                                    "{0} - {1}", 
                                    Controller.Model.HostedService.Name, 
                                    Resources.AzureXplorer), 
                                tipText: String.Format(
                                    Resources.UpgradeDeploymentSuccessNotification,
                                    model.DeploymentLabel, 
                                    model.DeploymentName), 
                                tipIcon: ToolTipIcon.Info);
                        }, failureCallback: () =>
                        {
                            notifyIcon.Visible = true;
                            notifyIcon.ShowBalloonTip(
                                timeout: NotifyIconTimeout, 
                                tipTitle: String.Format(
                                    "{0} - {1}", 
                                    Controller.Model.HostedService.Name, 
                                    Resources.AzureXplorer), 
                                tipText: String.Format(
                                    Resources.UpgradeDeploymentFailureNotification,
                                    model.DeploymentLabel, 
                                    model.DeploymentName), 
                                tipIcon: ToolTipIcon.Error);
                        }, args: new object[] { model.DeploymentLabel, Controller.Model.PackageUrl, Controller.Model.Config, 
                           Controller.Model.PackageBlob, model.RoleName });
                };

                if (String.IsNullOrEmpty(Controller.Model.PackageUrl) || String.IsNullOrEmpty(Controller.Model.Config))
                {
                    Controller.PrepareCreateDeployment(
                        packagePath: model.PackageFile,
                        configUrl: model.ConfigUrl,
                        callback: prepareCreateDeploymentDelegate ?? (prepareCreateDeploymentDelegate = (exc
                            , cancelled) =>
                        {
                            if (IsDisposed)
                                return;

                            progressBar.Style = ProgressBarStyle.Marquee;
                            // Cancelled and failed preparation are handled as in CreateDeployment,
                            // including the same CannotCreateDeployment message text.
                            if ((exc != null) || cancelled)
                            {
                                ShowProgress(false);
                                ShowWaitCursor(false);
                                UpdateState();
                                if (exc != null)
                                    VsMessageBox.Show(String.Format(Resources.CannotCreateDeployment, Controller.Model.Slot, Controller.Model.HostedService.Name) + Environment.NewLine + (exc.InnerException ?? exc).Message);
                                return;
                            }

                            callback();
                        }), 
                        progressCallback: percentage => SetProgress(percentage));
                    // Returns so the upgrade runs only from the preparation handler.
                    return;
                }

                callback();
            }
        }

        /// <summary>
        /// Asks for one role instance, with no "all" entry; cancelling or leaving nothing selected
        /// returns without doing anything. The name is copied out before the dialog is disposed and
        /// is passed as the single argument.
        /// </summary>
        public void RebootRoleInstance()
        {
            string roleInstance = null;
            VsUIShell.SetWaitCursor();
            using (var form = new SelectRoleInstanceForm(Controller.Model.Subscription, Controller.Model.HostedService, Controller.Model.Slot, addAllItem: false))
            {
                if (DialogHelper.ShowDialog(form) != DialogResult.OK)
                    return;
                if (form.Controller.Model.SelectedRoleInstance == null)
                    return;
                roleInstance = form.Controller.Model.SelectedRoleInstance.Name;
            }
            VsUIShell.SetWaitCursor();
            ExecuteControllerAction(action: Controller.RebootRoleInstance,
                successCallback: () =>
                {
                    UpdateState();
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout,
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer),
                        tipText: String.Format(
                            Resources.RebootRoleInstanceSuccessNotification,
                            Controller.Model.Deployment.Label, 
                            roleInstance), 
                        tipIcon: ToolTipIcon.Info);
                }, failureCallback: () =>
                {
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer), 
                        tipText: String.Format(
                            Resources.RebootRoleInstanceFailureNotification,
                            Controller.Model.Deployment.Label, 
                            roleInstance), 
                        tipIcon: ToolTipIcon.Error);
                }, args: roleInstance);
        }

        /// <summary>
        /// The second argument to FindToolWindow asks for the window to be created when it does not
        /// exist yet. Init is called on every request, so the window is bound to the deployment the
        /// model holds at that moment.
        /// </summary>
        public void LogViewer()
        {
            VsUIShell.SetWaitCursor();
            var w = PackageBase.GetPackageInstance<AzureXplorerPackage>().FindToolWindow<LogViewerToolWindow>(LogViewerToolWindowId, true);
            w.Init(Controller.Model.Subscription, Controller.Model.Deployment);
            w.Frame.Show();
        }

        /// <summary>
        /// Picks a role instance the same way as the reboot command, then opens the diagnostics
        /// dialog for it modally.
        /// </summary>
        public void Diagnostics()
        {
            RoleInstance roleInstance = null;
            VsUIShell.SetWaitCursor();
            using (var form = new SelectRoleInstanceForm(Controller.Model.Subscription, Controller.Model.HostedService, Controller.Model.Slot, addAllItem: false))
            {
                if (DialogHelper.ShowDialog(form) != DialogResult.OK)
                    return;
                if (form.Controller.Model.SelectedRoleInstance == null)
                    return;
                roleInstance = form.Controller.Model.SelectedRoleInstance;
            }
            if (roleInstance != null)
            {
                VsUIShell.SetWaitCursor();
                using (var form = new DiagnosticsForm(Controller.Model.Subscription, Controller.Model.Deployment, roleInstance))
                    form.ShowDialog();
            }
        }

        /// <summary>
        /// Builds a remote desktop connection file for the chosen role instance and opens it with
        /// mstsc.exe from the Windows system folder. Any exception while writing the file or
        /// starting the process is shown in a message box rather than propagated.
        /// </summary>
        public void RemoteDesktop()
        {
            RoleInstance roleInstance = null;
            VsUIShell.SetWaitCursor();
            using (var form = new SelectRoleInstanceForm(Controller.Model.Subscription, Controller.Model.HostedService, Controller.Model.Slot, addAllItem: false))
            {
                if (DialogHelper.ShowDialog(form) != DialogResult.OK)
                    return;
                if (form.Controller.Model.SelectedRoleInstance == null)
                    return;
                roleInstance = form.Controller.Model.SelectedRoleInstance;
            }
            VsUIShell.SetWaitCursor();
            try
            {
                var url = Controller.Model.Deployment.Url;
                if (url != null)
                {
                    if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        url = url.Substring("http://".Length);
                    else if (url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        url = url.Substring("https://".Length);
                    url = url.Trim(new [] { ' ', '/' });
                }
                // GetTempFileName creates an empty uniquely named file, which is then overwritten
                // (append is false).
                string filename = Path.GetTempFileName();
                using (var stream = new StreamWriter(filename, false))
                {
                    stream.WriteLine("auto connect:i:1");
                    stream.WriteLine("full address:s:{0}", url);
                    // The cookie joins role name and instance name with '#' before the remote
                    // access plugin name, for example role "Web" and instance "Web_IN_0" give
                    // "mstshash=Web#Web_IN_0#...".
                    stream.WriteLine("LoadBalanceInfo:s:Cookie: mstshash={0}#{1}#Microsoft.WindowsAzure.Plugins.RemoteAccess.Rdp", roleInstance.RoleName, roleInstance.Name);
                }
                // The path is quoted so a temp folder containing spaces still reaches mstsc.exe as
                // one argument.
                Process.Start(new ProcessStartInfo()
                {
                    FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "mstsc.exe"), 
                    Arguments = "\"" + filename + "\""
                });
            }
            catch (Exception exc)
            {
                // The whole exception, formatted with its ToString text, is inserted into the
                // message.
                VsMessageBox.Show(String.Format(Resources.CannotRemoteDesktop, exc));
            }
        }

        /// <summary>
        /// Same selection flow as RebootRoleInstance; the instance name is the single argument to
        /// the controller's reimage action.
        /// </summary>
        public void ReimageRoleInstance()
        {
            string roleInstance = null;
            VsUIShell.SetWaitCursor();
            using (var form = new SelectRoleInstanceForm(Controller.Model.Subscription, Controller.Model.HostedService, Controller.Model.Slot, addAllItem: false))
            {
                if (DialogHelper.ShowDialog(form) != DialogResult.OK)
                    return;
                if (form.Controller.Model.SelectedRoleInstance == null)
                    return;
                roleInstance = form.Controller.Model.SelectedRoleInstance.Name;
            }
            VsUIShell.SetWaitCursor();
            ExecuteControllerAction(action: Controller.ReimageRoleInstance,
                successCallback: () =>
                {
                    UpdateState();
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer), 
                        tipText: String.Format(
                            Resources.ReimageRoleInstanceSuccessNotification,
                            Controller.Model.Deployment.Label, 
                            roleInstance),
                        tipIcon: ToolTipIcon.Info);
                }, failureCallback: () =>
                {
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer), 
                        tipText: String.Format(
                            Resources.ReimageRoleInstanceFailureNotification,
                            Controller.Model.Deployment.Label,
                            roleInstance), 
                        tipIcon: ToolTipIcon.Error);
                }, args: roleInstance);
        }

        /// <summary>
        /// After a Yes confirmation, suspends the deployment and, on success, starts a second
        /// operation that deletes it. The suspend balloon is shown after the delete has been
        /// started, and a failed suspend never reaches the delete.
        /// </summary>
        public void SuspendAndDeleteDeployment()
        {
            if (VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                VsUIShell.SetWaitCursor();
                ExecuteControllerAction(action: Controller.SuspendDeployment, 
                    successCallback: () =>
                    {
                        DeleteDeploymentImpl();
                        notifyIcon.Visible = true;
                        notifyIcon.ShowBalloonTip(
                            timeout: NotifyIconTimeout, 
                            tipTitle: String.Format(
                                "{0} - {1}", 
                                Controller.Model.HostedService.Name, 
                                Resources.AzureXplorer),
                            tipText: String.Format(
                                Resources.SuspendDeploymentSuccessNotification,
                                Controller.Model.Deployment.Label, 
                                Controller.Model.Deployment.Name), 
                            tipIcon: ToolTipIcon.Info);
                    }, failureCallback: () =>
                    {
                        notifyIcon.Visible = true;
                        notifyIcon.ShowBalloonTip(
                            timeout: NotifyIconTimeout, 
                            tipTitle: String.Format(
                                "{0} - {1}", 
                                Controller.Model.HostedService.Name, 
                                Resources.AzureXplorer), 
                            tipText: String.Format(
                                Resources.SuspendDeploymentFailureNotification,
                                Controller.Model.Deployment.Label,
                                Controller.Model.Deployment.Name), 
                            tipIcon: ToolTipIcon.Error);
                    }, args: null);
            }
        }

        /// <summary>
        /// Called without args, so the controller receives an empty argument array rather than
        /// null.
        /// </summary>
        public void SuspendDeployment()
        {
            VsUIShell.SetWaitCursor();
            ExecuteControllerAction(action: Controller.SuspendDeployment, 
                successCallback: () =>
                {
                    UpdateState();
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer),
                        tipText: String.Format(
                            Resources.SuspendDeploymentSuccessNotification,
                            Controller.Model.Deployment.Label, 
                            Controller.Model.Deployment.Name), 
                        tipIcon: ToolTipIcon.Info);
                }, failureCallback: () =>
                {
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer), 
                        tipText: String.Format(
                            Resources.SuspendDeploymentFailureNotification,
                            Controller.Model.Deployment.Label,
                            Controller.Model.Deployment.Name), 
                        tipIcon: ToolTipIcon.Error);
                });
        }

        /// <summary>
        /// The deployment is captured before the call so both balloons name the deployment that was
        /// rolled back, not whatever Model.Deployment holds when the callback runs.
        /// </summary>
        private void RollbackDeploymentImpl()
        {
            VsUIShell.SetWaitCursor();
            var deployment = Controller.Model.Deployment;
            ExecuteControllerAction(action: Controller.RollbackDeployment, 
                successCallback: () =>
                {
                    UpdateState();
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name,
                            Resources.AzureXplorer),
                        tipText: String.Format(
                            Resources.RollbackDeploymentSuccessNotification,
                            deployment.Label, 
                            deployment.Name), 
                        tipIcon: ToolTipIcon.Info);
                }, failureCallback: () =>
                {
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name,
                            Resources.AzureXplorer), 
                        tipText: String.Format(
                            Resources.RollbackDeploymentFailureNotification,
                            deployment.Label,
                            deployment.Name), 
                        tipIcon: ToolTipIcon.Error);
                });
        }

        /// <summary>
        /// Captures the deployment first for the same reason as the rollback; after a delete the
        /// model may no longer hold it, and the balloon still needs its label and name.
        /// </summary>
        private void DeleteDeploymentImpl()
        {
            VsUIShell.SetWaitCursor();
            var deployment = Controller.Model.Deployment;
            ExecuteControllerAction(action: Controller.DeleteDeployment, 
                successCallback: () =>
                {
                    UpdateState();
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout,
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer),
                        tipText: String.Format(
                            Resources.DeleteDeploymentSuccessNotification,
                            deployment.Label, 
                            deployment.Name), 
                        tipIcon: ToolTipIcon.Info);
                }, failureCallback: () =>
                {
                    notifyIcon.Visible = true;
                    notifyIcon.ShowBalloonTip(
                        timeout: NotifyIconTimeout, 
                        tipTitle: String.Format(
                            "{0} - {1}", 
                            Controller.Model.HostedService.Name, 
                            Resources.AzureXplorer), 
                        tipText: String.Format(
                            Resources.DeleteDeploymentFailureNotification,
                            deployment.Label,
                            deployment.Name), 
                        tipIcon: ToolTipIcon.Error);
                });
        }

        /// <summary>
        /// Deletes only on an explicit Yes; any other answer leaves the deployment untouched.
        /// </summary>
        public void DeleteDeployment()
        {
            if (VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                DeleteDeploymentImpl();
        }

        /// <summary>
        /// Reloads the deployment; the default success path then redraws the panel through
        /// UpdateState.
        /// </summary>
        public void RefreshDeployment()
        {
            VsUIShell.SetWaitCursor();
            ExecuteControllerAction(Controller.RefreshDeployment);
        }

        /// <summary>
        /// The refresh's success callback starts ResumeDeployment as a new operation; a failed
        /// refresh shows only the error message and does not resume.
        /// </summary>
        public void RefreshAndStartDeployment()
        {
            VsUIShell.SetWaitCursor();
            ExecuteControllerAction(action: Controller.RefreshDeployment,
                successCallback: () =>
                {
                    ResumeDeployment();
                }, failureCallback: null);
        }

        /// <summary>
        /// Rolls back only on an explicit Yes.
        /// </summary>
        public void RollbackDeployment()
        {
            if (VsMessageBox.Show(Resources.SureToRollback, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                RollbackDeploymentImpl();
        }

        /// <summary>
        /// Opens the configuration editor seeded with the slot and the current configuration; only
        /// on OK is the edited configuration sent as the single argument, and the default success
        /// path redraws the panel.
        /// </summary>
        public void ConfigureDeployment()
        {
            VsUIShell.SetWaitCursor();
            var controller = new ConfigureDeploymentController(Controller.Model.Slot, Controller.Model.Deployment.Configuration);
            if (controller.ShowDialog() == DialogResult.OK)
            {
                VsUIShell.SetWaitCursor();
                ExecuteControllerAction(action: Controller.ConfigureDeployment, 
                    successCallback: null, failureCallback: null, args: controller.Model.Configuration);
            }
        }

        /// <summary>
        /// Sets this control's own cursor, separate from the shell-wide wait cursor set through
        /// VsUIShell.
        /// </summary>
        private void ShowWaitCursor(bool wait)
        {
            Cursor = wait ? Cursors.WaitCursor : Cursors.Default;
        }

        /// <summary>
        /// Values of zero or below are ignored, so the bar stays a marquee until real progress
        /// arrives. The first positive value switches it to Blocks, and values are capped at
        /// Maximum: with a Maximum of 100, a report of 150 shows as 100.
        /// </summary>
        private void SetProgress(int percentage)
        {
            if (percentage > 0)
            {
                if (progressBar.Style != ProgressBarStyle.Blocks)
                    progressBar.Style = ProgressBarStyle.Blocks;
                progressBar.Value = Math.Min(percentage, progressBar.Maximum);
            }
        }

        /// <summary>
        /// Showing resets the bar to an empty marquee and hides the command panel; hiding only
        /// hides the progress panel, so callers bring the command panel back through UpdateState or
        /// the failure branch of ExecuteControllerAction.
        /// </summary>
        private void ShowProgress(bool show)
        {
            if (show)
            {
                progressBar.Value = 0;
                progressBar.Style = ProgressBarStyle.Marquee;
                var action = actionPanel.Controls.Cast<Control>().OfType<UserControl>().FirstOrDefault();
                if (action != null)
                    action.Visible = false;
            }

            progressPanel.Visible = show;
        }

        /// <summary>
        /// Runs on Load, after the constructor has chosen Font. The slot label becomes bold at 1.1
        /// times the size, for example 9 pt becomes 9.9 pt, and the four description labels share
        /// one bold Font instance.
        /// </summary>
        private void SetupFonts()
        {
            slotLabel.Font = new Font(Font.FontFamily, Font.Size * 1.1f, FontStyle.Bold);
            statusDescLabel.Font = roleInstanceDescLabel.Font = urlDescLabel.Font = deploymentIdDescLabel.Font = new Font(Font, FontStyle.Bold);
        }

        /// <summary>
        /// Shows the "off" image when the slot has no deployment and the "on" image for any
        /// deployment, whatever its status.
        /// </summary>
        private void UpdatePictureBox(Deployment deployment)
        {
            pictureBox.Image = deployment == null ? Resources.console_off : Resources.console_on;
        }

        /// <summary>
        /// Replaces the command panel with one that matches the deployment: none, Suspended,
        /// Running, or any other status. Disposing the old panel also removes it from
        /// actionPanel.Controls, so at most one UserControl stays in the action area.
        /// </summary>
        private void UpdateCommandPanel(Deployment deployment)
        {
            var control = actionPanel.Controls.Cast<Control>().OfType<UserControl>().FirstOrDefault();
            if (control != null)
                control.Dispose();
            Type potentialType;
            if (deployment == null)
                potentialType = typeof(NoDeploymentCommandPanel);
            else if (deployment.Status == DeploymentStatus.Suspended)
                potentialType = typeof(SuspendedCommandPanel);
            else if (deployment.Status == DeploymentStatus.Running)
                potentialType = typeof(RunningCommandPanel);
            else 
                potentialType = typeof(DefaultCommandPanel);
            // The panel type is created with this control as its constructor argument, so each
            // command panel type needs a public constructor that accepts it.
            control = (UserControl)Activator.CreateInstance(potentialType, this);
            control.Dock = DockStyle.Fill;
            // Panels that implement ICommandContainer also receive the deployment; other panels
            // are added without it.
            var commandContainer = control as ICommandContainer;
            if (commandContainer != null)
                commandContainer.Update(deployment);
            actionPanel.Controls.Add(control);
        }

        /// <summary>
        /// Rebuilds the role instance list on every call; the labels are cleared when the slot has
        /// no deployment.
        /// </summary>
        private void UpdateInfoPanel(Deployment deployment)
        {
            roleInstancePanel.Controls.Clear();
            if (deployment != null)
            {
                urlLabel.Text = deployment.Url;
                statusLabel.Text = deployment.Status.ToString();
                // The DeploymentInfo resource is formatted with the deployment label and private
                // id.
                deploymentIdTextBox.Text = String.Format(Resources.DeploymentInfo, deployment.Label, deployment.PrivateId);

                foreach (var it in deployment.RoleInstances)
                {
                    // Each template is 24 pixels narrower than the flow panel, so a 300-pixel
                    // panel gives 276-pixel entries.
                    roleInstancePanel.Controls.Add(new RoleInstanceTemplate()
                    {
                        RoleInstance = it,
                        Width = roleInstancePanel.Width - 24
                    });
                }
            }
            else
            {
                statusLabel.Text = null;
                urlLabel.Text = null;
                deploymentIdTextBox.Text = null;
            }
        }

        /// <summary>
        /// Redraws the panel from Model.Deployment. The event is raised last, so listeners see the
        /// panel already updated.
        /// </summary>
        private void UpdateState()
        {
            var deployment = Controller.Model.Deployment;
            UpdatePictureBox(deployment);
            UpdateCommandPanel(deployment);
            UpdateInfoPanel(deployment);
            OnDeploymentStatusChanged(new DeploymentStatusChangedEventArgs(deployment == null ? DeploymentStatus.None : deployment.Status));
        }

        /// <summary>
        /// Labels the slot here because the Slot setter only relabels when the value changes.
        /// </summary>
        private void DeploymentTemplateUI_Load(object sender, EventArgs e)
        {
            SetupFonts();
            ShowDeploymentSlot(Slot);
        }

        /// <summary>
        /// Starts the URL text through Process.Start, which opens it with its default handler; an
        /// empty label does nothing.
        /// </summary>
        private void urlLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var label = sender as LinkLabel;
            if (label != null && !String.IsNullOrEmpty(label.Text))
                System.Diagnostics.Process.Start(label.Text);
        }

        /// <summary>
        /// Hides the tray icon once the balloon closes, so the icon is visible only while a
        /// notification is showing.
        /// </summary>
        private void notifyIcon_BalloonTipClosed(object sender, EventArgs e)
        {
            notifyIcon.Visible = false;
        }
    }
}
