using System;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateServiceBusTopicForm : Form
    {
        private readonly TextBox pathTextBox = new TextBox();
        private readonly NumericUpDown ttlNumericUpDown = new NumericUpDown { Maximum = int.MaxValue, Value = 3600 };
        private readonly NumericUpDown windowNumericUpDown = new NumericUpDown { Maximum = int.MaxValue, Value = 600 };
        private readonly NumericUpDown sizeNumericUpDown = new NumericUpDown { Minimum = 1, Maximum = 5120, Value = 1024 };
        private readonly CheckBox duplicateDetectionCheckBox = new CheckBox { Text = "Requires duplicate detection" };
        private readonly CheckBox batchedCheckBox = new CheckBox { Text = "Enable batched operations", Checked = true };
        private readonly Button okButton = new Button { Enabled = false };
        private readonly Button cancelButton = new Button();

        public CreateServiceBusTopicController Controller { get; private set; }

        public CreateServiceBusTopicForm(IServiceNamespaceProperties props)
        {
            Controller = new CreateServiceBusTopicController(props);
            var table = DialogLayout.Begin(this, "Create Topic", okButton, cancelButton);
            DialogLayout.Row(table, "Path:", pathTextBox);
            DialogLayout.Row(table, "Message time to live (s):", ttlNumericUpDown);
            DialogLayout.Row(table, "Duplicate detection window (s):", windowNumericUpDown);
            DialogLayout.Row(table, "Maximum size (MB):", sizeNumericUpDown);
            DialogLayout.Row(table, string.Empty, duplicateDetectionCheckBox);
            DialogLayout.Row(table, string.Empty, batchedCheckBox);
            pathTextBox.TextChanged += (sender, e) => okButton.Enabled = pathTextBox.Text.Trim().Length > 0;
            okButton.Click += (sender, e) =>
            {
                okButton.Enabled = false;
                Cursor = Cursors.AppStarting;
                Controller.CreateTopic(pathTextBox.Text.Trim(), TimeSpan.FromSeconds((double)ttlNumericUpDown.Value),
                    TimeSpan.FromSeconds((double)windowNumericUpDown.Value), (long)sizeNumericUpDown.Value,
                    duplicateDetectionCheckBox.Checked, batchedCheckBox.Checked, (exc, result) =>
                    {
                        if (IsDisposed)
                            return;
                        Cursor = Cursors.Default;
                        if (exc == null && result != null)
                        {
                            DialogResult = DialogResult.OK;
                        }
                        else
                        {
                            okButton.Enabled = true;
                            VsMessageBox.Show(exc == null ? Resources.CannotCreateServiceBusTopic : exc.Message, icon: MessageBoxIcon.Stop);
                        }
                    });
            };
        }
    }
}
