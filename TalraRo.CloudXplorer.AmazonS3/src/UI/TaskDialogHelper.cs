/*
 * Shows modal conflict prompts built on the TaskDialog wrapper and turns the user's choice into a
 * WinForms DialogResult plus an apply-to-all flag. Each method follows the same path: build a
 * cancelable warning dialog, add command links whose click handlers store a result in a captured
 * local and close the dialog with Ok, show it, then replace the result with Cancel if Show reports
 * Cancel. The footer check box is read after the dialog closes and returned through the out
 * parameter so the caller can reuse the answer for later conflicts.
 */
using System;
using TalraRo.CloudXplorer.Common.Interop;

using Resources = TalraRo.CloudXplorer.AmazonS3.Properties.Resources;


namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
    using System.Windows.Forms;

    /// <summary>
    /// A class that wraps the TaskDialog class.
    /// </summary>
    internal static class TaskDialogHelper
    {
        /// <summary>
        /// Asks what to do when a file already exists at the target: OK means overwrite, Ignore
        /// means skip, Cancel means abort; target fills the {0} placeholder of the instruction
        /// text.
        /// </summary>
        public static DialogResult RequestOverwriteFile(IWin32Window owner, 
            Object target, out bool applyToAll)
        {
            // Stays None if the dialog is closed without a command link and Show does not report
            // Cancel, so callers must handle None as well.
            var result = DialogResult.None;

            // Cancelable lets Esc or the close button end the dialog, which Show reports as
            // Cancel, as does the standard Cancel button.
            using (var dialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Warning,
                Caption = Resources.FileAlreadyExistsCaption,
                InstructionText = String.Format(Resources.FileAlreadyExistsInstruction, target),
                Text = Resources.FileAlreadyExistsText,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                // Replace turns the literal two-character sequence backslash-n in the resource
                // text into real line breaks for the link's text.
                TaskDialogCommandLink overwriteButton
                    = new TaskDialogCommandLink
                    ("Overwrite", Resources.FileAlreadyExistsOverwriteText.Replace("\\n", "\n"), String.Empty);
                // The lambda captures result and dialog, so the value written here is what the
                // method returns after Show comes back.
                overwriteButton.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    // Closing with Ok rather than Cancel keeps the Cancel check below from
                    // overwriting the result set here.
                    dialog.Close(TaskDialogResult.Ok);
                };
                TaskDialogCommandLink skipButton = new TaskDialogCommandLink
                    ("Skip", Resources.FileAlreadyExistsSkipText.Replace("\\n", "\n"), String.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };
                dialog.Controls.Add(overwriteButton);
                dialog.Controls.Add(skipButton);

                // Blocks until a command link or cancel closes the dialog; the click handlers have
                // already run by the time it returns.
                var dr = dialog.Show(owner);
                if (dr == TaskDialogResult.Cancel)
                    result = DialogResult.Cancel;

                // FooterCheckBoxChecked is nullable, so an unset state counts as unchecked.
                applyToAll = dialog.FooterCheckBoxChecked.HasValue 
                    && dialog.FooterCheckBoxChecked.Value;

                return result;
            }
        }

        /// <summary>
        /// Asks how to treat an object's versions when deleting it: Yes means include them, No
        /// means exclude them, Ignore skips the object, Cancel aborts; obj fills the {0}
        /// placeholder.
        /// </summary>
        public static DialogResult RequestDeleteVersions(IWin32Window owner,
            String obj, out bool applyToAll)
        {
            var result = DialogResult.None;

            using (var dialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Warning,
                Caption = Resources.DeleteVersionsCaption,
                InstructionText = String.Format(Resources.DeleteVersionsInstruction, obj),
                Text = Resources.DeleteVersionsText,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                // Same click pattern as the overwrite prompt, with three links instead of two,
                // each mapping to a distinct DialogResult.
                TaskDialogCommandLink includeButton
                    = new TaskDialogCommandLink
                    ("Include", Resources.DeleteVersionsIncludeText.Replace("\\n", "\n"), String.Empty);
                includeButton.Click += (sender, e) =>
                {
                    result = DialogResult.Yes;
                    dialog.Close(TaskDialogResult.Ok);
                };

                TaskDialogCommandLink excludeButton
                     = new TaskDialogCommandLink
                    ("Exclude", Resources.DeleteVersionsExcludeText.Replace("\\n", "\n"), String.Empty);
                excludeButton.Click += (sender, e) =>
                {
                    result = DialogResult.No;
                    dialog.Close(TaskDialogResult.Ok);
                };

                TaskDialogCommandLink skipButton = new TaskDialogCommandLink
                    ("Skip", Resources.DeleteVersionsSkipText.Replace("\\n", "\n"), String.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };
                // Links are added in this order, which is the order they appear in the dialog.
                dialog.Controls.Add(includeButton);
                dialog.Controls.Add(excludeButton);
                dialog.Controls.Add(skipButton);

                var dr = dialog.Show(owner);
                if (dr == TaskDialogResult.Cancel)
                    result = DialogResult.Cancel;

                applyToAll = dialog.FooterCheckBoxChecked.HasValue 
                    && dialog.FooterCheckBoxChecked.Value;

                return result;
            }
        }

        /// <summary>
        /// Same flow as RequestOverwriteFile but with the object-exists texts: OK overwrites,
        /// Ignore skips, Cancel aborts.
        /// </summary>
        public static DialogResult RequestOverwriteObject(IWin32Window owner, 
            Object target, out bool applyToAll)
        {
            var result = DialogResult.None;

            using (var dialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Warning,
                Caption = Resources.ObjectAlreadyExistsCaption,
                InstructionText = String.Format(Resources.ObjectAlreadyExistsInstruction, target),
                Text = Resources.ObjectAlreadyExistsText,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                TaskDialogCommandLink overwriteButton
                    = new TaskDialogCommandLink
                    ("Overwrite", Resources.ObjectAlreadyExistsOverwriteText.Replace("\\n", "\n"), String.Empty);
                overwriteButton.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    dialog.Close(TaskDialogResult.Ok);
                };
                TaskDialogCommandLink skipButton = new TaskDialogCommandLink
                    ("Skip", Resources.ObjectAlreadyExistsSkipText.Replace("\\n", "\n"), String.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    dialog.Close(TaskDialogResult.Ok);
                };
                dialog.Controls.Add(overwriteButton);
                dialog.Controls.Add(skipButton);

                var dr = dialog.Show(owner);
                if (dr == TaskDialogResult.Cancel)
                    result = DialogResult.Cancel;

                applyToAll = dialog.FooterCheckBoxChecked.HasValue 
                    && dialog.FooterCheckBoxChecked.Value;

                return result;
            }
        }


        /// <summary>
        /// Asks whether to resume an existing multipart upload for target: OK means resume, Retry
        /// means restart, Cancel aborts; there is no skip choice.
        /// </summary>
        public static DialogResult RequestResumeMultipartUpload(IWin32Window owner, Object target,
            S3MultipartUpload upload, out bool applyToAll)
        {
            var result = DialogResult.None;

            // The instruction fills {0} with target, {1} with the upload's creation time converted
            // to local time in the general "G" date-time format, and {2} with the initiator or the
            // Unknown resource text when InitiatedBy is null.
            using (var dialog = new TaskDialog
            {
                Cancelable = true,
                Icon = TaskDialogStandardIcon.Warning,
                Caption = Resources.UploadAlreadyInProgressCaption,
                InstructionText = string.Format(Resources.UploadAlreadyInProgressInstruction,
                        target, upload.CreatedAt.ToLocalTime().ToString("G"), 
                        upload.InitiatedBy == null ? Resources.Unknown : upload.InitiatedBy.ToString()),
                Text = Resources.UploadAlreadyInProgressText,
                FooterCheckBoxText = Resources.ApplyToAllConflicts,
                StandardButtons = TaskDialogStandardButton.Cancel,
                ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter
            })
            {
                TaskDialogCommandLink resumeButton
                    = new TaskDialogCommandLink
                    ("Resume", Resources.UploadAlreadyInProgressResumeText.Replace("\\n", "\n"), String.Empty);
                resumeButton.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    dialog.Close(TaskDialogResult.Ok);
                };
                // Despite the variable name, this link is the Restart choice and yields Retry.
                TaskDialogCommandLink skipButton = new TaskDialogCommandLink
                    ("Restart", Resources.UploadAlreadyInProgressRestartText.Replace("\\n", "\n"), String.Empty);
                skipButton.Click += (sender, e) =>
                {
                    result = DialogResult.Retry;
                    dialog.Close(TaskDialogResult.Ok);
                };
                dialog.Controls.Add(resumeButton);
                dialog.Controls.Add(skipButton);

                var dr = dialog.Show(owner);
                if (dr == TaskDialogResult.Cancel)
                    result = DialogResult.Cancel;

                // Read after Show returns, so the flag reflects the check box state at the moment
                // the dialog closed.
                applyToAll = dialog.FooterCheckBoxChecked.HasValue 
                    && dialog.FooterCheckBoxChecked.Value;

                return result;
            }
        }
    }
}
