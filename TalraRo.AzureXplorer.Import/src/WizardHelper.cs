/*
 * Applies one font to a wizard and its classic renderer, with a bold copy used for page captions.
 */
using ActiproSoftware.Wizard;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Import
{
    internal static class WizardHelper
    {
        public static void SetWizardFont(Wizard wizard, Font font)
        {
            wizard.Font = font;
            var renderer = (WindowsClassicWizardRenderer)wizard.Renderer;

            renderer.WizardPageDescriptionFont = font;
            renderer.WizardPageCaptionFont = new Font(font, FontStyle.Bold);  
            // The header fits three lines of text plus the margin, e.g. a font height of 13 and a
            // margin of 8 give 13 * 3 + 8 - 1 = 46.
            renderer.WizardInteriorPageHeaderHeight = font.Height * 3 + renderer.WizardInteriorPageMargin - 1;
        }
    }
}
