/*
 * Edits a performance-counter buffer configuration in a dialog. Load copies the quota, transfer
 * period and counters into the controls, and each list item carries its
 * PerformanceCounterConfiguration in Tag. Add and Edit change only the list; the configuration is
 * written only in okButton_Click.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Diagnostics;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI {
	partial class PerfCountersConfigForm : Form {

		public PerfCountersConfigController Controller { get; private set; }

		public PerfCountersConfigForm(PerformanceCountersBufferConfiguration config) {
			InitializeComponent();
			// Falls back to the system icon-title font when GetShellFont returns null.
			Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
			this.Controller = new PerfCountersConfigController(config);
		}

		private void PerfCountersConfigForm_Load(object sender, EventArgs e) {
			Utils.SetExplorerTheme(this.perfCounterListView);
			var config = this.Controller.Model.Config;
			// Both boxes start at a designer value (quota 1, period 5), so that a quota of 0 still
			// changes the box's text: Mono's NumericUpDown drops the first typed edit after a text
			// refresh that changed nothing, and a typed 7 would come back as 0.
			this.logsBufferQuotaNumericUpDown.Value = config.BufferQuotaInMB;
			// The cast truncates, so a 90-second period shows as 1 minute. A value above the
			// designer Maximum (1440 here, 9999 for the quota) makes the assignment throw.
			this.logsTransferPeriodNumericUpDown.Value = (int) config.ScheduledTransferPeriod.TotalMinutes;
			foreach (var item in config.DataSources) {
				var listItem = new ListViewItem {
					Tag = item,
					Text = item.CounterSpecifier
				};
				listItem.SubItems.Add(item.SampleRate.ToString());
				this.perfCounterListView.Items.Add(listItem);
			}
			// Called directly so that Edit and Remove start disabled, since nothing is selected
			// after loading.
			perfCounterListView_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void perfCounterListView_SelectedIndexChanged(object sender, EventArgs e) {
			this.perfCounterEditButton.Enabled = this.perfCounterRemoveButton.Enabled
				= this.perfCounterListView.SelectedItems.Count > 0;
		}

		/// <summary>
		/// DataSources is emptied and refilled in list order. For specifiers that differ only in
		/// case, only the first is kept.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e) {
			var config = this.Controller.Model.Config;
			config.BufferQuotaInMB = (int) this.logsBufferQuotaNumericUpDown.Value;
			config.ScheduledTransferPeriod = TimeSpan.FromMinutes((int) this.logsTransferPeriodNumericUpDown.Value);
			config.DataSources.Clear();
			foreach (ListViewItem item in this.perfCounterListView.Items) {
				var counterConfig = (PerformanceCounterConfiguration) item.Tag;
				if (config.DataSources.FirstOrDefault(x => String.Equals(x.CounterSpecifier, counterConfig.CounterSpecifier, StringComparison.InvariantCultureIgnoreCase)) == null) {
					config.DataSources.Add(counterConfig);
				}
			}
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void perfCounterAddButton_Click(object sender, EventArgs e) {
			VsUIShell.SetWaitCursor();
			// A null argument opens the counter dialog for a new counter.
			using (var form = new PerfCounterConfigForm(null)) {
				var result = form.ShowDialog();
				if (result == DialogResult.OK) {
					var counterConfig = form.Controller.Model.Counter;
					var listItem = new ListViewItem {
						Tag = counterConfig,
						Text = counterConfig.CounterSpecifier
					};
					listItem.SubItems.Add(counterConfig.SampleRate.ToString());
					this.perfCounterListView.Items.Add(listItem);
				}
			}
		}

		private void perfCounterEditButton_Click(object sender, EventArgs e) {
			// Edit is enabled only while a row is selected, so index 0 exists. With several rows
			// selected, only the first is edited.
			var item = this.perfCounterListView.Items[this.perfCounterListView.SelectedIndices[0]];
			VsUIShell.SetWaitCursor();
			using (var form = new PerfCounterConfigForm((PerformanceCounterConfiguration) item.Tag)) {
				var result = form.ShowDialog();
				if (result == DialogResult.OK) {
					var counterConfig = form.Controller.Model.Counter;
					item.Tag = counterConfig;
					item.Text = counterConfig.CounterSpecifier;
					item.SubItems[1].Text = counterConfig.SampleRate.ToString();
				}
			}
		}

		private void perfCounterRemoveButton_Click(object sender, EventArgs e) {
			VsUIShell.SetWaitCursor();
			// Rows are removed from the highest index down so that no removal shifts a row still
			// to be removed. With rows 1 and 3 selected, removing 1 first would make the old row 4
			// the one deleted at index 3.
			var indexes = this.perfCounterListView.SelectedIndices
				.Cast<int>()
				.OrderByDescending(x => x)
				.ToArray();
			foreach (var index in indexes) {
				this.perfCounterListView.Items.RemoveAt(index);				
			}
		}

	}
}
