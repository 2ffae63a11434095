/*
 * Applies one font to an Actipro wizard and its classic renderer, with a bold caption font and a
 * header height of three text lines plus the page margin, less one.
 */
using System.Drawing;


using Aw = ActiproSoftware.Wizard;

namespace TalraRo.TableXplorer.SimpleDB.Helpers
{
    static class WizardHelper
    {
        public static void SetWizardFont(Aw.Wizard wizard, Font font) {
            wizard.Font = font;
            var renderer = (Aw.WindowsClassicWizardRenderer)wizard.Renderer;
            renderer.WizardPageDescriptionFont = font;
            renderer.WizardPageCaptionFont = new Font(font, FontStyle.Bold);
            renderer.WizardInteriorPageHeaderHeight = font.Height * 3 + renderer.WizardInteriorPageMargin - 1;
        }
    }
}
