partial class TableDataForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
        if( disposing && (components != null) )
        {
            components.Dispose();
        }
        base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.label1 = new System.Windows.Forms.Label();
        this.txtFile = new System.Windows.Forms.TextBox();
        this.btnOpenFile = new System.Windows.Forms.Button();
        this.cboTable = new System.Windows.Forms.ComboBox();
        this.label2 = new System.Windows.Forms.Label();
        this.openFile = new System.Windows.Forms.OpenFileDialog();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.radioDSV = new System.Windows.Forms.RadioButton();
        this.radioXml = new System.Windows.Forms.RadioButton();
        this.cboDelimiter = new System.Windows.Forms.ComboBox();
        this.label3 = new System.Windows.Forms.Label();
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnImport = new System.Windows.Forms.Button();
        this.chkDeleteExisting = new System.Windows.Forms.CheckBox();
        this.btnSample = new System.Windows.Forms.Button();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point( 20, 16 );
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size( 106, 12 );
        this.label1.TabIndex = 0;
        this.label1.Text = "Target storage table:";
        // 
        // txtFile
        // 
        this.txtFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
        this.txtFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
        this.txtFile.Location = new System.Drawing.Point( 22, 123 );
        this.txtFile.Name = "txtFile";
        this.txtFile.Size = new System.Drawing.Size( 345, 21 );
        this.txtFile.TabIndex = 3;
        this.txtFile.TextChanged += new System.EventHandler( this.TxtFile_TextChanged );
        // 
        // btnOpenFile
        // 
        this.btnOpenFile.Location = new System.Drawing.Point( 375, 121 );
        this.btnOpenFile.Name = "btnOpenFile";
        this.btnOpenFile.Size = new System.Drawing.Size( 75, 24 );
        this.btnOpenFile.TabIndex = 4;
        this.btnOpenFile.Text = "Browse...";
        this.btnOpenFile.UseVisualStyleBackColor = true;
        this.btnOpenFile.Click += new System.EventHandler( this.btnOpenFile_Click );
        // 
        // cboTable
        // 
        this.cboTable.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cboTable.FormattingEnabled = true;
        this.cboTable.Location = new System.Drawing.Point( 22, 31 );
        this.cboTable.Name = "cboTable";
        this.cboTable.Size = new System.Drawing.Size( 345, 20 );
        this.cboTable.TabIndex = 1;
        this.cboTable.SelectedIndexChanged += new System.EventHandler( this.CboTable_SelectedIndexChanged );
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point( 22, 108 );
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size( 85, 12 );
        this.label2.TabIndex = 2;
        this.label2.Text = "Source CSV file:";
        // 
        // openFile
        // 
        this.openFile.DefaultExt = "csv";
        this.openFile.Filter = "Comma-Separated Values Files (*.csv)|*.csv|Delimiter-Separated Values Files (*.dsv" +
            ";*.txt)|*.dsv;*.txt|XML Files (*.xml)|*.xml|All files (*.*)|*.*";
        this.openFile.SupportMultiDottedExtensions = true;
        // 
        // groupBox1
        // 
        this.groupBox1.Controls.Add( this.radioDSV );
        this.groupBox1.Controls.Add( this.radioXml );
        this.groupBox1.Controls.Add( this.cboDelimiter );
        this.groupBox1.Controls.Add( this.label3 );
        this.groupBox1.Location = new System.Drawing.Point( 22, 64 );
        this.groupBox1.Name = "groupBox1";
        this.groupBox1.Size = new System.Drawing.Size( 428, 39 );
        this.groupBox1.TabIndex = 9;
        this.groupBox1.TabStop = false;
        // 
        // radioDSV
        // 
        this.radioDSV.AutoSize = true;
        this.radioDSV.Location = new System.Drawing.Point( 112, 10 );
        this.radioDSV.Name = "radioDSV";
        this.radioDSV.Size = new System.Drawing.Size( 143, 16 );
        this.radioDSV.TabIndex = 1;
        this.radioDSV.Text = "Delimiter-Separated Values";
        this.radioDSV.UseVisualStyleBackColor = true;
        this.radioDSV.CheckedChanged += new System.EventHandler( this.radioDSV_CheckedChanged );
        // 
        // radioXml
        // 
        this.radioXml.AutoSize = true;
        this.radioXml.Checked = true;
        this.radioXml.Location = new System.Drawing.Point( 14, 10 );
        this.radioXml.Name = "radioXml";
        this.radioXml.Size = new System.Drawing.Size( 92, 16 );
        this.radioXml.TabIndex = 0;
        this.radioXml.TabStop = true;
        this.radioXml.Text = "Atom XML";
        this.radioXml.UseVisualStyleBackColor = true;
        this.radioXml.CheckedChanged += new System.EventHandler( this.radioXml_CheckedChanged );
        // 
        // cboDelimiter
        // 
        this.cboDelimiter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cboDelimiter.Enabled = false;
        this.cboDelimiter.FormattingEnabled = true;
        this.cboDelimiter.Items.AddRange( new object[] {
        ", (comma)",
        "; (semi-colon)",
        "  (tab)",
        "| (pipe)",
        ": (colon)",
        "User Defined"} );
        this.cboDelimiter.Location = new System.Drawing.Point( 332, 8 );
        this.cboDelimiter.Name = "cboDelimiter";
        this.cboDelimiter.Size = new System.Drawing.Size( 77, 20 );
        this.cboDelimiter.TabIndex = 3;
        this.cboDelimiter.SelectedIndexChanged += new System.EventHandler( this.CboDelimiter_SelectedIndexChanged );
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Enabled = false;
        this.label3.Location = new System.Drawing.Point( 262, 12 );
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size( 65, 12 );
        this.label3.TabIndex = 2;
        this.label3.Text = "Delimiters:";
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnCancel.Location = new System.Drawing.Point( 375, 215 );
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Size = new System.Drawing.Size( 75, 24 );
        this.btnCancel.TabIndex = 10;
        this.btnCancel.Text = "&Cancel";
        this.btnCancel.UseVisualStyleBackColor = true;
        // 
        // btnImport
        // 
        this.btnImport.Location = new System.Drawing.Point( 294, 215 );
        this.btnImport.Name = "btnImport";
        this.btnImport.Size = new System.Drawing.Size( 75, 24 );
        this.btnImport.TabIndex = 11;
        this.btnImport.Text = "I&mport";
        this.btnImport.UseVisualStyleBackColor = true;
        this.btnImport.Click += new System.EventHandler( this.btnImport_Click );
        // 
        // chkDeleteExisting
        // 
        this.chkDeleteExisting.AutoSize = true;
        this.chkDeleteExisting.Location = new System.Drawing.Point( 22, 157 );
        this.chkDeleteExisting.Name = "chkDeleteExisting";
        this.chkDeleteExisting.Size = new System.Drawing.Size( 123, 16 );
        this.chkDeleteExisting.TabIndex = 12;
        this.chkDeleteExisting.Text = "Delete existing entities before import";
        this.chkDeleteExisting.UseVisualStyleBackColor = true;
        // 
        // btnSample
        // 
        this.btnSample.Location = new System.Drawing.Point( 213, 215 );
        this.btnSample.Name = "btnSample";
        this.btnSample.Size = new System.Drawing.Size( 75, 24 );
        this.btnSample.TabIndex = 13;
        this.btnSample.Text = "&Sample...";
        this.btnSample.UseVisualStyleBackColor = true;
        this.btnSample.Click += new System.EventHandler( this.btnSample_Click );
        // 
        // TableDataForm
        // 
        this.AcceptButton = this.btnImport;
        this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 12F );
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new System.Drawing.Size( 472, 251 );
        this.Controls.Add( this.btnSample );
        this.Controls.Add( this.chkDeleteExisting );
        this.Controls.Add( this.btnImport );
        this.Controls.Add( this.btnCancel );
        this.Controls.Add( this.groupBox1 );
        this.Controls.Add( this.cboTable );
        this.Controls.Add( this.label2 );
        this.Controls.Add( this.btnOpenFile );
        this.Controls.Add( this.txtFile );
        this.Controls.Add( this.label1 );
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "TableDataForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Text = "Import Flat File";
        this.Load += new System.EventHandler( this.TableDataForm_Load );
        this.groupBox1.ResumeLayout( false );
        this.groupBox1.PerformLayout();
        this.ResumeLayout( false );
        this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox txtFile;
    private System.Windows.Forms.Button btnOpenFile;
    private System.Windows.Forms.ComboBox cboTable;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.OpenFileDialog openFile;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.RadioButton radioDSV;
    private System.Windows.Forms.RadioButton radioXml;
    private System.Windows.Forms.ComboBox cboDelimiter;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.Button btnImport;
    private System.Windows.Forms.CheckBox chkDeleteExisting;
    private System.Windows.Forms.Button btnSample;
}
