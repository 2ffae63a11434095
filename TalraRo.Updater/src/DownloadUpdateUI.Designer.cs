namespace TalraRo.Updater.UI {
	partial class DownloadUpdateUI {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadUpdateUI));
			this.descLabel = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			// descLabel
			resources.ApplyResources(this.descLabel, "descLabel");
			this.descLabel.Name = "descLabel";
			// progressBar
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// DownloadUpdateUI
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.descLabel);
			this.Name = "DownloadUpdateUI";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.DownloadUpdateUI_Load);
			this.SizeChanged += new System.EventHandler(this.DownloadUpdateUI_SizeChanged);
			this.ResumeLayout(false);

		}

		#endregion

		/// <summary>
		/// Its resource text is a format string; Load fills {0} with the product name once.
		/// </summary>
		private System.Windows.Forms.Label descLabel;
		/// <summary>
		/// Shows a Marquee until the first progress report arrives.
		/// </summary>
		private System.Windows.Forms.ProgressBar progressBar;
	}
}
