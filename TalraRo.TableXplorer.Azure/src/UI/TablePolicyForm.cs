/*
 * Dialog for choosing one shared access policy of a table. The controller's model holds the
 * AllPolicies binding list, and the ListChanged handler mirrors that list into the list view. A
 * reset rebuilds every row, while an add, change or delete updates a single row by index. On load,
 * an empty list triggers a fetch through the controller. Checking a row unchecks all others and
 * sets SelectedPolicy, and OK is enabled only while a row is checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.UI {
	internal partial class TablePolicyForm : DpiAwareForm {
		public TablePolicyForm( List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, IStorageAccount account, string tableName ) {
			this.InitializeComponent();
			this.Controller = new TablePolicyController( policies, selectedPolicy, account, tableName );

			this.Font = SystemFonts.DialogFont;

			// List view rows stay in the same order as AllPolicies, so e.NewIndex names the same
			// row in both. For ItemDeleted, it is the position that was removed.
			this.Controller.Model.AllPolicies.ListChanged += delegate(object sender,ListChangedEventArgs e) {
				var policies2 = (BindingList<SharedAccessPolicy>) sender;
				switch ( e.ListChangedType ) {
					case ListChangedType.Reset:
						this.BindModel( this.Controller.Model );
						break;
					case ListChangedType.ItemAdded:
						this.AddListViewItem( policies2[e.NewIndex] );
						break;
					case ListChangedType.ItemChanged:
						this.ChangeListViewItem( e.NewIndex,policies2[e.NewIndex] );
						break;
					case ListChangedType.ItemDeleted:
						this.listView.Items.RemoveAt( e.NewIndex );
						break;
				}
			};
		}

		private void ChangeListViewItem( int index,SharedAccessPolicy policy ) {
			this.ChangeListViewItem( this.listView.Items[index],policy );
		}

		/// <summary>
		/// Cells 1 to 3 hold start, expiry and permissions, with times shown in local time. A null
		/// time leaves its cell as it was.
		/// </summary>
		private void ChangeListViewItem( ListViewItem lv,SharedAccessPolicy policy )
		{
			lv.Tag = policy;
			lv.Text = policy.Id;
			if ( policy.StartTime != null )
				lv.SubItems[1].Text = policy.StartTime.Value.ToLocalTime().ToString();
			if ( policy.ExpiryTime != null )
				lv.SubItems[2].Text = policy.ExpiryTime.Value.ToLocalTime().ToString();
			lv.SubItems[3].Text = policy.Permissions.ToString();
		}

		private void BindModel( TablePolicyModel model ) {
			// The selection is read before the rebuild. Re-checking the equal row raises
			// listView_ItemChecked, which sets SelectedPolicy again and updates the OK button.
			var selected = this.Controller.Model.SelectedPolicy;
			this.listView.BeginUpdate();
			try {
				this.listView.Items.Clear();
				foreach ( var p in model.AllPolicies )
					this.AddListViewItem( p );
				if ( selected != null ) {
					for ( int i = 0;i < model.AllPolicies.Count;i++ ) {
						if ( selected.Equals( model.AllPolicies[i] ) )
							this.listView.Items[i].Checked = true;
					}
				}
			}
			finally {
				this.listView.EndUpdate();
			}
		}

		private void AddListViewItem( SharedAccessPolicy policy ) {
			// The four empty cells make sure SubItems 1 to 3 exist before ChangeListViewItem
			// writes them.
			var li = new ListViewItem( new[] { string.Empty,string.Empty,string.Empty,string.Empty } );
			this.ChangeListViewItem( li,policy );
			this.listView.Items.Add( li );
		}

		private void EnableOkButton() {
			this.okButton.Enabled = this.listView.Items.Count > 0 && this.listView.CheckedIndices.Count > 0;
		}

		private void TablePolicyForm_Load( object sender,EventArgs e ) {
			// ResetBindings raises a Reset, which runs BindModel to fill the view.
			if ( this.Controller.Model.AllPolicies.Count == 0 )
				this.refreshButton_Click( sender,e );
			else
				this.Controller.Model.AllPolicies.ResetBindings();
		}

		private void refreshButton_Click( object sender,EventArgs e ) {
			this.okButton.Enabled = false;
			this.refreshButton.Enabled = false;
			// Clearing the list raises a Reset, which empties the view while loading runs.
			this.Controller.Model.AllPolicies.Clear();

			this.Cursor = Cursors.WaitCursor;
			this.Controller.LoadPolicies( delegate(Exception exc) {
				// The form may have been closed before loading finished. After an error, OK stays
				// disabled.
				if ( this.IsDisposed )
					return;
				this.Cursor = Cursors.Default;
				this.refreshButton.Enabled = true;
				if ( exc == null ) {
					this.EnableOkButton();
				}
				else {
					TaskDialogMessageBox.Show( this,string.Format( CultureInfo.CurrentCulture,Error.CannotRetrieveTablePermissions,ExceptionHelper.GetExceptionMessage( exc ) ),Resources.TableXplorer,MessageBoxButtons.OK,MessageBoxIcon.Error );
				}
			} );
		}

		private void listView_ItemChecked( object sender,ItemCheckedEventArgs e ) {
			// listView.Tag acts as a re-entry flag. Unchecking the other rows raises this event
			// again, and those nested calls return here at once. The finally block clears the flag
			// even if an exception is thrown.
			if ( this.listView.Tag != null )
				return;
			this.listView.Tag = new object();
			try {
				for ( int i = 0;i < this.listView.Items.Count;i++ ) {
					if ( ! ReferenceEquals( e.Item,this.listView.Items[i] ) )
						this.listView.Items[i].Checked = false;
				}

				if ( e.Item.Checked ) {
					this.Controller.Model.SelectedPolicy = (SharedAccessPolicy) e.Item.Tag;
				}
				else {
					this.Controller.Model.SelectedPolicy = null;
				}
				this.EnableOkButton();
			}
			finally {
				this.listView.Tag = null;
			}
		}
	}
}
