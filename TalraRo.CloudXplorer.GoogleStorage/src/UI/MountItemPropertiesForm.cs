/*
 * Properties dialog for the selected mount items. Load fills the fields from the model, then Shown
 * queues the asynchronous size calculation. Its callbacks refresh the two size boxes until the
 * form is disposed.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.UI {
	internal partial class MountItemPropertiesForm : Form {
		public MountItemPropertiesController Controller { get; private set; }

		public MountItemPropertiesForm(ICloudItem[] items) {
			InitializeComponent();

			FormHelper.Init(this);

			Controller = new MountItemPropertiesController(items);
		}

		private void PropertiesForm_Load(object sender, EventArgs e) {
			MountItemPropertiesModel model = Controller.Model;
			Text = String.Join(" - ", Text, model.Name);
			nameTextBox.Text = model.Name;
			typeTextBox.Text = model.TypeName;
			urlTextBox.Text = model.Url;
			sizeTextBox.Text = model.Length;
			storedSizeTextBox.Text = model.StoredLength;
			modifiedTextBox.Text = model.LastModified;

			var icon = model.Icon;
			if (icon != null) {
				pictureBox.Image = icon.ToBitmap();
			}
		}

		private void cancelButton_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// KeyPreview lets the form see Escape before its child controls, so Escape closes the
		/// dialog as Cancel.
		/// </summary>
		private void MountItemPropertiesForm_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == Keys.Escape) {
				cancelButton_Click(sender, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// ToBitmap makes a new bitmap from the model's icon, so that bitmap is disposed here. The
		/// icon itself is disposed with the model.
		/// </summary>
		private void MountItemPropertiesForm_FormClosed(object sender, FormClosedEventArgs e) {
			if (pictureBox.Image != null) {
				pictureBox.Image.Dispose();
			}
		}

		private void urlTextBox_KeyDown(object sender, KeyEventArgs e) {
			e.Handled = true;
			switch (e.KeyData) {
				case Keys.A | Keys.Control:
					((TextBox)sender).SelectAll();
					break;
				default:
					e.Handled = false;
					break;
			}
		}

		private void MountItemPropertiesForm_Shown(object sender, EventArgs e) {
			// BeginInvoke queues the calculation to run after the Shown handler returns.
			// IsDisposed serves as the cancel signal, so no callback touches a disposed form.
			BeginInvoke(new MethodInvoker(async () => {
				await Controller.CalcLength(
					() => {
						if (!IsDisposed) {
							sizeTextBox.Text = Controller.Model.Length;
							storedSizeTextBox.Text = Controller.Model.StoredLength;
						}
					},
					() => IsDisposed
				);
			}));
		}
	}
}
