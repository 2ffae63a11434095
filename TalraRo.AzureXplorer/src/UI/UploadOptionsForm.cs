/*
 * Dialog for upload options whose controls bind to the model of a controller created with the
 * form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class UploadOptionsForm : Form
    {
        public UploadOptionsController Controller { get; private set; }

        public UploadOptionsForm()
        {
            InitializeComponent();
            // Falls back to the system icon-title font when the shell returns no font.
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

            Controller = new UploadOptionsController();
        }

        private void UploadOptionsForm_Load(object sender, EventArgs e)
        {
            // The binding source was typed to UploadOptionsModel in the designer. Here it gets the
            // controller's actual model instance, which already exists because the constructor
            // created the controller.
            bindingSource.DataSource = Controller.Model;
        }
    }
}
