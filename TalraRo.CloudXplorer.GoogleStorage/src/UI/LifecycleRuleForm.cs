/*
 * Dialog that builds one bucket lifecycle rule, based either on an age in days or on a count of
 * newer versions. On OK it stores the rule in the controller's model, where the caller can read it
 * after the dialog closes.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	internal partial class LifecycleRuleForm : Form {
		public LifecycleRuleController Controller { get; private set; }

		public LifecycleRuleForm(GsBucket bucket)
		{
			InitializeComponent();

			FormHelper.Init(this);

			Controller = new LifecycleRuleController(bucket);
		}

		private void LifecycleRuleForm_Load(object sender, EventArgs e)
		{
			objComboBox.SelectedIndex = 0;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Days mode sets Age and IsLive, which is true when the first combo entry is chosen.
			// Versions mode sets only NumberOfNewerVersions. Both spin boxes allow 1 to 9999.
			var rule = daysRadioButton.Checked
				? new GsLifecycleRule(new GsLifecycleRuleCondition() { Age = (int)daysNumericUpDown.Value, IsLive = objComboBox.SelectedIndex == 0 })
				: new GsLifecycleRule(new GsLifecycleRuleCondition() { NumberOfNewerVersions = (int)versionsNumericUpDown.Value });

			Controller.Model.Rule = rule;

			DialogResult = DialogResult.OK;
			Close();
		}

		private void transitionDateRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			daysNumericUpDown.Enabled = objComboBox.Enabled = daysRadioButton.Checked;
		}

		private void versionsRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			versionsNumericUpDown.Enabled = versionsRadioButton.Checked;
		}
	}
}
