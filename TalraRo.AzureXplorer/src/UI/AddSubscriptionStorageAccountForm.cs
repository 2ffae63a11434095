using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Creates a storage account in the subscription, placed by region or by affinity group.
    /// </summary>
    internal class AddSubscriptionStorageAccountForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox();
        private readonly TextBox descriptionTextBox = new TextBox();
        private readonly ComboBox regionComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox affinityGroupComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { Enabled = false };
        private readonly Button cancelButton = new Button();

        public AddSubscriptionStorageAccountController Controller { get; private set; }

        public AddSubscriptionStorageAccountForm(ISubscriptionProperties subscription)
        {
            Controller = new AddSubscriptionStorageAccountController(subscription);
            var table = DialogLayout.Begin(this, "Create Storage Account", okButton, cancelButton);
            DialogLayout.Row(table, "Name:", nameTextBox);
            DialogLayout.Row(table, "Description:", descriptionTextBox);
            DialogLayout.Row(table, "Region:", regionComboBox);
            DialogLayout.Row(table, "Affinity group:", affinityGroupComboBox);
            regionComboBox.DisplayMember = "Name";
            affinityGroupComboBox.DisplayMember = "Name";
            nameTextBox.TextChanged += (sender, e) => EnableOkButton();
            regionComboBox.SelectedIndexChanged += (sender, e) => EnableOkButton();
            affinityGroupComboBox.SelectedIndexChanged += (sender, e) => EnableOkButton();

            Load += (sender, e) =>
            {
                Controller.LoadLocations(exc => Bind(regionComboBox, exc, Controller.Model.Locations));
                Controller.LoadAffinityGroups(exc => Bind(affinityGroupComboBox, exc, Controller.Model.AffinityGroups));
            };
            okButton.Click += (sender, e) =>
            {
                var model = Controller.Model;
                model.AccountName = nameTextBox.Text.Trim();
                model.AccountDescription = descriptionTextBox.Text.Trim();
                model.SelectedLocation = regionComboBox.SelectedItem as Location;
                model.SelectedAffinityGroup = model.SelectedLocation == null ? affinityGroupComboBox.SelectedItem as AffinityGroup : null;
                okButton.Enabled = false;
                Cursor = Cursors.WaitCursor;
                Controller.CreateStorageAccount(exc =>
                {
                    if (IsDisposed)
                        return;
                    Cursor = Cursors.Default;
                    EnableOkButton();
                    if (exc == null)
                    {
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        VsMessageBox.Show((exc.InnerException ?? exc).Message, icon: MessageBoxIcon.Stop);
                    }
                });
            };
        }

        private void Bind(ComboBox comboBox, System.Exception exc, object items)
        {
            if (IsDisposed)
                return;
            if (exc != null)
            {
                VsMessageBox.Show((exc.InnerException ?? exc).Message, icon: MessageBoxIcon.Stop);
                return;
            }
            comboBox.DataSource = items;
            comboBox.SelectedIndex = -1;
        }

        private void EnableOkButton()
        {
            okButton.Enabled = nameTextBox.Text.Trim().Length > 0 &&
                (regionComboBox.SelectedIndex >= 0 || affinityGroupComboBox.SelectedIndex >= 0);
        }
    }
}
