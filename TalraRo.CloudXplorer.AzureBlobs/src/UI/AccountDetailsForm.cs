/*
 * Dialog for entering Azure Blob account details, either as an account name and key or as a shared
 * access signature URI, plus display name, group, domain and a read-only flag. All state lives in
 * Controller.Model. Load copies the model into the controls, and the two radio handlers keep
 * control enablement and the model's mode flags in step. okButton_Click validates the input,
 * writes it back to the model and closes with DialogResult.OK. Text-change handlers clear error
 * icons and recompute the OK button, and a validation failure sets an ErrorProvider message on the
 * offending box and leaves the dialog open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class AccountDetailsForm : Form
    {
        public AccountDetailsController Controller { get; private set; }

        /// <summary>
        /// InitializeComponent must run first so the controls exist before anything touches them;
        /// the controller built here supplies the Model that Load reads and okButton_Click writes.
        /// </summary>
        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new AccountDetailsController(accountInfo);
        }

        void EnableOkButton()
        {
            // Name/key mode needs both the name and the key non-blank, and SAS mode needs a
            // non-blank URI; whitespace-only text counts as empty, matching the Trim applied when
            // saving.
            okButton.Enabled =
                (accNameKeyRadioButton.Checked && accNameTextBox.Text.Trim().Length > 0 && accKeyTextBox.Text.Trim().Length > 0) ||
                (sharedAccessUriRadioButton.Checked && sharedAccessUriTextBox.Text.Trim().Length > 0);
        }

        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            AccountDetailsModel model = Controller.Model;

            // In SAS mode, checking the SAS radio raises both radios' CheckedChanged handlers,
            // which disable the name/key controls and set the model's mode flags; assigning the
            // text boxes then raises TextChanged, which refreshes the OK button.
            if (model.UseAccountNameAndKey)
            {
                accNameKeyRadioButton.Checked = true;

                accNameTextBox.Text = model.AccountName;
                accKeyTextBox.Text = model.AccountKey;
                useHttpsCheckBox.Checked = model.UseHttps;
                useSecondaryEndpointCheckBox.Checked = model.UseSecondaryEndpoint;
                // Maps the stored endpoint suffix to a list index: null or empty gives 0, a value
                // containing core.chinacloudapi.cn gives 1, one containing core.cloudapi.de gives
                // 2, and any other value gives 3; okButton_Click applies the reverse mapping.
                endpointComboBox.SelectedIndex = string.IsNullOrEmpty(model.Endpoint) ? 0
                    : model.Endpoint.IndexOf("core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) >= 0
                        ? 1 : model.Endpoint.IndexOf("core.cloudapi.de", StringComparison.OrdinalIgnoreCase) >= 0
                        ? 2 : 3;
            }
            else
            {
                sharedAccessUriRadioButton.Checked = true;

                sharedAccessUriTextBox.Text = model.SharedAccessUri;
            }

            domainTextBox.Text = model.DomainName;
            displayNameTextBox.Text = model.DisplayName;
            groupNameComboBox.Text = model.GroupName;
            readOnlyCheckBox.Checked = model.IsReadOnly;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (accNameKeyRadioButton.Checked)
            {
                // Key checking is left to Controller.ValidateKey on the trimmed text; on failure
                // the error icon is set and the method returns, so nothing is saved and the dialog
                // stays open.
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
                    // Text that is not a valid absolute URI, including an empty string, throws
                    // UriFormatException here and is reported as an invalid SAS URI.
                    uri = new Uri(sharedAccessUriTextBox.Text.Trim());
                }
                catch (UriFormatException)
                {
                    errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                // The host must contain .blob., so a URI for any other storage service is
                // rejected.
                if (uri.Host.IndexOf(".blob.", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                if (string.IsNullOrEmpty(uri.Query))
                {
                    errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                // Query keeps its leading '?', so splitting on both '?' and '&' yields bare
                // name=value pairs; for example ?ss=b&srt=sco&sp=rl gives ss=b, srt=sco and sp=rl.
                var queries = uri.Query.Split(new[] {'?', '&'}, StringSplitOptions.RemoveEmptyEntries);

                var sasInfo = queries.FirstOrDefault(x => x.StartsWith("ss=", StringComparison.OrdinalIgnoreCase));

                // An ss= pair marks an account SAS: its path must be exactly / and its ss value
                // must include b.
                if (sasInfo != null)
                {
                    // SAS for Account
                    if (!"/".Equals(uri.AbsolutePath, StringComparison.OrdinalIgnoreCase))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPath);
                        return;
                    }

                    if (!sasInfo.Contains('b'))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasService);
                        return;
                    }

                    var perms = queries.FirstOrDefault(x => x.StartsWith("sp=", StringComparison.OrdinalIgnoreCase));

                    // The Contains check runs over the whole pair, prefix included, which still
                    // tests only the value because sp= has no l in it.
                    if (perms is null || !perms.Contains('l'))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPermissions);
                        return;
                    }

                    var ssr = queries.FirstOrDefault(x => x.StartsWith("srt=", StringComparison.OrdinalIgnoreCase));

                    // The search starts after srt= because the prefix itself contains an s; srt=c
                    // alone therefore fails, while srt=sco passes because it has both s and c.
                    if (ssr is null || ssr.IndexOf('s', "srt=".Length) < 0 || ssr.IndexOf('c', "srt=".Length) < 0)
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasResourceType);
                        return;
                    }
                }
                else
                {
                    // SAS for container
                    if (!queries.Any(x => "sr=c".Equals(x, StringComparison.OrdinalIgnoreCase)))
                    {
                        errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasResource);
                        return;
                    }

                    // A container SAS must include the exact pair sr=c, ignoring case. Without any
                    // sp= pair it is accepted only when an si= pair is present; with sp= the value
                    // must contain l.
                    var permission = queries.FirstOrDefault(x => x.StartsWith("sp=", StringComparison.OrdinalIgnoreCase));

                    if (permission is null)
                    {
                        var identifier = queries.FirstOrDefault(x => x.StartsWith("si=", StringComparison.OrdinalIgnoreCase));

                        if (identifier is null)
                        {
                            errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPermissions);
                            return;
                        }
                    }
                    else
                        if (!permission.Contains('l'))
                        {
                            errorProvider.SetError(sharedAccessUriTextBox, Error.InvalidSasPermissions);
                            return;
                        }

                }
            }

            // Save
            var model = Controller.Model;

            // Reached only after validation passes; each mode writes only its own fields, so the
            // inactive mode's fields in the model are not overwritten.
            if (accNameKeyRadioButton.Checked)
            {
                model.UseAccountNameAndKey = true;

                model.AccountName = accNameTextBox.Text.Trim();
                model.AccountKey = accKeyTextBox.Text.Trim();
                model.UseHttps = useHttpsCheckBox.Checked;
                model.UseSecondaryEndpoint = useSecondaryEndpointCheckBox.Checked;
                // Index 0 stores null and 1 to 3 store fixed suffixes, the inverse of the mapping
                // in Load; with no selection (-1) no case matches and Endpoint keeps its earlier
                // value.
                switch (endpointComboBox.SelectedIndex)
                {
                    case 0:
                        model.Endpoint = null;
                        break;
                    case 1:
                        // China
                        model.Endpoint = "core.chinacloudapi.cn";
                        break;
                    case 2:
                        // Germany
                        model.Endpoint = "core.cloudapi.de";
                        break;
                    case 3:
                        // Gov
                        model.Endpoint = "core.usgovcloudapi.net";
                        break;
                }
            }
            else
            {
                model.UseSharedAccessUri = true;

                model.SharedAccessUri = sharedAccessUriTextBox.Text.Trim();
            }

            // These shared fields are saved in both modes; ToStorageAccountInfo later turns empty
            // strings into null.
            model.DomainName = domainTextBox.Text.Trim();
            model.DisplayName = displayNameTextBox.Text.Trim();
            model.GroupName = groupNameComboBox.Text.Trim();
            model.IsReadOnly = readOnlyCheckBox.Checked;

            // Setting DialogResult to OK is what lets the caller tell a saved dialog from a
            // cancelled one.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // A name ending in -secondary unticks and locks the secondary endpoint option; any
            // other name unlocks it again.
            if (accNameTextBox.Text.Trim().EndsWith("-secondary",StringComparison.OrdinalIgnoreCase))
            {
                // untick secondary endpoint and disable
                useSecondaryEndpointCheckBox.Checked = false;
                useSecondaryEndpointCheckBox.Enabled=false;
            }
            else
            {
                useSecondaryEndpointCheckBox.Enabled = true;
            }
            
            EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit clears a stale invalid-key icon left by an earlier OK click.
            errorProvider.SetError(accKeyTextBox, null);
            EnableOkButton();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void sharedAccessUriRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Chained assignment: the radio's state becomes both the text box's Enabled value and
            // the model's UseSharedAccessUri flag.
            sharedAccessUriTextBox.Enabled = Controller.Model.UseSharedAccessUri = sharedAccessUriRadioButton.Checked;

            EnableOkButton();
        }

        private void accNameKeyRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Switching modes fires this handler and the SAS one, so the name/key controls follow
            // this radio and each model mode flag mirrors its own radio.
            accNameLabel.Enabled = accNameTextBox.Enabled =
            accKeyLabel.Enabled = accKeyTextBox.Enabled =
            endpointComboBox.Enabled =
            useHttpsCheckBox.Enabled =
            useSecondaryEndpointCheckBox.Enabled =
            Controller.Model.UseAccountNameAndKey = accNameKeyRadioButton.Checked;

            EnableOkButton();
        }

        private void sharedAccessUriTextBox_TextChanged(object sender, EventArgs e)
        {
            errorProvider.SetError(sharedAccessUriTextBox, null);

            EnableOkButton();
        }

    }
}
