using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI
{
    partial class ReportForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.Windows.Forms.Label containerLabel;
            System.Windows.Forms.Label accountLabel;
            System.Windows.Forms.ColumnHeader pathColumnHeader;
            System.Windows.Forms.ColumnHeader sizeColumnHeader;
            System.Windows.Forms.ColumnHeader dateModifiedColumnHeader;
            System.Windows.Forms.ColumnHeader typeColumnHeader;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportForm));
            this.accountComboBox = new System.Windows.Forms.ComboBox();
            this.reportButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.containerComboBox = new System.Windows.Forms.ComboBox();
            this.exportButton = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.resultsListView = new ExtendedListView();
            this.goButton = new System.Windows.Forms.Button();
            containerLabel = new System.Windows.Forms.Label();
            accountLabel = new System.Windows.Forms.Label();
            pathColumnHeader = new System.Windows.Forms.ColumnHeader();
            sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
            dateModifiedColumnHeader = new System.Windows.Forms.ColumnHeader();
            typeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // containerLabel
            // 
            resources.ApplyResources(containerLabel, "containerLabel");
            containerLabel.Name = "containerLabel";
            // 
            // accountLabel
            // 
            resources.ApplyResources(accountLabel, "accountLabel");
            accountLabel.Name = "accountLabel";
            // 
            // pathColumnHeader
            // 
            resources.ApplyResources(pathColumnHeader, "pathColumnHeader");
            // 
            // sizeColumnHeader
            // 
            resources.ApplyResources(sizeColumnHeader, "sizeColumnHeader");
            // 
            // dateModifiedColumnHeader
            // 
            resources.ApplyResources(dateModifiedColumnHeader, "dateModifiedColumnHeader");
            // 
            // typeColumnHeader
            // 
            resources.ApplyResources(typeColumnHeader, "typeColumnHeader");
            // 
            // accountComboBox
            // 
            this.accountComboBox.DisplayMember = "ExtendedDisplayName";
            this.accountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.accountComboBox, "accountComboBox");
            this.accountComboBox.Name = "accountComboBox";
            this.accountComboBox.SelectedIndexChanged += new System.EventHandler(this.accountComboBox_SelectedIndexChanged);
            // 
            // reportButton
            // 
            resources.ApplyResources(this.reportButton, "reportButton");
            this.reportButton.Name = "reportButton";
            this.reportButton.UseVisualStyleBackColor = true;
            this.reportButton.Click += new System.EventHandler(this.reportButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = "closeButton";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // containerComboBox
            // 
            this.containerComboBox.DisplayMember = "Name";
            this.containerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.containerComboBox, "containerComboBox");
            this.containerComboBox.Name = "containerComboBox";
            this.containerComboBox.SelectedIndexChanged += new System.EventHandler(this.containerComboBox_SelectedIndexChanged);
            // 
            // exportButton
            // 
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Name = "exportButton";
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "csv";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            this.saveFileDialog.SupportMultiDottedExtensions = true;
            // 
            // resultsListView
            // 
            resources.ApplyResources(this.resultsListView, "resultsListView");
            this.resultsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            pathColumnHeader,
            sizeColumnHeader,
            dateModifiedColumnHeader,
            typeColumnHeader});
            this.resultsListView.FullRowSelect = true;
            this.resultsListView.HideSelection = false;
            this.resultsListView.MultiSelect = false;
            this.resultsListView.Name = "resultsListView";
            this.resultsListView.ShowGroups = false;
            this.resultsListView.ShowItemToolTips = true;
            this.resultsListView.UseCompatibleStateImageBehavior = false;
            this.resultsListView.View = System.Windows.Forms.View.Details;
            this.resultsListView.VirtualMode = true;
            this.resultsListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.resultsListView_ColumnClick);
            this.resultsListView.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.resultsListView_RetrieveVirtualItem);
            this.resultsListView.SelectedIndexChanged += new System.EventHandler(this.resultsListView_SelectedIndexChanged);
            this.resultsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.resultsListView_KeyDown);
            this.resultsListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.resultsListView_MouseDoubleClick);
            // 
            // goButton
            // 
            resources.ApplyResources(this.goButton, "goButton");
            this.goButton.Name = "goButton";
            this.goButton.UseVisualStyleBackColor = true;
            this.goButton.Click += new System.EventHandler(this.goButton_Click);
            // 
            // ReportForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.goButton);
            this.Controls.Add(this.exportButton);
            this.Controls.Add(this.containerComboBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.resultsListView);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.reportButton);
            this.Controls.Add(this.accountComboBox);
            this.Controls.Add(accountLabel);
            this.Controls.Add(containerLabel);
            this.Name = "ReportForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReportForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ReportForm_FormClosed);
            this.Load += new System.EventHandler(this.ReportForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ComboBox accountComboBox;
        private System.Windows.Forms.Button reportButton;
        private System.Windows.Forms.Button closeButton;
        private ExtendedListView resultsListView;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ComboBox containerComboBox;
        private System.Windows.Forms.Button exportButton;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.Button goButton;
    }
}
