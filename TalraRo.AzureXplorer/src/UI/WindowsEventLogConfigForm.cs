/*
 * Dialog for entering one Windows event log name, with its data held in a
 * WindowsEventLogConfigController. The text box is data bound to the controller's model once the
 * form loads, and OK stays disabled while the text is blank.
 */
using System;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class WindowsEventLogConfigForm : Form
    {
        public WindowsEventLogConfigController Controller { get; private set; }

        public WindowsEventLogConfigForm()
        {
            InitializeComponent();

            this.Controller = new WindowsEventLogConfigController();
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        private void EnableOkButton()
        {
            this.okButton.Enabled = this.textBox.Text.Trim().Length > 0;
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }

        private void WindowsEventLogConfigForm_Load(object sender, EventArgs e)
        {
            // The binding source is typed to the model class at design time and is given the
            // controller's actual model instance here.
            this.bindingSource.DataSource = this.Controller.Model;
        }
    }
}
