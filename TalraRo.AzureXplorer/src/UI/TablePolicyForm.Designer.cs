using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Resources;

namespace TalraRo.AzureXplorer.UI {
	
	partial class TablePolicyForm {

		private IContainer components;
		private Button okButton;
		private ListView listView;
		private Button refreshButton;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {

			var cancelButton = new Button();
			var columnId = new ColumnHeader();
			var columnStart = new ColumnHeader();
			var columnExpiry = new ColumnHeader();
			var columnPermissions = new ColumnHeader();
			
			ComponentResourceManager resources = new ComponentResourceManager(typeof(TablePolicyForm));
			this.okButton = new System.Windows.Forms.Button();
			this.listView = new System.Windows.Forms.ListView();
			this.refreshButton = new System.Windows.Forms.Button();
			this.SuspendLayout();

			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			// 
			// columnId
			// 
			resources.ApplyResources(columnId, "columnId");
			// 
			// columnStart
			// 
			resources.ApplyResources(columnStart, "columnStart");
			// 
			// columnExpiry
			// 
			resources.ApplyResources(columnExpiry, "columnExpiry");
			// 
			// columnPermissions
			// 
			resources.ApplyResources(columnPermissions, "columnPermissions");
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// listView
			// 
			resources.ApplyResources(this.listView, "listView");
			this.listView.CheckBoxes = true;
			this.listView.Columns.AddRange(new ColumnHeader[] {
			columnId,
			columnStart,
			columnExpiry,
			columnPermissions});
			this.listView.FullRowSelect = true;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.ShowItemToolTips = true;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.ItemChecked += new ItemCheckedEventHandler(this.listView_ItemChecked);
			// 
			// refreshButton
			// 
			resources.ApplyResources(this.refreshButton, "refreshButton");
			this.refreshButton.Name = "refreshButton";
			this.refreshButton.UseVisualStyleBackColor = true;
			this.refreshButton.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// TablePolicyForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.refreshButton);
			this.Controls.Add(this.listView);
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
			this.Name = "TablePolicyForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
            this.Load += this.TablePolicyForm_Load;

            this.ResumeLayout(false);
		}	

		#endregion
	}
}
