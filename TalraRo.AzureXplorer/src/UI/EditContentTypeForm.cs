/*
 * Dialog for editing one extension-to-content-type pair: the constructor creates a controller
 * holding the model, Load binds that model to the two text boxes, and every edit re-checks whether
 * OK may be enabled. The OK and Cancel buttons close the dialog with their preset DialogResult.
 */
namespace TalraRo.AzureXplorer.UI
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Windows.Forms;

	internal class EditContentTypeForm : Form
	{
		#region Private Fields

		private IContainer components;
		private BindingSource bindingSource;
		private Button okButton;
		private TextBox extensionTextBox;
		private TextBox contentTypeTextBox;

		#endregion

		#region Public Properties

		/// <summary>
		/// Set once by the constructor; its Model is the object the text boxes read and write once
		/// Load has bound it.
		/// </summary>
		public EditContentTypeController Controller { get; private set; }

		#endregion

		#region Constructors

		/// <summary>
		/// Passes null for both values, so at Load String.IsNullOrEmpty(null) is true and the
		/// extension box stays editable.
		/// </summary>
		public EditContentTypeForm() : this(null, null)
		{
		}

		public EditContentTypeForm(string extension, string contentType)
		{
			this.InitializeComponent();

			// This is set after InitializeComponent so it replaces the font the designer applied.
			this.Font = SystemFonts.DialogFont;

			this.Controller = new EditContentTypeController(extension, contentType);
		}

		#endregion

		#region Event Handlers

		private void EditContentTypeForm_Load(object sender, EventArgs e)
		{
			// The extension can only be edited when none was supplied. An existing mapping keeps
			// its extension, and only its content type can change.
			this.extensionTextBox.Enabled = String.IsNullOrEmpty(this.Controller.Model.Extension);
			// The real model is bound here. The designer bound only the model type, and the
			// controller does not exist until the constructor has run.
			this.bindingSource.DataSource = this.Controller.Model;
		}

		[SuppressMessage("Microsoft.Design", "CA1062")]
		private void extensionTextBox_TextChanged(object sender, EventArgs e)
		{
			// OK stays disabled until both fields hold text other than whitespace. The same test
			// runs from either field's change handler.
			this.okButton.Enabled = this.extensionTextBox.Text.Trim().Length > 0 && this.contentTypeTextBox.Text.Trim().Length > 0;
		}

		[SuppressMessage("Microsoft.Design", "CA1062")]
		private void contentTypeTextBox_TextChanged(object sender, EventArgs e)
		{
			this.okButton.Enabled = this.extensionTextBox.Text.Trim().Length > 0 && this.contentTypeTextBox.Text.Trim().Length > 0;
		}

		#endregion

		#region Windows Form Designer generated code

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Enter and Escape trigger OK and Cancel through AcceptButton and CancelButton, and the
		/// bindings map the boxes' Text to the model's Extension and ContentType properties.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditContentTypeForm));
			this.bindingSource = new BindingSource(this.components);
			Label extensionLabel = new Label();
			this.extensionTextBox = new TextBox();
			Label contentTypeLabel = new Label();
			this.contentTypeTextBox = new TextBox();
			this.okButton = new Button();
			Button cancelButton = new Button();
			((ISupportInitialize)(this.bindingSource)).BeginInit();
			this.SuspendLayout();

			resources.ApplyResources(extensionLabel, "extensionLabel");
			extensionLabel.Name = "extensionLabel";

			resources.ApplyResources(contentTypeLabel, "contentTypeLabel");
			contentTypeLabel.Name = "contentTypeLabel";

			cancelButton.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;

			this.bindingSource.DataSource = typeof(EditContentTypeModel);

			this.extensionTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "Extension", true));
			resources.ApplyResources(this.extensionTextBox, "extensionTextBox");
			this.extensionTextBox.Name = "extensionTextBox";
			this.extensionTextBox.TextChanged += new EventHandler(extensionTextBox_TextChanged);

			this.contentTypeTextBox.DataBindings.Add(new Binding("Text", this.bindingSource, "ContentType", true));
			resources.ApplyResources(this.contentTypeTextBox, "contentTypeTextBox");
			this.contentTypeTextBox.Name = "contentTypeTextBox";
			this.contentTypeTextBox.TextChanged += new EventHandler(contentTypeTextBox_TextChanged);

			this.okButton.DialogResult = DialogResult.OK;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;

			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = cancelButton;
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.contentTypeTextBox);
			this.Controls.Add(this.extensionTextBox);
			this.Controls.Add(contentTypeLabel);
			this.Controls.Add(extensionLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditContentTypeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new EventHandler(this.EditContentTypeForm_Load);
			((ISupportInitialize)(this.bindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
