using System.Windows.Forms;
namespace TalraRo.AzureXplorer.Gen
{
    internal partial class BinaryDesigner
    {
        #region Code

        /// <summary><see cref="System.ComponentModel.IContainer"/></summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary><see cref="NumericUpDown"/></summary>
        private NumericUpDown numericUpDown;

        #endregion Code

        #region Dispose

        /// <summary><see cref="System.ComponentModel.Component.Dispose(bool)"/></summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose

        #region InitializeComponent

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label maxLengthLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BinaryDesigner));
            this.numericUpDown = new System.Windows.Forms.NumericUpDown();
            maxLengthLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // maxLengthLabel
            // 
            resources.ApplyResources(maxLengthLabel, "maxLengthLabel");
            maxLengthLabel.Name = "maxLengthLabel";
            // 
            // numericUpDown
            // 
            resources.ApplyResources(this.numericUpDown, "numericUpDown");
            this.numericUpDown.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
            this.numericUpDown.Name = "numericUpDown";
            this.numericUpDown.ValueChanged += new System.EventHandler(this.numericUpDown_ValueChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDown);
            this.Controls.Add(maxLengthLabel);
            this.Name = "BinaryDesigner";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion InitializeComponent
    }
}
