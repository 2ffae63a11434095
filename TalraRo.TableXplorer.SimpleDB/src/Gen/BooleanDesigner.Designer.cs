using System.Data.SqlClient;
using System.Windows.Forms;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    partial class BooleanDesigner
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is object))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BooleanDesigner));
            SuspendLayout();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            Name = "BooleanDesigner";
            resources.ApplyResources(this, "$this");
            ResumeLayout(false);
        }

        #endregion
    }
}
