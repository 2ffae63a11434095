using System.Drawing;
using ActiproSoftware.Wizard;

internal static class WizardFonts {
    public static void ApplyWizardFont(Wizard wizard, Font font) {
        wizard.Font = font;
        // Throws InvalidCastException unless the wizard uses the Windows Classic renderer.
        WindowsClassicWizardRenderer renderer = (WindowsClassicWizardRenderer)wizard.Renderer;
        renderer.WizardPageDescriptionFont = font;
        renderer.WizardPageCaptionFont = new Font(font, FontStyle.Bold);
        // Leaves room for three lines of text plus the margin: height 13 and margin 5 give
        // 13*3+5-1 = 43.
        renderer.WizardInteriorPageHeaderHeight = font.Height * 3 + renderer.WizardInteriorPageMargin - 1;
    }
}
