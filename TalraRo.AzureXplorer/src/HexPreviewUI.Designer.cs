namespace TalraRo.AzureXplorer
{
    partial class HexPreviewUI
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HexPreviewUI));
            this.hexBox = new Be.Windows.Forms.HexBox();
            this.SuspendLayout();
            // 
            // hexBox
            // 
            this.hexBox.BackColor = System.Drawing.SystemColors.Window;
            this.hexBox.BackColorDisabled = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.hexBox, "hexBox");
            this.hexBox.LineInfoForeColor = System.Drawing.Color.Empty;
            this.hexBox.LineInfoVisible = true;
            this.hexBox.Name = "hexBox";
            this.hexBox.ReadOnly = true;
            this.hexBox.SelectionBackColor = System.Drawing.SystemColors.HotTrack;
            this.hexBox.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.hexBox.ShadowSelectionColor = System.Drawing.Color.FromArgb(100, 60, 188, 255);
            this.hexBox.StringViewVisible = true;
            this.hexBox.UseFixedBytesPerLine = true;
            this.hexBox.VScrollBarVisible = true;
            // 
            // HexPreviewUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hexBox);
            this.Name = "HexPreviewUI";
            this.Load += new System.EventHandler(this.HexPreviewUI_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private Be.Windows.Forms.HexBox hexBox;
    }
}
