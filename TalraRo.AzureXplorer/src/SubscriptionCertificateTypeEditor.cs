/*
 * Gives the certificate property a modal editor in a property grid. The dialog built by
 * CertificateTypeEditorController is shown through the grid's editor service, and on OK the
 * model's certificate becomes the new property value.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.UI;

namespace TalraRo.AzureXplorer {

    internal class SubscriptionCertificateTypeEditor : UITypeEditor {

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {

            IWindowsFormsEditorService svc = null;
            if (provider != null) {
                svc = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            }

            if (svc != null) {
                CertificateTypeEditorController controller = new CertificateTypeEditorController(value);
                if (svc.ShowDialog(controller.View) == System.Windows.Forms.DialogResult.OK) {
                    controller.View.Dispose();
                    return controller.Model.Certificate;
                }
            }
            // Without an editor service, or when the dialog isn't confirmed, the base editor
            // returns the value unchanged.
            return base.EditValue(context, provider, value);
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            return UITypeEditorEditStyle.Modal;
        }
    }
}
