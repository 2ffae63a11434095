/*
 * Shows modal prompts for a file or item that already exists and turns the user's choice into a
 * DialogResult: OK for overwrite, Ignore for skip, No for resume and Cancel for the cancel button.
 * Each method builds a TaskDialog with command links. Their click handlers store the choice in a
 * captured local and close the dialog. After Show returns, the footer check box state is passed
 * back through applyToAll.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.CloudDrive.Properties;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal static class TaskDialogHelper
    {
        public static DialogResult RequestOverwriteFile(IWin32Window owner, object target, out bool applyToAll)
        {
            // None remains the result only if the dialog ends without a link click and without a
            // Cancel result.
            var result = DialogResult.None;

            using (var taskDialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Question,
                Caption = Resources.FileAlreadyExistsCaption,
                InstructionText = string.Format(Resources.FileAlreadyExistsInstruction, target),
                Text = Resources.FileAlreadyExistsText,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                // Resource strings hold line breaks as a backslash followed by n, and Replace
                // turns each pair into a real newline for the link text.
                var overwriteButton = new TaskDialogCommandLink("Overwrite",
                    Resources.FileAlreadyExistsOverwriteText.Replace("\\n", "\n"), string.Empty);
                overwriteButton.Click += (sender, e) =>
                {
                    // Every link closes with TaskDialogResult.Ok, so Show's return value cannot
                    // tell the links apart. The captured result is what tells them apart.
                    result = DialogResult.OK;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                var skipButton = new TaskDialogCommandLink("Skip",
                    Resources.FileAlreadyExistsSkipText.Replace("\\n", "\n"), string.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                taskDialog.Controls.Add(overwriteButton);
                taskDialog.Controls.Add(skipButton);

                var dialogResult = taskDialog.Show(owner);
                // A Cancel from Show replaces whatever choice the handlers stored.
                if (dialogResult == TaskDialogResult.Cancel) result = DialogResult.Cancel;

                // An indeterminate (null) check box state counts as unchecked.
                applyToAll = taskDialog.FooterCheckBoxChecked.HasValue && taskDialog.FooterCheckBoxChecked.Value;
            }

            return result;
        }

        /// <summary>
        /// Follows the same flow as RequestOverwriteFile with item texts, plus an optional Resume
        /// link.
        /// </summary>
        public static DialogResult RequestOverwriteItem(IWin32Window owner, object target, bool resume, out bool applyToAll)
        {
            var result = DialogResult.None;

            using (var taskDialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Question,
                Caption = Resources.ItemAlreadyExistsCaption,
                InstructionText = string.Format(Resources.ItemAlreadyExistsInstruction, target),
                Text = Resources.ItemAlreadyExistsText,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                var resumeButton = new TaskDialogCommandLink("Resume",
                    Resources.ItemAlreadyExistsResumeText.Replace("\\n", "\n"), string.Empty);
                resumeButton.Click += (sender, e) =>
                {
                    // No stands for resume, because DialogResult has no resume value.
                    result = DialogResult.No;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                var overwriteButton = new TaskDialogCommandLink("Overwrite",
                    Resources.ItemAlreadyExistsOverwriteText.Replace("\\n", "\n"), string.Empty);
                overwriteButton.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                var skipButton = new TaskDialogCommandLink("Skip",
                    Resources.ItemAlreadyExistsSkipText.Replace("\\n", "\n"), string.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                // The Resume link is added only when resume is true, so only then can No be
                // returned.
                if (resume) taskDialog.Controls.Add(resumeButton);
                taskDialog.Controls.Add(overwriteButton);
                taskDialog.Controls.Add(skipButton);

                var dialogResult = taskDialog.Show(owner);
                if (dialogResult == TaskDialogResult.Cancel) result = DialogResult.Cancel;

                applyToAll = taskDialog.FooterCheckBoxChecked.HasValue && taskDialog.FooterCheckBoxChecked.Value;
            }

            return result;
        }

    }
}
