namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
	partial class RevisionsForm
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
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ColumnHeader timeColumnHeader;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RevisionsForm));
			this.cancelButton = new System.Windows.Forms.Button();
			this.revisionsListView = new System.Windows.Forms.ListView();
			this.downloadButton = new System.Windows.Forms.Button();
			this.deleteButton = new System.Windows.Forms.Button();
			timeColumnHeader = new System.Windows.Forms.ColumnHeader();
			System.Windows.Forms.ColumnHeader modifiedByColumnHeader = new System.Windows.Forms.ColumnHeader();
			System.Windows.Forms.Label activityLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.ImageList revisionsImageList = new System.Windows.Forms.ImageList(this.components);
			System.Windows.Forms.ColumnHeader sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// timeColumnHeader
			// 
			resources.ApplyResources(timeColumnHeader, "timeColumnHeader");
			// 
			// modifiedByColumnHeader
			// 
			resources.ApplyResources(modifiedByColumnHeader, "modifiedByColumnHeader");
			// 
			// activityLabel
			// 
			resources.ApplyResources(activityLabel, "activityLabel");
			activityLabel.Name = "activityLabel";
			// 
			// revisionsImageList
			// 
			revisionsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("revisionsImageList.ImageStream")));
			revisionsImageList.TransparentColor = System.Drawing.Color.Transparent;
			revisionsImageList.Images.SetKeyName(0, "");
			// 
			// sizeColumnHeader
			// 
			resources.ApplyResources(sizeColumnHeader, "sizeColumnHeader");
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// revisionsListView
			// 
			resources.ApplyResources(this.revisionsListView, "revisionsListView");
			this.revisionsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			timeColumnHeader,
			modifiedByColumnHeader,
			sizeColumnHeader});
			this.revisionsListView.FullRowSelect = true;
			this.revisionsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.revisionsListView.HideSelection = false;
			this.revisionsListView.MultiSelect = false;
			this.revisionsListView.Name = "revisionsListView";
			this.revisionsListView.ShowGroups = false;
			this.revisionsListView.ShowItemToolTips = true;
			this.revisionsListView.SmallImageList = revisionsImageList;
			this.revisionsListView.UseCompatibleStateImageBehavior = false;
			this.revisionsListView.View = System.Windows.Forms.View.Details;
			this.revisionsListView.SelectedIndexChanged += new System.EventHandler(this.revisionsListView_SelectedIndexChanged);
			this.revisionsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.revisionsListView_KeyDown);
			// 
			// downloadButton
			// 
			resources.ApplyResources(this.downloadButton, "downloadButton");
			this.downloadButton.Name = "downloadButton";
			this.downloadButton.UseVisualStyleBackColor = true;
			this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
			// 
			// deleteButton
			// 
			resources.ApplyResources(this.deleteButton, "deleteButton");
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.UseVisualStyleBackColor = true;
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// RevisionsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.deleteButton);
			this.Controls.Add(this.downloadButton);
			this.Controls.Add(this.revisionsListView);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(activityLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RevisionsForm";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.RevisionsForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.ListView revisionsListView;
		private System.Windows.Forms.Button downloadButton;
		private System.Windows.Forms.Button deleteButton;
	}
}
