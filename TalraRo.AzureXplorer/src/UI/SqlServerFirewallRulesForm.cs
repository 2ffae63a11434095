/*
 * Lets the user view, add, edit and delete a SQL Azure server's firewall rules and then save them
 * all in one step. On load, the form attaches a ListChanged handler that mirrors the controller
 * model's FirewallRules into the list view, then starts an asynchronous load. The form never adds
 * or removes rows itself, so rows change only through that handler, while the buttons call model
 * methods. OK sends the whole set through UpdateFirewallRules and closes the dialog only when that
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VSXtra;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.Net;

namespace TalraRo.AzureXplorer.UI
{
    partial class SqlServerFirewallRulesForm : Form
    {
        /// <summary>
        /// Set from the start of a load or save until its callback runs; only okButton_Click checks
        /// it, so a second save cannot start while one is pending.
        /// </summary>
        private bool IsBusy { get; set; }

        public SqlServerFirewallRulesController Controller { get; private set; }

        public SqlServerFirewallRulesForm(SqlAzureServer server)
        {
            InitializeComponent();
            Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
            this.Controller = new SqlServerFirewallRulesController(server);
        }

        /// <summary>
        /// Auto-detect rules show placeholder text in both address cells, because editing clears
        /// their addresses and calling ToString on a null address would throw. The name, start and
        /// end order matches the designer's three column headers.
        /// </summary>
        void AddListViewItem(SqlAzureFirewallRule rule)
        {
            var item = new ListViewItem(rule.Name) { Tag = rule };
            item.SubItems.AddRange(new string[] { 
                rule.AutoDetect ?  Resources.AutoDetect : rule.StartIpAddress.ToString(),
                rule.AutoDetect ?  Resources.AutoDetect : rule.EndIpAddress.ToString(),
            });
            this.listView.Items.Add(item);
        }

        private void SqlServerFirewallRulesForm_Load(object sender, EventArgs e)
        {
            // The caption loaded from resources is a format string, and the server name fills its
            // first format item.
            Text = string.Format(Text, Controller.Model.Server.Name);
            IsBusy = true;
            Cursor = Cursors.WaitCursor;

            // The handler is attached before the load starts so that the rules the load adds reach
            // the view. ItemAdded always appends a row, so the view keeps the same order only
            // while new rules go to the end of the list.
            Controller.Model.FirewallRules.ListChanged += new ListChangedEventHandler((ss, ee) =>
            {
                switch (ee.ListChangedType)
                {
                    case ListChangedType.ItemAdded:
                        var rule = Controller.Model.FirewallRules[ee.NewIndex];
                        AddListViewItem(rule);
                        break;

                    case ListChangedType.ItemDeleted:
                        this.listView.Items.RemoveAt(ee.NewIndex);
                        break;

                    case ListChangedType.Reset:
                        this.listView.BeginUpdate();
                        try
                        {
                            this.listView.Items.Clear();
                            foreach (SqlAzureFirewallRule r in Controller.Model.FirewallRules)
                                AddListViewItem(r);
                        }
                        finally
                        {
                            this.listView.EndUpdate();
                        }
                        break;

                    // Only the two address cells are refreshed, since editing in this form never
                    // changes a rule's name.
                    case ListChangedType.ItemChanged:
                        rule = Controller.Model.FirewallRules[ee.NewIndex];
                        this.listView.Items[ee.NewIndex].SubItems[1].Text = rule.AutoDetect ?  Resources.AutoDetect : rule.StartIpAddress.ToString();
                        this.listView.Items[ee.NewIndex].SubItems[2].Text = rule.AutoDetect ?  Resources.AutoDetect : rule.EndIpAddress.ToString();
                        break;
                }
            });

            Controller.LoadFirewallRules(exc =>
            {
                if (IsDisposed)
                    return;

                Cursor = Cursors.Default;
                IsBusy = false;
                if (exc != null)
                {
                    // Starts with the inner exception's message and replaces it with the service's
                    // extended error message when an AzureException carries one.
                    string message = (exc.InnerException ?? exc).Message;
                    if (exc is AzureException && ((AzureException)exc).ExtendedErrorInformation != null)
                        message = ((AzureException)exc).ExtendedErrorInformation.ErrorMessage;

                    VsMessageBox.Show(message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Edit and delete share one enabled state, and both need a selected row.
            deleteButton.Enabled = editButton.Enabled = this.listView.SelectedIndices.Count > 0;
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            // Passing null opens the editor with no rule. The name and addresses are trimmed
            // before use; auto-detect rules are built without addresses, and IPAddress.Parse
            // throws FormatException on text that is not an address.
            using (var ruleForm = new EditFirewallRuleForm(null))
            {
                if (ruleForm.ShowDialog() == DialogResult.OK)
                {
                    SqlAzureFirewallRule rule;

                    if (ruleForm.Controller.Model.AutoDetect)
                    {
                        rule = new SqlAzureFirewallRule(Controller.Model.Server, ruleForm.Controller.Model.Name.Trim())
                        {
                            AutoDetect = true
                        };
                    }
                    else
                    {
                        rule = new SqlAzureFirewallRule(
                            Controller.Model.Server,
                            ruleForm.Controller.Model.Name.Trim())
                        {
                            StartIpAddress = IPAddress.Parse(ruleForm.Controller.Model.StartIpAddress.Trim()),
                            EndIpAddress = IPAddress.Parse(ruleForm.Controller.Model.EndIpAddress.Trim())
                        };
                    }

                    Controller.Model.AddRule(rule);
                }
            }
        }

        private void editButton_Click(object sender, EventArgs e)
        {
            // SelectedIndices[0] throws when no row is selected. The range check guards against
            // the view and the model list having different lengths.
            var index = this.listView.SelectedIndices[0];
            if (index >= 0 && index < Controller.Model.FirewallRules.Count)
            {
                var rule = Controller.Model.FirewallRules[index];

                using (var ruleForm = new EditFirewallRuleForm(rule))
                {
                    if (ruleForm.ShowDialog() == DialogResult.OK)
                    {
                        // The rule object is changed in place and then passed to UpdateRule.
                        // Switching to auto-detect clears both addresses so that no old range
                        // stays attached to the rule.
                        if (ruleForm.Controller.Model.AutoDetect)
                        {
                            rule.AutoDetect = true;
                            rule.StartIpAddress = null;
                            rule.EndIpAddress = null;
                        }
                        else
                        {
                            rule.AutoDetect = false;
                            rule.StartIpAddress = IPAddress.Parse(ruleForm.Controller.Model.StartIpAddress.Trim());
                            rule.EndIpAddress = IPAddress.Parse(ruleForm.Controller.Model.EndIpAddress.Trim());
                        }

                        Controller.Model.UpdateRule(rule);
                    }
                }
            }
        }

        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (this.listView.SelectedIndices.Count > 0)
                Controller.Model.DeleteRule(this.listView.SelectedIndices[0]);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Ignores clicks while a load or save is still pending.
            if (IsBusy)
                return;

            IsBusy = true;
            Cursor = Cursors.WaitCursor;

            Controller.UpdateFirewallRules(exc =>
            {
                if (IsDisposed)
                    return;

                Cursor = Cursors.Default;
                IsBusy = false;

                if (exc == null)
                {
                    // The OK button has no DialogResult in the designer, so the dialog stays open
                    // during the save. Setting DialogResult here makes the caller's ShowDialog
                    // return OK.
                    this.DialogResult = DialogResult.OK;
                    Close();
                }
                else
                {
                    string message = (exc.InnerException ?? exc).Message;
                    if (exc is AzureException && ((AzureException)exc).ExtendedErrorInformation != null)
                        message = ((AzureException)exc).ExtendedErrorInformation.ErrorMessage;

                    VsMessageBox.Show(message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }
    }
}
