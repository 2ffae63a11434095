namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    partial class TextLinesDesigner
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label filenameLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextLinesDesigner));
            this.textBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.seqCheckBox = new System.Windows.Forms.CheckBox();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            filenameLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // filenameLabel
            // 
            resources.ApplyResources(filenameLabel, "filenameLabel");
            filenameLabel.Name = "filenameLabel";
            // 
            // textBox
            // 
            this.textBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.Leave += new System.EventHandler(this.textBox_Leave);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // seqCheckBox
            // 
            resources.ApplyResources(this.seqCheckBox, "seqCheckBox");
            this.seqCheckBox.Name = "seqCheckBox";
            this.seqCheckBox.UseVisualStyleBackColor = true;
            this.seqCheckBox.CheckedChanged += new System.EventHandler(this.seqCheckBox_CheckedChanged);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "*.*";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // TextLinesDesigner
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.seqCheckBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.textBox);
            this.Controls.Add(filenameLabel);
            this.Name = "TextLinesDesigner";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.CheckBox seqCheckBox;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
    }
}
