namespace TalraRo.AzureXplorer.Gen
{
    partial class GuidDesigner
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.CheckBox sequentialCheckBox;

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
            this.sequentialCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label label;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GuidDesigner));
            label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(label, "descLabel");
            label.Name = "descLabel";
            // 
            // sequentialCheckBox
            // 
            resources.ApplyResources(this.sequentialCheckBox, "sequentialCheckBox");
            this.sequentialCheckBox.Name = "sequentialCheckBox";
            this.sequentialCheckBox.UseVisualStyleBackColor = true;
            this.sequentialCheckBox.CheckedChanged += new System.EventHandler(this.sequentialCheckBox_CheckedChanged);
            // 
            // GuidDesigner
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sequentialCheckBox);
            this.Controls.Add(label);
            this.Name = "GuidDesigner";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
