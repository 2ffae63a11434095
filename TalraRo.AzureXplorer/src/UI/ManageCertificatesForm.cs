/*
 * Shows a hosted service's certificates in a list and lets the user refresh the list, add a
 * certificate from a file with a password, or delete the selected one. The list view is not filled
 * by the controller callbacks. It mirrors the model's Certificates list through a ListChanged
 * handler attached on Load, which then runs the first refresh. Each controller call completes
 * later through a callback that receives an exception or null. While a call is pending, all
 * buttons stay disabled.
 */
using System;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.Globalization;
using System.ComponentModel;
using VSXtra.Shell;
using System.Drawing;

namespace TalraRo.AzureXplorer.UI
{
	internal partial class ManageCertificatesForm : Form
	{
		/// <summary>
		/// Supplied by the caller; its Model provides the hosted service name and the certificate
		/// list this form mirrors.
		/// </summary>
		private ManageCertificatesController Controller;
		
		public ManageCertificatesForm(ManageCertificatesController controller)
		{
			InitializeComponent();

			this.Controller = controller;
			// Falls back to the system icon title font when the shell gives no font.
			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
			Utils.SetExplorerTheme(certListView);
		}

		/// <summary>
		/// Delete needs a selection, and deleteCertButton_Click relies on this when it reads
		/// SelectedIndices[0].
		/// </summary>
		private void EnableDeleteButton()
		{
			deleteCertButton.Enabled = certListView.SelectedIndices.Count > 0;
		}

		/// <summary>
		/// Passing false disables all three buttons while a call is pending. Passing true enables
		/// them, then narrows Delete back to "only with a selection".
		/// </summary>
		private void EnableButtons(bool enable)
		{
			refreshButton.Enabled =
				addCertButton.Enabled = deleteCertButton.Enabled = enable;

			if(enable) EnableDeleteButton();
		}

		/// <summary>
		/// The row text is the thumbprint and Tag holds the certificate. The sub-items follow the
		/// column order: the algorithm (empty when null), then the first 64 Base64 characters of
		/// the raw data with "...".
		/// </summary>
		private void AddListViewItem(HostedServiceCertificate cert)
		{
			var item = new ListViewItem
			{
				Text = cert.Thumbprint,
				Tag = cert
			};

			item.SubItems.AddRange(
				new string[] {
					cert.ThumbprintAlgorithm ?? String.Empty,
					Convert.ToBase64String(cert.RawData).Substring(0, 64) + "..."
				});

			certListView.Items.Add(item);
		}

		private void ManageCertificatesForm_Load(object sender, EventArgs e)
		{
			// The resource title is a format string whose {0} receives the hosted service name.
			this.Text = String.Format(CultureInfo.CurrentCulture,
				this.Text, Controller.Model.HostedService.Name);

			// bind to model
			Controller.Model.Certificates.ListChanged += (s, ee) =>
				{
					// List changes may arrive off the UI thread. The work is wrapped so it can be
					// marshalled with BeginInvoke, or run at once when already on the UI thread.
					var method = new MethodInvoker(() =>
					{
						switch (ee.ListChangedType)
						{
							case ListChangedType.ItemAdded:
								AddListViewItem(Controller.Model.Certificates[ee.NewIndex]);
								break;

							case ListChangedType.ItemDeleted:
								// Removing by index relies on the rows being kept in the same
								// order as the model list.
								certListView.Items.RemoveAt(ee.NewIndex);
								break;

							case ListChangedType.Reset:
								certListView.Items.Clear();
								foreach (var cert in Controller.Model.Certificates)
								{
									AddListViewItem(cert);
								}

								break;

							default:
								break;
						}
					});

					if (this.InvokeRequired)
					{
						this.BeginInvoke(method);
					}
					else
					{
						method();
					}
				};

			// get cert info
			refreshButton_Click(sender, e);
		}

		private void refreshButton_Click(object sender, EventArgs e)
		{
			// Rows are cleared here and come back through the ListChanged handler, not through the
			// callback.
			EnableButtons(false);
			certListView.Items.Clear();
			this.Cursor = Cursors.AppStarting;

			Controller.ListCertificates((exc) =>
				{
					// The callback may arrive after the dialog has closed, so disposed controls
					// are left alone.
					if (this.IsDisposed) return;
					this.Cursor = Cursors.Default;
					EnableButtons(true);

					if(exc != null)
					{
						VsMessageBox.Show((exc.InnerException ?? exc).Message, null,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				});
		}

		private void deleteCertButton_Click(object sender, EventArgs e)
		{
			if(VsMessageBox.Show(Resources.SureToDelete, null,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}

			// This index addresses the model list too, since the rows mirror it.
			int index = certListView.SelectedIndices[0];

			EnableButtons(false);
			this.Cursor = Cursors.AppStarting;

			Controller.DeleteCertificate(index, (exc) =>
				{
					if (this.IsDisposed) return;
					this.Cursor = Cursors.Default;
					EnableButtons(true);

					if (exc != null)
					{
						VsMessageBox.Show((exc.InnerException ?? exc).Message, null,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				});
		}

		private void certListView_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnableDeleteButton();
		}

		private void addCertButton_Click(object sender, EventArgs e)
		{
			if(openFileDialog.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			string filePath = openFileDialog.FileName;

			VsUIShell.SetWaitCursor();

			var pwdController = new CertificatePasswordController();
			// Cancelling the password prompt ends the add without calling the controller.
			if(pwdController.ShowDialog() != DialogResult.OK)
			{
				return;
			}

			string password = pwdController.Model.Password;

			EnableButtons(false);
			this.Cursor = Cursors.AppStarting;

			Controller.AddCertificate(filePath, password, (exc) =>
				{
					if (this.IsDisposed) return;
					this.Cursor = Cursors.Default;
					EnableButtons(true);

					if (exc != null)
					{
						VsMessageBox.Show((exc.InnerException ?? exc).Message, null,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				});
		}
	}
}
