/*
 * Registers the account editor for the BackBlaze account type. It opens the account details
 * dialog, and when the user confirms, it builds a new StorageAccount from the dialog's model.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze
{
	[Export(typeof(IStorageAccountManager))]
	[ExportMetadata("AccountType", StorageAccountType.BackBlaze)]
	public class StorageAccountManager : IStorageAccountManager
	{
		#region IStorageAccountManager Members

		public string DisplayName
		{
			get { return Resources.BackBlazeAccount; }
		}

		public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
		{
#pragma warning disable 0612
			// A null account opens the dialog with empty fields, which is how a new account is
			// entered.
			using (var frm = new BackBlaze.UI.AccountDetailsForm(acc == null ? null : acc.AccountInfo))
#pragma warning restore 0612
			{
				if (frm.ShowDialog(owner) == DialogResult.OK)
				{
					try
					{
						return new StorageAccount(frm.Controller.Model.ToStorageAccountInfo(), StorageAccountType.BackBlaze);
					}
					catch (Exception ex)
					{
						TaskDialogMessageBox.Show(owner, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}

			return null;
		}

		public StorageAccountType AccountType
		{
			get { return StorageAccountType.BackBlaze; }
		}

		#endregion
	}
}
