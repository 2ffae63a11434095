using System.Windows.Forms;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Asks whether a file that exists at the destination is overwritten (Yes), kept (No), or
    /// the whole transfer stopped (Cancel); the choice may apply to all remaining files, and an
    /// overwritten blob may first be kept as a snapshot.
    /// </summary>
    internal class OverwriteFileDialog : Form
    {
        public OverwriteFileDialog(OverwriteFileController controller)
        {
            var model = controller.Model;
            var yesButton = new Button { DialogResult = DialogResult.Yes };
            var cancelButton = new Button();
            var table = DialogLayout.Begin(this, "Confirm Overwrite", yesButton, cancelButton);
            yesButton.Text = "&Overwrite";
            var noButton = new Button { Text = "&Skip", DialogResult = DialogResult.No };
            ((FlowLayoutPanel)cancelButton.Parent).Controls.Add(noButton);
            ((FlowLayoutPanel)cancelButton.Parent).Controls.SetChildIndex(noButton, 1);
            var applyToAllCheckBox = new CheckBox { Text = "Apply to all", AutoSize = true };
            var snapshotCheckBox = new CheckBox { Text = "Keep a snapshot of the overwritten blob", AutoSize = true };
            DialogLayout.Row(table, "Existing:", new Label { Text = model.Destination == null ? string.Empty : model.Destination.ToString(), AutoSize = true });
            DialogLayout.Row(table, "New:", new Label { Text = model.Source == null ? string.Empty : model.Source.ToString(), AutoSize = true });
            DialogLayout.Row(table, string.Empty, applyToAllCheckBox);
            DialogLayout.Row(table, string.Empty, snapshotCheckBox);
            FormClosed += (sender, e) =>
            {
                model.ApplyToAll = applyToAllCheckBox.Checked;
                model.Snapshot = snapshotCheckBox.Checked;
            };
        }
    }
}
