using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	/// <summary>
	/// Lists a bucket's lifecycle rules; rules are added through LifecycleRuleForm, removed here,
	/// and the whole list is written back on OK.
	/// </summary>
	internal class LifecycleForm : Form
	{
		private readonly GsBucket m_bucket;
		private readonly ListBox m_rules = new ListBox { Left = 10, Top = 10, Width = 400, Height = 170, FormattingEnabled = true };
		private GsLifecycleConfig m_config = new GsLifecycleConfig();

		public LifecycleForm(GsBucket bucket)
		{
			m_bucket = bucket;
			Text = bucket.Name;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new System.Drawing.Size(505, 230);
			m_rules.Format += (s, e) => e.Value = Describe((GsLifecycleRule)e.ListItem);

			var addButton = new Button { Text = "Add...", Left = 420, Top = 10 };
			var removeButton = new Button { Text = Resources.RemoveLifecycleRule, Left = 420, Top = 40 };
			var okButton = new Button { Text = "OK", Left = 330, Top = 195 };
			var cancelButton = new Button { Text = "Cancel", Left = 420, Top = 195, DialogResult = DialogResult.Cancel };
			addButton.Click += addButton_Click;
			removeButton.Click += (s, e) => { if (m_rules.SelectedItem != null) m_rules.Items.Remove(m_rules.SelectedItem); };
			okButton.Click += okButton_Click;
			Controls.AddRange(new Control[] { m_rules, addButton, removeButton, okButton, cancelButton });
			CancelButton = cancelButton;
			Load += LifecycleForm_Load;
			FormHelper.Init(this);
		}

		internal static string Describe(GsLifecycleRule rule)
		{
			var c = rule.Condition;
			if (c.NumberOfNewerVersions.HasValue) return string.Format("{0}: {1}", Resources.MaxVersions, c.NumberOfNewerVersions);
			if (c.CreatedBefore.HasValue) return string.Format("{0}: {1:d}", Resources.CreatedBefore, c.CreatedBefore);
			return string.Format("{0}: {1}", c.IsLive == false ? Resources.ArchivedObjects : Resources.LiveObjects, string.Format(Resources.AfterDays, c.Age));
		}

		private async void LifecycleForm_Load(object sender, EventArgs e)
		{
			try
			{
				m_config = await Task.Run(() => m_bucket.GetLifecycleAsync()) ?? new GsLifecycleConfig();
				if (IsDisposed) return;
				foreach (var rule in m_config.Rules) m_rules.Items.Add(rule);
			}
			catch (Exception ex)
			{
				if (!IsDisposed)
					TaskDialogMessageBox.Show(this, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			using (var form = new LifecycleRuleForm(m_bucket))
			{
				if (form.ShowDialog(this) == DialogResult.OK && form.Controller.Model.Rule != null)
				{
					m_rules.Items.Add(form.Controller.Model.Rule);
				}
			}
		}

		private async void okButton_Click(object sender, EventArgs e)
		{
			var config = new GsLifecycleConfig();
			config.Rules.AddRange(m_rules.Items.Cast<GsLifecycleRule>());
			try
			{
				UseWaitCursor = true;
				await Task.Run(() => m_bucket.PutLifecycleAsync(config));
				DialogResult = DialogResult.OK;
				Close();
			}
			catch (Exception ex)
			{
				UseWaitCursor = false;
				TaskDialogMessageBox.Show(this, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
