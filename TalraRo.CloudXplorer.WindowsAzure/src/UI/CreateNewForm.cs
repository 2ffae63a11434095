/*
 * A modal dialog that asks for a name and creates a new item under the given parent through
 * CreateNewController. The text box is bound to the model's DirectoryName, and the binding source
 * receives the model on Load. OK passes the request to the controller, whose callback either shows
 * the error or closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
	internal class CreateNewForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.BindingSource bindingSource;

		public CreateNewController Controller { get; private set; }

		public CreateNewForm(ICloudItem parent)
		{
			InitializeComponent();

			this.Font = SystemFonts.DialogFont;
			// The controller is created after InitializeComponent, so its model reaches the
			// binding source only when Load fires.
			Controller = new CreateNewController(parent);
		}

		private void CreateDirForm_Load(object sender, EventArgs e)
		{
			bindingSource.DataSource = Controller.Model;
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			// OK stays disabled while the name is empty or only whitespace.
			okButton.Enabled = textBox.Text.Trim().Length > 0;
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// The inputs stay locked until CreateNew reports back, so the same request cannot be
			// submitted twice.
			textBox.Enabled = false;
			okButton.Enabled = false;
			Cursor = Cursors.WaitCursor;

			Controller.CreateNew(delegate(Exception exc)
			{
				// The callback can run after the dialog has been closed and disposed, and touching
				// its controls then would throw.
				if (IsDisposed) return;
				
				textBox.Enabled = true;
				okButton.Enabled = true;
				Cursor = Cursors.Default;
				if (exc != null)
				{
					// Only one level is unwrapped: the inner exception's message is shown if
					// present, otherwise the outer one's.
					MessageBox.Show(this, (exc.InnerException ??  exc).Message, Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				// The caller of ShowDialog sees OK here and Cancel from the cancel button.
				DialogResult = DialogResult.OK;
				Close();
			});
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				// components owns the binding source, so this disposes it.
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.Label label;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewForm));
			System.Windows.Forms.Label descLabel;
			System.Windows.Forms.Button cancelButton;
			System.Windows.Forms.PictureBox pictureBox;
			this.textBox = new System.Windows.Forms.TextBox();
			this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.okButton = new System.Windows.Forms.Button();
			label = new System.Windows.Forms.Label();
			descLabel = new System.Windows.Forms.Label();
			cancelButton = new System.Windows.Forms.Button();
			pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(label, "label");
			label.Name = "label";
			// 
			// descLabel
			// 
			resources.ApplyResources(descLabel, "descLabel");
			descLabel.Name = "descLabel";
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// pictureBox
			// 
			resources.ApplyResources(pictureBox, "pictureBox");
			pictureBox.Name = "pictureBox";
			pictureBox.TabStop = false;
			// 
			// textBox
			// 
			this.textBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "DirectoryName", true));
			resources.ApplyResources(this.textBox, "textBox");
			this.textBox.Name = "textBox";
			this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// bindingSource
			// 
			this.bindingSource.DataSource = typeof(CreateNewModel);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// CreateNewForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = cancelButton;
			this.Controls.Add(pictureBox);
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(descLabel);
			this.Controls.Add(this.textBox);
			this.Controls.Add(label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateNewForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.CreateDirForm_Load);
			((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
