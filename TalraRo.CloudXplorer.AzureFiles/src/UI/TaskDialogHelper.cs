/*
 * Asks the user how to resolve a conflict when a target already exists and reports the answer as a
 * DialogResult. Each method builds a cancelable task dialog with command links. Their click
 * handlers record a choice in a local variable and close the dialog. After Show returns, a Cancel
 * result overrides that choice and the footer check box becomes applyToAll. Overwrite maps to OK,
 * Skip to Ignore, Resume to No and Cancel to Cancel.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common.Interop;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    static class TaskDialogHelper
    {
        /// <summary>
        /// target is used only through string.Format in the instruction text, so its ToString
        /// output is what the user sees.
        /// </summary>
        public static DialogResult RequestOverwriteFile(IWin32Window owner, object target, out bool applyToAll)
        {
            // Stays None if the dialog closes without a command link click and without a Cancel
            // result.
            var result = DialogResult.None;

            using (var dialog = new TaskDialog
                                {
                                    Cancelable = true,
                                    Icon = TaskDialogStandardIcon.Information,
                                    Caption = Resources.FileAlreadyExistsCaption,
                                    InstructionText = string.Format(
                                        Resources.FileAlreadyExists,
                                        target),
                                    Text = Resources.FileAlreadyExistsText,
                                    FooterCheckBoxText = Resources.ApplyToAllConflicts,
                                    StandardButtons = TaskDialogStandardButton.Cancel,
                                    ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter,
                                })
            {
                // Resource texts hold line breaks as the two characters backslash and n; Replace
                // turns them into real newlines.
                var btnOverwrite = new TaskDialogCommandLink(
                    "Overwrite",
                    Resources.FileAlreadyExistsOverwriteText.Replace("\\n", "\n"),
                    string.Empty);

                // The handler writes the captured local before closing, so the choice is already
                // in place when Show returns.
                btnOverwrite.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    dialog.Close(TaskDialogResult.Ok);
                };

                var btnSkip = new TaskDialogCommandLink(
                    "Skip",
                    Resources.FileAlreadyExistsSkipText.Replace("\\n", "\n"),
                    string.Empty);

                btnSkip.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };

                dialog.Controls.Add(btnOverwrite);
                dialog.Controls.Add(btnSkip);

                var _result = dialog.Show(owner);
                // A Cancel result replaces whatever a click handler recorded.
                if (_result == TaskDialogResult.Cancel)
                    result = DialogResult.Cancel;
                // Read after Show but still inside the using block, while the dialog object is
                // undisposed; applyToAll is true only when the box reports checked.
                applyToAll = dialog.FooterCheckBoxChecked == true;
                return result;
            }
        }

        /// <summary>
        /// Follows the same flow as RequestOverwriteFile, with cloud-specific texts and an optional
        /// Resume choice.
        /// </summary>
        public static DialogResult RequestOverwriteCloudFile(IWin32Window owner, object target, bool resume, out bool applyToAll)
        {
            var result = DialogResult.None;

            using (var dialog = new TaskDialog
                                {
                                    Cancelable = true,
                                    Icon = TaskDialogStandardIcon.Information,
                                    Caption = Resources.CloudFileAlreadyExistsCaption,
                                    InstructionText = string.Format(
                                        Resources.CloudFileAlreadyExistsInstruction,
                                        target),
                                    Text = Resources.CloudFileAlreadyExistsText,
                                    FooterCheckBoxText = Resources.ApplyToAllConflicts,
                                    StandardButtons = TaskDialogStandardButton.Cancel,
                                    ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter,
                                })
            {
                var btnResume = new TaskDialogCommandLink(
                    "Resume",
                    Resources.CloudFileAlreadyExistsResumeText.Replace("\\n", "\n"),
                    string.Empty);

                btnResume.Click += (sender, e) =>
                {
                    // No is the code for resuming, distinct from OK for overwrite and Ignore for
                    // skip.
                    result = DialogResult.No;
                    dialog.Close(TaskDialogResult.Ok);
                };

                var btnOverwrite = new TaskDialogCommandLink(
                    "Overwrite",
                    Resources.CloudFileAlreadyExistsOverwriteText.Replace("\\n", "\n"),
                    string.Empty);

                btnOverwrite.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    dialog.Close(TaskDialogResult.Ok);
                };

                var btnSkip = new TaskDialogCommandLink(
                    "Skip",
                    Resources.CloudFileAlreadyExistsSkipText.Replace("\\n", "\n"),
                    string.Empty);

                btnSkip.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };

                // Resume is offered only when the caller passes resume as true, and it is then
                // added ahead of Overwrite and Skip.
                if (resume)
                    dialog.Controls.Add(btnResume);

                dialog.Controls.Add(btnOverwrite);
                dialog.Controls.Add(btnSkip);

                var _result = dialog.Show(owner);
                if (_result == TaskDialogResult.Cancel)
                    result = DialogResult.Cancel;
                applyToAll = dialog.FooterCheckBoxChecked == true;
                return result;
            }
        }
    }
}
