/*
 * Dialog for choosing one shared access policy of a container from a checkbox list. A controller
 * owns a model whose AllPolicies binding list drives the list view through ListChanged: a reset
 * rebuilds every row, while add, change and delete mirror the list by index. On load the form
 * either fetches the policies from the service or forces a reset to draw the ones it was given.
 * Checking a row unchecks all the others, records that policy as the model's selection, and turns
 * on the OK button.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    partial class ContainerPolicyForm : Form
    {
        public ContainerPolicyController Controller { get; private set; }

        public ContainerPolicyForm(
            List<SharedAccessPolicy> policies,
            SharedAccessPolicy selectedPolicy,
            BlobService.Container container)
        {
            InitializeComponent();

            Controller = new ContainerPolicyController(policies, selectedPolicy, container);
            Font = SystemFonts.DialogFont;
            // The event's NewIndex is used for both the binding list and listView.Items, which
            // holds only while rows are added and removed solely through this handler.
            Controller.Model.AllPolicies.ListChanged += (sender, e) =>
            {
                var policyList = (BindingList<SharedAccessPolicy>)sender;
                switch (e.ListChangedType)
                {
                    case ListChangedType.Reset:
                        BindModel(Controller.Model);
                        break;
                    case ListChangedType.ItemAdded:
                        AddListViewItem(policyList[e.NewIndex]);
                        break;
                    case ListChangedType.ItemChanged:
                        ChangeListViewItem(e.NewIndex, policyList[e.NewIndex]);
                        break;
                    case ListChangedType.ItemDeleted:
                        listView.Items.RemoveAt(e.NewIndex);
                        break;
                }
            };
        }

        private void ChangeListViewItem(int index, SharedAccessPolicy policy)
        {
            ChangeListViewItem(listView.Items[index], policy);
        }

        private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy)
        {
            lv.Tag = policy;
            // A null start or expiry time leaves that cell's text untouched, so new rows show it
            // empty. Set times are shown in local time.
            lv.Text = policy.Id;

            if (policy.StartTime != null)
                lv.SubItems[1].Text = policy.StartTime.Value.ToLocalTime().ToString();
            if (policy.ExpiryTime != null)
                lv.SubItems[2].Text = policy.ExpiryTime.Value.ToLocalTime().ToString();
            lv.SubItems[3].Text = policy.Permissions.ToString();
        }

        private void BindModel(ContainerPolicyModel model)
        {
            listView.BeginUpdate();
            try
            {
                listView.Items.Clear();

                foreach (var policy in model.AllPolicies)
                    AddListViewItem(policy);

                // Rows equal to the model's SelectedPolicy are checked. Setting Checked raises
                // ItemChecked, which runs listView_ItemChecked.
                if (Controller.Model.SelectedPolicy != null)
                {
                    for (int i = 0; i < model.AllPolicies.Count; ++i)
                    {
                        if (Controller.Model.SelectedPolicy.Equals(model.AllPolicies[i]))
                            listView.Items[i].Checked = true;
                    }
                }
            }
            finally
            {
                listView.EndUpdate();
            }
        }

        private void AddListViewItem(SharedAccessPolicy policy)
        {
            // Four empty strings create the main text plus three subitems, so indices 1 to 3 exist
            // when ChangeListViewItem fills them.
            var lvitem = new ListViewItem(new[] { String.Empty, String.Empty, String.Empty, String.Empty });
            ChangeListViewItem(lvitem, policy);
            listView.Items.Add(lvitem);
        }

        private void EnableOkButton()
        {
            okButton.Enabled = (listView.Items.Count > 0 && listView.CheckedIndices.Count > 0);
        }

        private void ContainerPolicyForm_Load(object sender, EventArgs e)
        {
            // With no policies passed in, they are fetched from the service. Otherwise
            // ResetBindings raises a Reset, so BindModel draws the given list.
            if (Controller.Model.AllPolicies.Count == 0)
                refreshButton_Click(sender, e);
            else
                Controller.Model.AllPolicies.ResetBindings();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            okButton.Enabled = false;
            refreshButton.Enabled = false;
            // Clear raises a Reset, which empties the list view through BindModel before loading
            // begins.
            Controller.Model.AllPolicies.Clear();
            Cursor = Cursors.WaitCursor;
            Controller.LoadPolicies(exc =>
            {
                // The callback may arrive after the dialog has closed; returning here avoids
                // touching disposed controls.
                if (IsDisposed)
                    return;

                Cursor = Cursors.Default;
                refreshButton.Enabled = true;

                if (exc != null)
                {
                    MessageBox.Show(
                        String.Format(Error.CannotRetrieveContainerPermissions, exc.Message),
                        null,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    // On failure, OK stays disabled and only Refresh is turned back on.
                    return;
                }
                EnableOkButton();
            });
        }
         
        #region Model Event Handling

        private void listView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // If listView.Tag is not null, we are selecting an item programatically,
            // and there is no need to deselect other items.
            if (listView.Tag == null)
            {
                // listView.Tag acts as a re-entry guard. Unchecking the other rows raises
                // ItemChecked again, and those nested calls see a non-null Tag and do nothing.
                listView.Tag = new object();
                try
                {
                    for (int i = 0; i < listView.Items.Count; ++i)
                    {
                        if (!ReferenceEquals(e.Item, listView.Items[i]))
                            listView.Items[i].Checked = false;
                    }
                    // Only checking a row updates SelectedPolicy and the OK button; unchecking
                    // changes neither.
                    if (e.Item.Checked)
                    {
                        Controller.Model.SelectedPolicy = (SharedAccessPolicy)e.Item.Tag;
                        EnableOkButton();
                    }
                }
                finally
                {
                    listView.Tag = null;
                }
            }
        }

        #endregion

    }
}
