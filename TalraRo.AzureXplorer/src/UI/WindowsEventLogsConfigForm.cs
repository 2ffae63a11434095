/*
 * Edits a Windows event-log buffer configuration held by the controller. Load fills the quota,
 * transfer period, log-level filter and the list of data-source names. Add updates both the
 * configuration and the list, and OK rewrites all the settings from the controls.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Diagnostics;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI {
	partial class WindowsEventLogsConfigForm : Form {

		public WindowsEventLogsConfigController Controller { get; private set; }

		public WindowsEventLogsConfigForm(WindowsEventLogsBufferConfiguration config) {
			InitializeComponent();
			Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
			this.Controller = new WindowsEventLogsConfigController(config);
		}

		private void WindowsEventLogsConfigForm_Load(object sender, EventArgs e) {
			Utils.SetExplorerTheme(this.eventLogsDataSourcesListView);
			var config = this.Controller.Model.Config;
			// Both boxes start at a designer value (quota 1, period 5), so that a quota of 0 still
			// changes the box's text: Mono's NumericUpDown drops the first typed edit after a text
			// refresh that changed nothing, and a typed 7 would come back as 0.
			this.logsBufferQuotaNumericUpDown.Value = config.BufferQuotaInMB;
			this.logsTransferPeriodNumericUpDown.Value = (int) config.ScheduledTransferPeriod.TotalMinutes;
			// The combo index is the numeric LogLevel value, so the six designer items must stay
			// in the order of that enum's values.
			this.logsLogLevelComboBox.SelectedIndex = (int) config.ScheduledTransferLogLevelFilter;
			foreach (var item in config.DataSources) {
				this.eventLogsDataSourcesListView.Items.Add(new ListViewItem {
					Tag = item,
					Text = item
				});
			}
			eventLogsDataSourcesListView_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void okButton_Click(object sender, EventArgs e) {
			var config = this.Controller.Model.Config;
			config.BufferQuotaInMB = (int) this.logsBufferQuotaNumericUpDown.Value;
			config.ScheduledTransferPeriod = TimeSpan.FromMinutes((int) this.logsTransferPeriodNumericUpDown.Value);
			// This applies the same index-to-LogLevel mapping as Load, in reverse.
			config.ScheduledTransferLogLevelFilter = (LogLevel) this.logsLogLevelComboBox.SelectedIndex;
			// The list is rebuilt from the view in its order, so sources added earlier through Add
			// are replaced by the view's contents.
			config.DataSources.Clear();
			foreach (ListViewItem item in this.eventLogsDataSourcesListView.Items) {
				if (!config.DataSources.Contains((string) item.Tag)) {
					config.DataSources.Add((string) item.Tag);
				}
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Only Remove depends on the selection; Add stays enabled.
		/// </summary>
		private void eventLogsDataSourcesListView_SelectedIndexChanged(object sender, EventArgs e) {
			this.removeButton.Enabled = this.eventLogsDataSourcesListView.SelectedIndices.Count > 0;
		}

		private void addButton_Click(object sender, EventArgs e) {
			VsUIShell.SetWaitCursor();
			using (var form = new WindowsEventLogConfigForm()) {
				var result = form.ShowDialog();
				if (result == DialogResult.OK) {
					var config = this.Controller.Model.Config;
					var dataSource = form.Controller.Model.DataSource;
					// A name already listed, compared ignoring case, is dropped without notice. A
					// new name goes into both the configuration and the list.
					if (!this.eventLogsDataSourcesListView.Items.Cast<ListViewItem>().Select(x => (string) x.Tag).Contains(dataSource, StringComparer.InvariantCultureIgnoreCase)) {
						config.DataSources.Add(dataSource);
						this.eventLogsDataSourcesListView.Items.Add(new ListViewItem {
							Tag = dataSource,
							Text = dataSource
						});
					}
				}
			}
		}

		private void removeButton_Click(object sender, EventArgs e) {
			VsUIShell.SetWaitCursor();
			// MultiSelect is off in the designer, so this array holds at most one index.
			var indexes = this.eventLogsDataSourcesListView.SelectedIndices
				.Cast<int>()
				.OrderByDescending(x => x)
				.ToArray();
			foreach (var index in indexes) {
				this.eventLogsDataSourcesListView.Items.RemoveAt(index);				
			}
		}

	}
}
