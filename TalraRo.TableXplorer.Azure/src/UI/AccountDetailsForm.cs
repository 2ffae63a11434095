/*
 * Dialog for entering or editing how to reach a storage account, either by account name and key or
 * by a shared access URI. Load copies the controller's model into the controls, and the text and
 * radio handlers keep the OK button's enabled state, the error icons and the model's two mode
 * flags in step with the user's input. OK validates the chosen credentials and stops at the first
 * problem with an error icon. Only when every check passes does it write the controls back into
 * the same model and close with DialogResult.OK, so the caller reads the result from
 * Controller.Model.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal partial class AccountDetailsForm : DpiAwareForm
    {
        /// <summary>
        /// Built once in the constructor from the account passed in; its Model is both the source
        /// for Load and the target written by OK and the radio handlers.
        /// </summary>
        public AccountDetailsController Controller { get; private set; }

        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            // The radio handlers read Controller.Model, but InitializeComponent sets the initial
            // radio state before attaching them, so creating the controller afterwards does not
            // trip them.
            this.InitializeComponent();

            this.Font = SystemFonts.DialogFont;

            this.Controller = new AccountDetailsController(accountInfo);
        }

        private void EnableOkButton()
        {
            // && binds tighter than ||, so either mode can enable OK on its own, for example a
            // checked shared access radio with a URI of "  x " is enough even when both name and
            // key are blank; whitespace-only text counts as empty.
            this.okButton.Enabled = this.accNameKeyRadioButton.Checked && this.accNameTextBox.Text.Trim().Length > 0 && this.accKeyTextBox.Text.Trim().Length > 0 || 
                                    this.sharedAccessUriRadioButton.Checked && this.sharedAccessUriTextBox.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Setting the Text properties below raises the TextChanged handlers, which also refresh
        /// the OK button, so no explicit call is needed here.
        /// </summary>
        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            var model = this.Controller.Model;

            if (model.UseAccountNameAndKey)
            {
                this.accNameKeyRadioButton.Checked = true;
                this.accNameTextBox.Text = model.AccountName;
                this.accKeyTextBox.Text = model.AccountKey;
                this.useHttpsCheckBox.Checked = model.UseHttps;
                this.useSecondaryEndpointCheckBox.Checked = model.UseSecondaryEndpoint;
                
                // Maps the stored endpoint onto the combo's three entries: empty means index 0,
                // anything containing the China cloud suffix means 1, and any other non-empty
                // value falls to 2, matching the reverse mapping in okButton_Click.
                if (string.IsNullOrEmpty(model.Endpoint)) 
                    this.endpointComboBox.SelectedIndex = 0;
                else if (model.Endpoint.IndexOf("core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) >= 0)
                    this.endpointComboBox.SelectedIndex = 1;
                else 
                    this.endpointComboBox.SelectedIndex = 2;
            }
            else
            {
                // Checking this radio unchecks its sibling in the group box, and both
                // CheckedChanged handlers then rewrite the model's mode flags and enable or
                // disable the matching controls.
                this.sharedAccessUriRadioButton.Checked = true;
                this.sharedAccessUriTextBox.Text = model.SharedAccessUri;
            }

            this.displayNameTextBox.Text = model.DisplayName;
            this.groupNameComboBox.Text = model.GroupName;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (this.accNameKeyRadioButton.Checked)
            {
                // Key format is judged by the controller; on failure the icon stays until
                // accKeyTextBox_TextChanged clears it.
                if (!this.Controller.ValidateKey(this.accKeyTextBox.Text.Trim()))
                {
                    this.errorProvider.SetError(this.accKeyTextBox, Error.InvalidAccountKey);
                    return;
                }
            }
            else
            {
                Uri sharedAccessUri;

                try
                {
                    // A relative or malformed string throws UriFormatException here and is
                    // reported as an invalid SAS URI rather than escaping the handler.
                    sharedAccessUri = new Uri(this.sharedAccessUriTextBox.Text.Trim());
                }
                catch (UriFormatException)
                {
                    this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                if (string.IsNullOrEmpty(sharedAccessUri.Query))
                {
                    this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }
                // The host must contain ".table.", so a URI for another storage service is
                // rejected before its query is inspected.
                if (sharedAccessUri.Host.IndexOf(".table.", StringComparison.OrdinalIgnoreCase) < 0)
                {
                    this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                if (string.IsNullOrEmpty(sharedAccessUri.Query))
                {
                    this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasUri);
                    return;
                }

                // Query starts with '?', so splitting on both '?' and '&' yields bare "name=value"
                // pieces; "?sv=x&ss=t&sp=rl&srt=co&sig=y" gives "sv=x", "ss=t", "sp=rl", "srt=co",
                // "sig=y".
                var queryParams = sharedAccessUri.Query.Split(new[] { '?', '&' }, StringSplitOptions.RemoveEmptyEntries);

                // An "ss" parameter marks an account-level SAS, which must point at the account
                // root, cover the table service and allow list and read on containers and objects;
                // otherwise it is treated as a table-level SAS.
                var ssParameter = queryParams.FirstOrDefault(x => x.StartsWith("ss=", StringComparison.OrdinalIgnoreCase));
                if (ssParameter != null)
                {
                    if (!"/".Equals(sharedAccessUri.AbsolutePath, StringComparison.OrdinalIgnoreCase))
                    {
                        this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasPath);
                        return;
                    }

                    // The prefix "ss=" holds no 't', so any 't' found must come from the value.
                    if (!ssParameter.Contains('t'))
                    {
                        this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasService);
                        return;
                    }

                    const string spParam = "sp=";
                    var spParameter = queryParams.FirstOrDefault(x => x.StartsWith(spParam, StringComparison.OrdinalIgnoreCase));
                    // Neither letter occurs in the "sp=" prefix, so the whole piece can be
                    // searched; "sp=rl" passes, "sp=r" fails.
                    if (spParameter == null || !spParameter.Contains('l') || !spParameter.Contains('r'))
                    {
                        this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidAccSasPermissions);
                        return;
                    }

                    const string srtParam = "srt=";
                    var srtParameter = queryParams.FirstOrDefault(x => x.StartsWith(srtParam, StringComparison.OrdinalIgnoreCase));
                    // Searching from srtParam.Length skips the "srt=" prefix itself, so only the
                    // value's letters count; "srt=co" passes, "srt=s" fails.
                    if (srtParameter == null || srtParameter.IndexOf('c', srtParam.Length) < 0 || srtParameter.IndexOf('o', srtParam.Length) < 0)
                    {
                        this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasResourceType);
                        return;
                    }
                }
                else
                {
                    // A table-level SAS must name its table; without "tn" there is no resource to
                    // open.
                    var tnParameter = queryParams.FirstOrDefault(x => x.StartsWith("tn=", StringComparison.OrdinalIgnoreCase));
                    if (tnParameter == null)
                    {
                        this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasResource);
                        return;
                    }

                    var spParameter = queryParams.FirstOrDefault(x => x.StartsWith("sp=", StringComparison.OrdinalIgnoreCase));
                    // Without "sp" the permissions may come from a stored access policy named by
                    // "si", so either is accepted; when "sp" is present it must grant read.
                    if (spParameter == null)
                    {
                        var siParameter = queryParams.FirstOrDefault(x => x.StartsWith("si=", StringComparison.OrdinalIgnoreCase));
                        if (siParameter == null)
                        {
                            this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasPermissions);
                            return;
                        }
                    }
                    else
                    {
                        if (!spParameter.Contains('r'))
                        {
                            this.errorProvider.SetError(this.sharedAccessUriTextBox, Error.InvalidSasPermissions);
                            return;
                        }
                    }
                }
            }

            // Reached only after every check for the selected mode passed, so an error return
            // above leaves the model untouched.
            var accountModel = this.Controller.Model;

            if (this.accNameKeyRadioButton.Checked)
            {
                accountModel.UseAccountNameAndKey = true;
                accountModel.AccountName = this.accNameTextBox.Text.Trim();
                accountModel.AccountKey = this.accKeyTextBox.Text.Trim();
                accountModel.UseHttps = this.useHttpsCheckBox.Checked;
                accountModel.UseSecondaryEndpoint = this.useSecondaryEndpointCheckBox.Checked;
                
                // Writes back the endpoint that the Load mapping reads: index 0 stores null for
                // the default cloud, 1 and 2 store fixed host suffixes.
                switch (this.endpointComboBox.SelectedIndex)
                {
                    case 0:
                        accountModel.Endpoint = null;
                        break;
                    case 1:
                        accountModel.Endpoint = "core.chinacloudapi.cn";
                        break;
                    case 2:
                        accountModel.Endpoint = "core.usgovcloudapi.net";
                        break;
                }
            }
            else
            {
                accountModel.UseSharedAccessUri = true;
                accountModel.SharedAccessUri = this.sharedAccessUriTextBox.Text.Trim();
            }
            accountModel.DisplayName = this.displayNameTextBox.Text.Trim();
            accountModel.GroupName = this.groupNameComboBox.Text.Trim();
            
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // An account name ending in "-secondary" turns the secondary endpoint option off and
            // locks it; any other name unlocks it again.
            if (this.accNameTextBox.Text.Trim().EndsWith("-secondary", StringComparison.OrdinalIgnoreCase))
            {
                this.useSecondaryEndpointCheckBox.Checked = false;
                this.useSecondaryEndpointCheckBox.Enabled = false;
            }
            else
                this.useSecondaryEndpointCheckBox.Enabled = true;
            
            this.EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Clears the icon set by a failed key check as soon as the user edits the key.
            this.errorProvider.SetError(this.accKeyTextBox, null);
            this.EnableOkButton();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The designer gives this button DialogResult.Cancel, so closing here leaves the model
            // as last saved and the caller sees Cancel.
            this.Close();
        }

        private void sharedAccessUriRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // One assignment keeps three things equal: the radio state, the text box's enabled
            // state and the model's UseSharedAccessUri flag.
            this.sharedAccessUriTextBox.Enabled = this.Controller.Model.UseSharedAccessUri = this.sharedAccessUriRadioButton.Checked;
            this.EnableOkButton();
        }

        private void accNameKeyRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The chained assignment gives every name-and-key control and the model's
            // UseAccountNameAndKey flag the same value as this radio, so switching modes greys out
            // the unused inputs.
            this.accNameLabel.Enabled = this.accNameTextBox.Enabled = 
                this.accKeyLabel.Enabled = this.accKeyTextBox.Enabled = 
                this.useHttpsCheckBox.Enabled = 
                this.endpointComboBox.Enabled = this.useSecondaryEndpointCheckBox.Enabled = this.Controller.Model.UseAccountNameAndKey = this.accNameKeyRadioButton.Checked;
            this.EnableOkButton();
        }

        private void sharedAccessUriTextBox_TextChanged(object sender, EventArgs e)
        {
            // Clears any SAS error from an earlier OK attempt once the URI is edited.
            this.errorProvider.SetError(this.sharedAccessUriTextBox, null);
            this.EnableOkButton();
        }
    }
}
