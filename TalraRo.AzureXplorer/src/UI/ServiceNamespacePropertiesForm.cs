/*
 * Shows a service namespace's properties in a property grid for editing and checks them when OK is
 * pressed. The grid's SelectedObject is bound to the ServiceNamespace of Controller.Model. That
 * model becomes the binding source's data when the form loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Azure;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
	[System.Reflection.Obfuscation(Feature = "renaming")]
	internal partial class ServiceNamespacePropertiesForm : Form
	{
		public ServiceNamespacePropertiesForm(IServiceNamespaceProperties properties)
		{
			InitializeComponent();

			this.Controller = new ServiceNamespacePropertiesController(properties);

			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
		}

		public ServiceNamespacePropertiesController Controller { get; private set; }

		private void ServiceNamespacePropertiesForm_Load(object sender, EventArgs e)
		{
			// Binding happens on load, so the grid shows the model built in the constructor.
			this.bindingSource.DataSource = this.Controller.Model;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The name must contain some text other than whitespace and is stored trimmed, e.g. "
			// ns " becomes "ns". The issuer name and secret only need to be non-empty, and either
			// failure keeps the dialog open.
			ServiceNamespaceProperties properties = (ServiceNamespaceProperties)this.Controller.Model.ServiceNamespace;

			if (string.IsNullOrWhiteSpace(properties.Name))
			{
				VsMessageBox.Show(Resources.InvalidServiceNamespace, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// The dialog stays open so the user can correct the input.
				DialogResult = DialogResult.None;
				return;
			}
			else
			{
				properties.Name = this.Controller.Model.ServiceNamespace.Name.Trim();
			}

			if (string.IsNullOrEmpty(properties.IssuerName) ||
				string.IsNullOrEmpty(properties.IssuerSecret))
			{
				VsMessageBox.Show(Resources.InvalidCredentials, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.None;
				return;
			}

			DialogResult = DialogResult.OK;
		}
	}
}
