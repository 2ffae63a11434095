using System;
using System.ComponentModel;
using System.Windows.Forms;

using TalraRo.TableXplorer.SimpleDB.Gen;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    partial class GuidDesigner
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            this.sequentialCheckBox = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.Label descLabel;

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GuidDesigner));
            descLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";
            // 
            // sequentialCheckBox
            // 
            resources.ApplyResources(this.sequentialCheckBox, "sequentialCheckBox");
            this.sequentialCheckBox.Name = "sequentialCheckBox";
            this.sequentialCheckBox.UseVisualStyleBackColor = true;
            this.sequentialCheckBox.CheckedChanged += new System.EventHandler(this.sequentialCheckBox_CheckedChanged);
            // 
            // GuidDesigner
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;

            this.Controls.Add(this.sequentialCheckBox);
            this.Controls.Add(descLabel);
            this.Name = "GuidDesigner";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);
            this.PerformLayout();
        }



        #endregion

        private CheckBox sequentialCheckBox;
    }
}
