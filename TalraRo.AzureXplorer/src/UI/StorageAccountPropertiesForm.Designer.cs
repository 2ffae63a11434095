using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Resources;

namespace TalraRo.AzureXplorer.UI {

    partial class StorageAccountPropertiesForm {

        private IContainer components;
        private PropertyGrid propertyGrid;
        private Button okButton;
        private Button cancelButton;
        private BindingSource bindingSource;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {

            var descLabel = new Label();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(StorageAccountPropertiesForm));

            this.propertyGrid = new PropertyGrid();
            this.bindingSource = new System.Windows.Forms.BindingSource();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            
            ((ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();

            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";

            // 
            // propertyGrid
            //
            resources.ApplyResources(this.propertyGrid, "propertyGrid");
            this.propertyGrid.DataBindings.Add(new System.Windows.Forms.Binding("SelectedObject", bindingSource, "Connection", true));
            this.propertyGrid.Name = "propertyGrid";
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(StorageAccountPropertiesModel);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // StorageAccountPropertiesForm
            //
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.propertyGrid);
            this.Controls.Add(descLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StorageAccountPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ConnectionPropertiesForm_Load);

            ((ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
