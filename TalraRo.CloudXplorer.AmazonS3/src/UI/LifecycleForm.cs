using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    /// <summary>
    /// Lists the lifecycle rules of a bucket; rules are added and edited with LifecycleRuleForm and
    /// saved to the bucket with OK.
    /// </summary>
    internal class LifecycleForm : Form
    {
        private readonly ListView rulesListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        private readonly Button addButton = new Button { Text = "Add..." };
        private readonly Button editButton = new Button { Text = "Edit...", Enabled = false };
        private readonly Button removeButton = new Button { Text = "Remove", Enabled = false };
        private readonly Button okButton = new Button { Name = "okButton", Text = "OK" };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public LifecycleForm(S3Bucket bucket)
        {
            Controller = new LifecycleController(bucket);

            Text = Menus.LifecyclePolicy.TrimEnd('.') + " - " + bucket.Name;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(560, 320);
            Padding = new Padding(10);

            rulesListView.Columns.Add("Prefix", 140);
            rulesListView.Columns.Add("Actions", 340);
            rulesListView.Columns.Add("Enabled", 60);

            var side = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 90 };
            side.Controls.AddRange(new Control[] { addButton, editButton, removeButton });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            buttons.Controls.AddRange(new Control[] { cancelButton, okButton });
            Controls.Add(rulesListView);
            Controls.Add(side);
            Controls.Add(buttons);
            CancelButton = cancelButton;

            rulesListView.SelectedIndexChanged += (s, e) => editButton.Enabled = removeButton.Enabled = rulesListView.SelectedIndices.Count == 1;
            rulesListView.DoubleClick += (s, e) => EditRule();
            addButton.Click += (s, e) => AddRule();
            editButton.Click += (s, e) => EditRule();
            removeButton.Click += (s, e) => RemoveRule();
            okButton.Click += okButton_Click;
            Load += LifecycleForm_Load;
        }

        public LifecycleController Controller { get; private set; }

        private async void LifecycleForm_Load(object sender, EventArgs e)
        {
            UseWaitCursor = true;
            try
            {
                await Controller.GetLifecycleConfigAsync();
            }
            catch (Exception ex)
            {
                // A bucket without a lifecycle configuration answers with an error; the list stays
                // empty then, and other errors are shown.
                if (!IsDisposed && !(ex is Amazon.S3.AmazonS3Exception && ((Amazon.S3.AmazonS3Exception)ex).StatusCode == System.Net.HttpStatusCode.NotFound))
                {
                    TaskDialogMessageBox.Show(this, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            if (!IsDisposed)
            {
                UseWaitCursor = false;
                FillList();
            }
        }

        private static string Describe(S3LifecycleRule rule)
        {
            var parts = rule.Transitions.Select(x => x.Days.HasValue
                ? string.Format(Resources.TransitionInDays, x.Days, x.StorageClass)
                : string.Format(Resources.TransitionOnDateTime, x.AbsoluteDate, x.StorageClass)).ToList();
            if (rule.Expiration != null)
            {
                parts.Add(rule.Expiration.Days.HasValue
                    ? string.Format(Resources.ExpirationInDays, rule.Expiration.Days)
                    : string.Format(Resources.ExpirationOnDateTime, rule.Expiration.AbsoluteDate));
            }
            return string.Join(", ", parts);
        }

        private void FillList()
        {
            rulesListView.Items.Clear();
            foreach (var rule in Controller.Model.Rules)
            {
                rulesListView.Items.Add(new ListViewItem(new[] { rule.Prefix ?? string.Empty, Describe(rule), rule.Enabled.ToString() }) { Tag = rule });
            }
        }

        private void AddRule()
        {
            using (var form = new LifecycleRuleForm(Controller.Model.Bucket, null))
            {
                if (form.ShowDialog(this) == DialogResult.OK && form.Controller.Model.Rule != null)
                {
                    Controller.Model.Rules.Add(form.Controller.Model.Rule);
                    FillList();
                }
            }
        }

        private void EditRule()
        {
            if (rulesListView.SelectedIndices.Count != 1)
            {
                return;
            }
            var index = rulesListView.SelectedIndices[0];
            using (var form = new LifecycleRuleForm(Controller.Model.Bucket, Controller.Model.Rules[index]))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    Controller.Model.Rules[index] = form.Controller.Model.Rule;
                    FillList();
                }
            }
        }

        private void RemoveRule()
        {
            if (rulesListView.SelectedIndices.Count == 1 &&
                TaskDialogMessageBox.Show(this, Resources.RemoveLifecycleRule, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Controller.Model.Rules.RemoveAt(rulesListView.SelectedIndices[0]);
                FillList();
            }
        }

        private async void okButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            UseWaitCursor = true;
            try
            {
                await Controller.SetLifecycleConfigAsync();
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    TaskDialogMessageBox.Show(this, string.Format(Error.CannotSaveProperties, ex.GetExceptionMessage()), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    okButton.Enabled = true;
                    UseWaitCursor = false;
                }
            }
        }
    }
}
