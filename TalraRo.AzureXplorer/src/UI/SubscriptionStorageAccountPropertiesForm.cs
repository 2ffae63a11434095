/*
 * A dialog that shows a storage account's general properties and its two access keys, and lets the
 * user regenerate either key. The constructor wraps the account in a controller. On Load the form
 * asks the controller for properties and keys, passing callbacks that fill the controls from
 * Controller.Model once each request ends. Every callback first checks IsDisposed, because the
 * dialog may be closed before it runs, and errors are shown in a message box.
 */
namespace TalraRo.AzureXplorer.UI {
    using System;
    
    using System.Collections.Generic;
    
    using System.ComponentModel;
    
    
    
    
    using System.Windows.Forms;
    using System.Drawing;
    using TalraRo.AzureXplorer.Services.ManagementService;

    class SubscriptionStorageAccountPropertiesForm : Form
    {

        public SubscriptionStorageAccountPropertiesForm(SubscriptionStorageAccount storageAccount)
        {
            InitializeComponent();
            Controller = new SubscriptionStorageAccountPropertiesController(storageAccount);
            // Falls back to the system icon title font when the shell supplies none.
            this.Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Its Model supplies the StorageAccount, Properties and Keys that the handlers read.
        /// </summary>
        public SubscriptionStorageAccountPropertiesController Controller;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void BindKeys()
        {
            // The pair carries the primary key in Key and the secondary key in Value.
            KeyValuePair<string, string> keys = Controller.Model.Keys;

            primaryKeyTextBox.Text = keys.Key;
            secondaryKeyTextBox.Text = keys.Value;
        }

        private void RegenerateKey(bool primary)
        {
            Cursor = Cursors.AppStarting;
            // Both buttons are disabled whichever key is regenerated, so no second request can
            // start until the callback turns them back on.
            regenPrimaryKeyButton.Enabled = regenSecondaryKeyButton.Enabled = false;

            Controller.RegenerateKey(
                delegate(Exception exc)
                {
                    // The form may already be closed when the request finishes, and touching
                    // disposed controls would throw.
                    if (IsDisposed)
                    {
                        return;
                    }

                    Cursor = Cursors.Default;
                    regenPrimaryKeyButton.Enabled = regenSecondaryKeyButton.Enabled = true;
                    if (exc != null)
                    {
                        // Prefers the inner exception's message, so a wrapped failure shows its
                        // underlying cause.
                        VSXtra.Shell.VsMessageBox.Show(
                            (exc.InnerException ?? exc).Message,
                            null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    BindKeys();
                },
                primary);
        }

        private void SubscriptionStorageAccountPropertiesForm_Load(object sender, EventArgs e)
        {
            nameTextBox.Text = Controller.Model.StorageAccount.Name;
            // The title from resources is used as a format string, with the account name filling
            // its placeholder.
            Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Text, Controller.Model.StorageAccount.Name);

            Controller.GetSubscriptionStorageAccountProperties(
                delegate(Exception exc)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    if (exc != null)
                    {
                        VSXtra.Shell.VsMessageBox.Show(
                            (exc.InnerException ?? exc).Message,
                            null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // With null properties the binding source keeps its design-time type, so the
                    // bound boxes stay empty.
                    if (Controller.Model.Properties != null)
                    {
                        bindingSource.DataSource = Controller.Model.Properties;
                    }
                });

            // The buttons stay off until the keys load; on a failed load they are never
            // re-enabled.
            regenPrimaryKeyButton.Enabled = regenSecondaryKeyButton.Enabled = false;

            Controller.GetSubscriptionStorageAccountKeys(
                delegate(Exception exc)
                {
                    if (IsDisposed)
                    {
                        return;
                    }

                    if (exc == null)
                    {
                        regenPrimaryKeyButton.Enabled = regenSecondaryKeyButton.Enabled = true;
                    }

                    // Runs even after an error, showing whatever Keys the model holds at that
                    // point.
                    BindKeys();
                });
        }

        private void regenPrimaryKeyButton_Click(object sender, EventArgs e)
        {
            RegenerateKey(true);
        }

        private void regenSecondaryKeyButton_Click(object sender, EventArgs e)
        {
            RegenerateKey(false);
        }

        #region Designer
#region Initialization

        /// <summary>
        /// The general text boxes bind to the property fields through bindingSource. closeButton is
        /// the CancelButton, so pressing Esc closes the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubscriptionStorageAccountPropertiesForm));
            this.bindingSource = new System.Windows.Forms.BindingSource();
            System.Windows.Forms.GroupBox generalGroupBox;
            System.Windows.Forms.TextBox affinityTextBox;
            System.Windows.Forms.Label affinityLabel;
            System.Windows.Forms.TextBox locTextBox;
            System.Windows.Forms.Label locLabel;
            System.Windows.Forms.TextBox descTextBox;
            System.Windows.Forms.Label descLabel;
            System.Windows.Forms.TextBox labelTextBox;
            System.Windows.Forms.Label labelLabel;
            this.nameTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.GroupBox keysGroupBox;
            this.regenSecondaryKeyButton = new System.Windows.Forms.Button();
            this.regenPrimaryKeyButton = new System.Windows.Forms.Button();
            this.secondaryKeyTextBox = new System.Windows.Forms.TextBox();
            this.primaryKeyTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label secondaryKeyLabel;
            System.Windows.Forms.Label primaryKeyLabel;
            System.Windows.Forms.Button closeButton;
            generalGroupBox = new System.Windows.Forms.GroupBox();
            affinityTextBox = new System.Windows.Forms.TextBox();
            affinityLabel = new System.Windows.Forms.Label();
            locTextBox = new System.Windows.Forms.TextBox();
            locLabel = new System.Windows.Forms.Label();
            descTextBox = new System.Windows.Forms.TextBox();
            descLabel = new System.Windows.Forms.Label();
            labelTextBox = new System.Windows.Forms.TextBox();
            labelLabel = new System.Windows.Forms.Label();
            nameLabel = new System.Windows.Forms.Label();
            keysGroupBox = new System.Windows.Forms.GroupBox();
            secondaryKeyLabel = new System.Windows.Forms.Label();
            primaryKeyLabel = new System.Windows.Forms.Label();
            closeButton = new System.Windows.Forms.Button();
            generalGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            keysGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // generalGroupBox
            // 
            resources.ApplyResources(generalGroupBox, "generalGroupBox");
            generalGroupBox.Controls.Add(affinityTextBox);
            generalGroupBox.Controls.Add(affinityLabel);
            generalGroupBox.Controls.Add(locTextBox);
            generalGroupBox.Controls.Add(locLabel);
            generalGroupBox.Controls.Add(descTextBox);
            generalGroupBox.Controls.Add(descLabel);
            generalGroupBox.Controls.Add(labelTextBox);
            generalGroupBox.Controls.Add(labelLabel);
            generalGroupBox.Controls.Add(this.nameTextBox);
            generalGroupBox.Controls.Add(nameLabel);
            generalGroupBox.Name = "generalGroupBox";
            generalGroupBox.TabStop = false;
            // 
            // affinityTextBox
            // 
            affinityTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            affinityTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "AffinityGroup", true));
            resources.ApplyResources(affinityTextBox, "affinityTextBox");
            affinityTextBox.Name = "affinityTextBox";
            affinityTextBox.ReadOnly = true;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(TalraRo.AzureXplorer.Services.ManagementService.SubscriptionStorageAccountProperties);
            // 
            // affinityLabel
            // 
            resources.ApplyResources(affinityLabel, "affinityLabel");
            affinityLabel.Name = "affinityLabel";
            // 
            // locTextBox
            // 
            locTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            locTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Location", true));
            resources.ApplyResources(locTextBox, "locTextBox");
            locTextBox.Name = "locTextBox";
            locTextBox.ReadOnly = true;
            // 
            // locLabel
            // 
            resources.ApplyResources(locLabel, "locLabel");
            locLabel.Name = "locLabel";
            // 
            // descTextBox
            // 
            descTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            descTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Description", true));
            resources.ApplyResources(descTextBox, "descTextBox");
            descTextBox.Name = "descTextBox";
            descTextBox.ReadOnly = true;
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";
            // 
            // labelTextBox
            // 
            labelTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            labelTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "Label", true));
            resources.ApplyResources(labelTextBox, "labelTextBox");
            labelTextBox.Name = "labelTextBox";
            labelTextBox.ReadOnly = true;
            // 
            // labelLabel
            // 
            resources.ApplyResources(labelLabel, "labelLabel");
            labelLabel.Name = "labelLabel";
            // 
            // nameTextBox
            // 
            this.nameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // keysGroupBox
            // 
            resources.ApplyResources(keysGroupBox, "keysGroupBox");
            keysGroupBox.Controls.Add(this.regenSecondaryKeyButton);
            keysGroupBox.Controls.Add(this.regenPrimaryKeyButton);
            keysGroupBox.Controls.Add(this.secondaryKeyTextBox);
            keysGroupBox.Controls.Add(this.primaryKeyTextBox);
            keysGroupBox.Controls.Add(secondaryKeyLabel);
            keysGroupBox.Controls.Add(primaryKeyLabel);
            keysGroupBox.Name = "keysGroupBox";
            keysGroupBox.TabStop = false;
            // 
            // regenSecondaryKeyButton
            // 
            resources.ApplyResources(this.regenSecondaryKeyButton, "regenSecondaryKeyButton");
            this.regenSecondaryKeyButton.Name = "regenSecondaryKeyButton";
            this.regenSecondaryKeyButton.UseVisualStyleBackColor = true;
            this.regenSecondaryKeyButton.Click += new System.EventHandler(this.regenSecondaryKeyButton_Click);
            // 
            // regenPrimaryKeyButton
            // 
            resources.ApplyResources(this.regenPrimaryKeyButton, "regenPrimaryKeyButton");
            this.regenPrimaryKeyButton.Name = "regenPrimaryKeyButton";
            this.regenPrimaryKeyButton.UseVisualStyleBackColor = true;
            this.regenPrimaryKeyButton.Click += new System.EventHandler(this.regenPrimaryKeyButton_Click);
            // 
            // secondaryKeyTextBox
            // 
            this.secondaryKeyTextBox.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.secondaryKeyTextBox, "secondaryKeyTextBox");
            this.secondaryKeyTextBox.Name = "secondaryKeyTextBox";
            this.secondaryKeyTextBox.ReadOnly = true;
            // 
            // primaryKeyTextBox
            // 
            this.primaryKeyTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.primaryKeyTextBox.ForeColor = System.Drawing.SystemColors.WindowText;
            resources.ApplyResources(this.primaryKeyTextBox, "primaryKeyTextBox");
            this.primaryKeyTextBox.Name = "primaryKeyTextBox";
            this.primaryKeyTextBox.ReadOnly = true;
            // 
            // secondaryKeyLabel
            // 
            resources.ApplyResources(secondaryKeyLabel, "secondaryKeyLabel");
            secondaryKeyLabel.Name = "secondaryKeyLabel";
            // 
            // primaryKeyLabel
            // 
            resources.ApplyResources(primaryKeyLabel, "primaryKeyLabel");
            primaryKeyLabel.Name = "primaryKeyLabel";
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // SubscriptionStorageAccountPropertiesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(closeButton);
            this.Controls.Add(keysGroupBox);
            this.Controls.Add(generalGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SubscriptionStorageAccountPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SubscriptionStorageAccountPropertiesForm_Load);
            generalGroupBox.ResumeLayout(false);
            generalGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            keysGroupBox.ResumeLayout(false);
            keysGroupBox.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private BindingSource bindingSource;
        private Button regenSecondaryKeyButton;
        private Button regenPrimaryKeyButton;
        private TextBox secondaryKeyTextBox;
        private TextBox primaryKeyTextBox;
        private TextBox nameTextBox;

#endregion
        #endregion
    }
}
