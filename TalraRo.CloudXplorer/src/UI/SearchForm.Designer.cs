namespace TalraRo.CloudXplorer.UI
{
    partial class SearchForm
    {
        System.ComponentModel.IContainer components;
        System.Windows.Forms.TextBox searchTextBox;
        System.Windows.Forms.ComboBox accountComboBox;
        System.Windows.Forms.Button searchButton;
        System.Windows.Forms.Button closeButton;
        ExtendedListView resultsListView;
        System.Windows.Forms.Button cancelButton;
        System.Windows.Forms.RadioButton depthSearchRadioButton;
        System.Windows.Forms.RadioButton patternSearchRadioButton;
        System.Windows.Forms.Button goButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (SearchForm));
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.accountComboBox = new System.Windows.Forms.ComboBox();
            this.searchButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.depthSearchRadioButton = new System.Windows.Forms.RadioButton();
            this.patternSearchRadioButton = new System.Windows.Forms.RadioButton();
            System.Windows.Forms.Label searchLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label accountLabel = new System.Windows.Forms.Label();
            this.resultsListView = new ExtendedListView();
            System.Windows.Forms.ColumnHeader pathColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader containerColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader sizeColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader dateModifiedColumnHeader = new System.Windows.Forms.ColumnHeader();
            System.Windows.Forms.ColumnHeader typeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.goButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // searchLabel
            //
            resources.ApplyResources(searchLabel, "searchLabel");
            searchLabel.Name = "searchLabel";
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
            // containerColumnHeader
            //
            resources.ApplyResources(containerColumnHeader, "containerColumnHeader");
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
            // searchTextBox
            //
            resources.ApplyResources(this.searchTextBox, "searchTextBox");
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
            this.searchTextBox.Enter += new System.EventHandler(this.searchTextBox_Enter);
            this.searchTextBox.Leave += new System.EventHandler(this.searchTextBox_Leave);
            // 
            // accountComboBox
            //
            this.accountComboBox.DisplayMember = "ExtendedDisplayName";
            this.accountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.accountComboBox, "accountComboBox");
            this.accountComboBox.Name = "accountComboBox";
            this.accountComboBox.SelectedIndexChanged += new System.EventHandler(this.accountComboBox_SelectedIndexChanged);
            // 
            // searchButton
            //
            resources.ApplyResources(this.searchButton, "searchButton");
            this.searchButton.Name = "searchButton";
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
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
            // depthSearchRadioButton
            //
            resources.ApplyResources(this.depthSearchRadioButton, "depthSearchRadioButton");
            this.depthSearchRadioButton.Checked = true;
            this.depthSearchRadioButton.Name = "depthSearchRadioButton";
            this.depthSearchRadioButton.TabStop = true;
            this.depthSearchRadioButton.UseVisualStyleBackColor = true;
            // 
            // patternSearchRadioButton
            //
            resources.ApplyResources(this.patternSearchRadioButton, "patternSearchRadioButton");
            this.patternSearchRadioButton.Name = "patternSearchRadioButton";
            this.patternSearchRadioButton.UseVisualStyleBackColor = true;
            // 
            // resultsListView
            //
            resources.ApplyResources(this.resultsListView, "resultsListView");
            this.resultsListView.Columns.AddRange(new[]
                {
                    pathColumnHeader,
                    containerColumnHeader,
                    sizeColumnHeader,
                    dateModifiedColumnHeader,
                    typeColumnHeader
                });
            this.resultsListView.FullRowSelect = true;
            this.resultsListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.resultsListView.HideSelection = false;
            this.resultsListView.MultiSelect = false;
            this.resultsListView.Name = "resultsListView";
            this.resultsListView.ShowGroups = false;
            this.resultsListView.ShowItemToolTips = true;
            this.resultsListView.UseCompatibleStateImageBehavior = false;
            this.resultsListView.View = System.Windows.Forms.View.Details;
            this.resultsListView.VirtualMode = true;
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
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.closeButton;
            this.Controls.Add(this.goButton);
            this.Controls.Add(this.patternSearchRadioButton);
            this.Controls.Add(this.depthSearchRadioButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.resultsListView);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.accountComboBox);
            this.Controls.Add(accountLabel);
            this.Controls.Add(this.searchTextBox);
            this.Controls.Add(searchLabel);
            this.Name = "SearchForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SearchForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SearchForm_FormClosed);
            this.Load += new System.EventHandler(this.SearchForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
