namespace TalraRo.AzureXplorer.UI
{
    internal partial class AffinityGroupPropertiesForm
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
            System.Windows.Forms.GroupBox generalGroupBox;
            System.Windows.Forms.TextBox locTextBox;
            System.Windows.Forms.Label locLabel;
            System.Windows.Forms.TextBox descTextBox;
            System.Windows.Forms.Label descLabel;
            System.Windows.Forms.TextBox labelTextBox;
            System.Windows.Forms.Label labelLabel;
            System.Windows.Forms.TextBox nameTextBox;
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.GroupBox servicesGroupBox;
            System.Windows.Forms.ColumnHeader nameColumnHeader;
            System.Windows.Forms.Button closeButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AffinityGroupPropertiesForm));
            this.bindingSource = new System.Windows.Forms.BindingSource();
            this.servicesListView = new System.Windows.Forms.ListView();
            generalGroupBox = new System.Windows.Forms.GroupBox();
            locTextBox = new System.Windows.Forms.TextBox();
            locLabel = new System.Windows.Forms.Label();
            descTextBox = new System.Windows.Forms.TextBox();
            descLabel = new System.Windows.Forms.Label();
            labelTextBox = new System.Windows.Forms.TextBox();
            labelLabel = new System.Windows.Forms.Label();
            nameTextBox = new System.Windows.Forms.TextBox();
            nameLabel = new System.Windows.Forms.Label();
            servicesGroupBox = new System.Windows.Forms.GroupBox();
            nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            closeButton = new System.Windows.Forms.Button();
            generalGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            servicesGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // generalGroupBox
            // 
            resources.ApplyResources(generalGroupBox, "generalGroupBox");
            generalGroupBox.Controls.Add(locTextBox);
            generalGroupBox.Controls.Add(locLabel);
            generalGroupBox.Controls.Add(descTextBox);
            generalGroupBox.Controls.Add(descLabel);
            generalGroupBox.Controls.Add(labelTextBox);
            generalGroupBox.Controls.Add(labelLabel);
            generalGroupBox.Controls.Add(nameTextBox);
            generalGroupBox.Controls.Add(nameLabel);
            generalGroupBox.Name = "generalGroupBox";
            generalGroupBox.TabStop = false;
            // 
            // locTextBox
            // 
            locTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            locTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Location", true));
            resources.ApplyResources(locTextBox, "locTextBox");
            locTextBox.Name = "locTextBox";
            locTextBox.ReadOnly = true;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(TalraRo.AzureXplorer.Services.ManagementService.AffinityGroup);
            // 
            // locLabel
            // 
            resources.ApplyResources(locLabel, "locLabel");
            locLabel.Name = "locLabel";
            // 
            // descTextBox
            // 
            descTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            descTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Description", true));
            resources.ApplyResources(descTextBox, "descTextBox");
            descTextBox.Name = "descTextBox";
            descTextBox.ReadOnly = true;
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";
            // 
            // labelTextBox
            // 
            labelTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            labelTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Label", true));
            resources.ApplyResources(labelTextBox, "labelTextBox");
            labelTextBox.Name = "labelTextBox";
            labelTextBox.ReadOnly = true;
            // 
            // labelLabel
            // 
            resources.ApplyResources(labelLabel, "labelLabel");
            labelLabel.Name = "labelLabel";
            // 
            // nameTextBox
            // 
            nameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            nameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Name", true));
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.Name = "nameTextBox";
            nameTextBox.ReadOnly = true;
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // servicesGroupBox
            // 
            resources.ApplyResources(servicesGroupBox, "servicesGroupBox");
            servicesGroupBox.Controls.Add(this.servicesListView);
            servicesGroupBox.Name = "servicesGroupBox";
            servicesGroupBox.TabStop = false;
            // 
            // servicesListView
            // 
            this.servicesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            nameColumnHeader});
            this.servicesListView.FullRowSelect = true;
            this.servicesListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            // Made from their headers: Mono cannot add a group that was deserialized from resources.
            new System.Windows.Forms.ListViewGroup(resources.GetString("servicesListView.Groups")),
            new System.Windows.Forms.ListViewGroup(resources.GetString("servicesListView.Groups1"))});
            resources.ApplyResources(this.servicesListView, "servicesListView");
            this.servicesListView.Name = "servicesListView";
            this.servicesListView.UseCompatibleStateImageBehavior = false;
            this.servicesListView.View = System.Windows.Forms.View.Details;
            // 
            // nameColumnHeader
            // 
            resources.ApplyResources(nameColumnHeader, "nameColumnHeader");
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // AffinityGroupPropertiesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(closeButton);
            this.Controls.Add(servicesGroupBox);
            this.Controls.Add(generalGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AffinityGroupPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AffinityGroupPropertiesForm_Load);
            generalGroupBox.ResumeLayout(false);
            generalGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            servicesGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView servicesListView;
        private System.Windows.Forms.BindingSource bindingSource;
    }
}
