/*
 * Collects export settings for ExportController. Table, destination and filter are data-bound to
 * the controller's ExportModel. Format and separator are read from the controls and copied into
 * the model only when Export is clicked. Every relevant control change reruns one check that
 * enables or disables the Export button.
 */
using System;
using System.Windows.Forms;

using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Export
{
    internal partial class ExportForm : Form
    {
        private ExportController _Controller;

        public ExportForm(ExportController controller)
        {
            InitializeComponent();

            _Controller = controller;

            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Maps the list position to a separator character. Index 0, or no selection, gives a
        /// comma.
        /// </summary>
        private string Separator
        {
            get
            {
                switch (separatorComboBox.SelectedIndex)
                {
                case 1: return ";";
                case 2: return "|";
                case 3: return "\t";
                case 4: return "$";
                case 5: return " ";
                default: return ",";
                }
            }
        }

        /// <summary>
        /// Export needs a selected table, a non-blank path and, for CSV, a chosen separator. XML
        /// ignores the separator.
        /// </summary>
        private void EnableExportButton()
        {
            exportButton.Enabled =
                (tableComboBox.SelectedIndex >= 0) &&
                (destTextBox.Text.Trim().Length > 0) &&
                (xmlRadioButton.Checked || (separatorComboBox.SelectedIndex >= 0));
        }

        private void csvRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The separator controls are usable only while CSV is chosen.
            separatorLabel.Enabled = separatorComboBox.Enabled = csvRadioButton.Checked;

            EnableExportButton();
        }

        private void ExportForm_Load(object sender, EventArgs e)
        {
            // Binding to the controller's model replaces the type-only source set by the designer,
            // so the controls show the model's values.
            bindingSource.DataSource = _Controller.Model;
            // The table list's DataMember is named again: Mono drops it when the list initializes before
            // its parent source has any items.
            ((BindingSource)tableComboBox.DataSource).DataMember = "Tables";

            // When the model names no table, the first one in the list is selected.
            if (tableComboBox.SelectedIndex < 0)
            {
                tableComboBox.SelectedIndex = 0;
            }
        }

        private void xmlRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableExportButton();
        }

        private void tableComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableExportButton();
        }

        private void destTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableExportButton();
        }

        private void separatorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            EnableExportButton();
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The model raises no change notifications, so ResetBindings makes the text box
                // reread ExportPath.
                _Controller.Model.ExportPath = saveFileDialog.FileName;
                bindingSource.ResetBindings(false);
            }
        }

        private void exportButton_Click(object sender, EventArgs e)
        {
            // Format and separator are not bound, so they are copied here. This runs before
            // ShowDialog returns OK, because the form closes only after the click is handled.
            _Controller.Model.AsXml = xmlRadioButton.Checked;
            _Controller.Model.Separator = Separator;
        }

        private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A is handled here to select all the filter text; every other key is left
            // unhandled.
            e.Handled = true;
            switch (e.KeyData)
            {
            case Keys.Control | Keys.A:
                filterTextBox.SelectAll();
                break;

            default:
                e.Handled = false;
                break;
            }

        }
    }
}
