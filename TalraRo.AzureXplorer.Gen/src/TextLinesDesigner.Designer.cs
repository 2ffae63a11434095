namespace TalraRo.AzureXplorer.Gen {

    partial class TextLinesDesigner {

        private global::System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        private void InitializeComponent() {
            var resources = new global::System.ComponentModel.ComponentResourceManager(typeof(TextLinesDesigner));
            this.textBox = new global::System.Windows.Forms.TextBox();
            this.browseButton = new global::System.Windows.Forms.Button();
            this.seqCheckBox = new global::System.Windows.Forms.CheckBox();
            this.openFileDialog = new global::System.Windows.Forms.OpenFileDialog();
            var filenameLabel = new global::System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // filenameLabel
            // 
            resources.ApplyResources(filenameLabel, "filenameLabel");
            filenameLabel.Name = "filenameLabel";
            // 
            // textBox
            // 
            this.textBox.AutoCompleteMode = global::System.Windows.Forms.AutoCompleteMode.Suggest;
            this.textBox.AutoCompleteSource = global::System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.Leave += new global::System.EventHandler(this.textBox_Leave);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new global::System.EventHandler(this.browseButton_Click);
            // 
            // seqCheckBox
            // 
            resources.ApplyResources(this.seqCheckBox, "seqCheckBox");
            this.seqCheckBox.Name = "seqCheckBox";
            this.seqCheckBox.UseVisualStyleBackColor = true;
            this.seqCheckBox.CheckedChanged += new global::System.EventHandler(this.seqCheckBox_CheckedChanged);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "*.*";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            // 
            // TextLinesDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.seqCheckBox);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.textBox);
            this.Controls.Add(filenameLabel);
            this.Name = "TextLinesDesigner";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private global::System.Windows.Forms.TextBox textBox;
        private global::System.Windows.Forms.Button browseButton;
        private global::System.Windows.Forms.CheckBox seqCheckBox;
        private global::System.Windows.Forms.OpenFileDialog openFileDialog;
    }
}
