/*
 * Asks the user how to resolve a name conflict, using the TaskDialog wrapper from the common
 * interop library. The click handler of each command link records its choice in a captured local
 * and closes the dialog. After Show returns, a Cancel result overrides that choice, and the footer
 * check box supplies applyToAll. The results map as OK for overwrite, Ignore for skip, No for
 * resume and Cancel for cancel.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    internal static class TaskDialogHelper
    {
        public static DialogResult RequestOverwriteFile(IWin32Window owner, object target, out bool applyToAll)
        {
            // Stays None if the dialog closes without a link click and without a Cancel result.
            var overwrite = DialogResult.None;
            using (var td = new TaskDialog())
            {
                td.Cancelable = true;
                td.Icon = TaskDialogStandardIcon.Information;
                td.Caption = Properties.Resources.FileAlreadyExistsCaption;
                td.InstructionText = string.Format(Properties.Resources.FileAlreadyExistsInstruction, target);
                td.Text = Properties.Resources.FileAlreadyExistsText;

                td.FooterCheckBoxText = Properties.Resources.ApplyToAllConflicts;
                td.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                td.StandardButtons = TaskDialogStandardButton.Cancel;
                // The resource texts hold a literal backslash-n, which is turned into a real line
                // break here.
                var overwriteButton = new TaskDialogCommandLink("Overwrite", Properties.Resources.FileAlreadyExistsOverwriteText.Replace("\\n", "\n"), string.Empty);
                overwriteButton.Click += (sender, e) =>
                {
                    overwrite = DialogResult.OK;
                    // Every link closes with Ok, so the user's choice is carried by the captured
                    // variable, not by the value Show returns.
                    td.Close(TaskDialogResult.Ok);
                };
                td.Controls.Add(overwriteButton);
                var skipButton = new TaskDialogCommandLink("Skip", Properties.Resources.FileAlreadyExistsSkipText.Replace("\\n", "\n"), string.Empty);
                skipButton.Click += (sender, e) =>
                {
                    overwrite = DialogResult.Ignore;
                    td.Close(TaskDialogResult.Ok);
                };
                td.Controls.Add(skipButton);
                var taskDialogResult = td.Show(owner);
                // A Cancel result from Show wins over any link choice and becomes
                // DialogResult.Cancel.
                if (taskDialogResult == TaskDialogResult.Cancel)
                {
                    overwrite = DialogResult.Cancel;
                }

                // FooterCheckBoxChecked is nullable, and null counts as unchecked, so applyToAll
                // is true only when the box was ticked.
                applyToAll = td.FooterCheckBoxChecked != null && (bool)td.FooterCheckBoxChecked;
                return overwrite;
            }
        }

        /// <summary>
        /// Same flow as RequestOverwriteFile, with an optional third choice: when resume is true, a
        /// Resume link is offered that returns DialogResult.No.
        /// </summary>
        public static DialogResult RequestOverwriteItem(IWin32Window owner, object target, bool resume, out bool applyToAll)
        {
            var overwrite = DialogResult.None;
            using (var td = new TaskDialog())
            {
                td.Cancelable = true;
                td.Icon = TaskDialogStandardIcon.Information;
                td.Caption = Properties.Resources.ItemAlreadyExistsCaption;
                td.InstructionText = string.Format(Properties.Resources.ItemAlreadyExistsInstruction, target);
                // Without Resume the text asks only to overwrite or skip, as for a file.
                td.Text = resume ? Properties.Resources.ItemAlreadyExistsText : Properties.Resources.FileAlreadyExistsText;

                td.FooterCheckBoxText = Properties.Resources.ApplyToAllConflicts;
                td.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                td.StandardButtons = TaskDialogStandardButton.Cancel;
                // Built even when resume is false, but added to the dialog only when resume is
                // true, so No can come back only with resume set.
                var resumeButton = new TaskDialogCommandLink("Resume", Properties.Resources.ItemAlreadyExistsResumeText.Replace("\\n", "\n"), string.Empty);
                resumeButton.Click += (sender, e) =>
                {
                    overwrite = DialogResult.No;
                    td.Close(TaskDialogResult.Ok);
                };
                var overwriteButton = new TaskDialogCommandLink("Overwrite", Properties.Resources.ItemAlreadyExistsOverwriteText.Replace("\\n", "\n"), string.Empty);
                overwriteButton.Click += (sender, e) =>
                {
                    overwrite = DialogResult.OK;
                    td.Close(TaskDialogResult.Ok);
                };
                var skipButton = new TaskDialogCommandLink("Skip", Properties.Resources.ItemAlreadyExistsSkipText.Replace("\\n", "\n"), string.Empty);
                skipButton.Click += (sender, e) =>
                {
                    overwrite = DialogResult.Ignore;
                    td.Close(TaskDialogResult.Ok);
                };
                if (resume)
                {
                    td.Controls.Add(resumeButton);
                }
                td.Controls.Add(overwriteButton);
                td.Controls.Add(skipButton);

                var taskDialogResult = td.Show(owner);
                if (taskDialogResult == TaskDialogResult.Cancel)
                {
                    overwrite = DialogResult.Cancel;
                }

                // As above, a null check-box state leaves applyToAll false.
                applyToAll = td.FooterCheckBoxChecked != null && (bool)td.FooterCheckBoxChecked;
                return overwrite;
            }
        }
    }
}
