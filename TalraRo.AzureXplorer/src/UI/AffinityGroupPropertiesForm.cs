/*
 * Read-only dialog that shows an affinity group's general fields through a binding source and
 * lists its hosted services and storage accounts in two ListView groups. The controller is created
 * in the constructor. On load, the title and bindings are set from the group already held, then
 * the controller fetches the extra properties. The list is filled when they arrive, unless the
 * form has been disposed or an error occurred.
 */
using System;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class AffinityGroupPropertiesForm : System.Windows.Forms.Form
    {
        public AffinityGroupPropertiesController Controller { get; private set; }

        public AffinityGroupPropertiesForm(AffinityGroup affinityGroup)
        {
            this.InitializeComponent();
            
            this.Controller = new AffinityGroupPropertiesController(affinityGroup);

            // Use VS's shell font for better compatibility with other VSIP forms
            this.Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;

            // Make the ListView look like Windows Explorer
            Utils.SetExplorerTheme(this.servicesListView);
        }

        private void AddListViewItem(string text, System.Windows.Forms.ListViewGroup @group)
        {
            this.servicesListView.Items.Add(new System.Windows.Forms.ListViewItem()
            {
                Text = text,
                Group = @group,
            });
        }

        private void BindHostedServices(AffinityGroupProperties props)
        {
            // Group 0 is the first of the two groups the designer adds. A null or empty list still
            // gets one Resources.None row, so the group is never left blank.
            var group = this.servicesListView.Groups[0];
            
            if (props.HostedServices != null && props.HostedServices.Count > 0)
            {
                foreach (var service in props.HostedServices)
                {
                    this.AddListViewItem(service.Name, @group);
                }
            }
            else
            {
                this.AddListViewItem(Resources.None, @group);
            }
        }

        private void BindStorageAccounts(AffinityGroupProperties props)
        {
            // Group 1, the second designer group, holds storage accounts with the same None
            // placeholder.
            var group = this.servicesListView.Groups[1];

            if (props.StorageAccounts != null && props.StorageAccounts.Count > 0)
            {
                foreach (var storage in props.StorageAccounts)
                {
                    this.AddListViewItem(storage.Name, @group);
                }
            }
            else
            {
                this.AddListViewItem(Resources.None, @group);
            }
        }

        private void AffinityGroupPropertiesForm_Load(object sender, System.EventArgs e)
        {
            // The designer's title text serves as the format string. The group's Label fills it,
            // or its Name when Label is null.
            this.Text = string.Format(
                System.Globalization.CultureInfo.CurrentCulture,
                this.Text,
                this.Controller.Model.AffinityGroup.Label ?? this.Controller.Model.AffinityGroup.Name);

            this.bindingSource.DataSource = this.Controller.Model.AffinityGroup;

            this.Controller.GetAffinityGroupProperties(exc =>
            {
                if (this.IsDisposed)
                {
                    return;
                }

                // On error nothing is shown and the list stays empty.
                if (exc == null)
                {
                    this.BindHostedServices(this.Controller.Model.Properties);
                    this.BindStorageAccounts(this.Controller.Model.Properties);
                }
            });
        }
    }
}
