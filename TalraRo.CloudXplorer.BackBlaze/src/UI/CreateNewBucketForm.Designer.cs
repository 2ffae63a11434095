namespace TalraRo.CloudXplorer.BackBlaze.UI
{
	partial class CreateNewBucketForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.Label label;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewBucketForm));
			this.textBox = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			label = new System.Windows.Forms.Label();
			System.Windows.Forms.Label descLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
			System.Windows.Forms.PictureBox pictureBox = new System.Windows.Forms.PictureBox();
			this.accessComboBox = new System.Windows.Forms.ComboBox();
			System.Windows.Forms.Label accessLabel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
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
			// accessLabel
			// 
			resources.ApplyResources(accessLabel, "accessLabel");
			accessLabel.Name = "accessLabel";
			// 
			// textBox
			// 
			resources.ApplyResources(this.textBox, "textBox");
			this.textBox.Name = "textBox";
			this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// accessComboBox
			// 
			this.accessComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.accessComboBox.FormattingEnabled = true;
			this.accessComboBox.Items.AddRange(new object[] {
            resources.GetString("accessComboBox.Items"),
            resources.GetString("accessComboBox.Items1")});
			resources.ApplyResources(this.accessComboBox, "accessComboBox");
			this.accessComboBox.Name = "accessComboBox";
			this.accessComboBox.SelectedIndexChanged += new System.EventHandler(this.regionComboBox_SelectedIndexChanged);
			// 
			// CreateNewBucketForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.accessComboBox);
			this.Controls.Add(accessLabel);
			this.Controls.Add(pictureBox);
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(descLabel);
			this.Controls.Add(this.textBox);
			this.Controls.Add(label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CreateNewBucketForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.CreateNewBucketForm_Load);
			((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
		private System.Windows.Forms.TextBox textBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.ComboBox accessComboBox;
	}
}
