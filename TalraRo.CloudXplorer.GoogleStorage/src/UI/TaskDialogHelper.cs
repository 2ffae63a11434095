/*
 * Asks the user, through modal task dialogs, how to resolve three conflicts: deleting an item's
 * versions (include, exclude or skip), and overwriting an existing file or object (overwrite or
 * skip). Each method builds its own dialog with only a Cancel standard button, adds command links,
 * and gives each link a click handler that stores a DialogResult in a captured local and closes
 * the dialog. After Show returns, a Cancel outcome replaces that stored value, and the footer
 * check box is reported through applyToAll. No state is shared between calls.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal static class TaskDialogHelper
    {
        /// <summary>
        /// Returns Yes for Include, No for Exclude, Ignore for Skip and Cancel for a cancelled
        /// dialog; applyToAll carries the footer check box state in every case.
        /// </summary>
        public static DialogResult RequestDeleteVersions(
            IWin32Window owner,
            string obj,
            out bool applyToAll)
        {
            // Stays None only if Show returns a result other than Cancel without any command link
            // having been clicked.
            DialogResult result = DialogResult.None;

            using (TaskDialog taskDialog = new TaskDialog())
            {
                taskDialog.Cancelable = true;
                taskDialog.Icon = TaskDialogStandardIcon.Question;
                taskDialog.Caption = Resources.DeleteVersionsCaption;
                // A null obj is formatted as an empty string by string.Format rather than
                // throwing.
                taskDialog.InstructionText = string.Format(
                    Resources.DeleteVersionsInstruction,
                    obj);
                taskDialog.Text = Resources.DeleteVersionsText;
                taskDialog.FooterCheckBoxText = Resources.ApplyToAllConflicts;
                // Cancel is the only standard button, so every other answer must come from a
                // command link handler.
                taskDialog.StandardButtons = TaskDialogStandardButton.Cancel;
                taskDialog.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                TaskDialogCommandLink include = new TaskDialogCommandLink(
                    "Include",
                    Resources.DeleteVersionsIncludeText.Replace("\\n", "\n"),
                    string.Empty);
                // The handler sets result before closing with Ok, so the value is in place when
                // Show returns, and the Cancel branch below leaves it alone.
                include.Click += (sender, e) =>
                {
                    result = DialogResult.Yes;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                TaskDialogCommandLink exclude = new TaskDialogCommandLink(
                    "Exclude",
                    Resources.DeleteVersionsExcludeText.Replace("\\n", "\n"),
                    string.Empty);
                exclude.Click += (sender, e) =>
                {
                    result = DialogResult.No;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                TaskDialogCommandLink skip = new TaskDialogCommandLink(
                    "Skip",
                    Resources.DeleteVersionsSkipText.Replace("\\n", "\n"),
                    string.Empty);
                skip.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                taskDialog.Controls.Add(include);
                taskDialog.Controls.Add(exclude);
                taskDialog.Controls.Add(skip);

                // Because this check runs after Show, a cancelled dialog reports
                // DialogResult.Cancel even if a handler had set result earlier.
                TaskDialogResult dlgResult = taskDialog.Show(owner);
                if (dlgResult == TaskDialogResult.Cancel)
                {
                    result = DialogResult.Cancel;
                }

                // Comparing with true yields false when the property is false, or null if it is
                // nullable, so applyToAll is always assigned before returning.
                applyToAll = (taskDialog.FooterCheckBoxChecked == true);

                // The return value is read inside the using block; the dialog is disposed only
                // after that, once control leaves the block.
                return result;
            }
        }

        /// <summary>
        /// Returns OK for Overwrite, Ignore for Skip and Cancel when the dialog is cancelled; there
        /// is no No answer here. The target is formatted through string.Format, which uses its
        /// ToString.
        /// </summary>
        public static DialogResult RequestOverwriteFile(
            IWin32Window owner,
            object target,
            out bool applyToAll)
        {
            DialogResult result = DialogResult.None;

            using (TaskDialog taskDialog = new TaskDialog())
            {
                taskDialog.Cancelable = true;
                taskDialog.Icon = TaskDialogStandardIcon.Information;
                taskDialog.Caption = Resources.FileAlreadyExistsCaption;
                taskDialog.InstructionText = string.Format(
                    Resources.FileAlreadyExistsInstruction,
                    target);
                taskDialog.Text = Resources.FileAlreadyExistsText;
                taskDialog.FooterCheckBoxText = Resources.ApplyToAllConflicts;
                taskDialog.StandardButtons = TaskDialogStandardButton.Cancel;
                taskDialog.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                TaskDialogCommandLink overwrite = new TaskDialogCommandLink(
                    "Overwrite",
                    Resources.FileAlreadyExistsOverwriteText.Replace("\\n", "\n"),
                    string.Empty);
                overwrite.Click += (sender, e) =>
                {
                    // OK, not Yes, marks the overwrite choice, so callers must test for the values
                    // this method actually returns.
                    result = DialogResult.OK;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                TaskDialogCommandLink skip = new TaskDialogCommandLink(
                    "Skip",
                    Resources.FileAlreadyExistsSkipText.Replace("\\n", "\n"),
                    string.Empty);
                skip.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                taskDialog.Controls.Add(overwrite);
                taskDialog.Controls.Add(skip);

                TaskDialogResult dlgResult = taskDialog.Show(owner);
                if (dlgResult == TaskDialogResult.Cancel)
                {
                    result = DialogResult.Cancel;
                }

                // Set on every return path, as the out parameter requires, whichever button closed
                // the dialog.
                applyToAll = (taskDialog.FooterCheckBoxChecked == true);

                return result;
            }
        }

        /// <summary>
        /// Follows the same flow and results as RequestOverwriteFile (OK, Ignore or Cancel); only
        /// the resource strings differ, since they describe an existing object rather than a file.
        /// </summary>
        public static DialogResult RequestOverwriteObject(
            IWin32Window owner,
            object target,
            out bool applyToAll)
        {
            DialogResult result = DialogResult.None;

            using (TaskDialog taskDialog = new TaskDialog())
            {
                taskDialog.Cancelable = true;
                taskDialog.Icon = TaskDialogStandardIcon.Information;
                taskDialog.Caption = Resources.ObjectAlreadyExistsCaption;
                taskDialog.InstructionText = string.Format(
                    Resources.ObjectAlreadyExistsInstruction,
                    target);
                taskDialog.Text = Resources.ObjectAlreadyExistsText;
                taskDialog.FooterCheckBoxText = Resources.ApplyToAllConflicts;
                taskDialog.StandardButtons = TaskDialogStandardButton.Cancel;
                taskDialog.ExpansionMode = TaskDialogExpandedDetailsLocation.ExpandFooter;

                TaskDialogCommandLink overwrite = new TaskDialogCommandLink(
                    "Overwrite",
                    Resources.ObjectAlreadyExistsOverwriteText.Replace("\\n", "\n"),
                    string.Empty);
                overwrite.Click += (sender, e) =>
                {
                    result = DialogResult.OK;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                TaskDialogCommandLink skip = new TaskDialogCommandLink(
                    "Skip",
                    Resources.ObjectAlreadyExistsSkipText.Replace("\\n", "\n"),
                    string.Empty);
                skip.Click += (sender, e) =>
                {
                    result = DialogResult.Ignore;
                    taskDialog.Close(TaskDialogResult.Ok);
                };

                taskDialog.Controls.Add(overwrite);
                taskDialog.Controls.Add(skip);

                TaskDialogResult dlgResult = taskDialog.Show(owner);
                // Cancel overrides any stored choice, matching the other two methods.
                if (dlgResult == TaskDialogResult.Cancel)
                {
                    result = DialogResult.Cancel;
                }

                applyToAll = (taskDialog.FooterCheckBoxChecked == true);

                return result;
            }
        }
    }
}
