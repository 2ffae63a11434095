/*
 * A Windows Forms dialog that gathers import settings into the model of a FileImportController.
 * Designer bindings link the path, table, delete-existing and ignore-errors controls to that
 * model. The format and separator are copied over only by PushDataToModel, just before an import
 * or a preview. Every input change reruns EnableImportButton. The model is attached in
 * ImportForm_Load, so the controller must have built Model before the form loads.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Import
{
    internal partial class ImportForm : Form
    {
        private FileImportController _Controller;

        public ImportForm(FileImportController controller)
        {
            InitializeComponent();

            _Controller = controller;

            // Uses the shell font when one is returned and falls back to the system icon-title
            // font when it is null.
            Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        public string Separator
        {
            get
            {
                // The index follows the order of the separator list items; no selection (-1) or
                // index 0 gives a comma, and index 3, for example, gives a tab.
                switch (separatorComboBox.SelectedIndex) {
                    case 1:
                        return ";";
                    case 2:
                        return "|";
                    case 3:
                        return "\t";
                    case 4:
                        return "$";
                    case 5:
                        return " ";
                    default:
                        return ",";
                }
            }
        }

        private void PushDataToModel()
        {
            FileImportModel model = _Controller.Model;
            // Format and separator have no data binding, so they must be copied here before the
            // controller reads the model.
            model.AsXml = xmlRadioButton.Checked;
            model.Separator = Separator;
        }

        private void EnableImportButton()
        {
            // Both buttons are enabled only with a table chosen, a path that is not blank after
            // trimming, and either XML or a chosen separator; a path of "  " disables them.
            importButton.Enabled = previewButton.Enabled =
                tableComboBox.SelectedIndex >= 0
                && sourceTextBox.Text.Trim().Length > 0
                && (xmlRadioButton.Checked || separatorComboBox.SelectedIndex >= 0);
        }

        #region Events

        private void ImportForm_Load(object sender, EventArgs e)
        {
            // The model is attached at load, not in the designer, so binding starts only after the
            // controller has built it; before this the binding source only knows the FileImportModel
            // type.
            bindingSource.DataSource = _Controller.Model;
            // The table list's DataMember is named again: Mono drops it when the list initializes before
            // its parent source has any items.
            ((BindingSource)tableComboBox.DataSource).DataMember = "Tables";

            // We set the default value here and not Designer Visual Studio crashes... ;-)
            if (tableComboBox.SelectedIndex < 0) {
                tableComboBox.SelectedIndex = 0;
            }
        }

        private void csvRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The separator controls apply only to CSV, so they follow the CSV button's state.
            separatorLabel.Enabled = separatorComboBox.Enabled = csvRadioButton.Checked;
            EnableImportButton();
        }

        private void sourceTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void xmlRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void separatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableImportButton();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if (openFileDialog.ShowDialog(this) == DialogResult.OK) {
                // Only a confirmed dialog changes the path; Cancel leaves the model as it was.
                _Controller.Model.ImportPath = openFileDialog.FileName;
            }
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            // The Import button's DialogResult of OK closes the dialog after this handler runs, so
            // the model is complete before the caller uses it.
            PushDataToModel();
        }

        private void previewButton_Click(object sender, EventArgs e)
        {
            PushDataToModel();

            // Preview has no DialogResult, so the dialog stays open afterwards.
            _Controller.PerformPreview();
        }

        #endregion

    }
}
