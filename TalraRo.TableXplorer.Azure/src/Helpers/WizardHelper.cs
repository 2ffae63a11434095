/*
 * Applies one font to a wizard and its page titles and descriptions, resizing the page header so
 * they fit.
 */
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.Wizard;

namespace TalraRo.TableXplorer.Azure.Helpers
{
    internal static class WizardHelper
    {
        #region Methods
        public static void SetWizardFont(Wizard wizard, Font font)
        {
            // rework fonts on title and description text
            wizard.Font = font;
            // The cast throws if the wizard uses any other renderer type.
            var renderer = (WindowsClassicWizardRenderer)wizard.Renderer;

            renderer.WizardPageDescriptionFont = font;
            renderer.WizardPageCaptionFont = new Font(font, FontStyle.Bold);
            // The header is sized for three lines of text plus the margin; a font height of 13 and
            // a margin of 10 give 48.
            renderer.WizardInteriorPageHeaderHeight = (font.Height * 3) + renderer.WizardInteriorPageMargin - 1;
        }
        #endregion
    }
}
