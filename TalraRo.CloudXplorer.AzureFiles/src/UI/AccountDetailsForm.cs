/*
 * Lets the user edit how one Azure Files storage account connects, either with an account name and
 * key or with a shared access signature URI. Load copies the controller's model into the controls.
 * The radio and text handlers then keep enabled states, the model's two mode flags and the OK
 * button in step with the inputs. The OK handler checks the chosen mode, writes that mode's fields
 * and the shared fields back into the model, and closes with DialogResult.OK. Callers read the
 * result through Controller.Model.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class AccountDetailsForm : Form
    {
        /// <summary>
        /// Load, the OK handler and the radio handlers all read this property. The constructor sets
        /// it right after the controls are built.
        /// </summary>
        public AccountDetailsController Controller { get; private set; }

        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new AccountDetailsController(accountInfo);
        }

        /// <summary>
        /// OK is usable only when the selected mode's required inputs are non-blank after trimming:
        /// name and key for key mode, or the URI for SAS mode. Every text and radio change handler
        /// calls this method.
        /// </summary>
        private void EnableOkButton()
        {
            okButton.Enabled = (accNameKeyRadioButton.Checked &&
                accNameTextBox.Text.Trim().Length > 0 &&
                accKeyTextBox.Text.Trim().Length > 0) ||
                (sharedAccessUriRadioButton.Checked &&
                 sharedAccessUriTextBox.Text.Trim().Length > 0);
        }

        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            AccountDetailsModel accountModel = Controller.Model;

            // Setting a radio button's Checked here raises its CheckedChanged handler. That
            // handler enables the matching controls and sets the mode flag in the model.
            if (accountModel.UseAccountNameAndKey)
            {
                accNameKeyRadioButton.Checked = true;
                accNameTextBox.Text = accountModel.AccountName;
                accKeyTextBox.Text = accountModel.AccountKey;
                useHttpsCheckBox.Checked = accountModel.UseHttps;
                useSecondaryEndpointCheckBox.Checked = accountModel.UseSecondaryEndpoint;
                // Maps the stored endpoint suffix to a list index. Empty gives 0, a match on the
                // first suffix gives 1, a match on the second gives 2, and any other non-empty
                // value gives 3. For example, "core.cloudapi.de" gives 2. The OK handler maps
                // these indexes back to suffixes.
                endpointComboBox.SelectedIndex = string.IsNullOrEmpty(accountModel.Endpoint) ? 0 :
                    accountModel.Endpoint.IndexOf("core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) >= 0 ? 1 :
                    accountModel.Endpoint.IndexOf("core.cloudapi.de", StringComparison.OrdinalIgnoreCase) >= 0 ? 2 : 3;
            }
            else
            {
                sharedAccessUriRadioButton.Checked = true;
                sharedAccessUriTextBox.Text = accountModel.SharedAccessUri;
            }

            domainTextBox.Text = accountModel.DomainName;
            displayNameTextBox.Text = accountModel.DisplayName;
            groupNameComboBox.Text = accountModel.GroupName;
            readOnlyCheckBox.Checked = accountModel.IsReadOnly;
        }

        /// <summary>
        /// Checks the chosen mode and returns at the first failure, which leaves the error icon on
        /// the offending box and the dialog open. The model is written only after every check
        /// passes.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            AccountDetailsModel accountModel;

            if (accNameKeyRadioButton.Checked)
            {
                // Only the key is checked here. The name only has to be non-blank, which
                // EnableOkButton already enforces.
                if (!Controller.ValidateKey(accKeyTextBox.Text.Trim()))
                {
                    errorProvider.SetError(accKeyTextBox, Error.InvalidAccountKey);
                    return;
                }
            }
            else
            {
                Uri uri;
                try
                {
                    // An unparsable or relative string throws UriFormatException and is reported
                    // as an invalid SAS URI.
                    uri = new Uri(sharedAccessUriTextBox.Text.Trim());
                }
                catch (UriFormatException)
                {
                    errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                // The host must contain ".file.", so a signature for another storage service is
                // refused.
                if (uri.Host.IndexOf(".file.", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                if (string.IsNullOrEmpty(uri.Query))
                {
                    errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                // Query keeps its leading '?', so splitting on both '?' and '&' gives the bare
                // name=value pairs. For "?sv=x&ss=bf&sp=rl&srt=sco" that is sv=x, ss=bf, sp=rl and
                // srt=sco.
                var parts = uri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);

                string ss = parts.FirstOrDefault(x => x.StartsWith("ss=", StringComparison.OrdinalIgnoreCase));
                // An ss= parameter marks an account SAS. Without one, the URI is checked as a
                // service SAS instead.
                if (ss != null)
                {
                    // Account SAS: this one must specify the f (file) service and have a path of /
                    if (!"/".Equals(uri.AbsolutePath, StringComparison.OrdinalIgnoreCase))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPath);
                        return;
                    }

                    // Searching the whole pair is enough because the prefix "ss=" contains no 'f'.
                    if (!ss.Contains('f'))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasService);
                        return;
                    }

                    string sp = parts.FirstOrDefault(x => x.StartsWith("sp=", StringComparison.OrdinalIgnoreCase));
                    // List permission ('l') is required. The "sp=" prefix contains no 'l', so any
                    // match must come from the value.
                    if (sp == null || !sp.Contains('l'))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPermissions);
                        return;
                    }

                    string srt = parts.FirstOrDefault(x => x.StartsWith("srt=", StringComparison.OrdinalIgnoreCase));
                    // The search starts after "srt=" because that prefix itself contains an 's'.
                    // Both the service (s) and container (c) resource types must be present, so
                    // "srt=sco" passes and "srt=o" fails.
                    if (srt == null || srt.IndexOf('s', "srt=".Length) < 0 || srt.IndexOf('c', "srt=".Length) < 0)
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasResourceType);
                        return;
                    }
                }
                else
                {
                    // Service SAS: this one must specify a resource of s, but no service argument
                    if (!parts.Any(x => "sr=s".Equals(x, StringComparison.OrdinalIgnoreCase)))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasResource);
                        return;
                    }

                    // If there is no sp=, the permissions can come from a stored access policy
                    // named by si=, so the presence of si= alone is accepted.
                    string sp = parts.FirstOrDefault(x => x.StartsWith("sp=", StringComparison.OrdinalIgnoreCase));

                    if (sp != null)
                    {
                        if (!sp.Contains('l'))
                        {
                            errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPermissions);
                            return;
                        }
                    }
                    else
                    {
                        string si = parts.FirstOrDefault(x => x.StartsWith("si=", StringComparison.OrdinalIgnoreCase));
                        if (si == null)
                        {
                            errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPermissions);
                            return;
                        }
                    }
                }
            }

            // Only the selected mode's fields are written; the other mode's fields keep their
            // earlier values. The radio handlers have already set both mode flags.
            accountModel = Controller.Model;
            if (accNameKeyRadioButton.Checked)
            {
                accountModel.UseAccountNameAndKey = true;
                accountModel.AccountName = accNameTextBox.Text.Trim();
                accountModel.AccountKey = accKeyTextBox.Text.Trim();
                accountModel.UseHttps = useHttpsCheckBox.Checked;
                accountModel.UseSecondaryEndpoint = useSecondaryEndpointCheckBox.Checked;

                // Reverses the load mapping. Indexes 1 to 3 store their suffix, and index 0 or no
                // selection (-1) stores null.
                switch (endpointComboBox.SelectedIndex)
                {
                    case 1:
                        accountModel.Endpoint = "core.chinacloudapi.cn";
                        break;
                    case 2:
                        accountModel.Endpoint = "core.cloudapi.de";
                        break;
                    case 3:
                        accountModel.Endpoint = "core.usgovcloudapi.net";
                        break;
                    default:
                        accountModel.Endpoint = null;
                        break;
                }
            }
            else
            {
                // UseAccountNameAndKey is not reset here, because the key-mode radio handler
                // already cleared it when the SAS radio button was chosen.
                accountModel.UseSharedAccessUri = true;
                accountModel.SharedAccessUri = sharedAccessUriTextBox.Text.Trim();
            }

            // These shared fields are saved in both modes. Blank entries are stored as empty
            // strings, and the model's ToStorageAccountInfo turns them into null.
            accountModel.DomainName = domainTextBox.Text.Trim();
            accountModel.DisplayName = displayNameTextBox.Text.Trim();
            accountModel.GroupName = groupNameComboBox.Text.Trim();
            accountModel.IsReadOnly = readOnlyCheckBox.Checked;

            // Setting DialogResult before Close lets the caller tell a saved edit from a cancel.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // A name ending in "-secondary" causes the secondary-endpoint checkbox to be cleared
            // and locked. Any other name unlocks it again.
            if (accNameTextBox.Text.Trim().EndsWith("-secondary", StringComparison.OrdinalIgnoreCase))
            {
                useSecondaryEndpointCheckBox.Checked = false;
                useSecondaryEndpointCheckBox.Enabled = false;
            }
            else
            {
                useSecondaryEndpointCheckBox.Enabled = true;
            }

            EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit clears the invalid-key error that the OK handler may have set.
            errorProvider.SetError(accKeyTextBox, null);
            EnableOkButton();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel, so the dialog reports Cancel.
            Close();
        }

        private void sharedAccessUriRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment enables the URI box and records the mode flag in one step.
            // Both radio buttons sit in the same group box and are mutually exclusive, so this
            // handler and the key-mode handler both fire on each switch. That keeps
            // UseSharedAccessUri and UseAccountNameAndKey opposite.
            sharedAccessUriTextBox.Enabled = Controller.Model.UseSharedAccessUri = sharedAccessUriRadioButton.Checked;
            EnableOkButton();
        }

        private void accNameKeyRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // One chained assignment enables or disables every key-mode control to match the radio
            // button and stores the same value as UseAccountNameAndKey.
            accNameLabel.Enabled = accNameTextBox.Enabled = accKeyLabel.Enabled = accKeyTextBox.Enabled =
                useHttpsCheckBox.Enabled = useSecondaryEndpointCheckBox.Enabled = Controller.Model.UseAccountNameAndKey = accNameKeyRadioButton.Checked;
            EnableOkButton();
        }

        private void sharedAccessUriTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit clears the SAS error that the OK handler may have set.
            errorProvider.SetError(sharedAccessUriTextBox, null);
            EnableOkButton();
        }
    }
}
