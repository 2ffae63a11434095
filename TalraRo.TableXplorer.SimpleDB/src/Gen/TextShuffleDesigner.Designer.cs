namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    partial class TextShuffleDesigner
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
            System.Windows.Forms.Label textLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TextShuffleDesigner));
            this.textBox = new System.Windows.Forms.TextBox();
            textLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textLabel
            // 
            resources.ApplyResources(textLabel, "textLabel");
            textLabel.Name = "textLabel";
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.Leave += new System.EventHandler(this.textBox_Leave);
            // 
            // TextShuffleDesigner
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.textBox);
            this.Controls.Add(textLabel);
            this.Name = "TextShuffleDesigner";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBox;
    }
}
