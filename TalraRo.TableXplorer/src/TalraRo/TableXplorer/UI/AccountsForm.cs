using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// The account list: add (through the provider chosen), edit, remove and group accounts. The
    /// changes are made on copies (AccountsModel); OK hands them back in Model.Accounts.
    /// </summary>
    internal class AccountsForm : DpiAwareForm
    {
        private readonly ListBox m_list = new ListBox { Dock = DockStyle.Fill, Name = "accountsListBox", IntegralHeight = false };
        private readonly TextBox m_group = new TextBox { Width = 160, Name = "groupTextBox" };

        public AccountsForm(IList<StorageAccount> accounts)
        {
            Model = new AccountsModel();
            Model.SetAccounts(accounts);
            Text = "Accounts";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 320);
            MinimizeBox = false;
            ShowInTaskbar = false;

            var add = new Button { Text = "Add", Name = "addButton" };
            var edit = new Button { Text = "Edit", Name = "editButton" };
            var remove = new Button { Text = "Remove", Name = "removeButton" };
            var side = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 180 };
            side.Controls.AddRange(new Control[] { add, edit, remove, new Label { Text = "Group:", AutoSize = true }, m_group });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Name = "cancelButton" };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Name = "okButton" };
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            Controls.Add(m_list);
            Controls.Add(side);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;

            m_list.DataSource = Model.Accounts;
            m_list.Format += (sender, e) =>
            {
                var account = (StorageAccount)e.ListItem;
                e.Value = string.IsNullOrEmpty(account.GroupName) ? account.ToString() : string.Format("{0} [{1}]", account, account.GroupName);
            };
            m_list.SelectedIndexChanged += (sender, e) => m_group.Text = Selected == null ? string.Empty : Selected.GroupName;
            m_group.TextChanged += (sender, e) =>
            {
                if (Selected != null && Selected.GroupName != m_group.Text)
                {
                    Selected.AccountInfo.GroupName = m_group.Text;
                    Model.Accounts.ResetItem(m_list.SelectedIndex);
                }
            };
            add.Click += (sender, e) =>
            {
                var menu = new ContextMenuStrip();
                foreach (var manager in IoC.ResolveAll<IStorageAccountManager>())
                {
                    var accountManager = manager;
                    menu.Items.Add(accountManager.DisplayName, null, (s, a) => Add(accountManager.ShowProperties(this, null)));
                }
                menu.Show(add, new Point(0, add.Height));
            };
            edit.Click += (sender, e) => Edit();
            m_list.DoubleClick += (sender, e) => Edit();
            remove.Click += (sender, e) =>
            {
                if (Selected != null)
                {
                    Model.Accounts.Remove(Selected);
                }
            };
        }

        public AccountsModel Model { get; private set; }

        private StorageAccount Selected
        {
            get { return m_list.SelectedItem as StorageAccount; }
        }

        /// <summary>
        /// Adds the new account unless one equal to it is already listed.
        /// </summary>
        public bool Add(StorageAccount account)
        {
            if (account == null)
            {
                return false;
            }
            if (Model.Accounts.Contains(account))
            {
                TaskDialogMessageBox.Show(this, Resources.AccountAlreadyExists, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            Model.Accounts.Add(account);
            m_list.SelectedItem = account;
            return true;
        }

        private void Edit()
        {
            var account = Selected;
            var manager = account == null ? null : IoC.Resolve<IStorageAccountManager>(account.Type);
            if (manager == null)
            {
                return;
            }
            var changed = manager.ShowProperties(this, account);
            if (changed == null)
            {
                return;
            }
            if (Model.Accounts.Any(x => !ReferenceEquals(x, account) && x.Equals(changed)))
            {
                TaskDialogMessageBox.Show(this, Resources.AccountAlreadyExists, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            Model.Accounts[Model.Accounts.IndexOf(account)] = changed;
        }
    }
}
