namespace TalraRo.Updater.UI {
	partial class NoUpdateUI {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NoUpdateUI));
			this.descLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// descLabel
			resources.ApplyResources(this.descLabel, "descLabel");
			this.descLabel.Name = "descLabel";
			// NoUpdateUI
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.descLabel);
			this.Name = "NoUpdateUI";
			resources.ApplyResources(this, "$this");
			this.Load += new System.EventHandler(this.NoUpdateUI_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// Its resource text is a format string; Initialize fills {0} with the product name.
		/// </summary>
		private System.Windows.Forms.Label descLabel;
	}
}
