/*
 * Shows a read-only properties dialog for the given cloud items. A controller built from the items
 * supplies a model whose name, type, path, modification time, ETag and icon fill the text boxes on
 * load. The size is filled in later by an asynchronous calculation whose callbacks check
 * IsDisposed, so a closed dialog is neither updated nor kept calculating. The icon bitmap is
 * disposed when the form closes, and the model is disposed with the form.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class FilePropertiesForm : Form
    {
        #region Properties

        public FilePropertiesController Controller { get; private set; }

        #endregion

        #region Constructors

        public FilePropertiesForm(
            Common.Storage.ICloudItem[] items)
        {
            InitializeComponent();
            Common.FormHelper.Init(this);

            Controller = new FilePropertiesController(items);
        }

        #endregion

        #region Event Handlers

        private void PropertiesForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            nameTextBox.Text = model.Name;
            typeTextBox.Text = model.TypeName;
            pathTextBox.Text = model.Path;
            modifiedTextBox.Text = model.LastModified;
            etagTextBox.Text = model.ETag;

            var icon = model.Icon;
            if (icon != null)
            {
                pictureBox.Image = icon.ToBitmap();
            }

            // The item name is appended to the title from resources, so a title T becomes "T -
            // a.txt".
            this.Text = string.Join(" - ", this.Text, model.Name);

            async void calcLength()
            {
                await Controller.CalcLength(
                    () =>
                    {
                        // The user may close the dialog before the calculation ends, so this guard
                        // skips writing to controls of a disposed form.
                        if (!IsDisposed)
                            sizeTextBox.Text = model.Length;
                    },
                    () => IsDisposed);
            }

            // BeginInvoke queues the calculation on the UI thread to run after Load returns, so
            // the dialog appears before the size work starts.
            BeginInvoke(new MethodInvoker(calcLength));
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void PropertiesForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                cancelButton_Click(sender, e);
                e.Handled = true;
            }
        }

        private void PropertiesForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The image is a separate bitmap converted from the model's icon in Load, so it is
            // disposed here in addition to the icon.
            if (pictureBox.Image != null)
            {
                // dispose icon image
                pictureBox.Image.Dispose();
            }
        }

        private void urlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Handled is set first and cleared again for every key except Ctrl+A, so only that
            // combination is consumed, selecting the whole text.
            e.Handled = true;

            if (e.KeyData == (Keys.A | Keys.Control))
            {
                var textBox = (TextBox)sender;
                textBox.SelectAll();
            }
            else
            {
                e.Handled = false;
            }
        }

        #endregion

        #region InitializeComponent

        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // The model holds the cached shell icon, which is released here together with the
                // designer components.
                Controller.Model.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.TextBox etagTextBox;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePropertiesForm));
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.etagTextBox = new System.Windows.Forms.TextBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Label typeLabel;
            System.Windows.Forms.Label pathLabel;
            System.Windows.Forms.Label sizeLabel;
            System.Windows.Forms.Label modifiedLabel;
            System.Windows.Forms.Label eTagLabel;
            System.Windows.Forms.Button closeButton;
            typeLabel = new System.Windows.Forms.Label();
            pathLabel = new System.Windows.Forms.Label();
            sizeLabel = new System.Windows.Forms.Label();
            modifiedLabel = new System.Windows.Forms.Label();
            eTagLabel = new System.Windows.Forms.Label();
            closeButton = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            closeButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // typeLabel
            // 
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";
            // 
            // pathLabel
            // 
            resources.ApplyResources(pathLabel, "pathLabel");
            pathLabel.Name = "pathLabel";
            // 
            // sizeLabel
            // 
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";
            // 
            // modifiedLabel
            // 
            resources.ApplyResources(modifiedLabel, "modifiedLabel");
            modifiedLabel.Name = "modifiedLabel";
            // 
            // eTagLabel
            // 
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            // 
            // modifiedTextBox
            // 
            this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // pathTextBox
            // 
            resources.ApplyResources(this.pathTextBox, "pathTextBox");
            this.pathTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.pathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pathTextBox.Name = "pathTextBox";
            this.pathTextBox.ReadOnly = true;
            this.pathTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.urlTextBox_KeyDown);
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.etagTextBox);
            this.generalTabPage.Controls.Add(eTagLabel);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.pathTextBox);
            this.generalTabPage.Controls.Add(modifiedLabel);
            this.generalTabPage.Controls.Add(sizeLabel);
            this.generalTabPage.Controls.Add(pathLabel);
            this.generalTabPage.Controls.Add(typeLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // etagTextBox
            // 
            this.etagTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.etagTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.etagTextBox, "etagTextBox");
            this.etagTextBox.Name = "etagTextBox";
            this.etagTextBox.ReadOnly = true;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // FilePropertiesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(closeButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FilePropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
