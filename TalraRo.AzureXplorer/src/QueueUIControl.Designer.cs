namespace TalraRo.AzureXplorer
{
    partial class QueueUIControl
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
            System.Windows.Forms.ColumnHeader idColumnHeader;
            System.Windows.Forms.ColumnHeader insertTimeHeader;
            System.Windows.Forms.ColumnHeader expirationTimeColInfoHeader;
            System.Windows.Forms.ColumnHeader dequeueCountHeader;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueueUIControl));
            this.queueListView = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList();
            idColumnHeader = new System.Windows.Forms.ColumnHeader();
            insertTimeHeader = new System.Windows.Forms.ColumnHeader();
            expirationTimeColInfoHeader = new System.Windows.Forms.ColumnHeader();
            dequeueCountHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // idColumnHeader
            // 
            resources.ApplyResources(idColumnHeader, "idColumnHeader");
            // 
            // insertTimeHeader
            // 
            resources.ApplyResources(insertTimeHeader, "insertTimeColumnHeader");
            // 
            // expirationTimeColInfoHeader
            // 
            resources.ApplyResources(expirationTimeColInfoHeader, "expirationTimeColumnHeader");
            // 
            // dequeueCountHeader
            // 
            resources.ApplyResources(dequeueCountHeader, "dequeueCountColumnHeader");
            // 
            // queueListView
            // 
            this.queueListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            idColumnHeader,
            insertTimeHeader,
            expirationTimeColInfoHeader,
            dequeueCountHeader});
            resources.ApplyResources(this.queueListView, "queueListView");
            this.queueListView.FullRowSelect = true;
            this.queueListView.MultiSelect = false;
            this.queueListView.Name = "queueListView";
            this.queueListView.ShowItemToolTips = true;
            this.queueListView.SmallImageList = this.imageList;
            this.queueListView.UseCompatibleStateImageBehavior = false;
            this.queueListView.View = System.Windows.Forms.View.Details;
            this.queueListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.queueListView_KeyDown);
            this.queueListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.queueListView_MouseDoubleClick);
            // 
            // imageList
            // 
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList.Images.SetKeyName(0, "eps_closed.bmp");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.queueListView);
            this.Name = "QueueUIControl";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListView queueListView;
        private System.Windows.Forms.ImageList imageList;
    }
}
