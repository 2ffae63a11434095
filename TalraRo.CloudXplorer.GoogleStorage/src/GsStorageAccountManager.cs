/*
 * Exported account manager for this account type; it supplies the display name and opens the
 * details dialog that creates or edits an account.
 */
using System;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using System.Windows.Forms;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
	[Export(typeof(IStorageAccountManager))]
	[ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]
	public class GsStorageAccountManager : IStorageAccountManager
	{
		public string DisplayName
		{
			get { return Resources.GoogleStorageAccount; }
		}

		public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
		{
			// A null account opens the dialog empty for a new account, and the using block
			// disposes the form on every return path.
			using (var detailsForm = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
			{
				if (detailsForm.ShowDialog(owner) == DialogResult.OK)
				{
					try
					{
						// Building the settings from the dialog model can throw. The error is then
						// shown, or its inner exception when there is one, and null is returned,
						// as on Cancel.
						return new StorageAccount(detailsForm.Controller.Model.ToStorageAccountInfo(),
												  StorageAccountType.GoogleStorage);
					}
					catch (Exception ex)
					{
						TaskDialogMessageBox.Show(owner,
														   (ex.InnerException ?? ex).Message,
														   Resources.CloudXplorer,
														   MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				return null;
			}
		}

		public StorageAccountType AccountType
		{
			get { return StorageAccountType.GoogleStorage; }
		}
	}
}
