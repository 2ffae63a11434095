namespace TalraRo.Updater.UI {
	partial class ErrorUI {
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ErrorUI));
			this.textBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// textBox
			this.textBox.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.textBox, "textBox");
			this.textBox.Name = "textBox";
			this.textBox.ReadOnly = true;
			this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
			// ErrorUI
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.textBox);
			this.Name = "ErrorUI";
			resources.ApplyResources(this, "$this");
			this.SizeChanged += new System.EventHandler(this.ErrorUI_SizeChanged);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		/// <summary>
		/// ReadOnly, with BackColor set to Window so it is not drawn grey like a read-only box by
		/// default.
		/// </summary>
		private System.Windows.Forms.TextBox textBox;
	}
}
