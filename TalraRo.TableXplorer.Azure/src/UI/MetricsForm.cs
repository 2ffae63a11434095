/*
 * Shows a dialog for a storage account's request logging settings and its hour and minute metrics
 * settings. The data moves between the check boxes and spin boxes and `Controller.Model`. On load,
 * `GetProperties` fills the model and its values are copied into the controls. OK copies the
 * controls back into the same model and calls `SetProperties`. Both calls report through a
 * callback that gets a null exception on success. The form disables OK while a call is pending.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Azure.Properties;

using TalraRo.TableXplorer.Common.UI;
namespace TalraRo.TableXplorer.Azure.UI
{
    partial class MetricsForm : DpiAwareForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Created once in the constructor and shared by load and save, which both read and write
        /// its `Model` object.
        /// </summary>
        public MetricsController Controller { get; private set; }

        public MetricsForm(IStorageAccount account)
        {
            InitializeComponent();

            // Set after `InitializeComponent` so it overrides whatever font the designer resources
            // applied.
            this.Font = SystemFonts.DialogFont;

            Controller = new MetricsController(account);
        }

        /// <summary>
        /// Turning minute metrics off also unchecks minute retention, whose own handler then
        /// disables the minute retention days controls.
        /// </summary>
        private void minuteMetricsEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            minuteMetricsIncludeApisCheckBox.Enabled
                = minuteMetricsRetentionCheckBox.Enabled
                = minuteMetricsEnableCheckBox.Checked;

            // Clearing the box here fires `minuteMetricsRetentionCheckBox_CheckedChanged`, so the
            // days spin box goes disabled too.
            if (!minuteMetricsEnableCheckBox.Checked)
            {
                minuteMetricsRetentionCheckBox.Checked = false;
            }
        }

        private void hourMetricsEnableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            hourMetricsIncludeApisCheckBox.Enabled
                = hourMetricsRetentionCheckBox.Enabled
                = hourMetricsEnableCheckBox.Checked;

            if (!hourMetricsEnableCheckBox.Checked)
            {
                hourMetricsRetentionCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Each retention handler enables its days label, description label and spin box only while
        /// its retention box is checked.
        /// </summary>
        private void hourMetricsRetentionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            hourMetricsRetentionDaysLabel.Enabled
            = hourMetricsRetentionDescLabel.Enabled
            = hourMetricsRetentionNumericUpDown.Enabled
                = hourMetricsRetentionCheckBox.Checked;
        }

        private void minuteMetricsRetentionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            minuteMetricsRetentionDaysLabel.Enabled
            = minuteMetricsRetentionDescLabel.Enabled
            = minuteMetricsRetentionNumericUpDown.Enabled
                = minuteMetricsRetentionCheckBox.Checked;
        }

        private void loggingRetentionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            loggingRetentionDaysLabel.Enabled
            = loggingRetentionDescLabel.Enabled
            = loggingRetentionNumericUpDown.Enabled
                = loggingRetentionCheckBox.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Every setting is written, including days counts whose retention box is unchecked and
            // options of a disabled metrics group.
            var metrics = Controller.Model;
            metrics.LogDeleteRequests = logDeleteReqsCheckBox.Checked;
            metrics.LogReadRequests = logReadReqsCheckBox.Checked;
            metrics.LogWriteRequests = logWriteReqsCheckBox.Checked;
            metrics.LogRetentionEnabled = loggingRetentionCheckBox.Checked;
            // The spin boxes keep whole numbers from 1 to 365, so the cast keeps the shown value,
            // for example 30 gives 30.
            metrics.LogRetentionDays = (int)loggingRetentionNumericUpDown.Value;

            metrics.HourMetricsEnabled = hourMetricsEnableCheckBox.Checked;
            metrics.HourMetricsIncludeApis = hourMetricsIncludeApisCheckBox.Checked;
            metrics.HourMetricsRetentionEnabled = hourMetricsRetentionCheckBox.Checked;
            metrics.HourMetricsRetentionDays = (int)hourMetricsRetentionNumericUpDown.Value;

            metrics.MinuteMetricsEnabled = minuteMetricsEnableCheckBox.Checked;
            metrics.MinuteMetricsIncludeApis = minuteMetricsIncludeApisCheckBox.Checked;
            metrics.MinuteMetricsRetentionEnabled = minuteMetricsRetentionCheckBox.Checked;
            metrics.MinuteMetricsRetentionDays = (int)minuteMetricsRetentionNumericUpDown.Value;

            // Blocks a second save while `SetProperties` is still pending.
            okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            Controller.SetProperties(exc =>
            {
                // The dialog may be closed before the callback runs, and touching controls of a
                // disposed form would throw, so the result is dropped.
                if (this.IsDisposed)
                {
                    return;
                }

                this.Cursor = Cursors.Default;
                okButton.Enabled = true;
                if (exc == null)
                {
                    // Setting `DialogResult` before closing lets a modal caller see OK.
                    DialogResult = DialogResult.OK;
                    this.Close();
                }
                else
                {
                    // OK was re-enabled above, so after an error the user can edit and try again.
                    TaskDialogMessageBox.Show(this,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Resources.TableXplorer,
                         MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            });
        }

        private void MetricsForm_Load(object sender, EventArgs e)
        {
            // OK is disabled until the load succeeds, so the designer defaults cannot be saved
            // over the account's settings.
            okButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            Controller.GetProperties(exc =>
            {
                if (this.IsDisposed)
                {
                    return;
                }

                this.Cursor = Cursors.Default;
                okButton.Enabled = exc == null;

                if (exc == null)
                {
                    // Each `Checked` assignment below fires the `CheckedChanged` handlers above,
                    // so loading also updates which controls are enabled.
                    var metrics = Controller.Model;
                    logDeleteReqsCheckBox.Checked = metrics.LogDeleteRequests;
                    logReadReqsCheckBox.Checked = metrics.LogReadRequests;
                    logWriteReqsCheckBox.Checked = metrics.LogWriteRequests;
                    loggingRetentionCheckBox.Checked = metrics.LogRetentionEnabled;
                    // Assigning a `Value` outside `Minimum`..`Maximum` would throw
                    // `ArgumentOutOfRangeException`, so the stored days are clamped first. For
                    // example, 0 becomes 1 and 400 becomes 365.
                    loggingRetentionNumericUpDown.Value
                        = Math.Max(loggingRetentionNumericUpDown.Minimum,
                            Math.Min(loggingRetentionNumericUpDown.Maximum, metrics.LogRetentionDays));

                    hourMetricsEnableCheckBox.Checked = metrics.HourMetricsEnabled;
                    hourMetricsIncludeApisCheckBox.Checked = metrics.HourMetricsIncludeApis;
                    hourMetricsRetentionCheckBox.Checked = metrics.HourMetricsRetentionEnabled;
                    hourMetricsRetentionNumericUpDown.Value
                        = Math.Max(hourMetricsRetentionNumericUpDown.Minimum,
                            Math.Min(hourMetricsRetentionNumericUpDown.Maximum, metrics.HourMetricsRetentionDays));

                    minuteMetricsEnableCheckBox.Checked = metrics.MinuteMetricsEnabled;
                    minuteMetricsIncludeApisCheckBox.Checked = metrics.MinuteMetricsIncludeApis;
                    minuteMetricsRetentionCheckBox.Checked = metrics.MinuteMetricsRetentionEnabled;
                    minuteMetricsRetentionNumericUpDown.Value
                        = Math.Max(minuteMetricsRetentionNumericUpDown.Minimum,
                            Math.Min(minuteMetricsRetentionNumericUpDown.Maximum, metrics.MinuteMetricsRetentionDays));
                }
                else
                {
                    TaskDialogMessageBox.Show(this,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Resources.TableXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            });
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The designer gives this button `DialogResult.Cancel`, so a modal caller sees Cancel;
            // no settings are sent.
            this.Close();
        }
    }
}
