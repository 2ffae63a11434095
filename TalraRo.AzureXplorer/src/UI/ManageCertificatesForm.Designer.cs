namespace TalraRo.AzureXplorer.UI
{
	partial class ManageCertificatesForm
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.Windows.Forms.Label label;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageCertificatesForm));
			this.certListView = new System.Windows.Forms.ListView();
			this.rawDataColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.addCertButton = new System.Windows.Forms.Button();
			this.deleteCertButton = new System.Windows.Forms.Button();
			this.refreshButton = new System.Windows.Forms.Button();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			label = new System.Windows.Forms.Label();
			System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
			System.Windows.Forms.ColumnHeader thumbprintAlgColumnHeader = new System.Windows.Forms.ColumnHeader();
			System.Windows.Forms.ColumnHeader thumbprintColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// label
			// 
			resources.ApplyResources(label, "label");
			label.Name = "label";
			// 
			// closeButton
			// 
			resources.ApplyResources(closeButton, "closeButton");
			closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			closeButton.Name = "closeButton";
			closeButton.UseVisualStyleBackColor = true;
			// 
			// thumbprintAlgColumnHeader
			// 
			resources.ApplyResources(thumbprintAlgColumnHeader, "thumbprintAlgColumnHeader");
			// 
			// thumbprintColumnHeader
			// 
			resources.ApplyResources(thumbprintColumnHeader, "thumbprintColumnHeader");
			// 
			// certListView
			// 
			resources.ApplyResources(this.certListView, "certListView");
			this.certListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				thumbprintColumnHeader,
				thumbprintAlgColumnHeader,
				this.rawDataColumnHeader});
			this.certListView.FullRowSelect = true;
			this.certListView.MultiSelect = false;
			this.certListView.Name = "certListView";
			this.certListView.ShowItemToolTips = true;
			this.certListView.UseCompatibleStateImageBehavior = false;
			this.certListView.View = System.Windows.Forms.View.Details;
			this.certListView.SelectedIndexChanged += new System.EventHandler(this.certListView_SelectedIndexChanged);
			// 
			// rawDataColumnHeader
			// 
			resources.ApplyResources(this.rawDataColumnHeader, "rawDataColumnHeader");
			// 
			// addCertButton
			// 
			resources.ApplyResources(this.addCertButton, "addCertButton");
			this.addCertButton.Name = "addCertButton";
			this.addCertButton.UseVisualStyleBackColor = true;
			this.addCertButton.Click += new System.EventHandler(this.addCertButton_Click);
			// 
			// deleteCertButton
			// 
			resources.ApplyResources(this.deleteCertButton, "deleteCertButton");
			this.deleteCertButton.Name = "deleteCertButton";
			this.deleteCertButton.UseVisualStyleBackColor = true;
			this.deleteCertButton.Click += new System.EventHandler(this.deleteCertButton_Click);
			// 
			// refreshButton
			// 
			resources.ApplyResources(this.refreshButton, "refreshButton");
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.UseVisualStyleBackColor = true;
			this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "pfx";
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			this.openFileDialog.SupportMultiDottedExtensions = true;
			// 
			// ManageCertificatesForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = closeButton;
			this.Controls.Add(this.refreshButton);
			this.Controls.Add(closeButton);
			this.Controls.Add(this.deleteCertButton);
			this.Controls.Add(this.addCertButton);
			this.Controls.Add(this.certListView);
			this.Controls.Add(label);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManageCertificatesForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ManageCertificatesForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ListView certListView;
		private System.Windows.Forms.Button addCertButton;
		private System.Windows.Forms.Button deleteCertButton;
		private System.Windows.Forms.Button refreshButton;
		private System.Windows.Forms.ColumnHeader rawDataColumnHeader;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
	}
}
