/*
 * A user control that shows one label, with its text and layout read from the control's resources.
 * It uses the shell font, or the icon-title font when the shell returns none.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer {
	class PreviewNotAvailable : UserControl {
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent() {
            System.Windows.Forms.Label notAvailableLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewNotAvailable));
            notAvailableLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // notAvailableLabel
            // 
            resources.ApplyResources(notAvailableLabel, "notAvailableLabel");
            notAvailableLabel.Name = "notAvailableLabel";
            // 
            // PreviewNotAvailable
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(notAvailableLabel);
            this.Name = "PreviewNotAvailable";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		public PreviewNotAvailable() {
			InitializeComponent();
			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
		}
	}
}
