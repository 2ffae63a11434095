using System;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Edits a log buffer: its quota, transfer period and the lowest level transferred. The level
    /// items follow LogLevel's numeric order, since the index is cast to it.
    /// </summary>
    internal class BasicLogsConfigForm : Form
    {
        private readonly NumericUpDown quotaNumericUpDown = new NumericUpDown { Maximum = int.MaxValue };
        private readonly NumericUpDown periodNumericUpDown = new NumericUpDown { Maximum = int.MaxValue };
        private readonly ComboBox levelComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { DialogResult = DialogResult.OK };
        private readonly Button cancelButton = new Button();

        public BasicLogsConfigController Controller { get; private set; }

        public BasicLogsConfigForm(BasicLogsBufferConfiguration config)
        {
            Controller = new BasicLogsConfigController(config);
            var table = DialogLayout.Begin(this, "Logs Configuration", okButton, cancelButton);
            DialogLayout.Row(table, "Buffer quota (MB):", quotaNumericUpDown);
            DialogLayout.Row(table, "Transfer period (minutes):", periodNumericUpDown);
            DialogLayout.Row(table, "Log level:", levelComboBox);
            levelComboBox.Items.AddRange(Enum.GetNames(typeof(LogLevel)));

            var model = Controller.Model.Config;
            quotaNumericUpDown.Value = model.BufferQuotaInMB;
            periodNumericUpDown.Value = (int)model.ScheduledTransferPeriod.TotalMinutes;
            levelComboBox.SelectedIndex = (int)model.ScheduledTransferLogLevelFilter;
            okButton.Click += (sender, e) =>
            {
                model.BufferQuotaInMB = (int)quotaNumericUpDown.Value;
                model.ScheduledTransferPeriod = TimeSpan.FromMinutes((int)periodNumericUpDown.Value);
                model.ScheduledTransferLogLevelFilter = (LogLevel)levelComboBox.SelectedIndex;
            };
        }
    }
}
