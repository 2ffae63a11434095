/*
 * Dialog for a storage account's logging and metrics settings, backed by a MetricsController built
 * from the account and service type. On load it asks the controller for the current properties and
 * copies the model into the controls. On OK it copies the controls back into the model and asks
 * the controller to save. Both calls report through a callback that takes an exception, where null
 * means success, and the OK button stays disabled while a call is outstanding. The checkbox
 * handlers enable or disable dependent controls, so retention days can only be edited when
 * retention is on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Common;
using Math = System.Math;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class MetricsForm : Form
    {
        public MetricsController Controller { get; private set; }

        public MetricsForm(IStorageAccount account, string serviceType)
        {
            this.InitializeComponent();
            // Falls back to the system icon-title font when the shell gives no font.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            this.Controller = new MetricsController(account, serviceType);
        }

        private void metricsEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.metricsIncludeApisCheckBox.Enabled =
                this.metricsRetentionCheckBox.Enabled =
                this.metricsEnableCheckBox.Checked;

            // Turning metrics off also clears retention, and its own handler then disables the
            // days controls.
            if (!this.metricsEnableCheckBox.Checked)
            {
                this.metricsRetentionCheckBox.Checked = false;
            }
        }

        private void metricsRetentionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.metricsRetentionDaysLabel.Enabled =
                this.metricsRetentionDescLabel.Enabled =
                this.metricsRetentionNumericUpDown.Enabled =
                this.metricsRetentionCheckBox.Checked;
        }

        private void loggingRetentionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.loggingRetentionDaysLabel.Enabled =
                this.loggingRetentionDescLabel.Enabled =
                this.loggingRetentionNumericUpDown.Enabled =
                this.loggingRetentionCheckBox.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var model = this.Controller.Model;

            model.LogDeleteRequests = this.logDeleteReqsCheckBox.Checked;
            model.LogReadRequests = this.logReadReqsCheckBox.Checked;
            model.LogWriteRequests = this.logWriteReqsCheckBox.Checked;
            model.LogRetentionEnabled = this.loggingRetentionCheckBox.Checked;
            model.LogRetentionDays = (int)this.loggingRetentionNumericUpDown.Value;

            model.MetricsEnabled = this.metricsEnableCheckBox.Checked;
            model.MetricsIncludeApis = this.metricsIncludeApisCheckBox.Checked;
            model.MetricsRetentionEnabled = this.metricsRetentionCheckBox.Checked;
            model.MetricsRetentionDays = (int)this.metricsRetentionNumericUpDown.Value;

            // OK is disabled during the save so a second click cannot start another one.
            this.okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            this.Controller.SetProperties(exc =>
                {
                    // The form may have closed before the callback arrives; its controls are then
                    // disposed and must not be touched.
                    if (this.IsDisposed)
                    {
                        return;
                    }

                    this.Cursor = Cursors.Default;
                    this.okButton.Enabled = true;

                    if (exc == null)
                    {
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                    else
                    {
                        // On failure the dialog stays open with OK re-enabled so the user can
                        // retry.
                        VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                });
        }

        private void MetricsForm_Load(object sender, EventArgs e)
        {
            this.okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            this.Controller.GetProperties(exc =>
            {
                if (this.IsDisposed)
                {
                    return;
                }

                this.Cursor = Cursors.Default;
                // OK stays disabled when loading fails, so settings that were never read cannot be
                // saved.
                this.okButton.Enabled = exc == null;

                if (exc == null)
                {
                    var model = this.Controller.Model;

                    this.logDeleteReqsCheckBox.Checked = model.LogDeleteRequests;
                    this.logReadReqsCheckBox.Checked = model.LogReadRequests;
                    this.logWriteReqsCheckBox.Checked = model.LogWriteRequests;
                    this.loggingRetentionCheckBox.Checked = model.LogRetentionEnabled;
                    // NumericUpDown rejects values outside its range, so the stored days are
                    // clamped to the designer's 1 to 365; for example, 0 becomes 1 and 400 becomes
                    // 365.
                    this.loggingRetentionNumericUpDown.Value = Math.Max(
                        this.loggingRetentionNumericUpDown.Minimum,
                        Math.Min(this.loggingRetentionNumericUpDown.Maximum, model.LogRetentionDays));

                    // Enable is set before retention because its handler clears retention when
                    // metrics are off; the model's retention value is then applied on top.
                    this.metricsEnableCheckBox.Checked = model.MetricsEnabled;
                    this.metricsIncludeApisCheckBox.Checked = model.MetricsIncludeApis;
                    this.metricsRetentionCheckBox.Checked = model.MetricsRetentionEnabled;
                    this.metricsRetentionNumericUpDown.Value = Math.Max(
                        this.metricsRetentionNumericUpDown.Minimum,
                        Math.Min(this.metricsRetentionNumericUpDown.Maximum, model.MetricsRetentionDays));
                }
                else
                {
                    VsMessageBox.Show(exc.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }
    }
}
