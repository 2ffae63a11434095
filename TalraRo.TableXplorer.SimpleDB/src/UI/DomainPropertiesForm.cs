/*
 * Shows a table's name, row count and storage size in a fixed-size, read-only dialog. The
 * constructor builds the controls and a controller for the given account and table name. On Load,
 * the binding source is pointed at the controller's model and an asynchronous load starts. Its
 * callback either reports the error or fills in the size and refreshes the bindings. Name and row
 * count arrive through one-way bindings, and the size is set directly.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
	/// <summary>
	/// Read-only dialog that shows a domain's name, item count and size. The controller fills these
	/// values asynchronously after the form loads.
	/// </summary>
	internal class DomainPropertiesForm : DpiAwareForm
	{
		private IContainer components = null;
		private TabPage generalTabPage;
		private TextBox nameTextBox;
		private TabControl tabControl;
		private PictureBox pictureBox;
		private BindingSource bindingSource;
		private TextBox storageTextBox;

		public DomainPropertiesController Controller { get; private set; }

		public DomainPropertiesForm(IStorageAccount account, string tableName)
		{
			InitializeComponent();

			// Nothing is fetched here; loading waits for the Load event.
			Controller = new DomainPropertiesController(account, tableName);

			this.Font = SystemFonts.DialogFont;
		}

		private void DomainPropertiesForm_Load(object sender, EventArgs e)
		{
			// The model is bound before loading starts. Values filled in later reach the bound
			// text boxes only through ResetBindings below.
			bindingSource.DataSource = Controller.Model;

			Controller.LoadProperties(exc =>
			{
				// The callback can arrive after the dialog was closed, and touching disposed
				// controls would throw.
				if (IsDisposed)
				{
					return;
				}

				if (exc != null)
				{
					// The error box is owned by this form, and the fields keep whatever they
					// showed before loading.
					TaskDialogMessageBox.Show(
						this,
						ExceptionHelper.GetExceptionMessage(exc),
						Resources.TableXplorer,
						MessageBoxButtons.OK,
						MessageBoxIcon.Error);
				}
				else
				{
					// Size has no data binding, so it is formatted and assigned by hand.
					storageTextBox.Text = FormatSizeHelper.FormatSize(Controller.Model.Size);

					// Re-reads every bound property so RowCount and TableName show the loaded
					// values (ResetCurrentItem leaves the first values under Mono).
					bindingSource.ResetBindings(false);
				}
			});
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The binding source starts with the model type as its data source, so the bindings can
		/// resolve property names before a model instance exists.
		/// </summary>
		private void InitializeComponent()
		{
			Button closeButton;
			ComponentResourceManager resources = new ComponentResourceManager(typeof(DomainPropertiesForm));
			this.bindingSource = new BindingSource();
			this.tabControl = new TabControl();
			this.generalTabPage = new TabPage();
			this.storageTextBox = new TextBox();
			this.nameTextBox = new TextBox();
			this.pictureBox = new PictureBox();
			closeButton = new Button();
			Label rowCountLabel = new Label();
			TextBox rowCountTextBox = new TextBox();
			Label storageLabel = new Label();
			((ISupportInitialize)(this.bindingSource)).BeginInit();
			this.tabControl.SuspendLayout();
			this.generalTabPage.SuspendLayout();
			((ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// closeButton
			// 
			resources.ApplyResources(closeButton, "closeButton");
			closeButton.DialogResult = DialogResult.Cancel;
			closeButton.Name = "closeButton";
			closeButton.UseVisualStyleBackColor = true;
			closeButton.Click += new EventHandler(this.cancelButton_Click);
			// 
			// rowCountLabel
			// 
			resources.ApplyResources(rowCountLabel, "rowCountLabel");
			rowCountLabel.Name = "rowCountLabel";
			// 
			// rowCountTextBox
			// 
			rowCountTextBox.BackColor = SystemColors.Window;
			rowCountTextBox.BorderStyle = BorderStyle.None;
			rowCountTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "RowCount", true, DataSourceUpdateMode.Never));
			resources.ApplyResources(rowCountTextBox, "rowCountTextBox");
			rowCountTextBox.Name = "rowCountTextBox";
			rowCountTextBox.ReadOnly = true;
			// 
			// bindingSource
			// 
			this.bindingSource.DataSource = typeof(DomainPropertiesModel);
			// 
			// storageLabel
			// 
			resources.ApplyResources(storageLabel, "storageLabel");
			storageLabel.Name = "storageLabel";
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
			this.generalTabPage.Controls.Add(this.storageTextBox);
			this.generalTabPage.Controls.Add(storageLabel);
			this.generalTabPage.Controls.Add(rowCountTextBox);
			this.generalTabPage.Controls.Add(rowCountLabel);
			this.generalTabPage.Controls.Add(this.nameTextBox);
			this.generalTabPage.Controls.Add(this.pictureBox);
			resources.ApplyResources(this.generalTabPage, "generalTabPage");
			this.generalTabPage.Name = "generalTabPage";
			this.generalTabPage.UseVisualStyleBackColor = true;
			// 
			// storageTextBox
			// 
			this.storageTextBox.BackColor = SystemColors.Window;
			this.storageTextBox.BorderStyle = BorderStyle.None;
			resources.ApplyResources(this.storageTextBox, "storageTextBox");
			this.storageTextBox.Name = "storageTextBox";
			this.storageTextBox.ReadOnly = true;
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.BackColor = SystemColors.Window;
			this.nameTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "TableName", true, DataSourceUpdateMode.Never));
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.ReadOnly = true;
			// 
			// pictureBox
			// 
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// DomainPropertiesForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = closeButton;
			this.Controls.Add(closeButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DomainPropertiesForm";
			this.ShowIcon = false;
			this.Load += new EventHandler(this.DomainPropertiesForm_Load);
			((ISupportInitialize)(this.bindingSource)).EndInit();
			this.tabControl.ResumeLayout(false);
			this.generalTabPage.ResumeLayout(false);
			this.generalTabPage.PerformLayout();
			((ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
