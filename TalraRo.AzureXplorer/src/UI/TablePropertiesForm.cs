/*
 * Modal dialog that shows a storage table's properties and edits its shared access policies. It
 * binds to the controller's model, enables Apply once the model reports a change, and loads and
 * saves table data through controller callbacks. A SavingInProgress flag stops overlapping saves.
 * Each callback first checks IsDisposed, because the form may already be closed when it runs.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using TalraRo.AzureXplorer.Common;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI {

	#region TablePropertiesForm

	internal class TablePropertiesForm : Form {

		/// <summary>
		/// True from the start of a save until its callback runs.
		/// </summary>
		private bool SavingInProgress;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabPage generalTabPage;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.BindingSource bindingSource;
		private System.Windows.Forms.Button policiesButton;

		#region Construction

		public TablePropertiesController Controller { get; private set; }

		public TablePropertiesForm(IStorageAccount account, string tableName) {
			this.InitializeComponent();

			// On systems older than Vista, the dialog is kept off the taskbar.
			if (!OSVersionHelper.IsWindowsVistaOrLater) {
				this.ShowInTaskbar = false;
			}

			this.Controller = new TablePropertiesController(account, tableName);
			// Uses the Visual Studio shell font when one is available, or the system icon title
			// font when it is not.
			Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
		}

		#endregion

		#region Event Handling

		private void EnableControls(bool enable) {
		}

		private void TablePropertiesForm_Load(object sender, EventArgs e) {
			// Replaces the design-time type binding with the live model.
			bindingSource.DataSource = this.Controller.Model;
			// Apply is enabled, and never disabled, here. Only a successful save turns it off.
			this.Controller.Model.PropertyChanged += (s, args) => {
				if (this.Controller.Model.Modified) {
					applyButton.Enabled = true;
				}
			};

			// Load errors are shown to the user but do not close the form.
			this.Controller.LoadTableData(delegate(Exception exc) {
				if (IsDisposed) {
					return;
				}

				if (exc != null) {
					Helpers.MessageBoxHelper.ShowErrorMessage(this, "{0}", exc);
				}
			});
		}

		private void applyButton_Click(object sender, EventArgs e) {
			// Clicks made while a save is running are ignored.
			if (!SavingInProgress) {
				SavingInProgress = true;
				EnableControls(false);
				Cursor = Cursors.AppStarting;

				this.Controller.SaveModel(delegate(Exception exc) {
					if (this.IsDisposed) {
						return;
					}
					this.SavingInProgress = false;
					this.Cursor = Cursors.Default;
					EnableControls(true);

					// On success, Apply goes off and the bound controls are refreshed from the
					// model.
					if (exc == null) {
						this.applyButton.Enabled = false;
						this.bindingSource.ResetBindings(false);
					} else {
						Helpers.MessageBoxHelper.ShowErrorMessage(this, Resources.CannotSaveMetadata, exc);
					}
				});
			}
		}

		private void cancelButton_Click(object sender, EventArgs e) {
			this.Close();
		}

		private void okButton_Click(object sender, EventArgs e) {
			if (!SavingInProgress) {
				SavingInProgress = true;
				this.EnableControls(false);
				this.Cursor = Cursors.AppStarting;

				// Only a failed save re-enables the controls. A successful save closes the form.
				this.Controller.SaveModel(delegate(Exception exc) {
					if (this.IsDisposed) {
						return;
					}
					this.SavingInProgress = false;
					this.Cursor = Cursors.Default;

					if (exc != null) {
						this.EnableControls(true);
						Helpers.MessageBoxHelper.ShowErrorMessage(this, Resources.CannotSaveMetadata, exc);
					} else {
						// Closes only once the save has succeeded.
						this.cancelButton_Click(sender, e);
					}
				});
			}
		}

		private void policiesButton_Click(object sender, EventArgs e) {
			using (SharedAccessPolicyForm form = new SharedAccessPolicyForm(
					this.Controller.Model.Policies, PolicyKind.Table)) {
				if (form.ShowDialog(this) == DialogResult.OK) {
					// ToList makes a new list, so the model sees a different reference, counts the
					// policies as modified, and sets Modified. That in turn enables Apply.
					this.Controller.Model.Policies = form.Controller.Model.Policies.ToList();
				}
			}
		}

		#endregion

		#region Designer

		protected override void Dispose(bool disposing) {
			// Disposes the designer components, including the binding source.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The name box is read-only and bound to TableName. Cancel returns
		/// DialogResult.Cancel, OK is the accept button, and Escape maps to Cancel.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TablePropertiesForm));
			this.tabControl = new System.Windows.Forms.TabControl();
			this.generalTabPage = new System.Windows.Forms.TabPage();
			this.policiesButton = new System.Windows.Forms.Button();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.applyButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Label policiesLabel = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.generalTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// policiesLabel
			// 
			policiesLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(policiesLabel, "policiesLabel");
			policiesLabel.Name = "policiesLabel";
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.generalTabPage);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			// 
			// generalTabPage
			// 
			this.generalTabPage.Controls.Add(policiesLabel);
			this.generalTabPage.Controls.Add(this.policiesButton);
			this.generalTabPage.Controls.Add(this.nameTextBox);
			this.generalTabPage.Controls.Add(this.pictureBox);
			resources.ApplyResources(this.generalTabPage, "generalTabPage");
			this.generalTabPage.Name = "generalTabPage";
			this.generalTabPage.UseVisualStyleBackColor = true;
			// 
			// policiesButton
			// 
			resources.ApplyResources(this.policiesButton, "policiesButton");
			this.policiesButton.Name = "policiesButton";
			this.policiesButton.UseVisualStyleBackColor = true;
			this.policiesButton.Click += new System.EventHandler(this.policiesButton_Click);
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.nameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "TableName", true));
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.ReadOnly = true;
			// 
			// bindingSource
			// 
			this.bindingSource.DataSource = typeof(TablePropertiesModel);
			// 
			// pictureBox
			// 
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// applyButton
			// 
			resources.ApplyResources(this.applyButton, "applyButton");
			this.applyButton.Name = "applyButton";
			this.applyButton.UseVisualStyleBackColor = true;
			this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
			// 
			// TablePropertiesForm
			// 
			this.AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.applyButton);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TablePropertiesForm";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.TablePropertiesForm_Load);
			this.tabControl.ResumeLayout(false);
			this.generalTabPage.ResumeLayout(false);
			this.generalTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}

	#endregion
}
