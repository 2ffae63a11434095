namespace TalraRo.CloudXplorer.AzureFiles.UI {

  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  partial class ServiceSharedAccessSignatureForm {

    private IContainer components;
    private DateTimePicker startDateTimePicker;
    private CheckBox listCheckBox;
    private CheckBox deleteCheckBox;
    private CheckBox writeCheckBox;
    private CheckBox readCheckBox;
    private DateTimePicker expiryDateTimePicker;
    private TextBox policyTextBox;
    private DataGridView signaturesGridView;
    private Button browseButton;
    private Button clearPolicyButton;
    private ContextMenu contextMenu;
    private MenuItem copyMenuItem;
    private ComboBox apiVersionComboBox;
    private CheckBox createCheckBox;
    private DataGridViewTextBoxColumn Property;
    private DataGridViewTextBoxColumn Value;
    private ComboBox protocolComboBox;
    private Label startLabel;
    private Label expiryLabel;
    private Label permissionsLabel;
    private ErrorProvider errorProvider;
    private TextBox ipRangeToTextBox;
    private TextBox ipRangeFromTextBox;

    protected override void Dispose(bool disposing) {

      if (disposing && components != null) {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent() {

      this.components = new System.ComponentModel.Container();

#pragma warning disable 618,612
      System.Windows.Forms.Button closeButton;
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServiceSharedAccessSignatureForm));
      System.Windows.Forms.Label label2;
      System.Windows.Forms.Label label3;
      System.Windows.Forms.Label label4;
      System.Windows.Forms.Label label7;
      System.Windows.Forms.Label label8;
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
      System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
#pragma warning restore 618,612

      this.startLabel = new System.Windows.Forms.Label();
      this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
      this.expiryLabel = new System.Windows.Forms.Label();
      this.listCheckBox = new System.Windows.Forms.CheckBox();
      this.deleteCheckBox = new System.Windows.Forms.CheckBox();
      this.writeCheckBox = new System.Windows.Forms.CheckBox();
      this.readCheckBox = new System.Windows.Forms.CheckBox();
      this.permissionsLabel = new System.Windows.Forms.Label();
      this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
      this.policyTextBox = new System.Windows.Forms.TextBox();
      this.signaturesGridView = new System.Windows.Forms.DataGridView();
      this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.browseButton = new System.Windows.Forms.Button();
      this.clearPolicyButton = new System.Windows.Forms.Button();
      this.contextMenu = new System.Windows.Forms.ContextMenu();
      this.copyMenuItem = new System.Windows.Forms.MenuItem();
      this.apiVersionComboBox = new System.Windows.Forms.ComboBox();
      this.createCheckBox = new System.Windows.Forms.CheckBox();
      this.protocolComboBox = new System.Windows.Forms.ComboBox();
      this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
      this.ipRangeToTextBox = new System.Windows.Forms.TextBox();
      this.ipRangeFromTextBox = new System.Windows.Forms.TextBox();
      closeButton = new System.Windows.Forms.Button();
      label2 = new System.Windows.Forms.Label();
      label3 = new System.Windows.Forms.Label();
      label4 = new System.Windows.Forms.Label();
      label7 = new System.Windows.Forms.Label();
      label8 = new System.Windows.Forms.Label();
      ((System.ComponentModel.ISupportInitialize)(this.signaturesGridView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // closeButton
      // 
      resources.ApplyResources(closeButton, "closeButton");
      closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      closeButton.Name = "closeButton";
      closeButton.UseVisualStyleBackColor = true;
      // 
      // label2
      // 
      resources.ApplyResources(label2, "policyLabel");
      label2.Name = "policyLabel";
      // 
      // label3
      // 
      resources.ApplyResources(label3, "apiVersionLabel");
      label3.Name = "apiVersionLabel";
      // 
      // label4
      // 
      resources.ApplyResources(label4, "protocolLabel");
      label4.Name = "protocolLabel";
      // 
      // label7
      // 
      resources.ApplyResources(label7, "ipRangeLabel");
      label7.Name = "ipRangeLabel";
      // 
      // label8
      // 
      resources.ApplyResources(label8, "ipRangeToLabel");
      label8.Name = "ipRangeToLabel";
      // 
      // startLabel
      // 
      resources.ApplyResources(this.startLabel, "startLabel");
      this.startLabel.Name = "startLabel";
      // 
      // startDateTimePicker
      // 
      this.startDateTimePicker.Checked = false;
      resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
      this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.startDateTimePicker.Name = "startDateTimePicker";
      this.startDateTimePicker.ShowCheckBox = true;
      this.startDateTimePicker.ValueChanged += new System.EventHandler(this.startDateTimePicker_ValueChanged);
      // 
      // expiryLabel
      // 
      resources.ApplyResources(this.expiryLabel, "expiryLabel");
      this.expiryLabel.Name = "expiryLabel";
      // 
      // listCheckBox
      // 
      resources.ApplyResources(this.listCheckBox, "listCheckBox");
      this.listCheckBox.Name = "listCheckBox";
      this.listCheckBox.UseVisualStyleBackColor = true;
      this.listCheckBox.CheckedChanged += new System.EventHandler(this.listCheckBox_CheckedChanged);
      // 
      // deleteCheckBox
      // 
      resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
      this.deleteCheckBox.Name = "deleteCheckBox";
      this.deleteCheckBox.UseVisualStyleBackColor = true;
      this.deleteCheckBox.CheckedChanged += new System.EventHandler(this.deleteCheckBox_CheckedChanged);
      // 
      // writeCheckBox
      // 
      resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
      this.writeCheckBox.Name = "writeCheckBox";
      this.writeCheckBox.UseVisualStyleBackColor = true;
      this.writeCheckBox.CheckedChanged += new System.EventHandler(this.writeCheckBox_CheckedChanged);
      // 
      // readCheckBox
      // 
      resources.ApplyResources(this.readCheckBox, "readCheckBox");
      this.readCheckBox.Name = "readCheckBox";
      this.readCheckBox.UseVisualStyleBackColor = true;
      this.readCheckBox.CheckedChanged += new System.EventHandler(this.readCheckBox_CheckedChanged);
      // 
      // permissionsLabel
      // 
      resources.ApplyResources(this.permissionsLabel, "permissionsLabel");
      this.permissionsLabel.Name = "permissionsLabel";
      // 
      // expiryDateTimePicker
      // 
      this.expiryDateTimePicker.Checked = false;
      resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
      this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
      this.expiryDateTimePicker.Name = "expiryDateTimePicker";
      this.expiryDateTimePicker.ShowCheckBox = true;
      this.expiryDateTimePicker.ValueChanged += new System.EventHandler(this.expiryDateTimePicker_ValueChanged);
      // 
      // policyTextBox
      // 
      this.policyTextBox.BackColor = System.Drawing.SystemColors.Window;
      resources.ApplyResources(this.policyTextBox, "policyTextBox");
      this.policyTextBox.Name = "policyTextBox";
      this.policyTextBox.ReadOnly = true;
      this.policyTextBox.TextChanged += new System.EventHandler(this.policyTextBox_TextChanged);
      // 
      // signaturesGridView
      // 
      this.signaturesGridView.AllowUserToAddRows = false;
      this.signaturesGridView.AllowUserToDeleteRows = false;
      dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
      this.signaturesGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
      resources.ApplyResources(this.signaturesGridView, "signaturesGridView");
      this.signaturesGridView.BackgroundColor = System.Drawing.SystemColors.Window;
      this.signaturesGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.signaturesGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
      this.signaturesGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
      this.signaturesGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
      this.signaturesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
      this.signaturesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Property,
            this.Value});
      this.signaturesGridView.Name = "signaturesGridView";
      this.signaturesGridView.ReadOnly = true;
      this.signaturesGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
      this.signaturesGridView.RowHeadersVisible = false;
      this.signaturesGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
      dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.signaturesGridView.RowsDefaultCellStyle = dataGridViewCellStyle2;
      this.signaturesGridView.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
      this.signaturesGridView.RowTemplate.Height = 24;
      this.signaturesGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
      this.signaturesGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
      this.signaturesGridView.StandardTab = true;
      this.signaturesGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.signaturesGridView_KeyUp);
      this.signaturesGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.signaturesGridView_MouseUp);
      // 
      // Property
      // 
      this.Property.DataPropertyName = "ObjectName";
      this.Property.Frozen = true;
      resources.ApplyResources(this.Property, "Property");
      this.Property.Name = "Property";
      this.Property.ReadOnly = true;
      // 
      // Value
      // 
      this.Value.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.DisplayedCells;
      this.Value.DataPropertyName = "Signature";
      this.Value.FillWeight = 200F;
      resources.ApplyResources(this.Value, "Value");
      this.Value.Name = "Value";
      this.Value.ReadOnly = true;
      // 
      // browseButton
      // 
      resources.ApplyResources(this.browseButton, "browseButton");
      this.browseButton.Name = "browseButton";
      this.browseButton.UseVisualStyleBackColor = true;
      this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
      // 
      // clearPolicyButton
      // 
      resources.ApplyResources(this.clearPolicyButton, "clearPolicyButton");
      this.clearPolicyButton.Name = "clearPolicyButton";
      this.clearPolicyButton.UseVisualStyleBackColor = true;
      this.clearPolicyButton.Click += new System.EventHandler(this.clearPolicyButton_Click);
      // 
      // contextMenu
      // 
      this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.copyMenuItem});
      // 
      // copyMenuItem
      // 
      this.copyMenuItem.Index = 0;
      resources.ApplyResources(this.copyMenuItem, "copyMenuItem");
      this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
      // 
      // apiVersionComboBox
      // 
      this.apiVersionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.apiVersionComboBox.Items.AddRange(new object[] {
            resources.GetString("apiVersionComboBox.Items"),
            resources.GetString("apiVersionComboBox.Items1"),
            resources.GetString("apiVersionComboBox.Items2"),
            resources.GetString("apiVersionComboBox.Items3"),
            resources.GetString("apiVersionComboBox.Items4")});
      resources.ApplyResources(this.apiVersionComboBox, "apiVersionComboBox");
      this.apiVersionComboBox.Name = "apiVersionComboBox";
      this.apiVersionComboBox.SelectedIndexChanged += new System.EventHandler(this.apiVersionComboBox_SelectedIndexChanged);
      // 
      // createCheckBox
      // 
      resources.ApplyResources(this.createCheckBox, "createCheckBox");
      this.createCheckBox.Name = "createCheckBox";
      this.createCheckBox.UseVisualStyleBackColor = true;
      this.createCheckBox.CheckedChanged += new System.EventHandler(this.createCheckBox_CheckedChanged);
      // 
      // protocolComboBox
      // 
      this.protocolComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.protocolComboBox.Items.AddRange(new object[] {
            resources.GetString("protocolComboBox.Items"),
            resources.GetString("protocolComboBox.Items1")});
      resources.ApplyResources(this.protocolComboBox, "protocolComboBox");
      this.protocolComboBox.Name = "protocolComboBox";
      this.protocolComboBox.SelectedIndexChanged += new System.EventHandler(this.protocolComboBox_SelectedIndexChanged);
      // 
      // errorProvider
      // 
      this.errorProvider.ContainerControl = this;
      resources.ApplyResources(this.errorProvider, "errorProvider");
      // 
      // ipRangeToTextBox
      // 
      this.errorProvider.SetIconPadding(this.ipRangeToTextBox, ((int)(resources.GetObject("ipRangeToTextBox.IconPadding"))));
      resources.ApplyResources(this.ipRangeToTextBox, "ipRangeToTextBox");
      this.ipRangeToTextBox.Name = "ipRangeToTextBox";
      this.ipRangeToTextBox.TextChanged += new System.EventHandler(this.ipRangeToTextBox_TextChanged);
      // 
      // ipRangeFromTextBox
      // 
      resources.ApplyResources(this.ipRangeFromTextBox, "ipRangeFromTextBox");
      this.ipRangeFromTextBox.Name = "ipRangeFromTextBox";
      this.ipRangeFromTextBox.TextChanged += new System.EventHandler(this.ipRangeFromTextBox_TextChanged);
      // 
      // ServiceSharedAccessSignatureForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.CancelButton = closeButton;
      this.Controls.Add(this.ipRangeToTextBox);
      this.Controls.Add(this.ipRangeFromTextBox);
      this.Controls.Add(label8);
      this.Controls.Add(label7);
      this.Controls.Add(this.protocolComboBox);
      this.Controls.Add(label4);
      this.Controls.Add(this.createCheckBox);
      this.Controls.Add(this.apiVersionComboBox);
      this.Controls.Add(label3);
      this.Controls.Add(this.clearPolicyButton);
      this.Controls.Add(this.browseButton);
      this.Controls.Add(this.signaturesGridView);
      this.Controls.Add(this.policyTextBox);
      this.Controls.Add(label2);
      this.Controls.Add(closeButton);
      this.Controls.Add(this.expiryLabel);
      this.Controls.Add(this.listCheckBox);
      this.Controls.Add(this.deleteCheckBox);
      this.Controls.Add(this.writeCheckBox);
      this.Controls.Add(this.readCheckBox);
      this.Controls.Add(this.permissionsLabel);
      this.Controls.Add(this.expiryDateTimePicker);
      this.Controls.Add(this.startLabel);
      this.Controls.Add(this.startDateTimePicker);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ServiceSharedAccessSignatureForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.Load += new System.EventHandler(this.ServiceSharedAccessSignatureForm_Load);
      ((System.ComponentModel.ISupportInitialize)(this.signaturesGridView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
